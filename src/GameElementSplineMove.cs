/*
 * Sends collected items, gold coins and trail effects flying along curved paths to HUD targets,
 * and runs a tutorial item hint. A coin explosion shows a pooled wreck whose completion adds to a
 * pending coin count; Update then spawns one pooled coin per interval at the player, flies it to
 * the gold counter and credits one gold on arrival. Energy, pet and enemy-kill trails come from a
 * capped queue of preinstantiated objects and return to it on arrival. Each flight is a
 * SplineMoveItem set up with a curve from xAxisCurve, whose MoveOver callback recycles the object.
 * A static Instance is found lazily and cleared on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gravity.DravoRo;
using UnityEngine.UI;

public class GameElementSplineMove : MonoBehaviour
{
    /// <summary>
    /// Cap on flights started through OnCollectItem, compared against currentSplineMoveItemCount.
    /// </summary>
    const int maxSplineMoveCount = 5;

    [Header("原始缩放比")]
    public Vector3 startScale = Vector3.one;
    [Header("目标缩放比")]
    public Vector3 targetScale = new Vector3(0.2f, 0.2f, 0.2f);

    public float lerpTime;
    [Header("金币轴曲线")]
    public AnimationCurve[] xAxisCurve;
    [Header("金币预制件")]
    public GameObject goldModel;
    [Header("完美爆破范围爆金币数量")]
    public int explodeCoinNumber = 5;
    [Header("大范围爆破爆金币数量")]
    public int bigExplodeCoinNumber = 10;
    [Header("生成间隔")]
    public float instantiateModelSpan = 0.1f;
    [Header("屏幕中心的偏移")]
    public Vector3 screenPositionOffset = new Vector3(0, -4.24f, 4.59f);
    [Header("金币爆炸完美模型")]
    public GameObject perfectCoinWreck;
    [Header("金币爆炸大范围破坏模型")]
    public GameObject bigCoinWreck;

    [Header("拖尾预制件")]
    public GameObject trailFxPrefab;
    [Header("拖尾摄像机")]
    public Camera trailCamera;
    [Header("主摄像机")]
    public Camera mainCamera;
    [Header("特效父节点")]
    public Transform fxParent;
    [Header("最大拖尾特效数量")]
    public int maxTrailFxNumber = 10;

    internal Transform targetScore;
    internal Transform targetGold;

    /// <summary>
    /// Incremented by each flight that OnCollectItem starts.
    /// </summary>
    internal int currentSplineMoveItemCount;

    /// <summary>
    /// Set by the latest StartInstantiateModel call and used for every coin still pending.
    /// </summary>
    internal bool ignoreTimeScale;

    /// <summary>
    /// Trails handed out by GetTrailFx and not yet recycled.
    /// </summary>
    int currentActivedTrailFx;

    /// <summary>
    /// Coins still to be spawned by Update.
    /// </summary>
    int currentPendingNumber;

    float timer;

    /// <summary>
    /// Coins currently in flight, which ForceDestroyAliveGold settles.
    /// </summary>
    List<GameObject> aliveGoldModelList;

    /// <summary>
    /// Idle trail objects, filled in Start and by RecycleTrail.
    /// </summary>
    Queue<GameObject> aliveTrailList;

    static GameElementSplineMove instance;
    public static GameElementSplineMove Instance
    {
        get {

            if (!instance)
            {
                instance = FindObjectOfType<GameElementSplineMove>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    private void OnDisable()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // HUD targets are read once here; CanFlying reports whether both were found.
        if (GameGUIInstance.Instance)
        {
            targetScore = GameGUIInstance.Instance.scoreTarget;
            targetGold = GameGUIInstance.Instance.goldTarget;
        }

        // Falls back to the object tagged MainCamera when no camera is assigned.
        if (!mainCamera)
        {
            GameObject camObj = GameObject.FindGameObjectWithTag("MainCamera");
            if (camObj != null)
            {
                mainCamera = camObj.GetComponent<Camera>();
            }
        }

        aliveGoldModelList = new List<GameObject>();

        aliveTrailList = new Queue<GameObject>();
        // Pre-fills maxTrailFxNumber inactive trails under this object; with no prefab the loop
        // does not run.
        for (int i = 0; trailFxPrefab && i < maxTrailFxNumber; ++i)
        {
            GameObject obj = (GameObject)Instantiate(trailFxPrefab);
            obj.transform.parent = transform;
            obj.SetActive(false);
            aliveTrailList.Enqueue(obj);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (currentPendingNumber > 0)
        {
            // Unscaled time keeps coins spawning while the game is paused at time scale 0.
            timer += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

            if (timer > instantiateModelSpan)
            {
                CreateGoldModel();

                currentPendingNumber--;

                // Resetting to zero drops the overshoot, so each gap is at least
                // instantiateModelSpan. Example: with span 0.1 and 0.03 s frames, the timer
                // reaches 0.12 on the fourth frame, so five pending coins take about 0.6 s.
                timer = 0.0f;
            }
        }
    }

    /// <summary>
    /// Queues coins on the Instance singleton rather than on this component, and does nothing when
    /// no instance exists.
    /// </summary>
    void ApplyelementFly(int number, bool ignoreTimeScale = false)
    {
        if (Instance)
        {
            Instance.StartInstantiateModel(number, ignoreTimeScale);
        }
    }

    GameObject CreateGoldModel()
    {
        ObjectPool pool = GameElementController.Instance.pool;

        // Coins start at the player's position plus the character controller's center, added
        // without rotation or scale.
        Vector3 offset = PlayerController.Instance.transform.position + PlayerController.Instance.characterController.center;

        // The coin prefab is registered in the pool on first use, with bigExplodeCoinNumber passed
        // as its sizes.
        if (!pool.CheckPrefabInPool(goldModel))
        {
            pool.RegisterPrefab(goldModel, bigExplodeCoinNumber, false, bigExplodeCoinNumber);
        }
       
        GameObject model = pool.GetFreeObject(goldModel);
        // When the pool gives no object, this pending coin is dropped and no gold is credited.
        if (model == null)
        {
            return null;
        }
        model.SetActive(true);
        // Moved to the scene root before it is positioned.
        model.transform.SetParent(null);
        aliveGoldModelList.Add(model);
        model.transform.position = offset;
        model.transform.rotation = Quaternion.identity;

        // Without a GUI instance the coin flies toward the world origin.
        Vector3 target = GameGUIInstance.Instance ? GameGUIInstance.Instance.goldTarget.position : Vector3.zero;

        // The callback runs on arrival, or at once when OnCollectItem is at its cap; either way
        // the coin returns to the pool and one gold is credited.
        OnCollectItem(model.transform, ()=> {
            aliveGoldModelList.Remove(model);

            ObjectPool pool1 = GameElementController.Instance.pool;
            pool1.SetFreeObject(model);

            if (GameData.Instance)
            {
                GameData.Instance.GoldNumber += GameData.CalculateFloatGold(1);
            }
        }, target);

        return model;
    }

    public bool CanFlying()
    {
        return targetGold && targetScore;
    }

    public void ApplyBigCoinExplode(Vector3 wreckOffset, Transform target, bool ignoreTimeScale = false)
    {
        ObjectPool pool = GameElementController.Instance.pool;

        if (!pool.CheckPrefabInPool(bigCoinWreck))
        {
            pool.RegisterPrefab(bigCoinWreck, 1, true, 0);
        }
        GameObject wreck = pool.GetFreeObject(bigCoinWreck);
        if (wreck == null)
        {
            return;
        }
        wreck.SetActive(true);
        wreck.transform.SetParent(null);
        // The wreck sits at this object's position plus wreckOffset; the offset and track target
        // also go to the WreckController.
        wreck.transform.position = transform.position + wreckOffset;
        wreck.transform.localRotation = Quaternion.identity;
        wreck.transform.localScale = Vector3.one;
        WreckController wc = wreck.GetComponent<WreckController>();
        // Coins are queued only through WreckOver, so a wreck without a WreckController appears
        // but yields no coins.
        if (wc)
        {
            wc.WreckOver = () =>
            {
                ApplyelementFly(bigExplodeCoinNumber, ignoreTimeScale);
            };
            wc.offsetToTarget = wreckOffset;
            wc.targetTrack = target;
            wc.ignoreTimeScale = ignoreTimeScale;
            wc.Init();
        }
    }

    public void ApplyCoinExplode(Vector3 wreckOffset, Transform target, bool ignoreTimeScale = false, bool moveToTrackTarget = false)
    {
        ObjectPool pool = GameElementController.Instance.pool;

        if (!pool.CheckPrefabInPool(perfectCoinWreck))
        {
            pool.RegisterPrefab(perfectCoinWreck, 1, true, 0);
        }
        GameObject wreck = pool.GetFreeObject(perfectCoinWreck);
        if (wreck == null)
        {
            return;
        }
        wreck.SetActive(true);
        wreck.transform.SetParent(null);
        wreck.transform.position = transform.position + wreckOffset;
        wreck.transform.localRotation = Quaternion.identity;
        wreck.transform.localScale = Vector3.one;
        WreckController wc = wreck.GetComponent<WreckController>();
        if (wc)
        {
            // Same flow as the big explosion but with explodeCoinNumber coins, and
            // moveToTrackTarget is passed on.
            wc.WreckOver = () =>
            {
                ApplyelementFly(explodeCoinNumber, ignoreTimeScale);
            };
            wc.offsetToTarget = wreckOffset;
            wc.targetTrack = target;
            wc.ignoreTimeScale = ignoreTimeScale;
            wc.moveToTrackTarget = moveToTrackTarget;

            wc.Init();
        }
    }

    public void ApplyCoinExplode(Vector3 wreckOffset, Transform target, int number)
    {
        ObjectPool pool = GameElementController.Instance.pool;

        if (!pool.CheckPrefabInPool(perfectCoinWreck))
        {
            pool.RegisterPrefab(perfectCoinWreck, 1, true, 0);
        }
        GameObject wreck = pool.GetFreeObject(perfectCoinWreck);
        if (wreck == null)
        {
            return;
        }
        wreck.SetActive(true);
        wreck.transform.SetParent(null);
        wreck.transform.position = transform.position + wreckOffset;
        wreck.transform.localRotation = Quaternion.identity;
        wreck.transform.localScale = Vector3.one;
        WreckController wc = wreck.GetComponent<WreckController>();
        if (wc)
        {
            // This overload takes no time-scale argument: the lambda reads the component's
            // ignoreTimeScale field when the wreck ends, and target tracking is always off.
            wc.WreckOver = () =>
            {
                ApplyelementFly(number, ignoreTimeScale);
            };
            wc.offsetToTarget = wreckOffset;
            wc.targetTrack = target;
            wc.ignoreTimeScale = ignoreTimeScale;
            wc.moveToTrackTarget = false;

            wc.Init();
        }
    }

    public void OnPetCreateEffect(Vector3 sourcePosition)
    {
        Vector3 viewportPosition = mainCamera.WorldToViewportPoint(sourcePosition);
        // A viewport point outside 0..1 on x or y is off screen; for example (1.2, 0.5) lies past
        // the right edge, so no trail is sent.
        if (viewportPosition.x < 0f || viewportPosition.x > 1f || viewportPosition.y < 0f || viewportPosition.y > 1f)
        {
            return;
        }

        Vector3 target = GameGUIInstance.Instance.effectRoot.position;
        // GetTrailFx returns null once maxTrailFxNumber trails are active, and the effect is then
        // skipped.
        GameObject trail = GetTrailFx();
        if (trail == null)
        {
            return;
        }
        TrailRenderer trailF = trail.GetComponentInChildren<TrailRenderer>();
        if (trailF)
        {
            // Clearing removes points from the trail's last flight so it does not draw a line from
            // there.
            trailF.Clear();
        }

        trail.SetActive(true);
        SplineMoveItem spmi = trail.gameObject.GetComponent<SplineMoveItem>();
        if (!spmi)
        {
            spmi = trail.gameObject.AddComponent<SplineMoveItem>();
        }
        else
        {
            spmi.enabled = true;
        }

        spmi.mainCamera = mainCamera;
        spmi.xAxisCurve = xAxisCurve[UnityEngine.Random.Range(0, xAxisCurve.Length)];
        spmi.moveInFxCamera = false;

        spmi.owner = this;
        spmi.SetupPosition(sourcePosition, target);
        spmi.StartMove();
        // On arrival the trail goes back to the queue and the GUI plays its pet skill effect.
        spmi.MoveOver = () => {
            RecycleTrail(trail);
            GameGUIInstance.Instance.PlayPetSkillEffectFx();
        };
    }

    /// <summary>
    /// The energy of a kill flies as a trail to the energy counter, which flashes when it arrives;
    /// none flies from out of view or beyond the trail limit.
    /// </summary>
    public void OnCollectEnergy(Vector3 sourcePosition)
    {
        Vector3 viewportPosition = mainCamera.WorldToViewportPoint(sourcePosition);
        if (viewportPosition.x < 0f || viewportPosition.x > 1f || viewportPosition.y < 0f || viewportPosition.y > 1f)
        {
            return;
        }

        GameObject trail = GetTrailFx();
        if (trail == null)
        {
            return;
        }
        trail.SetActive(true);
        SplineMoveItem spmi = trail.GetComponent<SplineMoveItem>();
        if (!spmi)
        {
            spmi = trail.AddComponent<SplineMoveItem>();
        }
        else
        {
            spmi.enabled = true;
        }

        spmi.mainCamera = mainCamera;
        spmi.xAxisCurve = xAxisCurve[UnityEngine.Random.Range(0, xAxisCurve.Length)];
        spmi.moveInFxCamera = false;
        spmi.owner = this;
        spmi.SetupPosition(sourcePosition, GameGUIInstance.Instance.energyTarget.position);
        spmi.StartMove();
        spmi.MoveOver = () => {
            RecycleTrail(trail);
            GameGUIInstance.Instance.OnCollectEnergyDone();
        };
    }

    public void OnKilledFpsEnemy(Vector3 sourcePosition, System.Action moveOver)
    {
        Vector3 viewportPosition = mainCamera.WorldToViewportPoint(sourcePosition);
        if (viewportPosition.x < 0f || viewportPosition.x > 1f || viewportPosition.y < 0f || viewportPosition.y > 1f)
        {
            return;
        }

        Vector3 target = GameGUIInstance.Instance.fpsTarget.position;
        GameObject trail = GetTrailFx();
        if (trail == null)
        {
            return;
        }
        TrailRenderer trailF = trail.GetComponentInChildren<TrailRenderer>();
        if (trailF)
        {
            trailF.Clear();
        }

        trail.SetActive(true);
        SplineMoveItem spmi = trail.gameObject.GetComponent<SplineMoveItem>();
        if (!spmi)
        {
            spmi = trail.gameObject.AddComponent<SplineMoveItem>();
        }
        else
        {
            spmi.enabled = true;
        }

        spmi.mainCamera = mainCamera;
        // A fixed curve index is used here, so xAxisCurve needs at least three entries.
        spmi.xAxisCurve = xAxisCurve[2];
        spmi.moveInFxCamera = false;

        spmi.owner = this;
        spmi.SetupPosition(sourcePosition, target);
        spmi.StartMove();
        spmi.MoveOver = () => {
            RecycleTrail(trail);
            ParticleSystemPlayHelper.PlayFx(GameGUIInstance.Instance.fpsTargetDown, true);
            if (moveOver != null)
            {
                moveOver();
            }
        };
    }

    public void OnCollectItem(Transform moveItem, System.Action Recycle, Vector3 targetPosition, bool ignoreMaxCount = false)
    {
        // At the cap the item skips flying and Recycle runs at once. Example: with the count at 5,
        // a sixth coin is returned to the pool and credited immediately.
        if (currentSplineMoveItemCount >= maxSplineMoveCount && !ignoreMaxCount)
        {
            Recycle();
            return;
        }

        SplineMoveItem spmi = moveItem.gameObject.GetComponent<SplineMoveItem>();
        if (!spmi)
        {
            spmi = moveItem.gameObject.AddComponent<SplineMoveItem>();
        }
        else
        {
            spmi.enabled = true;
        }

        spmi.mainCamera = mainCamera;
        spmi.xAxisCurve = xAxisCurve[UnityEngine.Random.Range(0, xAxisCurve.Length)];
        spmi.moveInFxCamera = false;

        // A collectable's glow effect is stopped before it starts flying.
        CollectableItem item = moveItem.gameObject.GetComponent<CollectableItem>();
        if (item)
        {
            GameObject glowFx = item.glowFx;
            if (glowFx && GameElementController.Instance)
            {
                GameElementController.Instance.StopParticle(glowFx);
                glowFx = null;
            }
        }
        currentSplineMoveItemCount++;
        // The item flies at targetScale.
        moveItem.localScale = targetScale;

        spmi.owner = this;
        spmi.SetupPosition(moveItem.position, targetPosition);
        spmi.StartMove();
        // Recycle becomes the arrival callback.
        spmi.MoveOver = Recycle;
    }

    public void StartInstantiateModel(int number, bool _ignoreTimeScale = false)
    {
        // Adds to any coins still pending instead of replacing them.
        currentPendingNumber += number;

        ignoreTimeScale = _ignoreTimeScale;
    }

    public void CreateSplineMoveItemInGUISpace(GameObject prefab, Vector3 position, Vector3 targetPosition, System.Action MoveOver, GameObject moveOverFx)
    {
        // A new copy is made on each call and destroyed on arrival, so this path uses no pool.
        GameObject portrait = GameObject.Instantiate(prefab);

        SplineMoveItem spmi = portrait.GetComponent<SplineMoveItem>();
        if (!spmi)
        {
            spmi = portrait.AddComponent<SplineMoveItem>();
        }

        spmi.xAxisCurve = xAxisCurve[UnityEngine.Random.Range(0, xAxisCurve.Length)];
        // Moves in the effect camera's space; mainCamera is not set on this path.
        spmi.moveInFxCamera = true;
        spmi.owner = this;
        spmi.SetupPosition(position, targetPosition);
        spmi.StartMove();
        spmi.MoveOver = () =>
        {
            Destroy(portrait);

            if (MoveOver != null)
            {
                MoveOver();
            }

            if (moveOverFx == null)
            {
                return;
            }

            Camera cam = GameGUIInstance.Instance.uiCamera;

            // Storing the screen point in a Vector2 drops its depth, so ScreenToWorldPoint
            // converts it at depth 0, and z is then set to 10 units beyond the trail camera's z.
            Vector2 indexScreenPos = cam.WorldToScreenPoint(targetPosition);

            GameObject fx = Instantiate(moveOverFx);

            Vector3 trg = trailCamera.ScreenToWorldPoint(indexScreenPos);
            trg.z = trailCamera.transform.position.z + 10f;

            fx.transform.position = trg;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localScale = Vector3.one;
        };
    }

    #region trailFx
    public GameObject GetTrailFx()
    {
        // Example: with maxTrailFxNumber at 10 and 10 trails out, the 11th request gets null.
        if (currentActivedTrailFx >= maxTrailFxNumber)
        {
            return null;
        }

        currentActivedTrailFx++;

        if (aliveTrailList.Count > 0)
        {
            return aliveTrailList.Dequeue();
        }
        else
        {
            // When the queue is empty a new trail is made, and RecycleTrail later adds it to the
            // queue.
            return (GameObject)Instantiate(trailFxPrefab);
        }
    }

    /// <summary>
    /// Each GetTrailFx result must come back here exactly once to keep currentActivedTrailFx
    /// balanced.
    /// </summary>
    public void RecycleTrail(GameObject obj)
    {
        obj.transform.parent = transform;
        obj.SetActive(false);
        aliveTrailList.Enqueue(obj);
        currentActivedTrailFx--;
    }
    #endregion

    #region tutorial use

    [System.Serializable]
    public class TutorialItemConfig
    {
        public TutorialManager.TutorialTrigger type;
        public GameObject prefab;
    }

    /// <summary>
    /// Set from outside this class; without it EnableTutorialItemHint returns before pausing
    /// anything.
    /// </summary>
    internal TutorialItemConfig[] config;

    GameObject itemInstanceCache;

    [Header("教程物品提示")]
    public GameObject tutorialHint;
    public Text tutorialDesc;
    public Transform itemParentNode;

    public void DisableTutorialItemHint()
    {
        // Restores time scale 1 under the tutorial tag, undoing EnableTutorialItemHint.
        TimeController.GetInstance().SetTimeScale(TutorialManager.TimeScaleTag, 1);

        tutorialHint.SetActive(false);
        if (itemInstanceCache)
        {
            Destroy(itemInstanceCache);
            itemInstanceCache = null;
        }

        if (GameGUIInstance.Instance)
        {
            GamePropManager.Instance.gameResumeViewModel.lockPause = false;
            GameGUIInstance.Instance.pauseButton.SetActive(true);

            GameGUIInstance.Instance.SetEnableEnemyCounterTargets(true);
        }
    }

    public void EnableTutorialItemHint(TutorialManager.TutorialTrigger type, string desc)
    {
        if (config == null)
        {
            return;
        }

        GameObject prefab = null; 
        // The first entry that matches the trigger wins; with no match the hint shows without an
        // item.
        foreach(var item in config)
        {
            if (item.type == type)
            {
                prefab = item.prefab;
                break;
            }
        }

        // Pauses the game through TimeController under the tutorial tag.
        TimeController.GetInstance().SetTimeScale(TutorialManager.TimeScaleTag, 0f);

        tutorialDesc.text = desc;
        tutorialHint.SetActive(true);

        // Any previous item is destroyed, so only one is shown at a time.
        if (itemInstanceCache)
        {
            Destroy(itemInstanceCache);
            itemInstanceCache = null;
        }

        // Blocks pausing and hides the pause button and enemy counter targets while the hint is
        // up.
        if (GameGUIInstance.Instance)
        {
            GamePropManager.Instance.gameResumeViewModel.lockPause = true;
            GameGUIInstance.Instance.pauseButton.SetActive(false);

            GameGUIInstance.Instance.SetEnableEnemyCounterTargets(false);
        }

        if (prefab == null)
        {
            return;
        }
        itemInstanceCache = Instantiate(prefab);
        // Placed under itemParentNode with a reset local transform.
        itemInstanceCache.transform.SetParent(itemParentNode);

        itemInstanceCache.transform.localPosition = Vector3.zero;
        itemInstanceCache.transform.localRotation = Quaternion.identity;
        itemInstanceCache.transform.localScale = Vector3.one;
    }

    #endregion

    #region Destroy alive gold

    public void ForceDestroyAliveGold()
    {
        ObjectPool pool = GameElementController.Instance.pool;

        foreach (var item in aliveGoldModelList)
        {
            // Settles coins still in flight as if they had arrived: each active one goes back to
            // the pool and credits one gold, while null or inactive entries are skipped.
            if (item == null || !item.activeInHierarchy)
            {
                continue;
            }

            pool.SetFreeObject(item);

            if (GameData.Instance)
            {
                GameData.Instance.GoldNumber += GameData.CalculateFloatGold(1);
            }
        }
    }
    #endregion
}
