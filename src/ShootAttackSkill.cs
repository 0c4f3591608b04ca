/*
 * Character skill that switches its attack box on for the active span and scores the hits. A
 * killed enemy adds its converted score scaled by one plus the SkillExtraScoreScale parameter, and
 * every damaged target is passed to OnDamagedTarget. Returned bullets are parked under freeNode in
 * a queue.
 */
using Gravity.DravoRo;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 射击范围内敌人技能
/// </summary>
public class ShootAttackSkill : BaseCharacterSkill, IBulletContainer
{

	private List<BaseEffect> effects = new List<BaseEffect>();

	public string skillName;

	public AttackBox attackBox;

	public GameObject bulletPrefab;

	public Transform freeNode;

	private Queue<GameObject> freeBulletContainer = new Queue<GameObject>();

	public override string SkillName
	{
		get
		{
			return skillName;
		}
	}

	void Awake()
	{
		// The box starts disabled, so it deals damage only between OnTakeCharacterSkill and
		// OnCharacterSkillEnd.
		attackBox.SetEnable(false);
		attackBox.damage.sender = PlayerController.Instance.gameObject;
		OnAwake();
		attackBox.DamageEvent += DamageEvent;
	}

	protected override void OnTakeCharacterSkill()
	{
		attackBox.SetEnable(true);
	}

	protected override void OnCharacterSkillEnd()
	{
		attackBox.SetEnable(false);
	}

	private void DamageEvent(GameObject other)
	{
		var component = other.GetComponent<IEnemy>();
		var data = GameData.Instance;
		// Example: a converted score of 100 with a scale parameter of 0.5 adds 150; living enemies
		// and non-enemies add nothing here.
		if (component != null && component.IsDead && data)
		{
			data.Score += GameData.CalculateFloatScore(component.Score) * (1 + data.DataSource.GetFloatParameter(ModifyDataType.SkillExtraScoreScale));
		}
		var damagedActor = other.GetComponent<IDamageable>();
		OnDamagedTarget(damagedActor);
	}

	public override void ModifyValue(float newDuration)
	{

	}

	public void RecycleBullet(GameObject instance, GameObject prefab)
	{
		// The bullet is deactivated and reparented to freeNode at its local origin before it is
		// queued.
		instance.SetActive(false);
		instance.transform.SetParent(freeNode, false);
		instance.transform.localPosition = Vector3.zero;
		freeBulletContainer.Enqueue(instance);
	}
}
