// Stand-in for the Android player's Java class com.unity3d.player.UnityPlayer, which is not here: its
// currentActivity runs what the plug-ins hand to runOnUiThread, at once.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Plugins
{
    internal class UnityPlayer
    {
        public readonly Activity currentActivity = new Activity();

        internal class Activity
        {
            public void runOnUiThread(AndroidJavaRunnable runnable)
            {
                runnable();
            }
        }

        [ModuleInitializer]
        internal static void Register()
        {
            AndroidJavaClass.Register("com.unity3d.player.UnityPlayer", new UnityPlayer());
        }
    }
}
