// The scenes of the build settings, which are not in the repository: for each scene name, the root
// objects that scene holds (the game's components on them), created when the game loads the scene.
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine;

public static class Scenes
{
    /// <summary>The scene the player loads at launch.</summary>
    public const string First = "Start";

    private static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
    {
        { First, () => new GameObject("LocalServerController").AddComponent<LocalServerController>() },
        { "SceneLoader", () =>
            {
                var loader = new GameObject("SceneLoader");
                loader.AddComponent<BindingManager>();
                loader.AddComponent<SceneLoader>();
            }
        },
        { "MainMenu", MainMenu },
    };

    public static void Build(string name)
    {
        if (Table.TryGetValue(name, out var build)) build();
        else if (LevelScenes.TryBuild(name)) { }
        else Debug.LogWarning("Scene '" + name + "' is not in the host's scene table; it loads empty.");
    }

    /// <summary>
    /// The main menu: its managers, the view models the code reaches through them, and the dialogs it
    /// opens by name. The screen manager comes after the view models, so theirs are the first starts
    /// and the start state it enters finds their state events.
    /// </summary>
    private static void MainMenu()
    {
        // The binding register and the guide are kept from the first load on.
        if (BindingManager.Instance == null)
            UnityEngine.Object.DontDestroyOnLoad(Root<BindingManager>().gameObject);
        if (TutorialGuideManagerZMCYB.Instance == null)
            Root<TutorialGuideManagerZMCYB>(m => m.mask = Child(m, "Mask"));
        Root<MainMenuCameraGroupManager>();
        Root<MainMenuEffectManager>();
        Root<GameMainMenuModelManager>();
        Root<CameraEffectManager>(m => m.cameraPivot = Child(m, "CameraPivot", true).transform);
        var toast = Root<ToastViewModel>();
        var mainMenu = Root<MainMenuViewModel>();
        Root<InstanceManager>(m => { m.mainMenu = mainMenu; m.toast = toast; });
        Root<PopManager>(m => m.popItemObject = m.gameObject);
        Root<MessageBoxManager>(m =>
        {
            foreach (var box in new[] { "GameExitMessagebox", "GeneralTextMessagebox", "MaskMessageBox",
                "SignInPanel", "MailBoxMessageBox", "StoryModeBeginMessageBox", "CollectRewardMessageBox" })
                Child(m, box);
            Child(m, "SettingMessageBox").AddComponent<GameSettingViewModel>();
        });
        Root<ScreenManagerEx>(m => m.startState = "MainMenuPanel");
        Root<ScreenManagerInitState>();
    }

    /// <summary>
    /// A root object holding T, set up before its Awake runs, as the scene file would have it.
    /// </summary>
    private static T Root<T>(Action<T> setup = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>A child object; inactive unless said, as a dialog is until it opens.</summary>
    private static GameObject Child(Component parent, string name, bool active = false)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }
}
