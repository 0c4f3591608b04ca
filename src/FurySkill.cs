/*
 * Runs a character skill that damages everything in a sphere when taken and again when it ends,
 * drops coins and fires a bullet along the player's center spline. While it is active, the
 * character is swapped to a skill model whose animator plays an attack whenever the sensor reports
 * a target. Hits from the attack box also drop coins. The model switcher is looked up once on the
 * current character, and without it the model swap and the bullet are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

//凌虚步
public class FurySkill : BaseCharacterSkill
{
    public DamageArgs args;
    public float damageRadius;
    public LayerMask layerMask;

    public ParticleSystem startFx;
    public AttackBox attckBox;
    public SensorController attackSensor;
    
    public ParticleSystem leftAttackFx;
    public ParticleSystem rightAttackFx;

    public GameObject dropGoldPrefab;
    public int dropNumber;//爆炸生成金币数
    public int numberRandom;//随机生成金币

    CustomizationController customization;

    //技能fly状态
    public GameObject bulletPrefab;
    public Vector3 bulletOffset;


    private FurySkillModelSwitcher modelSwitcher;
    private readonly string skillName = "FurySkill";

    public override string SkillName
    {
        get
        {
            return skillName;
        }
    }
    /// <summary>
    /// Hooks the sensor to DamageEvent and the attack box to DropCoin, and uses the player as the
    /// damage sender for both damage sources.
    /// </summary>
    void Awake()
    {
        args.sender = PlayerController.Instance.gameObject;
        base.OnAwake();
        attckBox.SetEnable(false);
        attackSensor.TriggerEnter += DamageEvent;
        attckBox.damage.sender = PlayerController.Instance.gameObject;
        attckBox.DamageEvent += DropCoin;
        customization = PlayerController.Instance.customization;

    }

    /// <summary>
    /// Each sensor trigger plays the skill model's attack animation and reports the collider's
    /// IDamageable, which may be null.
    /// </summary>
    void DamageEvent(Collider obj)
    {
        if (modelSwitcher)
        {
            modelSwitcher.skillAnimator.SetTrigger("Attack");
        }
        IDamageable damageable = obj.GetComponent<IDamageable>();
        OnDamagedTarget(damageable);
    }

    protected override void OnTakeCharacterSkill()
    {
        if (GameAudioManager.GetInstance())
        {

        }
        startFx.gameObject.SetActive(true);
        startFx.Play();
        // Colliders that share a rigidbody resolve to the same IDamageable, and the set damages it
        // only once. Coins still drop for each collider found.
        Collider[] hits = Physics.OverlapSphere(transform.position, damageRadius, layerMask);
        var damaged = new HashSet<IDamageable>();
        foreach (Collider col in hits)
        {
            IDamageable damageable = col.attachedRigidbody ?
                col.attachedRigidbody.GetComponent<IDamageable>() : col.GetComponent<IDamageable>();
           
            if (damageable != null && damaged.Add(damageable))
            {
                damageable.Damage(args);
            }
            DropCoin(col.gameObject);
        }
        attckBox.SetEnable(true);
        
        // When no switcher is found, the method returns here with the attack box already enabled,
        // and no bullet is fired.
        if (modelSwitcher == null)
        {
            modelSwitcher = customization.CurrentCharacter.GetComponent<FurySkillModelSwitcher>();
            if (modelSwitcher == null)
            {
                return;
            }
        }
        // Points the model's event redirector at this transform before the swap.
        modelSwitcher.eventRedirector.target = transform;
        modelSwitcher.SwitchToSkillModel(true);
        modelSwitcher.skillAnimator.SetTrigger("Skill");
        // Advances the skill animator by one frame's delta so the Skill trigger is evaluated
        // immediately.
        modelSwitcher.skillAnimator.Update(Time.deltaTime);
        SkillShoot();
    }

    protected override void OnCharacterSkillEnd()
    {
        if (GameAudioManager.GetInstance())
        {

        }
        attckBox.SetEnable(false);
        if (modelSwitcher)
        {
            modelSwitcher.SwitchToSkillModel(false);
        }
        // A clone is damaged without an additional effect, so the shared args keep theirs for the
        // next take.
        DamageArgs effectArgs = args.Clone();
        effectArgs.additionalEffect = AdditionalEffect.None;

        Collider[] hits = Physics.OverlapSphere(transform.position, damageRadius, layerMask);
        var damaged = new HashSet<IDamageable>();
        foreach (Collider col in hits)
        {
            IDamageable damageable = col.attachedRigidbody ?
                col.attachedRigidbody.GetComponent<IDamageable>() : col.GetComponent<IDamageable>();
           
            if (damageable != null && damaged.Add(damageable))
            {
                damageable.Damage(effectArgs);
            }
        }
    }

    void SkillShoot()
    {
        var bullObj = Instantiate(bulletPrefab);
        var bullet = bullObj.GetComponent<FurySkillBullet>();
        var player = PlayerController.Instance;
        bullet.Init(player.GetCenterSpline(), player.transform.position + bulletOffset, this);
    }

    /// <summary>
    /// Only the exact messages "Left" and "Right" play an effect; anything else is ignored.
    /// </summary>
    void PlayFx(string message)
    {
        if (message == "Left")
        {
            leftAttackFx.gameObject.SetActive(true);
            leftAttackFx.Play();
        }
        else if (message == "Right")
        {
            rightAttackFx.gameObject.SetActive(true);
            rightAttackFx.Play();
        }
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the maximum, so dropNumber 5 with numberRandom 2
    /// spawns from 3 to 6 coins. A count of zero or less spawns none.
    /// </summary>
    public void DropCoin(GameObject other)
    {
        for (int i = Random.Range(dropNumber-numberRandom,dropNumber+numberRandom); i > 0; i--)
        {
            CollectableItemSpawner.Instance.SpawnCoin(dropGoldPrefab, other.transform.position, true);
        }
    }
}
