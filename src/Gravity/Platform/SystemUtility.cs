/*
 * A facade over the platform clipboard and channel ID, plus a version code computed from
 * Application.version. The singleton is built lazily by the nested class's static initializer on
 * first access to Instance. Its constructor binds to AndroidUtility.Instance. enableDebug has no
 * initializer, so the logging branches are off by default.
 */
using System;
using UnityEngine;

using Gravity.Platform.Android;

namespace Gravity.Platform
{
    // 系统环境相关的接口
    public class SystemUtility
    {
        private SystemUtility()
        {
            // Runs on the first access of Instance. Because it may create a GameObject, that first
            // access belongs on Unity's main thread.
            systemUtility = AndroidUtility.Instance;
        }

        #region 单例

        private class Nested
        {
            internal static readonly SystemUtility instance = new SystemUtility();
        }

        public static SystemUtility Instance
        {
            get
            {
                return Nested.instance;
            }
        }
        #endregion

        private bool enableDebug;
        private ISystemUtility systemUtility;

        //设置粘贴板内容
        public void SetClipboard(string text)
        {
            if (enableDebug)
            {
                Debug.LogFormat("SetClipboard, text={0}", text);
            }

            systemUtility.SetClipboard(text);
        }

        // 获取粘贴板内容
        public void GetClipboard(Action<string> callback)
        {
            if (enableDebug)
            {
                Debug.LogFormat("GetClipboard, callback={0}", callback);
            }

            systemUtility.GetClipboard(callback);
        }

        // 获取渠道ID
        public string GetChannelID()
        {
            var id = systemUtility.GetChannelID();

            if (enableDebug)
            {
                Debug.LogFormat("GetChannelID: {0}", id);
            }

            return id;
        }

        public int GetVersionCode()
        {
            var version = UnityEngine.Application.version;

            if (string.IsNullOrEmpty(version))
            {
                return 0;
            }

            // Expects exactly major.minor.rev, and any other shape returns 0. A non-numeric part
            // makes int.Parse throw a FormatException.
            var split = version.Split('.');
            if (split.Length != 3)
            {
                return 0;
            }

            var major = int.Parse(split[0]);
            var minor = int.Parse(split[1]);
            var rev = int.Parse(split[2]);

            // For example, "1.2.3" gives 1*10000 + 2*100 + 3 = 10203. Minor and rev keep distinct
            // codes only while each is below 100.
            var versionCode = major * 10000 + minor * 100 + rev;

            return versionCode;
        }
    }
}
