/*
 * Plays a two-stage intro cutscene with a character model loaded from Resources, then hands the
 * view back to the main camera. Start hides the UI, input and skill updates, builds the character
 * under firstModelPoint and waits for GameInitialized or the sensor trigger to call
 * PlayFirstAnimation. LateUpdate counts the shared timer down through the first stage and an
 * optional second stage. ExitAnimation then restores the player and starts a cross-fade that
 * RunnerCamera's OnCameraUpdated advances until the main camera takes over and this object
 * destroys itself. Animation event handlers forward string messages as Animator triggers or effect
 * names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 开场动画控制器
/// </summary>
public class SequenceAnimatorController : MonoBehaviour
{
    public enum PlayAnimationState
    {
        None,
        First,
        Second,
    }

    private const string CharacterPrefabPath = "IntroPrefabs/";

    public GameObject mainCamera;

    public string characterName;
    public Transform modelPoint;
    public Transform firstModelPoint;
    public GameObject introCamera;
    public GameObject firstIntroCamera;
    public Animator firstAnimator;
    public Animator secondAnimator;
    public float maxDuration;
    //第一段可播放动画的总时长，达到时间后开始第二段
    public float firstAnimationDuration;
    public bool playOnStart;

    public SensorController sensor;
    public Animator leftEnemy;
    public Animator rightEnemy;
    public Animator[] cars;
    public Animator lateCar;

    public GameObject[] enableTargets;
    public GameObject[] disableTargets;
    public GameObject gameGUI;
    public ParticleSystem[] fxs;

    public bool enableDebug;

    private GameObject currentCharacter;
    private GameObject currentCharacterPrefab;
    private Animator characterAnimator;
    /// <summary>
    /// Defaults to 1 and is replaced by the current weapon's star level when external data is in
    /// use. It is passed to the character's CharacteristicsController.
    /// </summary>
    private int characteristicLevel = 1;        //任务角色特性等级

    /// <summary>
    /// Counts down during the intro stages and counts up during the camera cross-fade.
    /// ExitAnimation resets it to 0 between the two uses.
    /// </summary>
    private float timer;
    private bool animationPlaying;

    public float mainCameraFov = 60;
    public float cameraCrossFadeDuration = 1;
    private bool enableCameraCrossFade;
    private Transform introCameraParent;

    private PlayAnimationState playAnimationState;
    private Dictionary<string, ParticleSystem> fxDictionary;

    private Vector3 crossFadePosition;
    private Quaternion crossFadeRotation;
    private float crossFadeFov;

    private EventSystem eventSystem;
    void Start()
    {
        // Taken from the player's customization first. The bag data below can override it before
        // the model is built.
        characterName = PlayerController.Instance.customization.currentName;
        if (mainCamera == null)
        {
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        }

        if (eventSystem == null)
        {
            eventSystem = FindObjectOfType<EventSystem>();
        }

        GameGUIInstance ggInstance = GameGUIInstance.Instance;
        if(gameGUI == null && ggInstance != null)
        {
            gameGUI = ggInstance.uiCamera.gameObject;
            // The target list is taken from GameGUIInstance only when no UI camera was assigned,
            // and it then replaces any inspector list.
            enableTargets = ggInstance.startIntroEnabeTargets;
        }

        // The UI and the event system stay off until the first camera cross-fade frame, so the UI
        // gets no input during the intro.
        gameGUI.SetActive(false);
        eventSystem.gameObject.SetActive(false);

        //背包系统－－角色选择界面换装
        if (GameData.Instance && GameData.Instance.UseExternalData)
        {
            characterName = BagManager.Instance.CurrentCharacterItem.AssetName;
            characteristicLevel = BagManager.Instance.CurrentWeaponItem.StarLevel;
        }

        // Must run after characterName and characteristicLevel are final, since it builds the
        // model from them.
        ChangeCharacterModel();
        if (playOnStart)
        {
            // With playOnStart the intro starts when the level state machine raises
            // GameInitialized. Otherwise it starts when something enters the sensor, and the
            // collider argument is ignored.
            LevelStateMachine.GetInstance().GameInitialized += PlayFirstAnimation;
        }
        else
        {
            sensor.TriggerEnter += TriggerEnter;
        }

        introCameraParent = introCamera.transform.parent;
        //同步信息
        if (RunnerCamera.Instance)
        {
            RunnerCamera.Instance.OnCameraUpdated += UpdateCameraCrossFade;
        }
        // Both subscriptions are removed in OnDestroy. They only act once ExitAnimation sets
        // enableCameraCrossFade.
        PlayerController.Instance.OnPositionUpdate += UpdateModelCrossFade;

        //初始化特效
        fxDictionary = new Dictionary<string, ParticleSystem>();
        foreach (var item in fxs)
        {
            // Keyed by GameObject name, which OnPlayFxEvent receives as its message. Two effects
            // with the same name make Add throw.
            fxDictionary.Add(item.name, item);
        }

        // Input and skill updates stay off until ExitAnimation, and on a boss level input stays
        // off there too.
        GameInput.Instance.EnableInput = false;
        PlayerController.Instance.skillManager.StartUpdateSkill = false;
    }

    void LateUpdate()
    {
        UpdateAnimationTime();
    }

    void UpdateAnimationTime()
    {
        if (!animationPlaying)
            return;

        timer -= Time.deltaTime;
        // For example, firstAnimationDuration 3 and maxDuration 5 give a 3 second first stage and
        // a 5 second second stage before ExitAnimation. Without a secondAnimator the intro ends
        // after the first stage.
        if(timer < 0)
        {
            if(playAnimationState == PlayAnimationState.First && secondAnimator != null)
            {
                timer = maxDuration;
                playAnimationState = PlayAnimationState.Second;
                PlaySecondAnimation();
            }
            else
            {
                timer = maxDuration;
                animationPlaying = false;
                ExitAnimation();
            }
        }

        // Each frame the player object is pinned to the active stage's model point so it follows
        // the cutscene.
        if (playAnimationState == PlayAnimationState.Second)
        {
            PlayerController.Instance.transform.position = modelPoint.position;
        }
        else if(playAnimationState == PlayAnimationState.First)
        {
            PlayerController.Instance.transform.position = firstModelPoint.position;
        }
    }

    void TriggerEnter(Collider obj)
    {
        PlayFirstAnimation();
    }

    /// <summary>
    /// 播放第二段镜头动画
    /// </summary>
    public void PlaySecondAnimation()
    {
        secondAnimator.gameObject.SetActive(true);
        mainCamera.SetActive(false);
        introCamera.SetActive(true);
        firstIntroCamera.SetActive(false);
        modelPoint.gameObject.SetActive(true);

        //设置角色挂点
        currentCharacter.transform.SetParent(modelPoint);
        currentCharacter.transform.localPosition = Vector3.zero;
        currentCharacter.transform.localScale = Vector3.one;
        currentCharacter.transform.localRotation = Quaternion.identity;

        secondAnimator.Play("Intro", 0);
        firstAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放第一段镜头动画
    /// </summary>
    public void PlayFirstAnimation()
    {
        mainCamera.SetActive(false);
        introCamera.SetActive(false);
        firstIntroCamera.SetActive(true);
        firstModelPoint.gameObject.SetActive(true);

        //最后一张图中发出开始播放场景内动画动作的信号
        PlayerController.Instance.OnSignal(IntroMessage.GameStartIntroStart);

        //初始化动画时间
        timer = firstAnimationDuration;
        animationPlaying = true;

        // ExitAnimation sets enableTargets inactive and disableTargets active again, so these
        // objects are only switched for the intro.
        foreach (var item in enableTargets)
        {
            item.SetActive(true);
        }

        foreach (var item in disableTargets)
        {
            item.SetActive(false);
        }

        //隐藏游戏UI
        gameGUI.SetActive(false);

        playAnimationState = PlayAnimationState.First;
        firstAnimator.Play("Intro", 0);
        if(secondAnimator)
        {
            secondAnimator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 动画播放完毕，退出开场
    /// </summary>
    void ExitAnimation()
    {
        PlayerController.Instance.OnSignal(IntroMessage.GameStartIntroEnd);

        //重设玩家位置
        LaneLocomotion locomotion = PlayerController.Instance.locomotion;
        PlayerController.Instance.transform.position = modelPoint.transform.position;
        // Both the transform and the lane locomotion are moved to modelPoint, so the player
        // resumes on its current spline from where the cutscene left it.
        locomotion.SetPosition(locomotion.CurrentSpline, modelPoint.transform.position);


        animationPlaying = false;

        foreach (var item in enableTargets)
        {
            item.SetActive(false);
        }

        foreach (var item in disableTargets)
        {
            item.SetActive(true);
        }

        if (playOnStart)
        {
            LevelStateMachine.GetInstance().isIntroEnd = true;
        }

        enableCameraCrossFade = true;
        timer = 0;
        // Snapshot of the intro camera's pose and field of view. The cross-fade blends from these
        // toward the main camera and restores them at the end.
        crossFadePosition = introCamera.transform.position;
        crossFadeRotation = introCamera.transform.rotation;
        Camera introCam = introCamera.GetComponent<Camera>();
        crossFadeFov = introCam.fieldOfView;

        LevelManager levelManager = LevelManager.Instance;
        if (levelManager && levelManager.levelType == LevelType.BossLevel)
        {
            GameInput.Instance.EnableInput = false;
            if(GameGUIInstance.Instance)
            {
                GameGUIInstance.Instance.SetEnableBattleTargets(false);
            }
        }
        else
        {
            GameInput.Instance.EnableInput = true;
        }

        //激活地图
        MiniMapController mapController = MiniMapController.Instance;
        if (mapController && playOnStart)
        {
            mapController.InitHintPointsDistance();
        }

        firstAnimator.enabled = false;

        PlayerController.Instance.skillManager.StartUpdateSkill = true;
    }

    /// <summary>
    /// 过渡模型
    /// </summary>
    public void UpdateModelCrossFade()
    {
        if (!enableCameraCrossFade)
            return;

        float t = timer / cameraCrossFadeDuration;
        // While the cross-fade runs, the model anchor follows the player's position on each
        // position update.
        modelPoint.position = PlayerController.Instance.transform.position;
    }

    /// <summary>
    /// 同步主摄像机
    /// </summary>
    public void UpdateCameraCrossFade()
    {
        if (!enableCameraCrossFade)
            return;

        if(!gameGUI.activeInHierarchy)
        {
            gameGUI.SetActive(true);
        }
        eventSystem.gameObject.SetActive(true);

        // Unscaled time keeps the blend running at real speed whatever Time.timeScale is. With
        // cameraCrossFadeDuration 1, for example, 0.25 seconds in gives t 0.25, a quarter of the
        // way to the main camera's current pose and mainCameraFov.
        timer += Time.unscaledDeltaTime;
        float t = timer / cameraCrossFadeDuration;
        introCamera.transform.rotation = Quaternion.Slerp(crossFadeRotation, mainCamera.transform.rotation, t);
        // Vector3.Slerp treats the positions as vectors from the world origin and interpolates
        // their direction and length, rather than moving along a straight line. A t above 1 is
        // clamped.
        introCamera.transform.position = Vector3.Slerp(crossFadePosition, mainCamera.transform.position, t);
        Camera introCam = introCamera.GetComponent<Camera>();
        introCam.fieldOfView = Mathf.Lerp(crossFadeFov, mainCameraFov, t);

        if(timer > cameraCrossFadeDuration)
        {
            timer = 0;
            mainCamera.SetActive(true);
            introCamera.SetActive(false);
            introCamera.transform.parent = introCameraParent;
            introCameraParent.transform.position = crossFadePosition;
            introCameraParent.transform.rotation = crossFadeRotation;
            introCam.fieldOfView = crossFadeFov;
            enableCameraCrossFade = false;
            modelPoint.gameObject.SetActive(false);

            // The player's own model is shown again now that the cutscene model point is hidden.
            PlayerController.Instance.EnableModel();

            enableCameraCrossFade = false;

            //卸载资源
            List<UnityEngine.Object> delObjects = new List<UnityEngine.Object>();
            // GetComponentInChildren also checks this object itself. The animator and its current
            // layer 0 clips are collected before the object goes away.
            var animator = GetComponentInChildren<Animator>();
            AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo(0);
            delObjects.Add(animator);
            foreach (var info in clipInfos)
            {
                delObjects.Add(info.clip);
            }

            // Destroy takes effect at the end of the frame, so the next line still runs. OnDestroy
            // then drops the event subscriptions.
            Destroy(gameObject);

            LevelStateMachine.GetInstance().StartUnloadAssets(delObjects);

        }
    }

    void OnDestroy()
    {
        if (RunnerCamera.Instance)
        {
            RunnerCamera.Instance.OnCameraUpdated -= UpdateCameraCrossFade;
        }
        if(PlayerController.Instance)
        {
            PlayerController.Instance.OnPositionUpdate -= UpdateModelCrossFade;
        }
    }

    void OnCharacterAnimationEvent(string message)
    {
        if (characterAnimator == null)
            return;

        // The message is the trigger name. It is ignored until a character model has been built.
        characterAnimator.SetTrigger(message);
    }

    /// <summary>
    /// 左边车
    /// </summary>
    /// <param name="message"></param>
    void OnLeftEnemyAnimationEvent(string message)
    {
        leftEnemy.SetTrigger(message);
    }

    /// <summary>
    /// 右边车
    /// </summary>
    /// <param name="message"></param>
    void OnRightEnemyAnimationEvent(string message)
    {
        rightEnemy.SetTrigger(message);
    }

    /// <summary>
    /// 追尾车
    /// </summary>
    /// <param name="message"></param>
    void OnLateCarAnimationEvent(string message)
    {
        lateCar.SetTrigger(message);
    }

    /// <summary>
    /// 播放特效
    /// </summary>
    /// <param name="message"></param>
    void OnPlayFxEvent(string message)
    {
        ParticleSystem fx = null;
        // The message must match an effect's GameObject name, and unknown names are ignored.
        if(!fxDictionary.TryGetValue(message, out fx))
        {
            return;
        }

        ParticleSystemPlayHelper.PlayFx(fx, true);
    }

    void OnCarAniamtionEvent(string message)
    {
        foreach (var item in cars)
        {
            item.SetTrigger(message);
        }
    }

    void ChangeCharacterModel()
    {
        // Does nothing on an empty name or a missing prefab, so any previous model stays. The
        // missing-prefab error is logged only when enableDebug is set.
        if (string.IsNullOrEmpty(characterName))
            return;

        GameObject characterPrefab = GetCharaterPrefab(characterName);
        if (characterPrefab == null)
        {
            if (enableDebug)
            {
                UnityEngine.Debug.LogErrorFormat("Can't find weapon prefab {0}", characterName);
            }
            return;
        }

        if (currentCharacter != null)
        {
            Destroy(currentCharacter);
            currentCharacter = null;
        }

        currentCharacterPrefab = characterPrefab;
        //初始位置
        GameObject instance = Instantiate(characterPrefab);
        // Starts on the first stage's anchor. PlaySecondAnimation later moves it to modelPoint.
        instance.transform.SetParent(firstModelPoint);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        instance.transform.localRotation = Quaternion.identity;
        characterAnimator = instance.GetComponent<Animator>();
        this.currentCharacter = instance;

        CharacteristicsController characteristics = currentCharacter.GetComponent<CharacteristicsController>();
        if(characteristics)
        {
            characteristics.SetEnableCharacteristics(characteristicLevel);
        }
    }

    private GameObject GetCharaterPrefab(string name)
    {
        // Loads from a Resources path such as "IntroPrefabs/Hero" for the name Hero, and returns
        // null if nothing is there.
        GameObject characterPrefab = Resources.Load<GameObject>(string.Format("{0}{1}", CharacterPrefabPath, name));
        return characterPrefab;
    }
}
