// Stand-in for the Java utility plug-in that AndroidUtility calls (its class name is AndroidUtility's
// JavaClassName): a clipboard kept in memory, answered through AndroidUtility's own NotifyCallback ->
// OnGetClipboard message, and the channel ID of a build with no store channel ("Test", as DummyUtility).
using System.Reflection;
using System.Runtime.CompilerServices;
using Gravity;
using Gravity.Platform;
using Gravity.Platform.Android;
using UnityEngine;

namespace Plugins
{
    internal class AndroidUtilityPlugin
    {
        private string clipboard = string.Empty;

        public AndroidUtilityPlugin GetInstance()
        {
            return this;
        }

        public void SetClipboard(string label, string text)
        {
            clipboard = text;
        }

        public void GetClipboard()
        {
            var message = new JavaMessage { method = "OnGetClipboard", args = clipboard };
            AndroidUtility.Instance.NotifyCallback(message.ToJson());
        }

        public string GetChannelID()
        {
            return "Test";
        }

        [ModuleInitializer]
        internal static void Register()
        {
            var className = (string)typeof(AndroidUtility).GetField("JavaClassName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            AndroidJavaClass.Register(className, new AndroidUtilityPlugin());
        }
    }
}
