/*
 * Initializes the AssetBundle manager from either the local StreamingAssets folder or a versioned
 * CDN folder, and reports completion through the ITask Progress and IsDone properties. StartTask
 * launches the Initialize coroutine, which picks a source, awaits InitializeManager and then reads
 * the successFlag field that InitializeManager sets from whether a manifest was loaded. A failed
 * server attempt resets the manager and falls back once to the local folder. A failed local
 * attempt opens a message box whose Yes button quits the application. IsDone becomes true only on
 * success, so after a failure a caller waiting on it keeps waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using System.Linq;

public class CheckPatchTask : MonoBehaviour, ITask
{
    public string bundleUri;
    /// <summary>
    /// Patch version of this build; it must appear in the master config's patchVersions for the CDN
    /// to be tried, and it names the version folder, e.g. 100 gives "v100".
    /// </summary>
    public int currentPatchVersion = 100;
    public string messageBoxName;
    public bool enableDebug;
    /// <summary>
    /// Only OnAssetBundleSuccess changes these, so Progress jumps from 0 straight to 1 with no
    /// intermediate values.
    /// </summary>
    float progress;
    bool isDone;
    public float Progress
    {
        get
        {
            return progress;
        }
    }

    public bool IsDone
    {
        get
        {
            return isDone;
        }
    }

    /// <summary>
    /// Written by InitializeManager and read by Initialize; each run overwrites it, so it is
    /// checked right after each awaited call.
    /// </summary>
    bool successFlag;

    public void StartTask()
    {
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        AssetBundleManager.logMode = AssetBundleManager.LogMode.JustErrors;
        string localPath = string.Format("{0}/AssetBundles/", Application.streamingAssetsPath);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            localPath = string.Format("file://{0}", localPath);
        }

        var useLocal = false;
        var config = MasterServer.Instance.currentConfig;

        // Local bundles are used when offline, or when the patch server is disabled or does not
        // list this version; only the remaining case tries the CDN.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            useLocal = true;
        }
        else if (config.enablePatchServer && config.patchVersions.Contains(currentPatchVersion))
        {
            useLocal = false;
        }
        else
        {
            useLocal = true;
        }

        if (useLocal)
        {
            yield return StartCoroutine(InitializeManager(localPath));
        }
        else
        {
            // With bundleUri "bundles" and version 100 this gives "{cdnUrl}/bundles/v100/", ending
            // in a slash.
            string serverUrl = string.Format("{0}/{1}/v{2}/", MasterServer.Instance.cdnUrl, bundleUri, currentPatchVersion);
            yield return StartCoroutine(InitializeManager(serverUrl));
        }

        if (successFlag)
        {
            OnAssetBundleSuccess();
            yield break;
        }

        // When the local source itself failed there is nothing to fall back to, so the error
        // dialog is shown at once.
        if (useLocal)
        {
            OnLocalAssetBundleFailed();
            yield break;
        }

        if (enableDebug)
        {
            Debug.Log("Failed to download server AssetBundles, use local instead.");
        }

        AssetBundleManager.Reset();
        yield return StartCoroutine(InitializeManager(localPath));

        if (successFlag)
        {
            OnAssetBundleSuccess();
            yield break;
        }

        OnLocalAssetBundleFailed();
    }

    void OnLocalAssetBundleFailed()
    {
        if (enableDebug)
        {
            Debug.LogFormat("Failed to load local AssetBundle.");
        }

        // The dialog reports broken game resources, asks for a reinstall and offers a single
        // confirm button handled by OnMessageBox.
        var args = new MessageBoxManager.MessageBoxArgs();
        args.titleText = "数据错误";
        args.messageText = "游戏资源错误\n请重新安装游戏！";
        args.yesText = "确定";
        args.resultCallback = OnMessageBox;
        MessageBoxManager.Instance.Open(messageBoxName, args);
    }

    void OnAssetBundleSuccess()
    {
        if (enableDebug)
        {
            Debug.LogFormat("AssetBundle initialized.");
        }

        isDone = true;
        progress = 1.0f;
    }

    /// <summary>
    /// A Yes result quits the application; the box is closed by its name in every case.
    /// </summary>
    void OnMessageBox(MessageBoxResult result)
    {
        if (result == MessageBoxResult.Yes)
        {
            Application.Quit();
        }

        MessageBoxManager.Instance.Close(messageBoxName);
    }

    /// <summary>
    /// A null url switches the manager to its development server, otherwise the url becomes the
    /// bundle source; Initialize never passes null. Success is judged only by whether a manifest
    /// object exists afterwards, so a request that finishes without loading one counts as failure.
    /// </summary>
    IEnumerator InitializeManager(string url)
    {
        if (url == null)
        {
            if (enableDebug)
            {
                Debug.LogFormat("Initialize Manager with development mode.");
            }

            AssetBundleManager.SetDevelopmentAssetBundleServer();
        }
        else
        {
            if (enableDebug)
            {
                Debug.LogFormat("Initialize Manager. url={0}", url);
            }

            AssetBundleManager.SetSourceAssetBundleURL(url);
        }

        var request = AssetBundleManager.Initialize();
        // A null request is not awaited, and successFlag is still computed from the manifest.
        if (request != null)
        {
            yield return StartCoroutine(request);
        }

        successFlag = AssetBundleManager.AssetBundleManifestObject != null;
    }
}
