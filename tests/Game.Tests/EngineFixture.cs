// Every test runs on the one engine stand-in, whose state is static: the tests run one at a time, each
// from an empty engine and an empty save folder.
using System;
using System.IO;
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
        EngineHost.Reset();
    }

    protected static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
