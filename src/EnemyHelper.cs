/*
 * Static helpers shared by enemy behaviours. The first moves an enemy's CharacterController along
 * its lane locomotion each frame. The second credits a kill: score, experience, coins, skill
 * cooldown, fever energy and task counters. Each singleton it touches is skipped when absent.
 */
using Gravity.DravoRo;
using UnityEngine;

public sealed class EnemyHelper
{
	public static void EnemyUpdateTransform(LaneLocomotion locomotion, bool disableLocomotion,
		CharacterController characterController, float gravitySpeed)
	{
		if (disableLocomotion) return;

		var t = characterController.transform;
		if (characterController.gameObject.activeInHierarchy)
		{
			// The position must be read before UpdateLocomotion advances the lane position; read
			// afterwards, the offset would be zero.
			var previousPosition = t.position;
			locomotion.UpdateLocomotion();
			var worldPosition = locomotion.WorldPosition;
			var worldOffset = worldPosition - previousPosition;

			// Only the horizontal part follows the lane, because the vertical part is replaced by
			// gravity. For example, a gravitySpeed of -9.8 at a 0.02 s frame moves the enemy 0.196
			// down.
			worldOffset.y = gravitySpeed * Time.deltaTime;
			characterController.Move(worldOffset);
		}

		// Rotation is applied even when the object is inactive in the hierarchy.
		t.localRotation = locomotion.LocalRotation;
	}

	public static void EnemyStatistic(IEnemy enemy, KPIType[] tasks)
	{
		var instance = GameData.Instance;
		if (instance)
		{
			var rawScore = enemy.Score;
			instance.Score += GameData.CalculateFloatScore(rawScore);
			instance.Exp += enemy.Exp;
			var extraCoin = instance.DataSource.GetFloatParameter(ModifyDataType.KillEnemyExtraCoin);
			instance.GoldNumber += extraCoin;
			if (ScoreAddController.Instance)
			{
				ScoreAddController.Instance.AddCoinItem((int) extraCoin);
			}
			var skill = PlayerController.Instance
				? PlayerController.Instance.skillManager.CharacterSkill
				: null;
			if (skill)
			{
				var coolDownTime = instance.DataSource
					.GetFloatParameter(ModifyDataType.KillEnemySkillCoolDown);
				skill.ApplyCoolDownTime(coolDownTime);
			}
		}
		if (FeverTimeViewModel.Instance)
		{
			FeverTimeViewModel.Instance.CurrentValue += enemy.FeverEnergy;
		}
		UpdateEnemyTaskData(tasks);
	}

	private static void UpdateEnemyTaskData(KPIType[] tasks)
	{
		var taskViewModel = TaskViewModel.Instance;
		if (!taskViewModel) return;
		
		// Each KPI type in the array is credited with one count; an empty array adds nothing.
		foreach(var task in tasks)
			taskViewModel.AddData(1, task);
	}
}
