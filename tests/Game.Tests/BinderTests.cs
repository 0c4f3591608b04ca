/*
 * A HUD object carries a BindingManager and the fever view model, and a panel's DataContext names
 * that view model. A meter under the panel holds a LoadPointController and four point children.
 * The test drives the view model's CurrentValue and reads back the binder's FillAmount and which
 * points are shown. It then checks that a new value whose progress is unchanged raises no
 * PropertyChanged.
 */
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine;
using Xunit;

// A binder below a DataContext shows the value of its view model's property, found by the name the
// view model registers with BindingManager.
public class BinderTests : EngineTest
{
    [Fact]
    public void LoadPointsFollowFeverProgressAndUnchangedProgressRaisesNothing()
    {
        var hud = new GameObject("hud");
        hud.AddComponent<BindingManager>();
        var viewModel = hud.AddComponent<FeverTimeViewModel>();
        // With conditionValue 10, CurrentValue 5 gives the progress of 0.5 asserted below.
        viewModel.conditionValue = 10;
        viewModel.viewDataScale = 1;
        var panel = new GameObject("panel");
        panel.AddComponent<DataContext>().sourceName = "FeverTimeViewModel";
        var meter = new GameObject("meter");
        meter.transform.SetParent(panel.transform);
        var points = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            points.Add(new GameObject("point" + i));
            points[i].transform.SetParent(meter.transform);
        }
        var binder = meter.AddComponent<LoadPointController>();
        binder.fillAmountSourcePath = "FeverTimeProgress";
        binder.pointCount = 4;
        // The frames run the components' start-up before any value changes; at zero progress the
        // second point must still be hidden.
        RunFrames(2);
        Assert.False(points[1].activeSelf);

        viewModel.CurrentValue = 5;
        // 0.5 of four points lights the first two: points[1] is shown and points[2] is not.
        Assert.Equal(0.5f, binder.FillAmount);
        Assert.True(points[1].activeSelf);
        Assert.False(points[2].activeSelf);

        // 20 and 30 are both past conditionValue 10, so both are expected to give full progress.
        // Subscribing only after the step to 20 means only the step to 30 is watched.
        viewModel.CurrentValue = 20;
        var changed = new List<string>();
        viewModel.PropertyChanged += (sender, name) => changed.Add(name);
        viewModel.CurrentValue = 30;
        Assert.Empty(changed);
        Assert.Equal(1f, binder.FillAmount);
    }
}
