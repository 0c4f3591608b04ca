// More of PlayerController: the boss counter state. OnCounterEnter enters it for a counter target that is
// not a CounterEnemy (a boss, a navigation enemy). It is the counter state under its own name: the player
// holds still and answers the taps; OnCounterExit leaves it at once (BossCounterExitState, or IdleState
// at a counter zone), and leaving it deals the counter's blow to the target (CounterState.OnExit).
public partial class PlayerController
{
    private class BossCounterState : CounterState
    {
        public BossCounterState(PlayerController owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
    }
}
