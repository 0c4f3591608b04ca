/*
 * Tracks targets reported by targetSensor, picks one each frame and fires pooled projectiles at it
 * on a timer. TargetEnter and TargetExit add and remove BulletIndicator entries in
 * validTargetList. Update then runs CheckHasValidTarget, which sizes a sight range with a capsule
 * cast, flags entries as in sight and prunes stale ones. It follows with GetClosestTarget, then
 * Attack when the fire timer ends, and TargetLockAttack when the missile timer has also ended.
 * Projectiles come from per-prefab queues in freeBulletContainer or are instantiated, and
 * RecycleBullet puts them back; pendingList is scratch space shared by pruning and lock-on firing,
 * and Start must run first because it creates the timers and collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Passes itself as the container argument to each bullet's InitBullet and each TargetLockMissile's
/// Init; RecycleBullet is the pool's return path for both.
/// </summary>
public class AttackController : MonoBehaviour, IBulletContainer
{
    /// <summary>
    /// One tracked target. inEyeSight is rewritten on each CheckHasValidTarget pass and filtered on
    /// by GetClosestTarget and GetClosestTargets, while GetSingleTargetList ignores it.
    /// </summary>
    [Serializable]
    public class BulletIndicator
    {
        /// <summary>
        /// 子弹的目标物体
        /// </summary>
        public GameObject obj;
        /// <summary>
        /// 子弹的目标物体建构位置
        /// </summary>
        public ISlicableTarget slicableTarget;

        public bool inEyeSight;
    }
    /// <summary>
    /// 目标检测器
    /// </summary>
    public SensorController targetSensor;
    /// <summary>
    /// 飞镖的预制体
    /// </summary>
    public GameObject bulletPrefab;

    /// <summary>
    /// Prefab for lock-on missiles and also their pool key; while it is null TargetLockAttack
    /// returns at once.
    /// </summary>
    public GameObject targetLockPrefab;

    /// <summary>
    /// Index 0 is the left muzzle and index 1 the right. Attack and TargetLockAttack need both, and
    /// CheckHasValidTarget takes its cast height from index 0.
    /// </summary>
    public Transform[] shootPoints;

    public Transform bowShootPoint;
    /// <summary>
    /// 角色本身
    /// </summary>
    public PlayerController owner;
    /// <summary>
    /// 飞镖子弹的发射频率
    /// </summary>
    public float attackFrequency;
    /// <summary>
    /// 子弹频率的定时器
    /// </summary>
    private Timer timer;

    /// <summary>
    /// Period targetLockFrequency. It only advances on frames where Update found a target and is
    /// only tested when the main timer fires, so a lock-on salvo always goes out together with a
    /// regular shot.
    /// </summary>
    private Timer missileTimer;

    /// <summary>
    /// Parent for inactive pooled projectiles; RecycleBullet parks them here at local origin.
    /// </summary>
    public Transform freeNode;
    
    /// <summary>
    /// Template only: each projectile gets damage.Clone(), not this field.
    /// </summary>
    public DamageArgs damage;

    /// <summary>
    /// Divides attackFrequency to give the fire period and is remapped by ReSampleAnimationSpeed;
    /// Start adds the external AttackSpeed parameter to it when external data is in use.
    /// </summary>
    public float attackSpeedScale;

    public float attackAnimationDuration;

    /// <summary>
    /// Input range of ReSampleAnimationSpeed; attackAnimationSpeedRange is its output range.
    /// </summary>
    public Vector2 attackSpeedRange;

    public Vector2 attackAnimationSpeedRange;

    /// <summary>
    /// Pool of inactive projectiles keyed by prefab. A queue is created on the first RecycleBullet
    /// for that prefab, and a missing or empty queue makes the firing code call Instantiate.
    /// </summary>
    private Dictionary<GameObject, Queue<GameObject>> freeBulletContainer;

    /// <summary>
    /// Targets the sensor reported. Entries leave on TargetExit, or in CheckHasValidTarget once
    /// they are null, destroyed, inactive or behind the owner.
    /// </summary>
    private List<BulletIndicator> validTargetList;
    /// <summary>
    /// 预备移除的子弹列表
    /// </summary>
    private List<BulletIndicator> pendingList;

    private bool isAttackValid = false;

    public bool IsAttackValid
    {
        get { return isAttackValid; }
        // Only acts on a change: the new value goes to owner.Attack, and switching on clears
        // isLeftShootPoint so the first shot of an attack run comes from shootPoints[1].
        set
        {
            if (isAttackValid == value)
            {
                return;
            }
            isAttackValid = value;
            owner.Attack(isAttackValid);

            if(isAttackValid)
            {
                isLeftShootPoint = false;
            }
        }
    }

    internal float attackAnimationSpeed;

    public AudioClip audioClip;

    /// <summary>
    /// Muzzle selector flipped after every projectile, or once per volley in multi-bullet mode;
    /// false selects shootPoints[1].
    /// </summary>
    private bool isLeftShootPoint = false;

    public float velocity = 10.0f;

    /// <summary>
    /// The lock-on target lists only take targets more than this far ahead along z.
    /// </summary>
    public float minDistance = 20.0f;

    public float targetLockFrequency = 3.0f;

    public float targetLockVelocity = 30.0f;

    /// <summary>
    /// 开启多个Bullet控制
    /// </summary>
    public bool enableMultipleBullet;

    /// <summary>
    /// Read only when useOffsetZ is set: the three-way spread then aims at owner z plus this offset
    /// instead of the target's z.
    /// </summary>
    public float vituralTargetOffsetZ;

    public bool useOffsetZ;

    /// <summary>
    /// When set, Update skips all targeting and UpdateAnimationDebug fires Attack(null) on the fire
    /// timer with IsAttackValid forced to debugFlag.
    /// </summary>
    public bool enableDebug;

    public bool debugFlag;
    #region Start
    /// <summary>
    /// Subscribes to the sensor before any Update so entries exist for targeting; the external
    /// attack-speed bonus has to be added before the fire timer is built from attackSpeedScale.
    /// </summary>
    void Start()
    {
        missileTimer = new Timer(targetLockFrequency, false);
        freeBulletContainer = new Dictionary<GameObject, Queue<GameObject>>();
        validTargetList = new List<BulletIndicator>();
        pendingList = new List<BulletIndicator>();
        targetSensor.TriggerEnter += TargetEnter;
        targetSensor.TriggerExit += TargetExit;
        if (GameData.Instance.UseExternalData)
        {
            GameDataSourceModel dataSource = GameData.Instance.DataSource;
            attackSpeedScale += dataSource.GetFloatParameter(Gravity.DravoRo.ModifyDataType.AttackSpeed);
        }
        // The period shrinks as attackSpeedScale, with the external data bonus, grows, e.g.
        // frequency 1.0 at scale 2 fires every 0.5.
        timer = new Timer(attackFrequency / attackSpeedScale, false);

        // Base animation speed, then scaled by the remapped attack speed. Example: duration 1 and
        // frequency 0.5 give 1 / (2 × 0.5) = 1.
        attackAnimationSpeed = attackAnimationDuration / (2.0f * attackFrequency);
        attackAnimationSpeed *=  ReSampleAnimationSpeed(attackSpeedScale);
    }

    /// <summary>
    /// Linear remap of speed from attackSpeedRange to attackAnimationSpeedRange with no clamping,
    /// so values outside the input range extrapolate. Example: ranges (1, 2) and (1, 1.5) with
    /// speed 1.5 give 1 + 0.5 × 0.5 / 1 = 1.25.
    /// </summary>
    private float ReSampleAnimationSpeed(float speed)
    {
        var animationMin = attackAnimationSpeedRange.x;

        //be divided num
        var speedSpan = attackSpeedRange.y - attackSpeedRange.x;

        var animationSpan = attackAnimationSpeedRange.y - attackAnimationSpeedRange.x;

        return animationMin + (speed - attackSpeedRange.x) * animationSpan / speedSpan;
    }
    #endregion
    #region Target enter and Exit
    private void TargetExit(Collider other)
    {
        // Matches on the collider's own object and gathers matches in pendingList first, so
        // validTargetList is not changed while being indexed; every matching entry is removed.
        for (int i = 0; i < validTargetList.Count; i++)
        {
            BulletIndicator bullet = validTargetList[i];
            if (bullet.obj == other.gameObject)
            {
                pendingList.Add(bullet); 
            }
        }

        for (int i = 0; i < pendingList.Count; i++)
        {
            validTargetList.Remove(pendingList[i]);
        }

        pendingList.Clear();
    }

    private void TargetEnter(Collider collider)
    {
        // A collider with an attached Rigidbody is tracked by the Rigidbody's object; anything
        // without an ISlicableTarget component is ignored.
        GameObject target = (null != collider.attachedRigidbody) ? collider.attachedRigidbody.gameObject : collider.gameObject;
        var slicableTarget = target.GetComponent<ISlicableTarget>();

        if (null == slicableTarget)
        {
            return;
        }

        BulletIndicator bulletInfo = new BulletIndicator();
        bulletInfo.slicableTarget = slicableTarget;
        bulletInfo.obj = target;
        // There is no duplicate check, so entering again adds another entry for the same object.
        validTargetList.Add(bulletInfo);
    }
    #endregion
    #region Update
    void UpdateAnimationDebug()
    {
        if (!enableDebug)
        {
            return;
        }
        timer.Update();
        if (timer.IsEnd)
        {
            timer.Reset();
            IsAttackValid = debugFlag;
            Attack(null);
        }
    }

    /// <summary>
    /// Each failed check turns attacking off and returns before the timers advance, so both timers
    /// keep their progress while there is no target.
    /// </summary>
    void Update()
    {
        UpdateAnimationDebug();

        if (enableDebug)
        {
            return;
        }

        if (!owner.IsValidAttackState)
        {
            IsAttackValid = false;
            return;
        }
        
        // if not valid enemy, just return
        if (!CheckHasValidTarget())
        {
            IsAttackValid = false;
            return;
        }

        // Can be null even after CheckHasValidTarget succeeded, because it adds lane, spline and
        // validity filters.
        BulletIndicator validTarget = GetClosestTarget();
        if (validTarget == null)
        {
            IsAttackValid = false;
            return;
        }

        IsAttackValid = true;
        timer.Update();
        missileTimer.Update();
        if (timer.IsEnd)
        {
            timer.Reset();
            Attack(validTarget);
            if (missileTimer.IsEnd)
            {
                missileTimer.Reset();
                TargetLockAttack(validTarget);
            }
        }
    }
    #endregion
    /// <summary>
    /// 视野内存在有效目标时结果为True 否则为false
    /// </summary>
    /// <returns></returns>
    bool CheckHasValidTarget()
    {
        // Sight range defaults to maxDetectDistance. The capsule runs between the two points
        // offsets at shoot height, along transform.forward, on eyeSightBlockLayer. MemoryCache
        // holds a single hit, and if that hit's collider has no ISlicableTarget the range shrinks
        // to its distance.
        float distance = maxDetectDistance;
        Vector3 center = owner.transform.position;
        center.y = shootPoints[0].position.y;
        Vector3 point1 = center + points[0];
        Vector3 point2 = center + points[1];

        int hitCount = Physics.CapsuleCastNonAlloc(point1, point2, radius, transform.forward, MemoryCache, maxDetectDistance, eyeSightBlockLayer);
        if (0 == hitCount)
        {

        }
        else 
        {
            var boss = MemoryCache[0].collider.GetComponent<ISlicableTarget>();
            if(null != boss)
            {
            }
            else
            {
                distance = MemoryCache[0].distance; 
            }
        }

        int validNum = 0;
        BulletIndicator sightTarget = null;
        for (int i = 0; i < validTargetList.Count; i++)
        {
            if (validTargetList[i] == null)
            {
                pendingList.Add(validTargetList[i]);
                continue;
            }

            if (validTargetList[i].obj == null)
            {
                pendingList.Add(validTargetList[i]);
                continue;
            }

            if (!validTargetList[i].obj.activeInHierarchy)
            {
                pendingList.Add(validTargetList[i]);
                continue;
            }
            // Distance ahead along z only. A negative value means behind and the entry is dropped,
            // and 0 up to distance means in sight. Example: with range 30, a target 10 ahead is in
            // sight, while one 40 ahead stays tracked but not in sight.
            float zoffset = validTargetList[i].slicableTarget.CurrentPosition.z - owner.transform.position.z; 
            if(zoffset < 0)
            {
                pendingList.Add(validTargetList[i]);
                continue;
            }

            if(zoffset > distance)
            {
                validTargetList[i].inEyeSight = false;
            }else
            {
                validTargetList[i].inEyeSight = true;
                sightTarget = validTargetList[i];
                validNum++;
            }

        }
        // remove the dead remove
        for (int i = 0; i < pendingList.Count; i++)
        {
            validTargetList.Remove(pendingList[i]);
        }

        pendingList.Clear();

        // A lone boss element counts as no target while the boss controller marks targets invalid.
        // The check tests the entry counted as in sight.
        if(validNum == 1 && sightTarget.slicableTarget is IBossBattleElement && BossBattleController.Instance.targetInvalid)
        {
            return false;
        }

        return validNum > 0;
    }

    /// <summary>
    /// 找出最近的有效目标，进行跟踪
    /// 有效目标：
    /// 目标在本路径上，在攻击范围前方
    /// </summary>
    /// <returns></returns>
    BulletIndicator GetClosestTarget()
    {
        // Applies the lane rules, then keeps the smallest positive z distance, returning null if
        // nothing passes. Without enableMultipleBullet a NavagationEnemy must be within 0.5 of the
        // owner's x, and other targets must be on the owner's spline or the next one. With it any
        // target within 2.5 on x qualifies. Example: qualifying targets 5 and 12 ahead give the
        // one at 5.
        BulletIndicator closetsTarget = null;
        float closestDist = float.MaxValue;
        for (int i = 0; i < validTargetList.Count; i++)
        {
            BulletIndicator bullet = validTargetList[i];
            if(!bullet.inEyeSight)
            {
                continue;
            }
            if (bullet.slicableTarget == null)
            {
                continue;
            }

            if (!bullet.slicableTarget.IsValidTarget)
            {
                continue;
            }

            if (bullet.slicableTarget is NavagationEnemy && !enableMultipleBullet)
            {
                if (MathUtility.Approximately(bullet.slicableTarget.CurrentPosition.x, owner.transform.position.x, 0.5f))
                {

                }
                else
                {
                    continue;
                }
            }
            else
            {
                if (!enableMultipleBullet && bullet.slicableTarget.Locomotion.CurrentSpline != owner.locomotion.CurrentSpline
                    && bullet.slicableTarget.Locomotion.CurrentSpline != CurvySplineHelper.GetNextSpline(owner.locomotion.CurrentSpline))
                {
                    continue;
                }

                if (enableMultipleBullet)
                {
                    float targetX = bullet.slicableTarget.CurrentPosition.x;
                    targetX = Mathf.Abs(targetX - owner.transform.position.x);
                    if (targetX > 2.5f)
                    {
                        continue;
                    }
                }
            }
            float dist = bullet.slicableTarget.CurrentPosition.z - owner.transform.position.z;
            if (dist < closestDist && dist > 0)
            {
                closestDist = dist;
                closetsTarget = bullet;
            }
        }
        return closetsTarget;
    }

    void GetSingleTargetList(List<BulletIndicator> targetList)
    {
        // closestDist stays at float.MaxValue, so this appends every non-flying valid target more
        // than minDistance ahead, in or out of sight, to whatever targetList already holds.
        float closestDist = float.MaxValue;

        for (int i = 0; i < validTargetList.Count; i++)
        {
            BulletIndicator bullet = validTargetList[i];
            if (bullet.slicableTarget == null)
            {
                continue;
            }

            if (bullet.slicableTarget is FlyingEnemy)
            {
                continue;
            }

            if (!bullet.slicableTarget.IsValidTarget)
            {
                continue; 
            }
   
            float dist = bullet.slicableTarget.CurrentPosition.z - owner.transform.position.z;
            if (dist < closestDist && dist > minDistance)
            {
                targetList.Add(bullet);
            }
        }
    }

    void GetClosestTargets(List<BulletIndicator> targetList)
    {
        // Picks the nearest target beyond minDistance in each of three lanes, by world x within
        // 0.001 of -2.5, 0 and 2.5. Flying, out-of-sight and invalid targets are skipped, and
        // other x values match no lane.
        BulletIndicator leftTarget = null;
        BulletIndicator middleTarget = null;
        BulletIndicator rightTarget = null;
        float leftDist = float.MaxValue;
        float middleDist = float.MaxValue;
        float rightDist = float.MaxValue;
        for (int i = 0; i < validTargetList.Count; i++)
        {
            BulletIndicator bullet = validTargetList[i];
            if (!bullet.inEyeSight)
            {
                continue;
            }
            if (bullet.slicableTarget == null)
            {
                continue;
            }

            if (bullet.slicableTarget is FlyingEnemy)
            {
                continue;
            }

            if (!bullet.slicableTarget.IsValidTarget)
            {
                continue;
            }

            float dist = bullet.slicableTarget.CurrentPosition.z - owner.transform.position.z;
            if (MathUtility.Approximately(bullet.slicableTarget.CurrentPosition.x, 0, 0.001f))
            {
                if (dist < middleDist && dist > minDistance)
                {
                    middleDist = dist;
                    middleTarget = bullet;
                }
            }
            else if (MathUtility.Approximately(bullet.slicableTarget.CurrentPosition.x, -2.5f, 0.001f))
            {
                if (dist < leftDist && dist > minDistance)
                {
                    leftDist = dist;
                    leftTarget = bullet;
                }
            }
            else if (MathUtility.Approximately(bullet.slicableTarget.CurrentPosition.x, 2.5f, 0.001f))
            {
                if (dist < rightDist && dist > minDistance)
                {
                    rightDist = dist;
                    rightTarget = bullet;
                }
            }
        }
        // Adds nothing when all lanes are empty; otherwise always adds three slots in left,
        // middle, right order, with null for an empty lane.
        if (leftTarget == null && rightTarget == null && middleTarget == null)
        {
            return;
        }
        targetList.Add(leftTarget);
        targetList.Add(middleTarget);
        targetList.Add(rightTarget);
    }
    
    /// <summary>
    /// ContextMenu lets Attack be run from the Inspector. It plays the attack sound when an audio
    /// manager exists, then either hands off to AttackMultipleBullet or fires one pooled bullet
    /// from the alternating muzzle.
    /// </summary>
    [ContextMenu("Attack")]
    void Attack(BulletIndicator target)
    {
        Transform shootPoint = null;

        if(null != GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.Attack, this);
        }

        if (enableMultipleBullet)
        {
            if (isLeftShootPoint)
            {
                shootPoint = shootPoints[0];
            }
            else
            {
                shootPoint = shootPoints[1];
            }
            AttackMultipleBullet(target, shootPoint, isLeftShootPoint);
            isLeftShootPoint = !isLeftShootPoint;
            return;
        }

        GameObject missile;
        if (freeBulletContainer.ContainsKey(bulletPrefab) && freeBulletContainer[bulletPrefab].Count > 0)
        {
            missile = freeBulletContainer[bulletPrefab].Dequeue();
        }
        else
        {
            missile = GameObject.Instantiate(bulletPrefab);
        }

        if (isLeftShootPoint)
        {
            shootPoint = shootPoints[0];
        }
        else
        {
            shootPoint = shootPoints[1];
        }

        isLeftShootPoint = !isLeftShootPoint;
        missile.SetActive(true);
        missile.transform.SetParent(null);
        missile.transform.position = shootPoint.position;
        Bullet missileController = missile.GetComponent<Bullet>();
        missileController.InitBullet(bulletPrefab, velocity, this, target);
        missileController.damageArgs = damage.Clone();
        if (target == null)
        {
            // With no target the bullet flies to a point 20 units ahead of the muzzle along z.
            Vector3 virtualTarget = new Vector3(shootPoint.position.x, shootPoint.position.y, shootPoint.position.z + 20);
            missileController.SetVirtualTarget(virtualTarget);
        }

        // Called after the flip, so the flag passed is true when shootPoints[1] fired.
        missileController.PlayFx(isLeftShootPoint);
    }

    void AttackMultipleBullet(BulletIndicator target, Transform shootPoint, bool isLeftShootPoint)
    {
        // All three shots share this z and the target's y. They are launched with a null target
        // and steer to the virtual points.
        float targetZPos = useOffsetZ ? owner.transform.position.z + vituralTargetOffsetZ : target.slicableTarget.CurrentPosition.z;
        // Example: owner at x 0 and z 100, with useOffsetZ and offset 15, gives aim points (-2.5,
        // y, 115), (2.5, y, 115) and (0, y, 115) for i = 0, 1 and 2.
        for (int i = 0; i < 3; i++)
        {
            GameObject missile;
            if (freeBulletContainer.ContainsKey(bulletPrefab) && freeBulletContainer[bulletPrefab].Count > 0)
            {
                missile = freeBulletContainer[bulletPrefab].Dequeue();
            }
            else
            {
                missile = GameObject.Instantiate(bulletPrefab);
            }

            missile.SetActive(true);
            missile.transform.SetParent(null);
            missile.transform.position = shootPoint.position;
            Bullet missileController = missile.GetComponent<Bullet>();
            missileController.InitBullet(bulletPrefab, velocity, this, null);
            missileController.damageArgs = damage.Clone();
            missileController.PlayFx(isLeftShootPoint);
            if (i == 0)
            {
                Vector3 virtualTarget = new Vector3(owner.transform.position.x - 2.5f, target.slicableTarget.CurrentPosition.y, targetZPos);
                missileController.SetVirtualTarget(virtualTarget);
            }
            else if (i == 1)
            {
                Vector3 virtualTarget = new Vector3(owner.transform.position.x + 2.5f, target.slicableTarget.CurrentPosition.y, targetZPos);
                missileController.SetVirtualTarget(virtualTarget);
            }
            else
            {
                Vector3 virtualTarget = new Vector3(owner.transform.position.x, target.slicableTarget.CurrentPosition.y, targetZPos);
                missileController.SetVirtualTarget(virtualTarget);
            }
        }
    }


    void TargetLockAttack(BulletIndicator target)
    {
        if (targetLockPrefab == null)
        {
            return;
        }

        // pendingList is reused as the target buffer here and cleared before and after, so no
        // entries survive the call.
        pendingList.Clear();
        GetClosestTargets(pendingList);
        // Road starts at Left and advances only for fired items, since null slots continue first;
        // with an empty left lane the middle target gets Road.Left.
        TargetLockSkill.Road road = TargetLockSkill.Road.Left;
        foreach(var item in pendingList)
        {
            if(item == null)
            {
                continue;
            }
            GameObject missile;
            if (freeBulletContainer.ContainsKey(targetLockPrefab) && freeBulletContainer[targetLockPrefab].Count > 0)
            {
                missile = freeBulletContainer[targetLockPrefab].Dequeue();
            }
            else
            {
                missile = GameObject.Instantiate(targetLockPrefab);
            }
            Transform shootPoint = null;
            if (isLeftShootPoint)
            {
                shootPoint = shootPoints[0];
            }
            else
            {
                shootPoint = shootPoints[1];
            }

            // Each lock-on missile flips the muzzle, so a three-target salvo alternates sides.
            isLeftShootPoint = !isLeftShootPoint;
            missile.SetActive(true);
            missile.transform.SetParent(null);
            missile.transform.position = shootPoint.position;
            TargetLockMissile targetLock = missile.GetComponent<TargetLockMissile>();
            targetLock.Init(targetLockPrefab, targetLockVelocity, this, item, road);
            targetLock.damageArgs = damage.Clone();
            road++;
        }
        pendingList.Clear();
    }



    /// <summary>
    /// Mirrors the given local position across x for the left muzzle. Example: (0.5, 1, 0) sets
    /// left (-0.5, 1, 0) and right (0.5, 1, 0).
    /// </summary>
    public void SetShootPosition(Vector3 position)
    {
        Vector3 leftPosition = position;
        leftPosition.x = -position.x;
        shootPoints[0].localPosition = leftPosition;
        shootPoints[1].localPosition = position;
    }

    public void RegisterBossEnemy(GameObject enemy)
    {
    }

    public void ForceRefreshAttack()
    {
        // Boost movement turns attacking off instead; otherwise the unscaled attackFrequency is
        // passed to timer.Update to push the fire timer on.
        if (owner.IsBoostMoving)
        {
            IsAttackValid = false;
            return;
        }

        timer.Update(attackFrequency);
    }

    public void RecycleBullet(GameObject instance, GameObject prefab)
    {
        // Deactivates the instance and parks it under freeNode at local origin; firing code
        // reactivates it and sets its parent to null. The queue is chosen by the prefab argument,
        // so callers must pass the prefab the instance came from.
        instance.SetActive(false);
        instance.transform.SetParent(freeNode, false);
        instance.transform.localPosition = Vector3.zero;
        if (freeBulletContainer.ContainsKey(prefab))
        {
            freeBulletContainer[prefab].Enqueue(instance);
        }
        else
        {
            Queue<GameObject> freeQueue = new Queue<GameObject>();
            freeQueue.Enqueue(instance);
            freeBulletContainer.Add(prefab, freeQueue);
        }
    }

    public void GetValidTargets(List<BulletIndicator> targetList, TargetLockSkill.AttackPattern attackPattern)
    {
        // targetList is appended to and not cleared first.
        if(null == targetList)
        {
            Debug.LogError("Container equals null");
            return;
        }
        switch (attackPattern)
        {
            case TargetLockSkill.AttackPattern.DownSingleTarget:
            case TargetLockSkill.AttackPattern.Locked:
            case TargetLockSkill.AttackPattern.ForwardSingleTarget:
                GetSingleTargetList(targetList);
                if(targetList.Count == 0)
                {
                }else
                {
                    // Random.Range with ints excludes the upper bound, so the index is 0 to
                    // Count-1, and the list is then cut to that one entry. An empty result is left
                    // empty.
                    int randomIndex = UnityEngine.Random.Range(0, targetList.Count);
                    BulletIndicator match = targetList[randomIndex];
                    targetList.Clear();
                    targetList.Add(match);
                }
                break;
            case TargetLockSkill.AttackPattern.MultipleTarget:
            case TargetLockSkill.AttackPattern.MultipleTargetTop:
            case TargetLockSkill.AttackPattern.MultipleTargetLocked:
                // May add three slots including nulls; patterns not listed leave the list
                // unchanged.
                GetClosestTargets(targetList);
                break;
            default:
                break;
        }
    }

    #region debug
    /// <summary>
    /// Two offsets from the owner's position that give the capsule's end points in
    /// CheckHasValidTarget.
    /// </summary>
    public Vector3[] points;

    public float radius;

    public LayerMask eyeSightBlockLayer;

    /// <summary>
    /// Static, so it is shared by every instance, and its length of one caps the cast at one stored
    /// hit.
    /// </summary>
    private static readonly RaycastHit[] MemoryCache = new RaycastHit[1];

    /// <summary>
    /// With the default 0 the cast range is 0, and with no hit only targets exactly level in z
    /// count as in sight.
    /// </summary>
    public float maxDetectDistance = 0;

    #endregion
}
