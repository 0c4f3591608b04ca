/*
 * Drives the loading screen. Start reads the target scene from GameDataManager.nextSceneName,
 * starts an asynchronous load with activation held back, picks a random tip text and tip picture,
 * and registers itself with BindingManager under "SceneLoader" for its bound properties. Update
 * turns the load's progress into Progress and ProgressPercent. Once loading reaches 0.9 it lets
 * the scene activate, unless sceneActivation is off, in which case ActivateScene must be called.
 * OnDestroy unregisters the binding source.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using Tanks.TankLerpToolkit;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using Gravity.DataBinding;
using Gravity.DravoRo;

/// <summary>
/// 场景加载器
/// </summary>
public class SceneLoader : BindableMonoBehaviour
{
    //private
    private AsyncOperation async = null;
    private bool almostDone;
    private float progress;
    private string tipsText;
    private int tipsPictureIndex ;
    private int progressPercent;
    //绑定属性
    public int ProgressPercent
    {
        get
        {
            return progressPercent;
        }
        set
        {
            SetProperty(ref progressPercent, value);
        }
    }

    public int tipsPictureCount = 4;
    public int TipsPictureIndex
    {
        get
        {
            return tipsPictureIndex;
        }

        set
        {
            SetProperty(ref tipsPictureIndex, value);
        }
    }

    public string TipsText
    {
        get
        {
            return tipsText;
        }

        set
        {
            SetProperty(ref tipsText, value);
        }
    }



    //进度值在0-1之间
    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            SetProperty(ref progress, value);
        }
    }
    public bool AlmostDone
    {
        get
        {
            return almostDone;
        }
    }

    public float offset = 0.1f;
    public bool sceneActivation = true;

    void Awake()
    {
        // Starts at 1 percent before any load exists. DoLoadScene sets it back to 0 through the
        // property once loading begins.
        progress = 0.01f;
        progressPercent = (int)(progress * 100);

        Time.timeScale = 1.0f;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    // Use this for initialization
    void Start()
    {
        GameDataManager gameData = GameDataManager.GetInstance();
        if (gameData && !string.IsNullOrEmpty(gameData.nextSceneName))
        {
            LoadScene(gameData.nextSceneName);
        }


        //读取随机加载提示
        Dictionary<int, SceneLoadTipsItemData> tipsItems = DataManager.Instance.Load<SceneLoadTipsItemContainer>("Client/SceneLoadTipsItemData").SceneLoadTipsItems;
        if (tipsItems.Count > 0)
        {
            int tipsIndex = UnityEngine.Random.Range(1, tipsItems.Count);
            TipsText = tipsItems[tipsIndex].tipsText;
        }

        //设置提示图片的随机数值
        TipsPictureIndex = UnityEngine.Random.Range(0, tipsPictureCount);

        //绑定
        BindingManager bindingManager = BindingManager.Instance;
        bindingManager.AddSource(this, "SceneLoader");
    }

    private void OnDestroy()
    {
        BindingManager bindingManager = BindingManager.Instance;
        bindingManager.RemoveSource(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (async == null)
            return;
        // Using the current Progress as the minimum keeps the bar from going backwards, and offset
        // shows it ahead of the real value. For example, async.progress 0.5 with offset 0.1 gives
        // 0.6, and the result is capped at 1.
        Progress = Mathf.Clamp(async.progress + offset, Progress, 1f);
        // While allowSceneActivation is false, Unity's AsyncOperation stops reporting progress at
        // 0.9 until activation is allowed, so reaching 0.9 means the data is loaded.
        almostDone = async.progress >= 0.9f;
        if (almostDone && sceneActivation)
        {
            async.allowSceneActivation = true;
            Progress = 1.0f;
        }
        if (async.isDone)
        {
            async = null;
        }

        // The cast truncates, so 0.999 shows as 99 and only a full 1.0 shows 100.
        ProgressPercent = (int)(progress * 100);
    }

    IEnumerator DoLoadScene(string sceneName)
    {
        Progress = 0;
        ProgressPercent = (int)(progress * 100);

        yield return new WaitForEndOfFrame();
        Application.backgroundLoadingPriority = ThreadPriority.High;

        async = SceneManager.LoadSceneAsync(sceneName);
        // Holds activation back so Update, or ActivateScene, decides when the new scene replaces
        // this one.
        async.allowSceneActivation = false;
        yield return async;
    }

    void LoadScene(string sceneName)
    {
        StartCoroutine(DoLoadScene(sceneName));
    }

    public void ActivateScene()
    {
        if(async == null)
        {
            UnityEngine.Debug.Log("Null async object");
            return;
        }
        async.allowSceneActivation = true;
    }
}
