/*
 * A scene component that reports login and phone-number checks through two events, OauthComplete
 * and SilentVerifyMobileComplete. Login and VerifyPhoneNumber raise their event with true at once,
 * on the calling thread. OnOauthResult and OnSilentVerifyMobile parse a result JSON and raise the
 * matching event with true only when resultcode equals ResultSuccessCode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.Platform.Android
{
    public class UmcServiceProvider : MonoBehaviour
    {
        private AndroidJavaClass javaClass;
        private AndroidJavaObject javaObject;
        private AndroidJavaObject mainActivity;

        private bool enableDebug;
        private Dictionary<string, Action<string>> messageHandlers;

        #region 返回值常量

        // 成功
        public const string ResultSuccessCode = "000";

        #endregion

        #region 外部事件

        /// <summary>
        /// 授权登录返回事件
        /// </summary>
        internal event Action<bool> OauthComplete;

        /// <summary>
        /// 静默验证手机号返回事件
        /// </summary>
        internal event Action<bool> SilentVerifyMobileComplete;

        #endregion

        public const string JavaClassName = "com.welsato.dravoro.msy.UmcServiceProvider";

        private static UmcServiceProvider instance;
        /// <summary>
        /// Unlike the other providers, this one is never created on demand. It is the component set
        /// in Awake or found in the scene, and is null, with a log line, when none exists.
        /// </summary>
        public static UmcServiceProvider Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(UmcServiceProvider)) as UmcServiceProvider;

                    if (!instance)
                    {
                        Debug.Log("Can not find UmcServiceProvider instance");
                    }
                }

                return instance;
            }
        }

        void Awake()
        {
            // Registers this component as the instance as soon as it wakes, replacing any earlier
            // one.
            instance = this;
        }

        void OnDestroy()
        {
            // Clears the static reference so that Instance searches the scene again afterwards.
            instance = null;
        }

        private void RegisterHandlers()
        {
            messageHandlers.Add("OnOauthResult", OnOauthResult);
            messageHandlers.Add("OnSilentVerifyMobile", OnSilentVerifyMobile);
        }

        public void Login()
        {
            // Raises success immediately without contacting Java.
            OauthComplete(true);
        }

        public void VerifyPhoneNumber(string mobileNumber)
        {
            // mobileNumber is not used, and success is raised immediately.
            SilentVerifyMobileComplete(true);
        }

        private void OnOauthResult(string json)
        {
            if (enableDebug)
            {
                Debug.Log(json);
            }

            // For example, a resultcode of "000" raises OauthComplete(true), while any other code,
            // including null, raises false.
            var result = JsonExtension.FromJson<UMCLoginResult>(json);

            if (OauthComplete != null)
            {
                OauthComplete(result.resultcode == ResultSuccessCode);
            }
        }

        private void OnSilentVerifyMobile(string json)
        {
            if (enableDebug)
            {
                Debug.Log(json);
            }

            // Only resultcode decides the outcome; isLocalMobile and the other fields are not
            // checked here.
            var result = JsonExtension.FromJson<VerifyMobileResult>(json);

            if (SilentVerifyMobileComplete != null)
            {
                SilentVerifyMobileComplete(result.resultcode == ResultSuccessCode);
            }
        }

        protected void SendToJava(string methodName, params object[] args)
        {
        }

        protected void NotifyCallback(string json)
        {
        }
    }

    public class UMCLoginResult
    {
        /// <summary>
        /// Only resultcode is read in this file; the remaining fields are carried as deserialized
        /// strings.
        /// </summary>
        public string resultcode;
        public string resultdesc;
        public string authtype;
        public string uniqueid;
        public string passId;
        public string expiresIn;
        public string accessToken;
    }

    public class VerifyMobileResult
    {
        /// <summary>
        /// 结果码
        /// </summary>
        public string resultcode;

        /// <summary>
        /// 结果描述
        /// </summary>
        public string desc;

        /// <summary>
        /// 随机数，如果原程序中有此类参数需求则回传，否则忽略
        /// </summary>
        public string rnd;

        /// <summary>
        /// 是否本机号码 (只有在resultcode == ResultSuccessCode时才有意义)
        /// </summary>
        public bool isLocalMobile;
    }
}
