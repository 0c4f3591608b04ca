/*
 * Runs two tools alone in the engine: the patch check, which shows a named error box when there
 * are no bundles, and ViewModelTester, which picks a view model by its type name and runs its
 * commands.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests : EngineTest
{
    [Fact]
    public void PatchCheckWithNoBundlesReportsItsErrorAndQuitsOnYes()
    {
        // PatchError starts inactive under the manager, so the check's error shows as it becoming
        // active.
        var boxes = new GameObject("MessageBoxManager");
        new GameObject("PatchError").transform.SetParent(boxes.transform);
        boxes.transform.Find("PatchError").gameObject.SetActive(false);
        var manager = boxes.AddComponent<MessageBoxManager>();
        var task = new GameObject("CheckPatchTask").AddComponent<CheckPatchTask>();
        task.messageBoxName = "PatchError";

        task.StartTask();
        RunFrames(2);
        // The task is not done while its error is shown; Yes on that box asks the host to quit.
        Assert.False(task.IsDone);
        Assert.True(boxes.transform.Find("PatchError").gameObject.activeSelf);

        manager.GetMessageBoxItem("PatchError").YesCommand.Execute();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ViewModelTesterRunsAScreensCommandByName()
    {
        StartGame();
        var tester = new GameObject("ViewModelTester").AddComponent<ViewModelTester>();
        RunFrames(1);

        // Instances are picked by the index of their type name in InstanceNameList; SettingCommand
        // then opens the game settings.
        tester.CurrentSelectedInstance = tester.InstanceNameList.IndexOf(typeof(MainMenuViewModel).ToString());
        tester.PropertyList.First(x => x.PropertyName == "SettingCommand").Command.Execute();
        Assert.True(Object.FindObjectOfType<GameSettingViewModel>().gameObject.activeSelf);

        // A screen with a list shows its first item's rows; one with none shows no item rows.
        tester.CurrentSelectedInstance = tester.InstanceNameList.IndexOf(typeof(SignInViewModel).ToString());
        Assert.NotEmpty(tester.CollectionModelList);
        tester.CurrentSelectedInstance = tester.InstanceNameList.IndexOf(typeof(MainMenuViewModel).ToString());
        Assert.Empty(tester.CollectionModelList);
    }
}
