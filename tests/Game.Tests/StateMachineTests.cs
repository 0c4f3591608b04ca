/*
 * Checks the hierarchical state machine's order of enters and exits, its path names such as
 * "B::B2", and when it re-enters or ignores a change. The small states write "enter X" and "exit
 * X" to one shared log, and groups log themselves outside their sub states, so the log shows the
 * nesting.
 */
using System.Collections.Generic;
using Xunit;

// No first-commit state user is in the build yet, so these small states stand in for them: A and B
// are composites (A1; B1, B2), C asks for A from its OnExit as SkillState's cancel asks for IdleState.
public class StateMachineTests
{
    class Leaf(List<string> log, HierarchicalStateMachine hsm) : State<List<string>>(log, hsm)
    {
        public override void OnEnter() { owner.Add("enter " + Name); }
        public override void OnExit() { owner.Add("exit " + Name); }
    }

    abstract class Group : CompositeState<List<string>>
    {
        protected Group(List<string> log, HierarchicalStateMachine hsm, params IState[] subs) : base(log, hsm)
        {
            // The first sub state given is the group's initial one, so entering B lands in B1.
            Init(new List<IState>(subs), subs[0].Name);
        }

        /// <summary>
        /// The group logs its enter before base enters the sub state and its exit after base exits
        /// it, which gives leaf-first exits and top-down enters.
        /// </summary>
        public override void OnEnter() { owner.Add("enter " + Name); base.OnEnter(); }
        public override void OnExit() { base.OnExit(); owner.Add("exit " + Name); }
    }

    class A1(List<string> log, HierarchicalStateMachine hsm) : Leaf(log, hsm);
    class B1(List<string> log, HierarchicalStateMachine hsm) : Leaf(log, hsm);
    class B2(List<string> log, HierarchicalStateMachine hsm) : Leaf(log, hsm);
    class A(List<string> log, HierarchicalStateMachine hsm) : Group(log, hsm, new A1(log, hsm));
    class B(List<string> log, HierarchicalStateMachine hsm) : Group(log, hsm, new B1(log, hsm), new B2(log, hsm));

    class C(List<string> log, HierarchicalStateMachine hsm) : Leaf(log, hsm)
    {
        public override void OnExit() { base.OnExit(); hsm.ChangeState("A"); }
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with its own empty log.
    /// </summary>
    private readonly List<string> log = new List<string>();

    private HierarchicalStateMachine Machine(string initial)
    {
        var hsm = new HierarchicalStateMachine(false, null);
        hsm.Init(new List<IState> { new A(log, hsm), new B(log, hsm), new C(log, hsm) }, initial);
        // Init enters the initial state; clearing afterwards keeps those entries out of what each
        // test checks.
        log.Clear();
        return hsm;
    }

    [Fact]
    public void ChangeBetweenNestedStatesExitsFromTheLeafUpAndEntersTopDown()
    {
        var hsm = Machine("A");
        hsm.ChangeState("B::B2", true);
        Assert.Equal(new[] { "exit A1", "exit A", "enter B", "enter B2" }, log);
    }

    [Fact]
    public void NestedStateIsInItselfAndItsParentAndNamedByItsPath()
    {
        var hsm = Machine("A");
        hsm.ChangeState("B::B2");
        // In is true when the current path holds any of the names given: B matches here, while
        // neither A nor B1 does.
        Assert.True(hsm.In("C", "B"));
        Assert.True(hsm.In("B2"));
        Assert.False(hsm.In("A", "B1"));
        Assert.Equal("B::B2", hsm.CurrentStateName);
        Assert.Equal("A::A1", hsm.PreviousStateName);
    }

    [Fact]
    public void SubStateChangeWhileTopIsActiveSwitchesOnlyTheSubState()
    {
        var hsm = Machine("B");
        hsm.ChangeState("B::B2");
        Assert.Equal(new[] { "exit B1", "enter B2" }, log);
    }

    [Fact]
    public void ActiveStateIsReenteredUnlessAskedNotToAndUnknownNamesAreIgnored()
    {
        var hsm = Machine("B");
        hsm.ChangeState("B::B2");
        // With false, a change to the active B::B2 or its parent B does nothing, and an unknown
        // name leaves the state alone; the default then re-enters B and starts it again in B1.
        hsm.ChangeState("B::B2", false);
        hsm.ChangeState("B", false);
        hsm.ChangeState("FailState");
        Assert.Equal("B::B2", hsm.CurrentStateName);
        log.Clear();
        hsm.ChangeState("B");
        Assert.Equal(new[] { "exit B2", "exit B", "enter B", "enter B1" }, log);
    }

    [Fact]
    public void ChangeAskedFromAnOnExitDuringAChangeIsIgnored()
    {
        var hsm = Machine("C");
        hsm.ChangeState("B");
        Assert.Equal(new[] { "exit C", "enter B", "enter B1" }, log);
        Assert.Equal("B::B1", hsm.CurrentStateName);
    }
}
