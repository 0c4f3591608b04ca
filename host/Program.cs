// The start: Unity's player is not here, so this program does its part and no more. It builds each
// scene's root objects when the game loads that scene (Scenes.cs), runs the frame loop, and quits after
// the number of frames given as its first argument, or when the game calls Application.Quit.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
        Start();
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
            EngineHost.Frame();
        EngineHost.Quit();
        return 0;
    }

    /// <summary>Hands the scene table to the engine and loads the first scene, as the player does at launch.</summary>
    public static void Start()
    {
        EngineHost.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene(Scenes.First);
    }
}
