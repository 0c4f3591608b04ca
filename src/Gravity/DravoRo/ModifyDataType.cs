/*
 * Numbers the kinds of stat modifier a value can change, such as score scale, coin drops, HP,
 * attack and skill durations. Every member has a written number, from 0 to 98 with none skipped.
 * The number, not the declaration order, fixes each member's value, so reordering members leaves
 * values unchanged, while renumbering one changes which member a given number maps to.
 */
namespace Gravity.DravoRo
{
	//修改数据的类型
	[Gravity.ExcelSerializer.IgnoreEnumValidation]
	public enum ModifyDataType
	{
		/// <summary>
		/// None = 0 is the value of an unset ModifyDataType field.
		/// </summary>
		None = 0,
		//分数倍率
		ScoreScale = 1,
		//掉落钞票数量
		DropCoinNumber = 2,
		/// <summary>
		/// DistanceScoreScale and ExpScale take 3 and 4, keeping the run from 0 to 11 unbroken.
		/// </summary>
		DistanceScoreScale = 3,
		ExpScale = 4,
		//体力值
		Hp = 5,
		//体力额外值
		ExtraHP = 6,
		//钞票倍率
		CoinScale = 7,
		//攻击力
		AttackPoint = 8,
		//客户端用：技能持续时间倍率
		EffectDurationScale = 9,
		//客户端用：技能数值倍率
		EffectValueScale = 10,
		IronCollectExtraCoin = 11,
		SmallScoreCollectExtraCoin = 12,
		EffectCollectExtraCoin = 13,
		CollectSilverExtraScore = 14,
		CollectDrumstickExtraScore = 15,
		DamageObstacleExtraScoreScale = 16,
		DamageObstacleExtraCoin = 17,
		DamageObstacleExtraScore = 18,
		DecreaseObstacleDamageScale = 19,
		DecreaseObstacleDamagePropobility = 20,
		FeverLevelExtraCoin = 21,
		CoinCollectExtraFeverEnergy = 22,
		SocreCollectExtraFeverEnergy = 23,
		EffectCollectExtraFeverEnergy = 24,
		KillEnemyExtraCoin = 25,
		DecreaseEnemyDamageScale = 26,
		IgnoreEnemyDamagePropobility = 27,
		CriticalDamagePropobility = 28,
		KnockBackEnemyDropTurnipPropbility = 29,
		KillEnemyExtraFeverEnergy = 30,
		KillEnemyExtraScore = 31,
		KillNormalEnemyExtraCoin = 32,
		KillEnemyScoreScale = 33,
		KillEnemyExtraScoreScale = 34,
		KillEnemySkillCoolDown = 35,
		PerfectKillExtraScore = 36,
		PerfectAttackExtraCoin = 37,
		ForwardPerfectCoin = 38,
		SkillExtraDuration = 39,
		SkillExtraScoreScale = 40,
		SkillMagnetDuration = 41,
		SkillKillCoolDown = 42,
		SkillKillExtraScore = 43,
		SkillShieldDuration = 44,
		SkillCoolDown = 45,
		SkillDamageObstacleScore = 46,
		StatisticExtraScoreScale = 47,
		StatisticExtraCoinScale = 48,
		StatisticExtraExpScale = 49,
		CreateCoinTime = 50,
		CreatCoinNumber = 51,
		ExtraPropDuration = 52,
		BoostExtraDuration = 53,
		ShieldExtraDuration = 54,
		ResumeHpExtraValue = 55,
		InvincibleExtraDuration = 56,
		ScoreScaleExtraDuration = 57,
		CoinScaletExtraDuration = 58,
		DangerConvertExtraDuration = 59,
		CoinUpgradeExtraDuration = 60,
		AutoAttackExtraDuration = 61,
		IntensifiedAttackExtraDuration = 62,
		MagnetExtraDuration = 63,
		RandomEffectCreateTime = 64,
		GaintExtraDuration = 65,
		ExtraCardCount = 66,
		HurtResumeHPTimes = 67,
		PerfectColloectSkillCoolDown = 68,
		DeadBoostTime = 69,
		ComboExtraScore = 70,
		TookSkillATKDuration = 71,
		DoubleCoinExtraDuration = 72,
		DoubleScoreExtraDuration = 73,
		PerfectExtraDuration = 74,
		SmallScoreCollectExtraScore = 75,
		CreateShieldTime = 76,
		CreateAttackTime = 77,
		CreateBulletTime = 78,
		CreateScoreConvertTime = 79,
		CreateDangerConvertTime = 80,
		FlyEnemyDoubleScore = 81,
		PerfectFireAttackCount = 82,
		PerfectDangerConvertCount = 83,
		KillEnemyInvincibleCount = 84,
		PerfectAddBulletCount = 85,
		PerfectPerfectEffectCount = 86,
		ObstacleAttackEffectCount = 87,
		ObstacleWaveAttackCount = 88,
		PerfectInvincibleCount = 89,
		BombGoldNumber = 90,
		/// <summary>
		/// After 91 the declaration order departs from the numbers: FemaleAttackScale takes 97 and
		/// the five members below it take 92 to 96, so ordering by position differs from ordering
		/// by value.
		/// </summary>
		PerfectCollectMagnetCount = 91,
		//临时角色需要的
		FemaleAttackScale = 97,
		//角色攻击伤害倍率
		WeaponAttackScale = 92,
		//角色攻击速度
		AttackSpeed = 93,
		//角色技能数值倍率
		SkillAttackScale = 94,
		//角色额外技能数量
		ExtraSkillCount = 95,
		//提升弓弩吸收落霞水品数量
		BowLevelScore = 96,
		/// <summary>
		/// SlopeScore = 98 is the highest value, so the next unused number is 99.
		/// </summary>
		SlopeScore = 98,
	}
}
