/*
 * Runs a character attack skill that enables its hit box, effects and animation while the skill is
 * being taken. When the skill is taken, the object leaves its parent, records its world X and a
 * ground height found by raycast, and OnUpdate then moves it each frame according to followType.
 * After the skill ends, the particle effect keeps playing until fxTimer ends, and the skill cannot
 * be taken again until then. Hits reported by the attack box add score for dead enemies and set
 * score multipliers on obstacles. Init sets the reduced cooldown and the number of extra uses that
 * are refilled on each cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity.DravoRo;
#pragma warning disable 0108
/// <summary>
/// 连续攻击技能, 可以驱动攻击动画动作
/// </summary>
public class ContinousAttackSkill : BaseCharacterSkill
{
    /// <summary>
    /// Chooses how OnUpdate places this object relative to parentNode: None leaves it where it was
    /// put; FollowBoth copies the whole position; FollowZAxis keeps only Z, with X and Y at zero;
    /// XOZAxis keeps Z, with X and Y fixed at the values recorded when the skill was taken.
    /// </summary>
    public enum FollowType : int
    {
        None = 0,
        FollowBoth = 1,
        FollowZAxis = 2,
        XOZAxis = 3,
    }
    public string skillName;
    
    /// <summary>
    /// Enabled only between OnTakeCharacterSkill and OnCharacterSkillEnd. Start reparents it under
    /// the player's skill manager, so it is no longer a child of this object.
    /// </summary>
    public AttackBox attackBox;

    /// <summary>
    /// Optional; receives the "StartSkill" and "EndSkill" triggers, and both calls are skipped when
    /// it is null.
    /// </summary>
    public Animator fxAnimator;
    /// <summary>
    /// Duration given to fxTimer in Awake. It sets how long after the skill ends the particle
    /// effect is stopped and SkillCanTake is blocked.
    /// </summary>
    public float fxDisableTime;
    public FollowType followType;

    /// <summary>
    /// Layers the downward raycast in OnTakeCharacterSkill may hit when it looks for the floor
    /// height.
    /// </summary>
    public LayerMask ground;
    // after effect end, use fx outside can use this delay
	Timer fxTimer;
    /// <summary>
    /// True from the skill end until fxTimer ends. While it is true, OnUpdate keeps following and
    /// advances the timer, and SkillCanTake returns false.
    /// </summary>
    bool enableDelay = false;
    int extraSkillCount; //额外的技能运行时间
    /// <summary>
    /// Refilled to extraSkillCount on every cooldown and by ResetSkillCount. Each skill end with a
    /// positive count grants another use and lowers it by one.
    /// </summary>
    int runnintTimeSkillCount;//当前额外剩余技能时间

    List<BaseEffect> effects = new List<BaseEffect>();
    /// <summary>
    /// Captured only the first time the skill is taken, so every later use returns to that same
    /// parent.
    /// </summary>
    Transform parentNode;
    /// <summary>
    /// World X at take time and the ground Y under it (or its own Y when the ray misses), used by
    /// XOZAxis following and by None placement.
    /// </summary>
    float xPosition;
    float yPosition;
	public override string SkillName { get { return skillName; } }
    /// <summary>
    /// The attack box is disabled and its damage sender set to the player before the damage handler
    /// is subscribed, so PlayerController.Instance must already exist here.
    /// </summary>
    protected void Awake()
    {
        attackBox.SetEnable(false);
        attackBox.damage.sender = PlayerController.Instance.gameObject;
        base.OnAwake();
        attackBox.DamageEvent += DamageEvent;
        fxTimer = new Timer(fxDisableTime, false);
    }

    void Start()
    {

        attackBox.transform.SetParent(PlayerController.Instance.skillManager.transform);
    }

    /// <summary>
    /// Positioning runs before base.OnUpdate. For example, with XOZAxis, a parent at (3, 1.5, 40)
    /// and recorded x 0.5 and y 0.2, the object ends up at (0.5, 0.2, 40).
    /// </summary>
    public override void OnUpdate()
    {
        
        if (SkillStateProperty == SkillState.TakingState || enableDelay)
        {
            if (parentNode)
            {
				
				Vector3 position = Vector3.zero;
                switch (followType)
                {
                    case FollowType.None:
                        break;
                    case FollowType.FollowBoth:
                        base.transform.position = parentNode.position;
                        break;
                    // For example, a parent at (3, 1.5, 40) places the object at (0, 0, 40).
                    case FollowType.FollowZAxis:
                        position = parentNode.position;
                        position.y = 0;
                        position.x = 0;
                        base.transform.position = position;
                        break;
                    case FollowType.XOZAxis:
                        position = parentNode.position;
                        position.y = yPosition;
                        position.x = xPosition;
                        base.transform.position = position;
                        break;
                    default:
                        break;
                }
            }
        }

        base.OnUpdate();
        // Once the post-skill timer ends, the effect is stopped and the flag is cleared, which
        // lets SkillCanTake pass again.
        if (enableDelay)
        {
            fxTimer.Update();
            if (fxTimer.IsEnd)
            {
                ParticleSystemPlayHelper.PlayFx(skillFx, false);
                enableDelay = false;
            }
        }
    }
    public override void Init()
    {
        // The cooldown is cut by a fraction before base.Init runs. For example, a cooldown of 10
        // with a parameter of 0.2 becomes 8.
        if (GameData.Instance)
        {
            var dataSource = GameData.Instance.DataSource;
            coolDownTime -= coolDownTime * dataSource.GetFloatParameter(ModifyDataType.SkillCoolDown);
        }
        
        base.Init();
        // The extra-use parameter is rounded to the nearest whole number, so 1.6 gives 2 extra
        // uses per cooldown.
        extraSkillCount = Mathf.RoundToInt(GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.ExtraSkillCount));
        OnCoolDown += OnSkillCoolDown;
    }

    protected override void OnSkillPrepare()
    {
        SkillHintController.Instance.EnableSkillHint();
        var player = PlayerController.Instance;
        player.ResetAnimator(false);
        // Plays the character skill's animation state on animator layer 5 from its start, only
        // when the current customer's weapon skill is continuous.
        if (player.customization.Customer.weaponSkillContinous)
        {
            
            string stateName = player.skillManager.CharacterSkill.animationName;
            player.animator.Play(stateName, 5, 0);
        }
        else
        {
            
        }
    }

    /// <summary>
    /// Enables the hit box and effects, then detaches and places the object for the follow logic in
    /// OnUpdate.
    /// </summary>
    protected override void OnTakeCharacterSkill()
    {
        base.OnTakeCharacterSkill();
        attackBox.SetEnable(true);
        
        ParticleSystemPlayHelper.PlayFx(skillFx, true);
        if (fxAnimator)
        {
            fxAnimator.SetTrigger("StartSkill");
        }
        SkillHintController.Instance.DisableSkillHint();
        if (!parentNode)
        {
            parentNode = transform.parent;
        }
        // Zeroing the local position before detaching makes the object's world position equal to
        // its parent's at that moment.
        transform.localPosition = Vector3.zero;
        transform.SetParent(null);
        xPosition = transform.position.x;
        RaycastHit hit;

        // The ray starts 2 units above and runs 10 units down. An object at y 1 therefore searches
        // from y 3 to y -7 for ground.
        if (Physics.Raycast(transform.position + new Vector3(0, 2, 0), Vector3.down, out hit, 10.0f, ground))
        {
            yPosition = hit.point.y;
        }
        else
        {
            yPosition = transform.position.y;
        }

        // With None, OnUpdate never moves the object, so it stays at X 0 on the ground height for
        // the whole skill.
        if (followType == FollowType.None)
        {
            Vector3 position = transform.position;
            position.y = yPosition;
            position.x = 0;
            transform.position = position;
        }
        
        // Clearing the flag here drops any pending effect stop left over from a previous use.
        enableDelay = false;
        PlayActiveSkill();
    }

    protected override void OnCharacterSkillEnd()
    {
        attackBox.SetEnable(false);
        
        if (fxAnimator)
        {
            fxAnimator.SetTrigger("EndSkill");
        }
        // Starts the post-skill delay; OnUpdate stops the particle effect when fxTimer ends.
        enableDelay = true;
        fxTimer.Reset();
        // While extra uses remain, the use count is reset, the timer is set to the full
        // coolDownTime and SkillCoolDown is set. With extraSkillCount 2, the first two ends after
        // a refill take this branch and the third does not.
        if (runnintTimeSkillCount > 0)
        {
            CurrentUseTimes = 0;
            CurrentTimer = coolDownTime;
            if (CurrentTimer >= CoolDownTime && !SkillCoolDown)
            {
                SkillCoolDown = true;
            }
            EnableSkillFx = true;
            runnintTimeSkillCount--;
        }
        // Returns the object to the parent captured when the skill was first taken, at zero local
        // offset.
        if (parentNode)
        {
            transform.SetParent(parentNode);
            transform.localPosition = Vector3.zero;
        }

        float atkDuration = GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.TookSkillATKDuration);
        // Only a positive duration adds the effect. The effect then gets that duration, a value of
        // 2 and the Multiple operation, and GameData is refreshed afterwards.
        if (atkDuration > 0)
        {
            var effect = ItemEffectManager.Instance.AddEffect("AttackPointModifyEffect", EffectDisplayType.None, false);
            IParaModifiable modifiableEffect = effect as IParaModifiable;
            if (modifiableEffect != null)
            {
                modifiableEffect.ModifyDuration(atkDuration);
                modifiableEffect.ModifyValue(2f);
            }
            ScoreModifyEffect scoreEffect = effect as ScoreModifyEffect;
            scoreEffect.oprationType = ScoreModifyEffect.OprationType.Multiple;
            GameData.Instance.Refresh();
        }
        DisActiveSkill();
    }

    /// <summary>
    /// Unscaled delta time lets the player's animator advance during preparation even when
    /// Time.timeScale is 0.
    /// </summary>
    protected override void PrepareStateAction()
    {
        PlayerController.Instance.UpdateAnimator(Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Handles each hit from the attack box: it scores dead enemies, reports the damageable and
    /// sets obstacle multipliers.
    /// </summary>
    void DamageEvent(GameObject other)
    {
        IEnemy enemy = other.GetComponent<IEnemy>();
        GameData gameData = GameData.Instance;

        // Score is added only for an enemy that is already dead. If CalculateFloatScore gives 100
        // and the extra-score scale is 0.5, then 150 is added.
        if (enemy != null && enemy.IsDead && gameData)
        {
            gameData.Score += GameData.CalculateFloatScore(enemy.Score) * (1d + gameData.DataSource.GetFloatParameter(ModifyDataType.SkillExtraScoreScale));
        }

        IDamageable damageable = other.GetComponent<IDamageable>();
        // Called even when the hit object has no IDamageable, in which case null is passed.
        OnDamagedTarget(damageable);
        BreakableEnement breakable = damageable as BreakableEnement;
        if (breakable)
        {
            // The multiplier is 1 plus the obstacle parameter, so a parameter of 0.3 gives 1.3.
            // The same rule applies to knock-out controllers below.
            breakable.multiplier =1+ GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillDamageObstacleScore);
        }
        KnockOutController controller = damageable as KnockOutController;
        if (controller)
        {
            controller.multiplier =1+ GameData.Instance.DataSource.GetFloatParameter(ModifyDataType.SkillDamageObstacleScore);
        }
        
    }

    /// <summary>
    /// Subscribed in Init to OnCoolDown, so every completed cooldown restores the full extra-use
    /// count.
    /// </summary>
    void OnSkillCoolDown()
    {
        runnintTimeSkillCount = extraSkillCount;
    }
    public void ResetSkillCount()
    {
        runnintTimeSkillCount = extraSkillCount;
    }

    public override void ModifyValue(float newDuration)
    {

    }

    /// <summary>
    /// Adds the post-skill effect delay on top of the base conditions.
    /// </summary>
    public override bool SkillCanTake()
    {
        return base.SkillCanTake() && !enableDelay;
    }

    /// <summary>
    /// Lets the skill be triggered from the component's context menu in the Unity editor.
    /// </summary>
    [ContextMenu("TakeSkill")]
    void TestSkill()
    {
        TakeSkillCommand.Execute();
    }
    /// <summary>
    /// Plays the current character's skill sound only when an audio manager exists and GameData
    /// uses external data. Character types not listed play nothing.
    /// </summary>
    void PlayActiveSkill()
    {
        if (!GameAudioManager.GetInstance())
        {
            return;
        }
        if (GameData.Instance && GameData.Instance.UseExternalData)
        {
            switch (BagManager.Instance.CurrentCharacterItem.CharacterType)
            {

                case CharacterEnum.MC_ZGL:
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.RoleSkillTornado);
                    break;
                case CharacterEnum.MC_ZWJ:
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.RoleSkillCrazyVolley);
                    break;
                case CharacterEnum.MC_ST:
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.RoleSkillExcalibur);
                    break;
                case CharacterEnum.MC_YQH:
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.RoleSkillDeadfulMelody);
                    break;
                case CharacterEnum.MC_SXB:
                    GameAudioManager.GetInstance().PlaySingleAudio(AudioName.RoleSkillWaterIceTears);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Stops the sound that PlayActiveSkill started, using the same character mapping, so both
    /// switches must stay matched.
    /// </summary>
    void DisActiveSkill()
    {
        if (!GameAudioManager.GetInstance())
        {
            return;
        }
        if (GameData.Instance && GameData.Instance.UseExternalData)
        {
            var characterType= BagManager.Instance.CurrentCharacterItem.CharacterType;
            switch (BagManager.Instance.CurrentCharacterItem.CharacterType)
            {

                case CharacterEnum.MC_ZGL:
                    GameAudioManager.GetInstance().StopSingleAudio(AudioName.RoleSkillTornado);
                    break;
                case CharacterEnum.MC_ZWJ:
                    GameAudioManager.GetInstance().StopSingleAudio(AudioName.RoleSkillCrazyVolley);
                    break;
                case CharacterEnum.MC_ST:
                    GameAudioManager.GetInstance().StopSingleAudio(AudioName.RoleSkillExcalibur);
                    break;
                case CharacterEnum.MC_YQH:
                    GameAudioManager.GetInstance().StopSingleAudio(AudioName.RoleSkillDeadfulMelody);
                    break;
                case CharacterEnum.MC_SXB:
                    GameAudioManager.GetInstance().StopSingleAudio(AudioName.RoleSkillWaterIceTears);
                    break;
                default:
                    break;
            }
        }
    }
}
