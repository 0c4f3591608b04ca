/*
 * Builds the player's skills and ticks them each frame. When GameData uses external data, Start
 * creates skills from BagManager's skill owners; otherwise it uses the inspector arrays. Each
 * prefab is loaded from Resources under Skill/ and parented here, and the character skill is kept
 * separately and wrapped in CharacterSkillModel for data binding. Update ticks skillList,
 * pokerSkillList and the debug list while StartUpdateSkill is true. ReloadCharacterSkill swaps the
 * character skill at runtime, and the manager registers with BindingManager on start and
 * unregisters on destroy.
 */
using System;
using UnityEngine;
using Gravity.DravoRo;
using System.Collections.Generic;
using Gravity.DataBinding;

public class SkillManager : BindableMonoBehaviour
{
	public enum SkillPosition
	{
		MainSkill,
		ExtraSkill,
	}

	[Serializable]
	public class SkillConfig
	{
		public SkillType skillName;
		public string enabledIconName;
		public string disabledIconName;
		public float coolDownTime;
		[Header("Skill Duration")]
		public float para;
		public bool isLocked;
	}
	/// <summary>
	/// 技能解锁管理类
	/// </summary>
	public class SkillLockInfo
	{
		/// <summary>
		///  技能ID 见SkillInfo表
		/// </summary>
		public int skillID;

		/// <summary>
		///  是否是主动技能
		/// </summary>
		public bool isActiveSkill;

		/// <summary>
		/// 是否为锁定状态
		/// </summary>
		public bool isLocked;

		/// <summary>
		/// 待选技能的数值
		/// </summary>
		public float value;
	}

	const string SkillPrefabPath = "Skill/";

	private readonly string BindName = "SkillManager";

	public PlayerController owner;
	/// <summary>
	/// 角色配置主动技能
	/// </summary>
	public SkillConfig[] skillConfig;
	/// <summary>
	/// 装备配置可被动技能
	/// </summary>
	public SkillConfig[] equipmentConfig;

	/// <summary>
	/// Set in Start to the skill of the CharacterItemModel owner, or to the last skillConfig entry,
	/// and replaced by ReloadCharacterSkill.
	/// </summary>
	BaseCharacterSkill characterSkill;

	bool enableTransformSkill;

	public bool enableDebug;
	/// <summary>
	/// Created only on the inspector-config path; equipment skills go here rather than into
	/// skillList, and Update skips this list while it is null.
	/// </summary>
	internal List<BaseSkill> debugPokerSkillList;


	ObservableList<BaseSkill> skillList;

	BaseSkillModelWrapper characterSkillModel;

	/// <summary>
	/// When false, Update returns before ticking any skill.
	/// </summary>
	bool startUpdateSkill = true;

	/// <summary>
	/// Skills keyed by their owner; Update ticks each value after skillList.
	/// </summary>
	Dictionary<IActiveSkillOwner, BaseSkill> pokerSkillList;

	public BaseSkillModelWrapper CharacterSkillModel
	{
		get { return characterSkillModel; }
		set
		{
			SetProperty(ref characterSkillModel, value);
		}
	}

	public BaseCharacterSkill CharacterSkill
	{
		get
		{
			return characterSkill;
		}
	}

	public bool EnableTransformSkill
	{
		get
		{
			return enableTransformSkill;
		}

		set
		{
			SetProperty(ref enableTransformSkill, value);
		}
	}

	public ObservableList<BaseSkill> SkillList
	{
		get
		{
			return skillList;
		}
		set
		{
			SetProperty(ref skillList, value);
		}
	}

	internal bool StartUpdateSkill
	{
		get
		{
			return startUpdateSkill;
		}

		set
		{
			startUpdateSkill = value;
		}
	}

	public Dictionary<IActiveSkillOwner, BaseSkill> PokerSkillList
	{
		get
		{
			return pokerSkillList;
		}
	}

	void Start()
	{
		skillList = new ObservableList<BaseSkill>();
		pokerSkillList = new Dictionary<IActiveSkillOwner, BaseSkill>();
		var bindingManager = BindingManager.Instance;
		// Without a GameData instance, the inspector configs are used.
		bool useExternalData = GameData.Instance ? GameData.Instance.UseExternalData : false;
		if (useExternalData)
		{
			var skillOwners = BagManager.Instance.SkillOwnerList;
			// A null owner list returns before CharacterSkillModel is built and before AddSource,
			// so the manager is not registered in that case.
			if(skillOwners == null)
			{
				return;
			}
			foreach (var item in skillOwners)
			{
				if (item == null)
					continue;
				if (item.ActiveSkill == null)
					continue;
				var skill = CreateSkill(item.ActiveSkill, item);
				// Only the CharacterItemModel owner's skill becomes the character skill; skills
				// from other owners still land in skillList through CreateSkill.
				if (item is CharacterItemModel)
					characterSkill = skill as BaseCharacterSkill;
			}
		}
		else
		{
			debugPokerSkillList = new List<BaseSkill>();
			foreach (var item in skillConfig)
			{
				// Each skillConfig entry overwrites characterSkill, so the last one becomes the
				// character skill.
				characterSkill = CreateSkill(item) as BaseCharacterSkill;
			}
			foreach (var item in equipmentConfig)
			{
				// Passing true sends equipment skills to debugPokerSkillList.
				var skill = CreateSkill(item, true);
			}
		}
		InitCharacterSkill();
		EnableTransformSkill = true;
		// Because the model is wrapped once here, ReloadCharacterSkill can later swap its source
		// without replacing the bound wrapper.
		CharacterSkillModel = new BaseSkillModelWrapper(characterSkill.Model);
		if (SkillHintController.Instance)
			SkillHintController.Instance.LoadSkillResource(characterSkill.SkillName);
		bindingManager.AddSource(this, BindName);
	}

	void OnDestroy()
	{
		var bindingManager = BindingManager.Instance;
		if (bindingManager != null)
		{
			bindingManager.RemoveSource(this);
		}
	}



	void Update()
	{
		if (!startUpdateSkill)
			return;
		for (int i = 0; i < skillList.Count; i++)
		{
			var skill = skillList[i];
			skill.OnUpdate();
		}
		foreach (var item in pokerSkillList)
		{
			item.Value.OnUpdate();
		}

		if(debugPokerSkillList == null)
		{
			return;
		}
		for (int i = 0; i < debugPokerSkillList.Count; i++)
		{
			var skill = debugPokerSkillList[i];
			skill.OnUpdate();
		}

	}


	public void ReloadCharacterSkill(CharacterItemModel characterModel)
	{
		var characterSkillModel = characterModel.ActiveSkill;
		var skillOwner = characterModel;
		if (characterSkill != null)
			skillList.Remove(characterSkill);
		// DisableSkill is read from the old skill before it is destroyed and reapplied to the new
		// one, so a disabled state survives the swap.
		var disableskill = characterSkill.DisableSkill;
		GameObject.Destroy(characterSkill.gameObject);
		characterSkill = CreateSkill(characterSkillModel, skillOwner) as BaseCharacterSkill;
		characterSkill.DisableSkill = disableskill;
		// ReplaceSource keeps the same wrapper instance bound while pointing it at the new model.
		CharacterSkillModel.ReplaceSource(characterSkill.Model);
		if (SkillHintController.Instance)
			SkillHintController.Instance.LoadSkillResource(characterSkill.SkillName);
		NotifyAllPropertiesChanged();

	}

	public BaseSkill CreateSkill(SkillConfig config, bool equipmentSkill = false)
	{
		// The enum name is appended to Skill/ to form the Resources path of the prefab.
		var prefab = GetSkillPrefab(config.skillName.ToString());
		if (prefab == null)
		{
			Debug.LogError("Invalid Skill " + config.skillName);
			return null;
		}
		var skillObj = GameObject.Instantiate(prefab);
		// The skill object sits under the manager with its local position, rotation and scale
		// reset.
		skillObj.transform.parent = transform;
		skillObj.transform.localPosition = Vector3.zero;
		skillObj.transform.localRotation = Quaternion.identity;
		skillObj.transform.localScale = Vector3.one;
		var skill = skillObj.GetComponent<BaseSkill>();
		if (skill == null)
		{
			Debug.LogError("Invalid skill prefab!");
		}

		var modifiable = skill as IParaModifiable;
		// coolDownTime goes to ModifyDuration and para to ModifyValue, and both are applied before
		// Init runs.
		modifiable.ModifyDuration(config.coolDownTime);
		modifiable.ModifyValue(config.para);
		skill.Init();
		skill.IsLocked = config.isLocked;
		skill.disabledSkillIcon = config.disabledIconName;
		skill.enabledSkillIcon = config.enabledIconName;
		if (equipmentSkill)
		{
			debugPokerSkillList.Add(skill);
		}
		else
		{
			skillList.Add(skill);
		}

		return skill;
	}

	public BaseSkill CreateSkill(ActiveSkillModel config, IActiveSkillOwner owner)
	{
		var prefab = GetSkillPrefab(config.ActiveSkillEffectName.ToString());
		if (prefab == null)
		{
			Debug.LogError("Invalid Skill " + config.ActiveSkillEffectName);
			return null;
		}
		var skillObj = GameObject.Instantiate(prefab);
		skillObj.transform.parent = transform;
		skillObj.transform.localScale = Vector3.one;
		skillObj.transform.localPosition = Vector3.zero;
		skillObj.transform.localRotation = Quaternion.identity;
		var skill = skillObj.GetComponent<BaseSkill>();
		if (skill == null)
		{
			Debug.LogError("Invalid skill prefab!");
		}

		var modifiable = skill as IParaModifiable;
		// Here the model's Value is passed as the duration and ExtraValue as the value, and all
		// icon names use SkillIconName.
		modifiable.ModifyDuration(config.Value);
		modifiable.ModifyValue(config.ExtraValue);
		skill.Init();
		skill.IsLocked = config.IsLocked;
		skill.enabledSkillIcon = config.SkillIconName;
		skill.disabledSkillIcon = config.SkillIconName;
		skill.IconName = config.SkillIconName;
		var characterSkill = skill as BaseCharacterSkill;
		if (characterSkill)
		{
			characterSkill.descName = config.SkillDescName;
		}
		skillList.Add(skill);
		return skill;
	}

	public void RefreshSkill()
	{
		foreach (var item in SkillList)
		{
			item.RefeshSkill();
		}
	}


	public void RemoveSkill(string name)
	{
		BaseSkill skill = null;
		// If several skills share the name, the last match is the one removed from skillList.
		foreach (var item in skillList)
		{
			if (item.SkillName != name)
				continue;
			skill = item;
		}
		skillList.Remove(skill);


	}

	public void InitCharacterSkill()
	{
		CharacterItemModel characterModel = BagManager.Instance.CurrentCharacterItem;
		if (characterModel == null)
			return;
	}

	public GameObject GetSkillPrefab(string name)
	{
		// Resources.Load returns null for a missing path, which CreateSkill reports with LogError.
		return Resources.Load<GameObject>(SkillPrefabPath + name);
	}


	/// <summary>
	/// 获取不消耗的技能
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public static AbilitySkillModel GetSkill(ModifyDataType id)
	{
		var mgr = Gravity.DravoRo.GameDataSet.Instance;
		AbilitySkillModel skill = null;
		// Each call builds a new model from the ability info row for the id.
		skill = new AbilitySkillModel(mgr.GetAbilitySkillInfoItemData(id));
		return skill;
	}
	/// <summary>
	/// 主动技能
	/// </summary>
	/// <param name="id"></param>
	/// <param name="skillID"></param>
	/// <returns></returns>
	public static ActiveSkillModel GetSkill(SkillType id, string skillID)
	{
		var mgr = Gravity.DravoRo.GameDataSet.Instance;
		ActiveSkillModel skill = null;
		// The active-skill model combines the info row for the SkillType with the item row for
		// skillID.
		skill = new ActiveSkillModel(mgr.GetActiveSkillInfoItemData(id), mgr.GetActiveSkillItemData(skillID));
		return skill;
	}

}
