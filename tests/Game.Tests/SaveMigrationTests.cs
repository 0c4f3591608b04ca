/*
 * Checks GameSaveManager.UpdateSave's migration order with fake saves that log every call. The
 * save's own version is loaded, then each later version in list order updates from the one before,
 * and the last is set up. An unknown version or a failed step makes it return false.
 */
using System.Collections.Generic;
using System.Reflection;
using Gravity.DravoRo;
using Xunit;

public class SaveMigrationTests
{
    /// <summary>
    /// Fake save whose calls append to a shared log; works sets what Update returns, so one step
    /// can be made to fail.
    /// </summary>
    private class Version : IGameSave
    {
        private readonly List<string> log;
        private readonly bool works;

        public Version(string name, List<string> log, bool works = true)
        {
            VersionString = name;
            this.log = log;
            this.works = works;
        }

        public string VersionString { get; private set; }
        public void Load() { log.Add("load " + VersionString); }
        public bool Update(IGameSave last) { log.Add(last.VersionString + "->" + VersionString); return works; }
        public void Setup() { log.Add("setup " + VersionString); }
    }

    private static GameSaveManager Manager(params IGameSave[] versions)
    {
        var manager = new GameSaveManager();
        // The versions go straight into the private versionList by reflection, in the given order.
        // If that field is renamed, GetField returns null and the call throws.
        var list = (List<IGameSave>)typeof(GameSaveManager).GetField("versionList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        list.AddRange(versions);
        return manager;
    }

    [Fact]
    public void OldSaveRunsForwardThroughEachLaterVersion()
    {
        var log = new List<string>();
        var manager = Manager(new Version("1", log), new Version("2", log), new Version("3", log));
        Assert.True(manager.UpdateSave("1"));
        // The trace for "1" against versions 1, 2 and 3: load 1, update 1 to 2, update 2 to 3,
        // then set up 3.
        Assert.Equal(new[] { "load 1", "1->2", "2->3", "setup 3" }, log);
    }

    [Fact]
    public void NewestSaveOnlySetsUp()
    {
        var log = new List<string>();
        var manager = Manager(new Version("1", log), new Version("2", log));
        // A save already at the last version needs no update step.
        Assert.True(manager.UpdateSave("2"));
        Assert.Equal(new[] { "load 2", "setup 2" }, log);
    }

    [Fact]
    public void UnknownVersionOrFailedStepFails()
    {
        var log = new List<string>();
        var manager = Manager(new Version("1", log), new Version("2", log, works: false), new Version("3", log));
        // "0" matches no version, so nothing is loaded or logged.
        Assert.False(manager.UpdateSave("0"));
        Assert.Empty(log);
        // The step from 1 to 2 returns false, so UpdateSave stops there, with no 2->3 step and no
        // Setup.
        Assert.False(manager.UpdateSave("1"));
        Assert.Equal(new[] { "load 1", "1->2" }, log);
    }
}
