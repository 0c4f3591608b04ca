/*
 * Checks AutoDisableObj, which after being enabled waits its durration and then deactivates the
 * objects in its objs list. The frame counts assume 30 frames a second.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerLoopTests : EngineTest
{
    [Fact]
    public void AutoDisableObjHidesItsObjectAfterItsDuration()
    {
        var go = new GameObject("popup");
        go.SetActive(false);
        var auto = go.AddComponent<AutoDisableObj>();
        auto.durration = 0.5f;
        go.SetActive(true);

        // At 30 frames a second, 0.5 s is 15 frames, so the popup is still shown after 14 frames
        // and hidden after 16.
        RunFrames(14);
        Assert.True(go.activeSelf);
        RunFrames(2);
        Assert.False(go.activeSelf);
        // With nothing added to objs, the list ends up holding only its own object, which is why
        // the popup itself was hidden.
        Assert.Equal(new List<GameObject> { go }, auto.objs);
    }

    [Fact]
    public void AutoDisableObjRestartsItsCountdownOnEachEnable()
    {
        var go = new GameObject("popup");
        var other = new GameObject("other");
        go.SetActive(false);
        var auto = go.AddComponent<AutoDisableObj>();
        auto.durration = 0.5f;
        auto.objs.Add(other);
        go.SetActive(true);
        RunFrames(10);
        go.SetActive(false);
        // Re-enabling at frame 10 restarts the wait, so the next 10 frames still fall short of the
        // 15.
        go.SetActive(true);
        RunFrames(10);
        Assert.True(other.activeSelf);
        RunFrames(6);
        // Other goes only 16 frames after the restart, while go stays shown because it isn't in
        // objs.
        Assert.False(other.activeSelf);
        Assert.True(go.activeSelf);
    }
}
