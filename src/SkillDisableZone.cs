/*
 * Uses a pair of sensor triggers to toggle the player's character skill. When something enters
 * enterTrigger, the skill is optionally cancelled and SetEnableSkill is called with the zone key
 * and true; entering exitTrigger calls it with false. An empty skillNames array applies to any
 * skill; otherwise only a skill whose SkillName equals a listed SkillType's ToString is affected.
 */
using Gravity.DravoRo;

using UnityEngine;
/// <summary>
/// 使无效技能
/// </summary>
public class SkillDisableZone : MonoBehaviour
{

	public SensorController enterTrigger;


	public SensorController exitTrigger;

	public SkillType[] skillNames;

	public bool willCancelSkill;

	void Start()
	{
		enterTrigger.TriggerEnter += EnterTriggerTriggerEnter;
		exitTrigger.TriggerEnter += ExitTriggerTriggerEnter;
	}

	private void ExitTriggerTriggerEnter(Collider other)
	{
		var skill = PlayerController.Instance.skillManager.CharacterSkill;
		if (skillNames.Length == 0)
		{
			skill.SetEnableSkill("SkillDisableZone", false);
			return;
		}
		foreach (var item in skillNames)
		{
			string skillName = item.ToString();
			if (skill.SkillName == skillName)
			{
				skill.SetEnableSkill("SkillDisableZone", false);
			}
		}
	}

	private void EnterTriggerTriggerEnter(Collider other)
	{
		var skill = PlayerController.Instance.skillManager.CharacterSkill;
		if (skillNames.Length == 0)
		{
			if (willCancelSkill)
			{
				skill.CancelSkill();
			}
			skill.SetEnableSkill("SkillDisableZone", true);
			return;
		}
		foreach (var item in skillNames)
		{
			string skillName = item.ToString();
			if (skill.SkillName == skillName)
			{
				// Cancelling comes before the enable call, so an active use ends at the moment the
				// zone is entered.
				if (willCancelSkill)
				{
					skill.CancelSkill();
				}
				skill.SetEnableSkill("SkillDisableZone", true);
			}
		}
	}
}
