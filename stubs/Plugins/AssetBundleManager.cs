// Stand-in for the asset-bundle manager that CheckPatchTask drives (the engine's sample code, not here):
// it takes a source URL (a folder or an http(s) address), and Initialize looks for the manifest bundle of
// this platform there. No bundle is read: a manifest that is found gives a manifest object, one that is
// not leaves AssetBundleManifestObject null, which CheckPatchTask reports through its message box.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager
    {
        public enum LogMode
        {
            All,
            JustErrors,
        }

        private const string PlatformName = "Android";
        private static string baseDownloadingURL;

        public static LogMode logMode = LogMode.All;

        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        public static void SetSourceAssetBundleURL(string url)
        {
            baseDownloadingURL = url + PlatformName + "/";
        }

        public static void SetDevelopmentAssetBundleServer()
        {
            SetSourceAssetBundleURL(Path.Combine(Application.streamingAssetsPath, "AssetBundles") + "/");
        }

        public static void Reset()
        {
            baseDownloadingURL = null;
            AssetBundleManifestObject = null;
        }

        public static IEnumerator Initialize()
        {
            if (baseDownloadingURL == null) return null;
            return LoadManifest(baseDownloadingURL + PlatformName);
        }

        private static IEnumerator LoadManifest(string url)
        {
            bool found;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task<bool> request = Exists(url);
                while (!request.IsCompleted) yield return null;
                found = request.Result;
            }
            else
            {
                found = File.Exists(url.StartsWith("file://") ? url.Substring("file://".Length) : url);
            }
            if (found) AssetBundleManifestObject = new AssetBundleManifest();
            else if (logMode == LogMode.All || logMode == LogMode.JustErrors) Debug.LogError("No asset bundle manifest at " + url);
        }

        private static async Task<bool> Exists(string url)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var response = await client.GetAsync(url))
                    return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
