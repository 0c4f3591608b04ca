// The master server's settings that the patch check reads: the bundle CDN's address (a setting: the
// environment variable GAME_CDN_URL, default this machine) and the patch server's config. With no master
// server to ask here, the config stays at its defaults: the patch server is off, so the check loads the
// bundles shipped with the game.
using System;
using System.Collections.Generic;

public class MasterServer
{
    private MasterServer()
    {
        cdnUrl = Environment.GetEnvironmentVariable("GAME_CDN_URL") ?? "http://localhost:8080";
        currentConfig = new Config();
    }

    public static MasterServer Instance { get { return Nested.instance; } }
    private class Nested
    {
        internal static readonly MasterServer instance = new MasterServer();
    }

    public string cdnUrl;
    public Config currentConfig;

    public class Config
    {
        public bool enablePatchServer;
        public List<int> patchVersions = new List<int>();
    }
}
