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
    };

    public static void Build(string name)
    {
        if (Table.TryGetValue(name, out var build)) build();
        else Debug.LogWarning("Scene '" + name + "' is not in the host's scene table; it loads empty.");
    }
}
