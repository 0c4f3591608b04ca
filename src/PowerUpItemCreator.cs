/*
 * Drives the in-run skill system for three configured sources: a pet skill that fires on a
 * repeating timer, a weapon skill the player triggers once a condition counter fills, and a
 * character skill that fires by itself when its counter fills. Init, run when game data is ready,
 * picks for each source the last config whose data parameter is positive. Update ticks the pet
 * timer and publishes DownCountRatio, while gameplay code feeds counters through the Add and
 * Update condition methods, which publish ConditionRatio. Every firing goes through CreateEffect,
 * which adds a named effect through ItemEffectManager or launches a shockwave bullet.
 */
using System;
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class PowerUpItemCreator: BindableMonoBehaviour
{
    /// <summary>
    /// Pet skill setting: dataType names the parameter holding the countdown length, and timer is
    /// created in Init only for configs with a positive value.
    /// </summary>
    [Serializable]
    public class ConfigData
    {
        public CreateTargetType creatorType;
        public float duration;
        public ModifyDataType dataType;
        public string iconName;
        internal Timer timer;
    }

    /// <summary>
    /// Weapon or character skill setting: the parameter named by dataType is the counter target,
    /// and conditionType selects which gameplay events feed the counter.
    /// </summary>
    [Serializable]
    public class WeaponConfigData
    {
        public CreateTargetType creatorType;
        public float duration;
        public ModifyDataType dataType;
        public string iconName;
        public ConditionType conditionType;
        internal PowerUpItemCreator owner;

        private int conditionNumber;
        /// <summary>
        /// Latched true once the counter reaches its target; only TakeSkill clears it.
        /// </summary>
        private bool canTakeSkill;

        internal int ConditionNumber
        {
            get { return conditionNumber; }
            // Ignores repeated values and all changes while a skill is ready. With a target of 10,
            // setting 4 gives ConditionRatio 1 - 4/10 = 0.6; reaching 10 or more latches
            // canTakeSkill and sets the ratio to 0, so the ratio shows the part still missing and
            // falls as the counter rises.
            set
            {
                if (conditionNumber == value) return;
                if (canTakeSkill) return;

                float maxConditionNumber = GameData.Instance.DataSource.GetFloatParameter(dataType);
               
                conditionNumber = value;
                if (conditionNumber >= Mathf.RoundToInt(maxConditionNumber))
                {
                    if(!canTakeSkill)
                        canTakeSkill = true;
                    owner.ConditionRatio = 0.0f;
                }
                else
                {
                    owner.ConditionRatio = Mathf.Clamp01(1.0f - conditionNumber/maxConditionNumber);
                }
            }
        }

        public bool CanTakeSkill()
        {
            return canTakeSkill;
        }

        /// <summary>
        /// Does nothing until the counter has filled; otherwise resets the counter and sets the
        /// ratio back to 1 before creating the effect, so the next cycle starts from zero.
        /// </summary>
        public void TakeSkill()
        {
            if (!canTakeSkill) return;
            canTakeSkill = false;
            conditionNumber = 0;
            owner.ConditionRatio = 1.0f;
            owner.CreateEffect(creatorType, duration, iconName, false);
            GameGUIInstance.Instance.PlayPetSkillEffectFx();
        }
    }

    public enum CreateTargetType
    {
        ShiledItem,
        AttackPointItem,
        ScoreConvertItem,
        DangerConvertItem,
        AddBulletItem,
        FireAttackItem,
        InvincibleItem,
        ShockWaveItem,
        PerfectAttackItem,
        StaticItem,
        MagnetItem
    }

    public enum ConditionType
    {
        PerfectCombo,
        DamageObstacleCombo,
        KillEnemy,
        PerfectCollection
    }

    private const string BindName = "PowerUpItemCreator"; 

    /// <summary>
    /// The chosen configs; each stays null when no entry in its array has a positive parameter,
    /// which disables that skill.
    /// </summary>
    private PowerUpItemCreator.ConfigData validConfig;
    private WeaponConfigData weaponConfig;
    private WeaponConfigData characterConfig;

    /// <summary>
    /// DownCountRatio tracks the pet timer; ConditionRatio is written by both the weapon and the
    /// character config, and both are bound for display.
    /// </summary>
    private float downCountRatio;
    private float conditionRatio;
    private bool enableWeaponView = false;
    private bool enablePetView = false;

    public Vector3 bulletOffset;
    public GameObject shockWavePrefab;
    public GameObject bombFxPrefab;
    public GameObject moveOverFx;

    public ConfigData[] configs;
    public WeaponConfigData[] weaponSkillConfigs;
    public WeaponConfigData[] characterSkillConfigs;

    private ICommand takeWeaponSkillCommand;

    public bool EnablePetView
    {
        get { return enablePetView; }
        set
        {
            SetProperty(ref enablePetView, value, "EnablePetView");
        }
    }

    public bool EnableWeaponView
    {
        get{ return enableWeaponView; }
        set { SetProperty(ref enableWeaponView, value, "EnableWeaponView"); }
    }

    public float DownCountRatio
    {
        get { return downCountRatio; }
        set { SetProperty(ref downCountRatio, value, "DownCountRatio"); }
    }

    public float ConditionRatio
    {
        get { return conditionRatio; }
        set { SetProperty(ref conditionRatio, value, "ConditionRatio"); }
    }

    public string PetSkillIcon
    {
        get
        {
            return validConfig != null ? validConfig.iconName : string.Empty;
        }
    }

    public string WeaponSkillIcon
    {
        get
        {
            return weaponConfig != null ? weaponConfig.iconName : string.Empty;
        }
    }

    public ICommand TakeWeaponSkillCommand
    {
        get
        {
            return takeWeaponSkillCommand;
        }
        set
        {
            SetProperty(ref takeWeaponSkillCommand, value, "TakeWeaponSkillCommand");
        }
    }

    private static PowerUpItemCreator instance;
    public static PowerUpItemCreator Instance
    {
        get
        {
            // Uses Unity's null check, so a destroyed instance also triggers a fresh scene search;
            // OnDisable clears the cache too.
            if (!instance)
            {
                instance = FindObjectOfType<PowerUpItemCreator>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        // Configs are chosen in Init when GameData raises OnDataInitialized, since they need the
        // data parameters.
        GameData.Instance.OnDataInitialized += Init;

        TakeWeaponSkillCommand = new RelayCommand(TakeWeaponSkill);

        var bindingMgr = BindingManager.Instance;
        if (bindingMgr != null)
        {
            // Registers under BindName so bound views can find this source; OnDestroy removes it.
            bindingMgr.AddSource(this, BindName);
        }
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        var bindingMgr = BindingManager.Instance;
        if (bindingMgr != null)
        {
            bindingMgr.RemoveSource(this);
        }

        // GameData may already be gone at shutdown, so unsubscribe only when it exists.
        if (GameData.Instance == null) return;
        GameData.Instance.OnDataInitialized -= Init;
    }

    void Init()
    {
        // Each loop overwrites its choice, so the last qualifying entry wins; e.g. with positive
        // parameters on entries 0 and 2, entry 2 is used.
        foreach (ConfigData config in configs)
        {
            float countDownTime = GameData.Instance.DataSource.GetFloatParameter(config.dataType);
            if (countDownTime <= 0.0f) continue;
            
            config.timer = new Timer(countDownTime, false);
            validConfig = config;
        }

        foreach (WeaponConfigData w in weaponSkillConfigs)
        {
            float conditionNum = GameData.Instance.DataSource.GetFloatParameter(w.dataType);
            if (conditionNum <= 0.0f) continue;
            weaponConfig = w;
            weaponConfig.owner = this;
            // WeaponSkillIcon reads weaponConfig, so bindings are told to read it again after the
            // choice.
            NotifyPropertyChanged("WeaponSkillIcon");
        }

        foreach (WeaponConfigData w in characterSkillConfigs)
        {
            float conditionNum = GameData.Instance.DataSource.GetFloatParameter(w.dataType);
            if (conditionNum <= 0.0f) continue;
            characterConfig = w;
            characterConfig.owner = this;
        }

        // Views are refreshed once all choices are made.
        UpdateWeaponView();
        UpdatePetView();
    }

    void Update()
    {
        ConfigData config = validConfig;
        // StaticItem pet configs never tick, and with no config there is nothing to count.
        if (config == null || config.creatorType == CreateTargetType.StaticItem) return;

        config.timer.Update();
        DownCountRatio = config.timer.NormalizedTime;
        if (config.timer.IsEnd)
        {
            // Reset before firing, so the pet skill repeats each countdown period.
            config.timer.Reset();
            CreateEffect(config.creatorType, config.duration, config.iconName, true);
        }
    }

    void UpdateWeaponView()
    {
        if (weaponConfig == null)
        {
            EnableWeaponView = false;
        }
        else if (weaponConfig.creatorType == CreateTargetType.StaticItem)
        {
            // A StaticItem weapon shows a ratio of 0, the same value a filled counter shows, and
            // its counter is never fed because the condition methods skip StaticItem.
            EnableWeaponView = true;
            ConditionRatio = 0;
        }
        else
        {
            // A counting weapon starts with the whole counter missing, a ratio of 1.
            ConditionRatio = 1;
            EnableWeaponView = true;
        }
    }

    void UpdatePetView()
    {
        // Hidden for StaticItem configs, matching Update, which never ticks them.
        if(validConfig == null || validConfig.creatorType == CreateTargetType.StaticItem)
        {
            EnablePetView = false;
        }
        else
        {
            EnablePetView = true;
        }
    }

    void CreateEffect(CreateTargetType type, float duration, string iconName, bool isPet)
    {
        ItemEffectManager m = ItemEffectManager.Instance;
        BaseEffect effect = null;
        // AddBulletItem and StaticItem have no case and create nothing; ShockWaveItem spawns a
        // bullet instead of an effect, so effect stays null.
        switch (type)
        {
            case CreateTargetType.ShiledItem:
                effect = m.AddEffect("ShieldEffect", EffectDisplayType.Collected, false);
                break;
            case CreateTargetType.AttackPointItem:
                effect = m.AddEffect("AttackPointModifyEffect", EffectDisplayType.Collected, false);
                // An attack point effect also gets a value of 1.0 when it supports
                // IParaModifiable.
                IParaModifiable modifiable = effect;
                if (modifiable != null)
                {
                    modifiable.ModifyValue(1.0f);
                }
                break;
            case CreateTargetType.ScoreConvertItem:
                effect = m.AddEffect("ScoreConvertEffect", EffectDisplayType.Collected, false);
                break;
            case CreateTargetType.DangerConvertItem:
                effect = m.AddEffect("DangerConvertEffect", EffectDisplayType.Collected, false);
                break;
            case CreateTargetType.FireAttackItem:
                effect = m.AddEffect("FireAttackEffect", EffectDisplayType.Collected, false);
                break;
            case CreateTargetType.InvincibleItem:
                effect = m.AddEffect("InvinciblePlayerStateEffect", EffectDisplayType.Collected, false);
                break;
            case CreateTargetType.ShockWaveItem:
                SkillShoot();
                break;
            case CreateTargetType.PerfectAttackItem:
                effect = m.AddEffect("PerfectPlayerStateEffect", EffectDisplayType.Collected, false);
                break;
            case CreateTargetType.MagnetItem:
                effect =  m.AddEffect("MagnetEffect", EffectDisplayType.Collected, false);
                break;
        }
        // Duration and icon are applied only when an effect was added.
        if (effect)
        {
            effect.ModifyDuration(duration);
            effect.IconName = iconName;
        }
    }


    void SkillShoot()
    {
        // Spawns a new shockwave each time and starts it on the player's centre spline, offset
        // from the player's position by bulletOffset.
        GameObject bulletObj = ((GameObject)Instantiate(shockWavePrefab));
        FurySkillBullet bullet = bulletObj.GetComponent<FurySkillBullet>();
        PlayerController player = PlayerController.Instance;
        bullet.Init(player.GetCenterSpline(), player.transform.position + bulletOffset, null);
    }

    public void SetEnableWeaponView(bool flag)
    {
        // Turning the view off always works; turning it on needs a chosen weapon config.
        if(!flag)
        {
            EnableWeaponView = false;
        }
        else if (weaponConfig != null)
            EnableWeaponView = true;
    }

    public void TakeWeaponSkill()
    {
        // Skipped when no weapon skill is configured or the player is skill-locked.
        if (weaponConfig == null || PlayerController.Instance.IsSkillLocked) 
            return;
        
        weaponConfig.TakeSkill();
        TaskViewModel.Instance.AddData(1.0f, KPIType.UseSkillTimes);
    }

    public void AddCharacterSkillConditionNumber(int number, ConditionType type)
    {
        if (characterConfig == null) return ;
        if (characterConfig.conditionType != type || characterConfig.creatorType == CreateTargetType.StaticItem) 
            return;

        // The character skill fires on its own as soon as this addition fills the counter; unlike
        // the weapon skill, no command is needed.
        characterConfig.ConditionNumber += number;
        if (characterConfig.CanTakeSkill())
        {
            characterConfig.TakeSkill();
        }
    }

    public void UpdateCharacterSkillConditionNumber(int number,ConditionType type)
    {
        if (characterConfig == null) return;
        if (characterConfig.conditionType != type || characterConfig.creatorType == CreateTargetType.StaticItem)
            return;

        // Sets the counter outright; unlike the Add method it does not fire the skill, even when
        // the value fills the counter.
        characterConfig.ConditionNumber = number;
    }

    public void AddConditionNumber(int number, ConditionType type, bool perfectEffect = false)
    {
        if (weaponConfig == null) return;
        if (weaponConfig.conditionType != type || weaponConfig.creatorType == CreateTargetType.StaticItem) 
            return;

        // With perfectEffect set, a PerfectAttackItem weapon ignores the event.
        if (perfectEffect && weaponConfig.creatorType == CreateTargetType.PerfectAttackItem) return;

        weaponConfig.ConditionNumber += number;
    }

    public void UpdateConditionNumber(int number, ConditionType type)
    {
        if (weaponConfig == null) return;
        if (weaponConfig.conditionType != type || weaponConfig.creatorType == CreateTargetType.StaticItem)
            return;

        // Overwrites rather than adds; the setter drops a value equal to the current one or one
        // arriving while the skill is ready.
        weaponConfig.ConditionNumber = number;
    }
}
