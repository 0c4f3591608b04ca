// Engine stand-in: Screen and SystemInfo of a portrait phone-sized player.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 (height 1280), where Unity reports the actual screen size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return System.Environment.MachineName; }
        }
    }
}
