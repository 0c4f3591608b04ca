/*
 * Passive character skill that fires by itself once its cooldown completes. OnUpdate calls
 * OnAutoTakeSkill, which asks the attack controller for target indicators matching attackPattern
 * and, if there are any, resets the cooldown and takes the skill. OnTakeCharacterSkill then fires
 * all bullets at once through Shoot, or one every delayTime through the ShootDelay coroutine,
 * depending on the pattern. Bullets come from a queue of recycled instances; RecycleBullet,
 * reached by bullets through IBulletContainer, parks them under freeNode for reuse. Indicators
 * without a live target fall back to virtual targets on three fixed lanes at x = -2.5, 0 and 2.5.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gravity.DravoRo;
using UnityEngine;

public class TargetLockSkill : BaseCharacterSkill, IBulletContainer, IPassiveSkill
{
    /// <summary>
    /// The single-target patterns and Locked fire in one go; the three Multiple patterns fire
    /// staggered. Locked and MultipleTargetLocked spawn Bullet at the target and set touchGround,
    /// while the other Multiple patterns use GoldPassiveSkillBullet.
    /// </summary>
    public enum AttackPattern
    {
        DownSingleTarget,
        MultipleTarget,
        Locked,
        ForwardSingleTarget,
        MultipleTargetTop,
        MultipleTargetLocked,
    }

    /// <summary>
    /// Lane index: the bullet index i is cast to Road, so 0 is Left, 1 Center and 2 Right.
    /// </summary>
    public enum Road
    {
        Left,
        Center,
        Right,
    }

    public string skillName;
    /// <summary>
    /// FIFO of inactive bullets, filled by RecycleBullet and emptied by GetBullet.
    /// </summary>
    private Queue<GameObject> freeBulletContainer;
    public AttackPattern attackPattern;
    public GameObject bulletPrefab;
    public Transform freeNode;
    /// <summary>
    /// Refilled by OnAutoTakeSkill before each take and read by Shoot and ShootDelay; one bullet is
    /// fired per entry, including entries whose target is gone.
    /// </summary>
    private List<AttackController.BulletIndicator> currentIndicator;
    public float initVelocity = 10;
    // Shoot from top
    public float bulletShootHeight;
    /// <summary>
    /// bulletShootHeight above is added to the spawn height, except in MultipleTargetTop where it
    /// is the absolute height. Only the z of this offset is used: virtual lane targets sit at this
    /// object's z plus offset.z.
    /// </summary>
    public Vector3 virtualTargetOffset;
    /// <summary>
    /// Indexed by bullet index in the multiple-target branches, so it needs at least as many
    /// entries as there are indicators.
    /// </summary>
    public Transform[] shootPoints;

    // Multiple attack
    public float delayTime;
    public int bulletCount;

    public override string SkillName
    {
        get
        {
            return skillName;
        }
    }

    void Awake()
    {
        OnAwake();
        freeBulletContainer = new Queue<GameObject>();
        currentIndicator = new List<AttackController.BulletIndicator>();
    }

    private GameObject GetBullet()
    {
        if (freeBulletContainer.Count > 0)
        {
            return freeBulletContainer.Dequeue();
        }

        // An empty pool makes a fresh instance, so the pool grows to the largest number of bullets
        // alive at once.
        var instance = Instantiate(bulletPrefab) as GameObject;
        return instance;
    }

    /// <summary>
    /// Restarts the cooldown: timer zero, ready flag cleared, state back to cooling; used before
    /// each automatic take and by RefeshSkill.
    /// </summary>
    private void ResetSkill()
    {
        CurrentTimer = 0;
        SkillCoolDown = false;
        SkillStateProperty = SkillState.CoolingState;
    }

    protected override void OnSkillPrepare()
    {
        base.OnSkillPrepare();
    }

    protected override void OnTakeCharacterSkill()
    {
        // Counts indicators whose target is still valid.
        PlayerController.Instance.PrepareSkill();

        var count = 0;
        foreach (var indicator in currentIndicator)
        {
            if (indicator == null || indicator.slicableTarget == null || !indicator.slicableTarget.IsValidTarget)
                continue;

            count++;
        }

        // If every target became invalid, nothing fires, although OnAutoTakeSkill has already
        // reset the cooldown.
        if (count == 0) return;

        switch (attackPattern)
        {
            case AttackPattern.DownSingleTarget:
            case AttackPattern.Locked:
            case AttackPattern.ForwardSingleTarget:
                Shoot();
                break;
            case AttackPattern.MultipleTarget:
            case AttackPattern.MultipleTargetTop:
            case AttackPattern.MultipleTargetLocked:
                // Stops a ShootDelay still running from an earlier take, so two volleys do not
                // interleave; that volley's remaining bullets are dropped.
                StopAllCoroutines();
                StartCoroutine(ShootDelay());
                break;
        }

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.PassivenSkill);
        }
    }

    protected override void OnCharacterSkillEnd()
    {
    }

    private void Shoot()
    {
        for (var i = 0; i < currentIndicator.Count; ++i)
        {
            var indicator = currentIndicator[i];
            var bulletInstance = GetBullet();
            bulletInstance.SetActive(true);
            bulletInstance.transform.SetParent(null);

            // Down spawns the bullet above the target's current position and fires it downward;
            // Forward spawns it above this object and fires it straight forward.
            if (attackPattern == AttackPattern.DownSingleTarget || attackPattern == AttackPattern.ForwardSingleTarget)
            {
                var bullet = bulletInstance.GetComponent<Bullet>();
                if (attackPattern == AttackPattern.DownSingleTarget)
                {
                    var spawnPoint = indicator.slicableTarget.CurrentPosition;
                    spawnPoint.y += bulletShootHeight;
                    bulletInstance.transform.position = spawnPoint;
                    // Shoot directions downwards
                    bullet.InitBullet(bulletPrefab, initVelocity, this, indicator, Vector3.down, true);
                }
                else if (attackPattern == AttackPattern.ForwardSingleTarget)
                {
                    var spawnPoint = transform.position;
                    spawnPoint.y += bulletShootHeight;
                    bulletInstance.transform.position = spawnPoint;
                    bullet.InitBullet(bulletPrefab, initVelocity, this, indicator, Vector3.forward, false);
                }

                // Apply attack points
                bullet.damageArgs.damagePoint = PlayerController.Instance.attributeConfig.AttackPoint;
            }
            else if (attackPattern == AttackPattern.Locked)
            {
                var bullet = bulletInstance.GetComponent<Bullet>();
                // Locked spawns the bullet on the indicator's object and passes no indicator, so
                // it flies straight forward from the target's spot.
                var spawnPoint = indicator.obj.transform.position;

                // Locked target's position
                bulletInstance.transform.position = spawnPoint;
                bullet.InitBullet(bulletPrefab, initVelocity, this, null, Vector3.forward, false);    // make it straight forward
                bullet.touchGround = true;

                bullet.damageArgs.damagePoint = PlayerController.Instance.attributeConfig.AttackPoint;
            }
            else
            {
                var bullet = bulletInstance.GetComponent<GoldPassiveSkillBullet>();
                // Spawns at this index's shoot point, raised by bulletShootHeight, and aims along
                // that point's forward.
                var spawnPoint = shootPoints[i].position;
                spawnPoint.y += bulletShootHeight;
                bulletInstance.transform.position = spawnPoint;
                bullet.InitBullet(bulletPrefab, initVelocity, this, indicator, shootPoints[i].forward, true);

                if (indicator == null || indicator.slicableTarget == null || indicator.obj == null)
                {
                    if (i == 0)
                    {
                        // No live target: the bullet aims at a virtual lane point, e.g. offset.z
                        // 20 with this object at z 5 puts lane 0 at (-2.5, 0, 25); indices above 2
                        // get no virtual target.
                        Vector3 position = new Vector3(-2.5f, 0, virtualTargetOffset.z + transform.position.z);
                        bullet.SetVirtualTarget(position);
                    }
                    else if (i == 1)
                    {
                        Vector3 position = new Vector3(0, 0, virtualTargetOffset.z + transform.position.z);
                        bullet.SetVirtualTarget(position);
                    }
                    else if (i == 2)
                    {
                        Vector3 position = new Vector3(2.5f, 0, virtualTargetOffset.z + transform.position.z);
                        bullet.SetVirtualTarget(position);
                    }
                }

                // Uses the index as the lane: 0 Left, 1 Center, 2 Right.
                bullet.SetRotation((Road)i);

                // Apply attack points by PassiveSkillAttackScale
                var passiveSkillAttackScale = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillAttackScale);
                // Damage is scaled by the skill attack parameter, e.g. AttackPoint 10 with scale
                // 0.5 gives 15.
                bullet.damageArgs.damagePoint = PlayerController.Instance.attributeConfig.AttackPoint * (1.0f + passiveSkillAttackScale);
            }
        }
    }

    /// <summary>
    /// Same per-indicator loop as Shoot for the Multiple patterns, but it yields a
    /// WaitForRealSeconds of delayTime after each bullet, including the last.
    /// </summary>
    private IEnumerator ShootDelay()
    {
        for (var i = 0; i < currentIndicator.Count; ++i)
        {
            var indicator = currentIndicator[i];
            var bulletInstance = GetBullet();
            bulletInstance.SetActive(true);
            bulletInstance.transform.SetParent(null);

            if (attackPattern == AttackPattern.MultipleTargetLocked)
            {
                var bullet = bulletInstance.GetComponent<Bullet>();
                // Without a live target the bullet spawns on the lane point at ground height and
                // uses that same point as its virtual target; for indices above 2 the point stays
                // at the world origin.
                if (indicator == null || indicator.slicableTarget == null || indicator.obj == null)
                {
                    var spawnPoint2 = Vector3.zero;
                    if (i == 0)
                    {
                        spawnPoint2 = new Vector3(-2.5f, 0, virtualTargetOffset.z + transform.position.z);
                    }
                    else if (i == 1)
                    {
                        spawnPoint2 = new Vector3(0, 0, virtualTargetOffset.z + transform.position.z);
                    }
                    else if (i == 2)
                    {
                        spawnPoint2 = new Vector3(2.5f, 0, virtualTargetOffset.z + transform.position.z);
                    }

                    bulletInstance.transform.position = spawnPoint2;
                    bullet.InitBullet(bulletPrefab, initVelocity, this, null, Vector3.forward, false);    // make it straight forward
                    bullet.SetVirtualTarget(spawnPoint2);
                }
                else
                {
                    var spawnPoint = indicator.obj.transform.position;
                    // Locked target's position
                    bulletInstance.transform.position = spawnPoint;
                    bullet.InitBullet(bulletPrefab, initVelocity, this, null, Vector3.forward, false);    // make it straight forward
                }

                bullet.touchGround = true;
                bullet.damageArgs.damagePoint = PlayerController.Instance.attributeConfig.AttackPoint;
            }
            else
            {
                var bullet = bulletInstance.GetComponent<GoldPassiveSkillBullet>();
                var spawnPoint = shootPoints[i].position;
                // MultipleTargetTop spawns above the target or lane at the absolute shoot height;
                // the other patterns spawn at the shoot point raised by that height.
                if (attackPattern == AttackPattern.MultipleTargetTop)
                {
                    spawnPoint = GetMultipleTopTargetPosition(i, indicator, bulletShootHeight);
                }
                else
                {
                    spawnPoint.y += bulletShootHeight;
                }

                bulletInstance.transform.position = spawnPoint;
                bullet.InitBullet(bulletPrefab, initVelocity, this, indicator, shootPoints[i].forward, true);

                if (indicator == null || indicator.slicableTarget == null || indicator.obj == null)
                {
                    if (i == 0)
                    {
                        Vector3 position = new Vector3(-2.5f, 0, virtualTargetOffset.z + transform.position.z);
                        bullet.SetVirtualTarget(position);
                    }
                    else if (i == 1)
                    {
                        Vector3 position = new Vector3(0, 0, virtualTargetOffset.z + transform.position.z);
                        bullet.SetVirtualTarget(position);
                    }
                    else if (i == 2)
                    {
                        Vector3 position = new Vector3(2.5f, 0, virtualTargetOffset.z + transform.position.z);
                        bullet.SetVirtualTarget(position);
                    }
                }

                bullet.SetRotation((Road)i);

                // Apply attack points by PassiveSkillAttackScale
                var passiveSkillAttackScale = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillAttackScale);
                bullet.damageArgs.damagePoint = PlayerController.Instance.attributeConfig.AttackPoint * (1.0f + passiveSkillAttackScale);
            }

            yield return new WaitForRealSeconds(delayTime);
        }
    }

    /// <summary>
    /// Spawn point at y = height, above the target's current position or, with no target, above
    /// lane point index; e.g. height 8, index 2, offset.z 20 and this object at z 5 give (2.5, 8,
    /// 25).
    /// </summary>
    private Vector3 GetMultipleTopTargetPosition(int index, AttackController.BulletIndicator indicator, float height)
    {
        if (indicator == null || indicator.slicableTarget == null || indicator.obj == null)
        {
            if (index == 0)
            {
                return new Vector3(-2.5f, height, virtualTargetOffset.z + transform.position.z);
            }
            else if (index == 1)
            {
                return new Vector3(0, height, virtualTargetOffset.z + transform.position.z);
            }
            else if (index == 2)
            {
                return new Vector3(2.5f, height, virtualTargetOffset.z + transform.position.z);
            }
        }

        var spawnPoint = indicator.slicableTarget.CurrentPosition;
        spawnPoint.y = height;
        return spawnPoint;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // While SkillCoolDown is set, auto-fire is tried on each update; a search that finds no
        // targets leaves the flag alone, so it is tried again on the next update.
        if (SkillCoolDown)
        {
            OnAutoTakeSkill();
        }
    }

    /// <summary>
    /// Starts in the cooling state with the timer at zero, so the first shot waits a full cooldown.
    /// </summary>
    public override void Init()
    {
        base.Init();
        CurrentTimer = 0;
        SkillStateProperty = SkillState.CoolingState;
        SkillCoolDown = false;
    }

    /// <summary>
    /// Duration changes have no effect on this skill.
    /// </summary>
    public override void ModifyValue(float newDuration)
    {
    }

    public override void RefeshSkill()
    {
        ResetSkill();
    }

    /// <summary>
    /// The bullet is parked inactive under freeNode at local origin; the prefab argument is not
    /// used, so every bullet returns to the same queue.
    /// </summary>
    public void RecycleBullet(GameObject instance, GameObject prefab)
    {
        instance.SetActive(false);
        instance.transform.SetParent(freeNode, false);
        instance.transform.localPosition = Vector3.zero;
        freeBulletContainer.Enqueue(instance);
    }

    /// <summary>
    /// Auto take skill if skill cooldown done
    /// </summary>
    public void OnAutoTakeSkill()
    {
        // No auto-fire while the boss battle marks targets invalid; the cooldown is not reset, so
        // firing is tried again on the next update.
        if (BossBattleController.Instance.targetInvalid)
        {
            return;
        }

        // Cleared before each search so targets from an earlier volley never carry over.
        currentIndicator.Clear();

        PlayerController.Instance.attackController.GetValidTargets(currentIndicator, attackPattern);

        if (currentIndicator.Count == 0)
        {
            return;
        }

        ResetSkill();
        TakeSkill();
    }
}
