/*
 * Runs a preview scene with two modes. The skill preview loops Prepare, Taking, Idle and replays
 * after autoPlayFrequency. The normal-attack preview fires pooled bullets at a fixed rate for
 * normalAttackDuration and then restarts. PreviewSkill and PreviewNormalAttack open or close the
 * preview message box and toggle the preview camera; when opening they build the character with
 * the chosen weapon through the male or female CharacterBuilder and select a SkillPreviewConfig.
 * Update advances the timers each frame, and the State setter fires animator triggers, particle
 * effects and audio whenever the state changes. Bullets come back through RecycleBullet into a
 * per-prefab pool that later shots draw from. Start must run before either preview opens, because
 * it creates the timers, the pool and the layer index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gravity.DataBinding;
using UI.MessageBox;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Passed as the container argument to Bullet.InitBullet and TargetLockMissile.Init; RecycleBullet
/// is the method through which instances re-enter the pool.
/// </summary>
public class SkillPreviewController : BindableMonoBehaviour,IBulletContainer
{
    /// <summary>
    /// Per-skill tuning set in the inspector. The internal fields are filled at runtime instead:
    /// target fields by ShootSingleBullet, prefab fields by CreateModels.
    /// </summary>
    [Serializable]
    public class SkillPreviewConfig
    {
        public string skillName;
        public string skillAnimationName;
        /// <summary>
        /// Prepare lasts prepareDuration seconds and Taking lasts skillDuration; damagePoint is
        /// measured on the Taking timer, because Update replaces the timer when Prepare ends.
        /// </summary>
        public float prepareDuration;
        public float skillDuration;
        /// <summary>
        /// When true only currentEnemy dies at the damage point; when false every enemyPoint entry
        /// does.
        /// </summary>
        public bool singleTarget;
        public float damagePoint;
        
        public TargetLockSkill.AttackPattern attackPattern;
        /// <summary>
        /// Vertical offset added to the spawn position of skill bullets, above the target or above
        /// the character depending on attackPattern.
        /// </summary>
        public float bulletShootHeight;
        public float initVelocity;
        public string audioName;

        /// <summary>
        /// Written by ShootSingleBullet; Update reads currentEnemy when singleTarget is set.
        /// </summary>
        internal Transform currentTarget;
        internal PreviewEnemy currentEnemy;
        /// <summary>
        /// Both prefabs also act as keys into freeBulletContainer, so a pooled instance is returned
        /// under the prefab it was made from.
        /// </summary>
        internal GameObject bulletPrefab;
        internal GameObject lockMissilePrefab;
    }

    /// <summary>
    /// Update runs the timed skill logic only in Prepare and Taking; AttackPreview is driven by
    /// UpdateNormalAttack instead.
    /// </summary>
    public enum PreviewState
    {
        Idle,
        Prepare,
        Taking,
        AttackPreview,
    }

    /// <summary>
    /// Built from an int in PreviewNormalAttack. Medium adds lock-missile volleys, and Maxium
    /// replaces the single bullet with a three-bullet spread.
    /// </summary>
    public enum AttackLevel
    {
        Normal = 1,
        Medium = 2,
        Maxium = 3,
    }

    private static SkillPreviewController instance;

    /// <summary>
    /// Found lazily with FindObjectOfType when the field is unset or its object has been destroyed,
    /// since Unity's bool conversion is false for destroyed objects.
    /// </summary>
    public static SkillPreviewController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<SkillPreviewController>();
            }
            return instance;
        }
    }

    /// <summary>
    /// attackFrequency, normalAttackDuration and targetLockFrequency are read only in Start when
    /// the timers are built. autoPlayFrequency is read again every time a skill preview starts or
    /// restarts.
    /// </summary>
    public float autoPlayFrequency = 2.0f;
    public float attackFrequency = 0.2f;
    public float normalAttackDuration = 5.0f;
    public float targetLockFrequency = 0.75f;
    /// <summary>
    /// Delay between consecutive bullets in ShootMultipleBullet.
    /// </summary>
    public float bulletDelayTime = 0.15f;

    /// <summary>
    /// These three values are copied into the config that CreateModels builds for the attack
    /// preview.
    /// </summary>
    public float bulletInitVelocity;
    public string bulletAudioName;
    public float damagePoint;
    public Transform modelPoint;
    public Transform skillPoint;

    public GameObject enemyDeadFx;
    public Vector3 deadFxOffset;
    /// <summary>
    /// Skill damage targets and bullet aim points. The attack preview indexes entries 0 to 2, so it
    /// needs at least three.
    /// </summary>
    public PreviewEnemy[] enemyPoint;
    public GameObject previewCamera;
    public SkillPreviewConfig[] previewConfigs;
    /// <summary>
    /// Index 0 is used when isLeftAttack is true and index 1 otherwise; the flag flips after each
    /// use so shots alternate sides.
    /// </summary>
    public Transform[] shootPoints;
    /// <summary>
    /// Parent for recycled bullets while they sit inactive in the pool.
    /// </summary>
    public Transform freeNode;
    const string SkillPrefabPath = "SkillPreview/";
    public string skillLayer = "SkillHint";

    /// <summary>
    /// maxHP, hurtFx and the dead-fx fields are pushed into every previewEnemys entry in Start.
    /// </summary>
    [Header("NormalAttackTarget")] public float maxHP;
    public Transform target;
    public GameObject hurtFx;


    /// <summary>
    /// Separate from enemyPoint; these enemies have their HP refilled each time an attack preview
    /// starts or loops.
    /// </summary>
    public PreviewEnemy[] previewEnemys;

    /// <summary>
    /// Ensures the kill at damagePoint happens once per Taking phase; it is cleared whenever a
    /// preview opens or the skill loop restarts.
    /// </summary>
    private bool damageEnabled;

    public CharacterAnimatorController animatorController;
    public CharacterBuilder characterBuilder;
    public CharacterBuilder femaleBuilder;
    private GameObject skillInstance;
    private ParticleSystem skillFx;
    private Timer timer;

    private string currentSkillPrefabName;
    private SkillPreviewConfig currentConfig;
    private SkillPreviewConfig cacheAttackConfig;
    private bool isPreviewActive;
    private Timer autoPlayTimer;
    private bool passiveSkill;
    private int layer;
    private CharacterBuilder currentBuilder;
    private bool isFemale;
    /// <summary>
    /// Exit callback given to PreviewNormalAttack; it is invoked when that preview closes and
    /// cleared by ResultCallBack.
    /// </summary>
    private Action ExitSkillPreview;
    private bool isLeftAttack;

    private Dictionary<CustomizationPosition, CharacterCustomManager.CustomizationConfig> modelConfigContainer;
    /// <summary>
    /// Returns null unless a Body entry exists in modelConfigContainer, which Start creates empty.
    /// </summary>
    private CharactorCustomer Customer {
        get {
            if(!modelConfigContainer.ContainsKey(CustomizationPosition.Body))
            {
                return null;
            }
            return modelConfigContainer[CustomizationPosition.Body].customer;
        }
    }

    private Timer normalAttackTimer;
    private Timer previewAttackTimer;
    private Timer lockMissileTimer;

    private PreviewState state;

    /// <summary>
    /// Pool of inactive bullet and missile instances, keyed by their source prefab; each queue
    /// holds only instances of that prefab.
    /// </summary>
    private Dictionary<GameObject, Queue<GameObject>> freeBulletContainer;


    private AttackLevel currentAttackLevel;
    private int currentStarLevel;
    /// <summary>
    /// Cached by CreateModels so that ResultCallBack can close the same preview with the same
    /// weapon arguments.
    /// </summary>
    private string cachedWeaponAssetName;
    /// <summary>
    /// Chooses between the ATK and ATK_S attack animations.
    /// </summary>
    private WeaponConfig.WeaponType cachedWeaponType;
    private bool isDoubleHand;

    /// <summary>
    /// The early return on an unchanged value keeps triggers and effects from refiring. The field
    /// is assigned before the switch, so handlers see the new state. Prepare fires StartSkill. Idle
    /// fires ExitSkill only while the animator component is enabled, stops skillFx and re-activates
    /// every enemyPoint object. Taking plays skillFx and the skill's audio when an audio manager
    /// exists. AttackPreview has no side effects.
    /// </summary>
    public PreviewState State
    {
        get { return state; }
        set
        {
            if(state==value)
            {
                return;
            }
            state = value;
            switch (state)
            {
                case PreviewState.Prepare:
                    animatorController.SetTrigger("StartSkill");
                    break;
                case PreviewState.Idle:
                    if(animatorController.enabled)
                    {
                        animatorController.SetTrigger("ExitSkill");
                    }
                    ParticleSystemPlayHelper.PlayFx(skillFx, false);
                    foreach (PreviewEnemy enemy in enemyPoint)
                    {
                        enemy.gameObject.SetActive(true);
                    }
                    break;
                case PreviewState.Taking:
                    ParticleSystemPlayHelper.PlayFx(skillFx,true);
                    if(GameAudioManager.GetInstance()&&!string.IsNullOrEmpty(currentConfig.audioName))
                    {
                        GameAudioManager.GetInstance().PlaySingleAudio(currentConfig.audioName);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Timers, the pool and the layer index are created here once; the previews depend on all of
    /// them.
    /// </summary>
    private void Start()
    {
        previewAttackTimer = new Timer(normalAttackDuration);
        normalAttackTimer = new Timer(attackFrequency);
        lockMissileTimer = new Timer(targetLockFrequency);
        freeBulletContainer = new Dictionary<GameObject, Queue<GameObject>>();
        foreach (PreviewEnemy enemy in previewEnemys)
        {
            enemy.maxHP = maxHP;
            enemy.currentEnemyHP = maxHP;
            enemy.hurtFx = hurtFx;
            enemy.deadFxOffset = deadFxOffset;
            enemy.enemyDeadFx = enemyDeadFx;
        }

        modelConfigContainer=new Dictionary<CustomizationPosition, CharacterCustomManager.CustomizationConfig>();

        // Both builders are switched to the SkillPreview animator type before any Build call in
        // CreateModels.
        characterBuilder.builderAnimatorType=CharacterBuilder.BuilderAnimatorType.SkillPreview;
        femaleBuilder.builderAnimatorType=CharacterBuilder.BuilderAnimatorType.SkillPreview;

        layer = LayerMask.NameToLayer(skillLayer);
    }

    /// <summary>
    /// Auto-play and normal-attack updates run every frame. The timed skill logic below then runs
    /// only in Prepare or Taking with a config present. Example: prepareDuration 1, skillDuration
    /// 3, damagePoint 1.5. Prepare lasts 1s, then Taking gets a new 3s timer, enemies die 1.5s into
    /// Taking, State returns to Idle at its end, and UpdateAutoPlayTimer restarts the loop after
    /// autoPlayFrequency.
    /// </summary>
    void Update()
    {
        UpdateAutoPlayTimer();
        UpdateNormalAttack();
        if (State == PreviewState.Idle||State==PreviewState.AttackPreview||currentConfig==null)
        {
            return;
        }

        timer.Update();

        // Checked only during Taking and only until damageEnabled is set, so the kill happens once
        // per pass.
        if (!damageEnabled && State == PreviewState.Taking)
        {
            if (timer.Exceed(currentConfig.damagePoint))
            {
                if (currentConfig.singleTarget)
                {
                    currentConfig.currentEnemy.Dead();
                }
                else
                {
                    foreach (PreviewEnemy enemy in enemyPoint)
                    {
                        enemy.Dead();
                    }
                }
                damageEnabled = true;
            }
        }

        if (timer.IsEnd)
        {
            // Swapping the timer here is what makes damagePoint and skillDuration count from the
            // start of Taking.
            if (State == PreviewState.Prepare)
            {
                State = PreviewState.Taking;
                timer = new Timer(currentConfig.skillDuration);
            }
            else if (State == PreviewState.Taking)
            {
                State = PreviewState.Idle;
            }

        }
    }

    /// <summary>
    /// Counts only while a preview is open and the state is Idle, so the gap starts after Taking
    /// ends; on expiry the loop restarts through ResetPreviewSkill.
    /// </summary>
    private void UpdateAutoPlayTimer()
    {
        if (!isPreviewActive)
        {
            return;
        }

        if (State != PreviewState.Idle)
        {
            return;
        }

        // autoPlayTimer is created by PreviewSkill; the Idle check above keeps this line from
        // running in the attack preview.
        autoPlayTimer.Update();
        if (autoPlayTimer.IsEnd)
        {
            autoPlayTimer.Reset();
            ResetPreviewSkill();
        }
    }

    /// <summary>
    /// All three timers advance together. A shot fires each time normalAttackTimer ends. A
    /// lock-missile volley is checked only on a shot tick, so it lands on the first shot after
    /// targetLockFrequency has run out, not at that exact moment.
    /// </summary>
    private void UpdateNormalAttack()
    {
        if(!isPreviewActive)
        {
            return;
        }
        if(State!=PreviewState.AttackPreview)
        {
            return;
        }
        normalAttackTimer.Update();
        previewAttackTimer.Update();
        lockMissileTimer.Update();
        if(normalAttackTimer.IsEnd)
        {
            normalAttackTimer.Reset();
            DoNormalAttack();
            if(lockMissileTimer.IsEnd)
            {
                TargetLockAttack();
                lockMissileTimer.Reset();
            }
        }

        // Setting Idle runs the Idle side effects (ExitSkill trigger, stopped fx, enemies
        // re-enabled). ResetPreviewAttack then returns to AttackPreview in the same frame, so
        // UpdateAutoPlayTimer never sees Idle here.
        if(previewAttackTimer.IsEnd)
        {
            previewAttackTimer.Reset();
            State = PreviewState.Idle;
            ResetPreviewAttack();
        }
    }

    /// <summary>
    /// Fires only at the Medium level and only when the weapon supplies a lock-missile prefab.
    /// </summary>
    private void TargetLockAttack()
    {
        if (currentConfig == null || currentConfig.lockMissilePrefab == null || currentAttackLevel != AttackLevel.Medium)
        {
            return;
        }
        // Road starts at Left and is incremented per missile, so the three missiles take three
        // consecutive roads and aim at enemyPoint 0, 1 and 2 in turn.
        TargetLockSkill.Road road = TargetLockSkill.Road.Left;
        GameObject lockMissilePrefab = currentConfig.lockMissilePrefab;
        
        for (int i = 0; i < 3; i++)
        {
            GameObject lockMissileInstance = null;

            // A pooled instance is reused when the queue for this prefab has one; otherwise a new
            // instance is created on the skill layer.
            if (freeBulletContainer.ContainsKey(lockMissilePrefab) && freeBulletContainer[lockMissilePrefab].Count > 0)
            {
                lockMissileInstance = freeBulletContainer[lockMissilePrefab].Dequeue();
            }
            else
            {
                lockMissileInstance = CreatePrefabInstance(lockMissilePrefab);
            }

            Transform shootPoint = null;
            if (isLeftAttack)
            {
                shootPoint = shootPoints[0];
            }
            else
            {
                shootPoint = shootPoints[1];
            }
            // Each missile in the volley switches shoot point, and the flag is shared with normal
            // shots.
            isLeftAttack = !isLeftAttack;

            lockMissileInstance.SetActive(true);
            // Detaches the instance from freeNode, where RecycleBullet parks it.
            lockMissileInstance.transform.SetParent(null);
            lockMissileInstance.transform.position = shootPoint.position;
            TargetLockMissile missileController = lockMissileInstance.GetComponent<TargetLockMissile>();
            missileController.Init(lockMissilePrefab, currentConfig.initVelocity, this, null, road);
            missileController.SetVirtualTarget(enemyPoint[i].transform.position);
            road++;
        }
    }

    /// <summary>
    /// Fires three bullets from one shoot point, all aimed at height 1 and at the depth of
    /// enemyPoint[1], offset sideways from modelPoint. Example: modelPoint x = 0 and enemy z = 10
    /// give targets (-2.5,1,10), (2.5,1,10) and (0,1,10).
    /// </summary>
    private void AttackMultipleBullet(Transform shootPoint, bool isLeftShootPoint)
    {
        // This local hides the serialized target field; the aim is taken from modelPoint.
        Transform target =modelPoint;
        GameObject bulletPrefab = currentConfig.bulletPrefab;
        
        float targetZ = enemyPoint[1].transform.position.z;

        for (int i = 0; i < 3; i++)
        {
            GameObject bulletInstance = null;
            if (freeBulletContainer.ContainsKey(bulletPrefab) && freeBulletContainer[bulletPrefab].Count > 0)
            {
                bulletInstance = freeBulletContainer[bulletPrefab].Dequeue();
            }
            else
            {
                bulletInstance = CreatePrefabInstance(bulletPrefab);
            }

            bulletInstance.SetActive(true);
            bulletInstance.transform.SetParent(null);
            bulletInstance.transform.position = shootPoint.position;

            Bullet bullet = bulletInstance.GetComponent<Bullet>();
                bullet.InitBullet(bulletPrefab, currentConfig.initVelocity, this);
            bullet.PlayFx(isLeftShootPoint);
            if (i == 0)
            {
                var targetPosition = new Vector3(target.transform.position.x - 2.5f,1,targetZ);
                bullet.SetVirtualTarget(targetPosition);
            }
            else if (i == 1)
            {
                var targetPosition = new Vector3(target.transform.position.x + 2.5f, 1,targetZ);
                bullet.SetVirtualTarget(targetPosition);
            }
            else
            {
                var targetPosition = new Vector3(target.transform.position.x, 1,targetZ);
                bullet.SetVirtualTarget(targetPosition);
            }
        }
    }

    /// <summary>
    /// Plays attack audio on every shot. The Maxium level sends a three-bullet spread through
    /// AttackMultipleBullet; other levels fire one bullet. Both paths need
    /// currentConfig.bulletPrefab, which CreateModels sets from the weapon.
    /// </summary>
    private void DoNormalAttack()
    {
        GameObject bulletInstance = null;
        Transform shootPoint = null;
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.Attack,this);
        }
        // The Maxium path flips the side itself after the spread, then returns before the
        // single-bullet code.
        if (currentAttackLevel == AttackLevel.Maxium)
        {
            if (isLeftAttack)
            {
                shootPoint = shootPoints[0];
            }
            else
            {
                shootPoint = shootPoints[1];
            }
            AttackMultipleBullet(shootPoint,isLeftAttack);
            isLeftAttack = !isLeftAttack;
            return;
        }
        var previewConfig=currentConfig;
        // Same pool lookup as the other shooters: reuse a queued instance for this prefab,
        // otherwise instantiate one.
        if(freeBulletContainer!=null&&freeBulletContainer.ContainsKey(previewConfig.bulletPrefab)&&freeBulletContainer[previewConfig.bulletPrefab].Count>0)
        {
            bulletInstance = freeBulletContainer[previewConfig.bulletPrefab].Dequeue();
        }
        else
        {
            bulletInstance =CreatePrefabInstance(previewConfig.bulletPrefab);
        }

        if (isLeftAttack)
        {
            shootPoint = shootPoints[0];
        }
        else
        {
            shootPoint = shootPoints[1];
        }
        isLeftAttack = !isLeftAttack;

        bulletInstance.SetActive(true);
        bulletInstance.transform.SetParent(null);
        bulletInstance.transform.position = shootPoint.position;

        Bullet bullet = bulletInstance.GetComponent<Bullet>();
        bullet.InitBullet(previewConfig.bulletPrefab, previewConfig.initVelocity,this);
        bullet.PlayFx(isLeftAttack);
    }

    /// <summary>
    /// Acts only on the multiple-target patterns. StopAllCoroutines cancels any volley still
    /// running, so only one ShootMultipleBullet sequence is active at a time.
    /// </summary>
    private void Shoot()
    {
        if (currentConfig.bulletPrefab == null)
        {
            return;
        }

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.PassivenSkill);
        }

        if (currentConfig.attackPattern == TargetLockSkill.AttackPattern.MultipleTarget ||
            currentConfig.attackPattern == TargetLockSkill.AttackPattern.MultipleTargetTop ||currentConfig.attackPattern == TargetLockSkill.AttackPattern.MultipleTargetLocked)
        {
            StopAllCoroutines();
            StartCoroutine(ShootMultipleBullet());
        }
    }

    /// <summary>
    /// Picks a random enemyPoint target, except ForwardSingleTarget, which always takes the last
    /// entry. DownSingleTarget spawns bulletShootHeight above the target and flies down.
    /// ForwardSingleTarget spawns above modelPoint and flies forward. Locked spawns on the target
    /// with touchGround set.
    /// </summary>
    void ShootSingleBullet()
    {

        int index = Random.Range(0, enemyPoint.Length);
        currentConfig.currentTarget = enemyPoint[index].transform;
        currentConfig.currentEnemy=enemyPoint[index];
        if (currentConfig.attackPattern == TargetLockSkill.AttackPattern.ForwardSingleTarget)
        {
            currentConfig.currentTarget = enemyPoint[enemyPoint.Length-1].transform;
            currentConfig.currentEnemy = enemyPoint[enemyPoint.Length - 1];
        }
        // Instances made here are created directly, and null is passed as the container.
        GameObject bulletInstance = CreatePrefabInstance(currentConfig.bulletPrefab);
        bulletInstance.SetActive(true);
        bulletInstance.transform.SetParent(null);

        var attackType = currentConfig.attackPattern;

        if (attackType == TargetLockSkill.AttackPattern.DownSingleTarget || attackType == TargetLockSkill.AttackPattern.ForwardSingleTarget)
        {
            Bullet bulletController = bulletInstance.GetComponent<Bullet>();

            if (attackType == TargetLockSkill.AttackPattern.DownSingleTarget)
            {
                var position = currentConfig.currentTarget.position;
                position.y += currentConfig.bulletShootHeight;
                bulletInstance.transform.position = position;
                bulletController.InitBullet(currentConfig.bulletPrefab, currentConfig.initVelocity, null, null,
                    Vector3.down, true);
            }
            else if (attackType == TargetLockSkill.AttackPattern.ForwardSingleTarget)
            {
                var position = modelPoint.position;
                position.y += currentConfig.bulletShootHeight;
                bulletInstance.transform.position = position;
                bulletController.InitBullet(currentConfig.bulletPrefab, currentConfig.initVelocity, null, null,
                    Vector3.forward, false);
            }
            bulletController.SetVirtualTarget(currentConfig.currentTarget.position);
        }
        else if (attackType == TargetLockSkill.AttackPattern.Locked)
        {
            var bulletController = bulletInstance.GetComponent<Bullet>();
            var position = currentConfig.currentTarget.position;
            bulletInstance.transform.position = position;
            bulletController.InitBullet(currentConfig.bulletPrefab, currentConfig.initVelocity, null, null,
                Vector3.forward, false);
            bulletController.touchGround = true;

        }
    }

    /// <summary>
    /// Spawns one bullet per enemyPoint entry, waiting bulletDelayTime between them.
    /// MultipleTargetLocked spawns on each enemy. The other patterns use GoldPassiveSkillBullet,
    /// spawned above the enemy for MultipleTargetTop or above the character otherwise; each is
    /// aimed at its enemy and rotated by a road taken from its index.
    /// </summary>
    IEnumerator ShootMultipleBullet()
    {
        if (!passiveSkill || currentConfig.bulletPrefab == null || (currentConfig.attackPattern != TargetLockSkill.AttackPattern.MultipleTarget&& currentConfig.attackPattern != TargetLockSkill.AttackPattern.MultipleTargetTop&& currentConfig.attackPattern != TargetLockSkill.AttackPattern.MultipleTargetLocked) )
        {
            yield return null;
        }
        int index = 0;
        foreach (PreviewEnemy enemy in enemyPoint)
        {
            GameObject bulletInstance = CreatePrefabInstance(currentConfig.bulletPrefab);
            bulletInstance.SetActive(true);
            bulletInstance.transform.SetParent(null);

            if (currentConfig.attackPattern == TargetLockSkill.AttackPattern.MultipleTargetLocked)
            {
                Bullet bulletController = bulletInstance.GetComponent<Bullet>();
                var position = enemy.transform.position;
                bulletInstance.transform.position = position;
                bulletController.InitBullet(currentConfig.bulletPrefab, currentConfig.initVelocity, this, null,
                    Vector3.forward, false);
                bulletController.touchGround = true;
            }
            else { 
                GoldPassiveSkillBullet bulletController = bulletInstance.GetComponent<GoldPassiveSkillBullet>();
            
                var position = currentConfig.attackPattern == TargetLockSkill.AttackPattern.MultipleTargetTop
                    ? enemy.transform.position
                    : animatorController.transform.position;
                position.y += currentConfig.bulletShootHeight;
                bulletInstance.transform.position = position;
                bulletController.InitBullet(currentConfig.bulletPrefab, currentConfig.initVelocity, null, null, enemy.transform.forward, true);
                bulletController.SetVirtualTarget(enemy.transform.position);
                // The index is cast to a Road, so the first bullet gets road value 0, the second
                // 1, and so on.
                bulletController.SetRotation((TargetLockSkill.Road) index);
            }

            index++;
            
            yield return new WaitForSeconds(bulletDelayTime);
        }
    }

    /// <summary>
    /// Handles any message-box result by closing whichever preview is open, using the cached weapon
    /// arguments with flag false. Closing the attack preview invokes ExitSkillPreview before it is
    /// cleared on the last line; the Idle assignment is then a no-op when the close already set
    /// Idle.
    /// </summary>
    private void ResultCallBack(MessageBoxResult obj)
    {
        if(State==PreviewState.AttackPreview)
        {
            PreviewNormalAttack(0, cachedWeaponAssetName, false, (int)currentAttackLevel,isDoubleHand);
        }
        else
        {
            PreviewSkill(null,cachedWeaponAssetName, currentSkillPrefabName, false,isDoubleHand);
        }
        currentConfig = null;
        State = PreviewState.Idle;
        ExitSkillPreview = null;
    }

    /// <summary>
    /// Puts every renderer in the new instance on the skill layer computed in Start, the same layer
    /// CreateModels gives the character.
    /// </summary>
    private GameObject CreatePrefabInstance(GameObject prefab)
    {
        GameObject instance = Instantiate(prefab);
        Renderer[] renderers=instance.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.gameObject.layer = layer;
        }
        return instance;
    }

    /// <summary>
    /// Snaps a model onto parentNode with identity local position, rotation and scale.
    /// </summary>
    private void SetModelPosition(Transform model, Transform parentNode)
    {
        model.transform.SetParent(parentNode);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        model.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// With a null itemModel the bag's current character is built; otherwise the item's default
    /// config is built. For attack previews (isSkillPreview false), the weapon's WeaponConfig is
    /// read from WeaponSR when double-handed or WeaponDR otherwise. That data replaces
    /// currentConfig, so any config PreviewNormalAttack looked up beforehand is discarded.
    /// </summary>
    private void CreateModels(CharacterItemModel itemModel, string weaponAssetName, bool isSkillPreview,bool isDoubleHand)
    {
        this.isDoubleHand = isDoubleHand;
        cachedWeaponAssetName = weaponAssetName;
        if (itemModel == null)
        {
            // The gender decides which builder SwitchBuilder activates; it must be set before
            // Build is called.
            isFemale = BagManager.Instance.CurrentCharacterItem.NestCharacterItemData.IsFemale;
            SwitchBuilder();
            currentBuilder.Build(GetCharacterConfig(weaponAssetName,isDoubleHand));
        }
        else
        {
            isFemale = itemModel.NestCharacterItemData.IsFemale;
            SwitchBuilder();
            currentBuilder.Build(GetDefaultCharacterConfig(itemModel,weaponAssetName,isDoubleHand));
        }
        
        if (!isSkillPreview)
        {
            CharacterBuilder.ElementInstance elementInstance = null;
            if(isDoubleHand)
            {
                elementInstance = currentBuilder.GetInstance(CharacterElementType.WeaponSR);
            }
            else
            {
                elementInstance = currentBuilder.GetInstance(CharacterElementType.WeaponDR);
            }
            var weaponConfig = elementInstance.model.GetComponent<WeaponConfig>();
            currentConfig = new SkillPreviewConfig();
            currentConfig.bulletPrefab = weaponConfig.bulletPrefab;
            currentConfig.lockMissilePrefab = weaponConfig.targetLockPrefab;
            currentConfig.initVelocity = bulletInitVelocity;
            currentConfig.damagePoint = damagePoint;
            currentConfig.audioName = bulletAudioName;
            cachedWeaponType = weaponConfig.weaponType;
        }

        // Renderers under both modelNode and rootNode go to the skill layer, so weapon parts
        // attached outside the model node are included.
        var renders = currentBuilder.modelNode.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renders)
        {
            renderer.gameObject.layer = LayerMask.NameToLayer(skillLayer);
        }
        renders = currentBuilder.rootNode.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renders)
        {
            renderer.gameObject.layer = LayerMask.NameToLayer(skillLayer);
        }
    }

    /// <summary>
    /// Takes the bag's current config and puts weaponName in the hand slot. Double-handed sets
    /// WeaponSL, and WeaponSR if present; the SL slot must exist for this branch. Single-handed
    /// sets WeaponDR. If the needed slot is missing, the config is returned unchanged.
    /// </summary>
    private CharacterConfig GetCharacterConfig(string weaponName,bool isDoubleHand)
    {
        var bagCharacterConfig = BagManager.Instance.CreateCurrentConfig();
        if (bagCharacterConfig.dictionary.ContainsKey(CharacterElementType.WeaponSL)&&isDoubleHand)
        {
            bagCharacterConfig.dictionary[CharacterElementType.WeaponSL].modelName = weaponName;
            if (bagCharacterConfig.dictionary.ContainsKey(CharacterElementType.WeaponSR))
            {
                bagCharacterConfig.dictionary[CharacterElementType.WeaponSR].modelName = weaponName;
            }
        }
        else if (bagCharacterConfig.dictionary.ContainsKey(CharacterElementType.WeaponDR) && !isDoubleHand)
        {
            bagCharacterConfig.dictionary[CharacterElementType.WeaponDR].modelName = weaponName;
        }
        return bagCharacterConfig;
    }

    /// <summary>
    /// Same slot rewrite as GetCharacterConfig, but it starts from the default config for the given
    /// item.
    /// </summary>
    private CharacterConfig GetDefaultCharacterConfig(CharacterItemModel item,string weaponName,bool isDoubleHand)
    {
        var bagCharacterConfig = BagManager.Instance.CreateDefaultConfig(item);
        if (bagCharacterConfig.dictionary.ContainsKey(CharacterElementType.WeaponSL) && isDoubleHand)
        {
            bagCharacterConfig.dictionary[CharacterElementType.WeaponSL].modelName = weaponName;
            if (bagCharacterConfig.dictionary.ContainsKey(CharacterElementType.WeaponSR))
            {
                bagCharacterConfig.dictionary[CharacterElementType.WeaponSR].modelName = weaponName;
            }

        }
        else if (bagCharacterConfig.dictionary.ContainsKey(CharacterElementType.WeaponDR) && !isDoubleHand)
        {
            bagCharacterConfig.dictionary[CharacterElementType.WeaponDR].modelName = weaponName;
        }
        return bagCharacterConfig;
    }

    /// <summary>
    /// Returns early when the same skill is already loaded, which keeps the existing instance and
    /// skillFx. Otherwise it destroys the old instance, loads SkillPrefabPath plus the name from
    /// Resources, parents it under skillPoint with identity local transform, and caches the first
    /// ParticleSystem, inactive children included.
    /// </summary>
    private void CreateSkill(string skillName)
    {
        if (skillName == currentSkillPrefabName)
        {
            return;
        }

        if (skillInstance)
        {
            UnityEngine.Object.Destroy(skillInstance);
            skillInstance = null;
        }
        if (skillInstance == null)
        {
            var path = SkillPrefabPath + skillName;
            GameObject resource = Resources.Load<GameObject>(path);
            skillInstance = Instantiate(resource) as GameObject;
            skillInstance.transform.SetParent(skillPoint, false);
            skillInstance.transform.localPosition = Vector3.zero;
            skillInstance.transform.localRotation = Quaternion.identity;
            skillInstance.transform.localScale = Vector3.one;
            skillFx = skillInstance.GetComponentInChildren<ParticleSystem>(true);
        }

        currentSkillPrefabName = skillName;
    }

    /// <summary>
    /// Restarts the skill loop. It refreshes the auto-play timer, replays the skill animation from
    /// normalized time 0 and enters Prepare, which fires StartSkill, with a new prepare timer.
    /// </summary>
    private void ResetPreviewSkill()
    {
        damageEnabled = false;
        autoPlayTimer = new Timer(autoPlayFrequency);
        animatorController.Play(currentConfig.skillAnimationName, 0, 0);
        State = PreviewState.Prepare;
        timer = new Timer(currentConfig.prepareDuration);

        
    }

    /// <summary>
    /// Refills enemy HP and returns to AttackPreview. It then re-activates the animator object and
    /// replays the attack clip chosen by the cached weapon type.
    /// </summary>
    private void ResetPreviewAttack()
    {
        foreach (var previewEnemy in previewEnemys)
        {
            previewEnemy.currentEnemyHP = maxHP;
        }
        damageEnabled = false;
        State = PreviewState.AttackPreview;
        animatorController.gameObject.SetActive(true);
        if (cachedWeaponType == WeaponConfig.WeaponType.DoubleHand)
        {
            animatorController.Play("ATK", 0);
        }
        else
        {
            animatorController.Play("ATK_S", 0);
        }
    }

    /// <summary>
    /// Builds a config from the inspector bullet settings only; no prefabs are set.
    /// </summary>
    private SkillPreviewConfig CreateAttackConfig()
    {
        return new SkillPreviewConfig()
        {
            audioName = bulletAudioName,
            initVelocity = bulletInitVelocity,
            damagePoint = damagePoint
        };
    }

    /// <summary>
    /// Activates exactly one builder and its model node. It then clears the controller's
    /// sub-animators and points it at the chosen builder's Animator.
    /// </summary>
    private void SwitchBuilder()
    {
        if (isFemale)
        {
            currentBuilder = femaleBuilder;
        }
        else
        {
            currentBuilder = characterBuilder;
        }

        femaleBuilder.gameObject.SetActive(isFemale);
        femaleBuilder.modelNode.gameObject.SetActive(isFemale);
        characterBuilder.gameObject.SetActive(!isFemale);
        characterBuilder.modelNode.gameObject.SetActive(!isFemale);
        animatorController.ClearSubAnimators();
        Animator animator = currentBuilder.GetComponent<Animator>();
        animatorController.ReplaceAnimator(null, animator);
    }

    /// <summary>
    /// Opening (flag true) is refused unless the state is Idle. Closing destroys every pooled
    /// instance, empties the pool, sets Idle, invokes the stored exit callback, hides the animator
    /// and skill objects, and returns. OnExit is stored only when opening.
    /// </summary>
    public void PreviewNormalAttack(int starLevel, string assetName, bool flag, int attackLevel,bool isDoubleHand,Action OnExit=null)
    {
        if (flag && State != PreviewState.Idle)
        {
            return;
        }
        foreach (var previewEnemy in previewEnemys)
        {
            previewEnemy.currentEnemyHP = maxHP;
        }
        // Values below 1 are raised to Normal; for example 0 or -2 become 1, and 2 becomes Medium.
        currentAttackLevel = (AttackLevel) Math.Max(attackLevel, 1);
        isPreviewActive = flag;
        if (flag)
        {
            currentStarLevel = starLevel;
            MessageBoxManager.Instance.Open(MessageBoxName.SkillPreviewMessageBox, new MessageBoxManager.MessageBoxArgs()
            {
                titleText = "攻击预览",
                resultCallback = ResultCallBack
            });
            ExitSkillPreview = OnExit;
        }
        else
        {
            MessageBoxManager.Instance.Close(MessageBoxName.SkillPreviewMessageBox,true);
            foreach (KeyValuePair<GameObject, Queue<GameObject>> pair in freeBulletContainer)
            {
                foreach (GameObject pooledBullet in pair.Value)
                {
                    Destroy(pooledBullet);
                }
                pair.Value.Clear();
            }
            freeBulletContainer.Clear();
            State = PreviewState.Idle;
            if(ExitSkillPreview!=null)
            {
                ExitSkillPreview();
            }
        }
        damageEnabled = false;
        previewCamera.SetActive(flag);
        if (!flag)
        {
            if (animatorController)
            {
                animatorController.Play("Idle", 0);
                animatorController.gameObject.SetActive(false);
            }

            if (skillInstance)
            {
                skillInstance.SetActive(false);
            }

            return;
        }



        // This lookup by assetName is overwritten by CreateModels, which builds a fresh config
        // from the weapon.
        currentConfig = null;
        foreach (var previewConfig in previewConfigs)
        {
            if(previewConfig.skillName==assetName)
            {
                currentConfig = previewConfig;
                break;
            }
        }

        CreateModels(null, assetName, false,isDoubleHand);

        // From here on UpdateNormalAttack drives shots, since previewAttackTimer and the other
        // attack timers advance only in AttackPreview.
        State = PreviewState.AttackPreview;

        animatorController.gameObject.SetActive(true);
        if (cachedWeaponType == WeaponConfig.WeaponType.DoubleHand)
        {
            animatorController.Play("ATK", 0);
        }
        else
        {
            animatorController.Play("ATK_S",0);
        }

    }

    /// <summary>
    /// Uses the same Idle guard for opening. The message box is touched only when its manager
    /// exists. Opening builds the model without reading weapon data, loads the skill prefab,
    /// selects the previewConfigs entry whose skillName matches, plays its animation and enters
    /// Prepare. A matching entry must exist, otherwise currentConfig keeps its previous value.
    /// </summary>
    public void PreviewSkill(CharacterItemModel itemModel, string assetName, string skillName, bool flag, bool isDoubleHand)
    {
        if (flag && State != PreviewState.Idle)
        {
            return;
        }
        // Recreated on every call, so the replay gap always starts at the full autoPlayFrequency.
        this.autoPlayTimer=new Timer(autoPlayFrequency);
        isPreviewActive = flag;
        if (flag)
        {
            if (MessageBoxManager.Instance)
            {
                MessageBoxManager.Instance.Open(MessageBoxName.SkillPreviewMessageBox, new MessageBoxManager.MessageBoxArgs()
                {
                    titleText = "主动技能预览",
                    resultCallback = ResultCallBack
                });
            }
        }
        else
        {
            if (MessageBoxManager.Instance)
            {
                MessageBoxManager.Instance.Close(MessageBoxName.SkillPreviewMessageBox, true);
            }
        }
        damageEnabled = false;
        previewCamera.SetActive(flag);
        if (!flag)
        {
            if (animatorController)
            {
                animatorController.gameObject.SetActive(false);
            }

            if (skillInstance)
            {
                skillInstance.SetActive(false);
            }

            return;
        }

        CreateModels(itemModel, assetName,true,isDoubleHand);
        CreateSkill(skillName);

       
        foreach (var previewConfig in previewConfigs)
        {
            if(previewConfig.skillName==skillName)
            {
                currentConfig = previewConfig;
                break;
            }
        }
        if (animatorController)
        {
            animatorController.gameObject.SetActive(true);
            animatorController.Play(currentConfig.skillAnimationName, 0, 0);
        }
        if (skillInstance)
        {
            skillInstance.SetActive(true);
        }
        // The Prepare transition fires StartSkill, and the new timer makes Update move to Taking
        // after prepareDuration.
        State = PreviewState.Prepare;
        timer=new Timer(currentConfig.prepareDuration);
    }

    /// <summary>
    /// Deactivates the instance, parks it under freeNode at local origin, and queues it under its
    /// prefab key, creating the queue on first return. The shooters reverse this by activating the
    /// instance and detaching it before reuse.
    /// </summary>
    public void RecycleBullet(GameObject instance, GameObject prefab)
    {
        instance.SetActive(false);
        instance.transform.SetParent(freeNode,false);
        instance.transform.localPosition = Vector3.zero;
        if (freeBulletContainer.ContainsKey(prefab))
        {
            freeBulletContainer[prefab].Enqueue(instance);
        }
        else
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            queue.Enqueue(instance);
            freeBulletContainer.Add(prefab,queue);
        }
    }
}
