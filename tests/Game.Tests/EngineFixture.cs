// Every test runs on the one engine stand-in, whose state is static: the tests run one at a time, each
// from an empty engine and an empty save folder.
using System;
using System.IO;
using System.Reflection;
using Gravity.DravoRo;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    protected readonly string DataDir;

    protected EngineTest()
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        ResetEngine();
    }

    /// <summary>
    /// Empties the engine and leaves the process as a fresh one has it: the client's data holders
    /// (PlayerCharacter, BagManager, GameStateManager) live as long as the process and stay subscribed
    /// to ClientService, so they let go first, while the GameDataManager that set them up still stands;
    /// and NetworkCore holds none of ClientNetworkService's handlers.
    /// </summary>
    protected static void ResetEngine()
    {
        if (UnityEngine.Object.FindObjectOfType<GameDataManager>())
        {
            // The scene is left first, as loading another would leave it, so its screens let go of
            // the holders while they stand.
            EngineHost.SceneBuilder = null;
            UnityEngine.SceneManagement.SceneManager.LoadScene("");
            EngineHost.Frame();
            PlayerCharacter.Instance.ClearInstance();
            GameStateManager.Instance.CleanInstance();
        }
        EngineHost.Reset();
        ForgetNetworkHandlers();
        ForgetClientHandlers();
        // The offline server lives as long as the process too: a story level a test leaves unfinished
        // stays started in it (and revives for free), which a fresh process's server has not.
        typeof(LocalServerService).GetField("storyLevelStarted", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(LocalServerService.Instance, false);
    }

    /// <summary>
    /// ClientService lives as long as the process: a screen that a test leaves on an entered panel
    /// stays subscribed to its replies, of which a fresh process's ClientService has none.
    /// </summary>
    private static void ForgetClientHandlers()
    {
        foreach (var field in typeof(ClientService).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(ClientService.Instance, null);
        }
    }

    /// <summary>
    /// NetworkCore's handler table lives as long as the process, and holds none of
    /// ClientNetworkService's handlers until LocalServer.Init adds them.
    /// </summary>
    protected static void ForgetNetworkHandlers()
    {
        var handlers = NetworkCore.Instance.Handlers;
        foreach (ClientNetworkServiceMsgType id in Enum.GetValues(typeof(ClientNetworkServiceMsgType)))
        {
            if (handlers.GetHandler((ushort)id) != null) handlers.UnregisterHandler((ushort)id);
        }
    }

    protected static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame();
    }

    /// <summary>
    /// Starts the game on to the main menu: a new player's first start shows the opening cartoon, which its skip leaves.
    /// </summary>
    protected static void StartGame()
    {
        Program.Start();
        RunFrames(10);
        var cartoon = UnityEngine.Object.FindObjectOfType<StartCartoonViewModel>();
        if (cartoon)
        {
            cartoon.SkipCommand.Execute();
            RunFrames(10);
        }
    }

    public void Dispose()
    {
        ResetEngine();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
