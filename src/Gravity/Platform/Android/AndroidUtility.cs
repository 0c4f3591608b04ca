/*
 * Bridges ISystemUtility calls to a Java-side singleton on Android. Awake attaches the thread to
 * JNI, fetches the Java object through its static GetInstance and the current activity, and
 * registers the one reply handler. Requests go out through SendToJava, optionally posted to the UI
 * thread. Replies come back as JSON to NotifyCallback, which picks a handler by the message's
 * method name. The clipboard read is asynchronous: GetClipboard stores the callback and
 * OnGetClipboard later invokes it once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.Platform.Android
{
    public class AndroidUtility : MonoBehaviour, ISystemUtility
    {
        private AndroidJavaClass javaClass;
        private AndroidJavaObject javaObject;
        private AndroidJavaObject mainActivity;
        /// <summary>
        /// Defaults to true, so creation and unhandled replies are logged unless this is changed.
        /// </summary>
        private bool enableDebug = true;

        /// <summary>
        /// Holds only the latest GetClipboard callback, and is cleared after it fires once.
        /// </summary>
        private Action<string> getClipboardCallback;
        private Dictionary<string, Action<string>> messageHandlers;

        private const string JavaClassName = "com.welsato.dravoro.AndroidUtility";

        #region 单例

        private static AndroidUtility instance;
        public static AndroidUtility Instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed component as false, so a destroyed
                // instance is replaced here by a new GameObject.
                if (!instance)
                {
                    instance = CreateInstance();
                }

                return instance;
            }
        }

        private static AndroidUtility CreateInstance()
        {
            var gameObject = new GameObject("AndroidUtility");
            var provider = gameObject.AddComponent<AndroidUtility>();

            return provider;
        }

        #endregion

        void Awake()
        {
            if (enableDebug)
            {
                Debug.Log("Created AndroidUtility");
            }

            // Attaches the calling thread to the Java VM before the JNI lookups below.
            AndroidJNI.AttachCurrentThread();

            javaClass = new AndroidJavaClass(JavaClassName);
            javaObject = javaClass.CallStatic<AndroidJavaObject>("GetInstance");

            // The using block disposes the UnityPlayer class reference once currentActivity has
            // been read.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                mainActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            messageHandlers = new Dictionary<string, Action<string>>();
            messageHandlers.Add("OnGetClipboard", OnGetClipboard);

            // Keeps the bridge and its stored callback alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        private void SendToJava(string methodName, bool runOnUiThread, params object[] args)
        {
            try
            {
                // When posted to the UI thread, the Java call runs later inside the runnable. The
                // catch below therefore only sees failures in posting it, not exceptions thrown by
                // the Java method itself.
                if (runOnUiThread)
                {
                    mainActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        javaObject.Call(methodName, args);
                    }));
                }
                else
                {
                    javaObject.Call(methodName, args);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Expects JSON with method and args, and args is handed to the handler as a raw string.
        /// Unknown methods are dropped, with a warning only while enableDebug is set.
        /// </summary>
        public void NotifyCallback(string json)
        {
            var javaMessage = json.FromJson<JavaMessage>();
            Action<string> action;

            if (messageHandlers.TryGetValue(javaMessage.method, out action))
            {
                action(javaMessage.args);
            }
            else if (enableDebug)
            {
                Debug.LogWarningFormat("Unhandled message, method={0}, args={1}", javaMessage.method, javaMessage.args);
            }
        }

        private void OnGetClipboard(string text)
        {
            // A reply with no stored callback is ignored. Because the callback is cleared after
            // the call, a second reply to the same request is dropped.
            if (getClipboardCallback != null)
            {
                getClipboardCallback(text);
                getClipboardCallback = null;
            }
        }

        #region ISystemUtility

        public void SetClipboard(string text)
        {
            // Runs on the UI thread, and the Java method receives a fixed string argument ahead of
            // the text.
            SendToJava("SetClipboard", true, "ZMCYB", text);
        }

        /// <summary>
        /// Calling again before the reply arrives replaces the earlier callback, so only the latest
        /// caller is answered.
        /// </summary>
        public void GetClipboard(Action<string> callback)
        {
            getClipboardCallback = callback;
            SendToJava("GetClipboard", true);
        }

        /// <summary>
        /// Unlike the other calls, this one is synchronous on the caller's thread and returns the
        /// Java string directly.
        /// </summary>
        public string GetChannelID()
        {
            var id = javaObject.Call<string>("GetChannelID");
            return id;
        }
        #endregion
    }
}
