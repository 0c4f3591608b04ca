/*
 * Holds the float modifiers that gameplay reads for score, coin, damage, skill and item-duration
 * bonuses, and exposes all of them through one ModifyDataType-keyed interface. Most values are
 * plain public fields. A few are private serialized fields wrapped in properties, which raise
 * binding notifications for the derived ViewScoreScale and ViewCoinScale values or, while
 * inGamePlay is true, push changes to PlayerController's attributeConfig. GetFloatParameter,
 * SetFloatParameter and CopyClone map ModifyDataType members to fields or their properties.
 * OutputTypeField prints the source for that enum and those three methods by reflecting over the
 * float fields, so a new float field is reachable by type only once those parts are regenerated or
 * edited. Static helpers roll probabilities against UnityEngine.Random, and CheckCriticalDamage
 * uses them with the GameData singleton's model to double damage.
 */
using ExcelSerializer;
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// gameplayer中 具体的游戏数值Model
/// </summary>
[Serializable]
public class GameDataSourceModel : BindableObject
{
	/// <summary>
	/// Fixed string identifier set on every instance. Clone copies it with everything else, and
	/// CopyClone never touches it because it is not a float.
	/// </summary>
	public readonly string BindName = "GameDataSourceModel";

	/// <summary>
	/// true: 代表在游戏中 设置的值 同步到 角色身上
	/// </summary>
	public bool inGamePlay = false;

	/// <summary>
	/// 得分倍率
	/// </summary>
	[SerializeField]
	float scoreScale;
	/// <summary>
	/// Property over the public field statisticExtraScoreScale. On a real change it raises
	/// ViewScoreScale rather than its own name, because that view value is the one computed from
	/// it. AddFloatParameter goes through here, but SetFloatParameter and CopyClone write the field
	/// directly and raise nothing.
	/// </summary>
	public float StatisticExtraScoreScale
	{
		get { return statisticExtraScoreScale; }
		set
		{
			// Exact float comparison stops redundant notifications: assigning 0.5 over 0.5 leaves
			// listeners untouched.
			if (statisticExtraScoreScale != value)
			{
				statisticExtraScoreScale = value;
				NotifyPropertyChanged("ViewScoreScale");
			}
		}
	}

	/// <summary>
	/// Property over the private statisticExtraCoinScale. AddFloatParameter, SetFloatParameter and
	/// CopyClone all write through it, so ViewCoinScale listeners hear each real change made by
	/// those paths.
	/// </summary>
	public float StatisticExtraCoinScale
	{
		get { return statisticExtraCoinScale; }
		set
		{
			if (statisticExtraCoinScale != value)
			{
				statisticExtraCoinScale = value;
				NotifyPropertyChanged("ViewCoinScale");
			}
		}
	}

	/// <summary>
	/// Private serialized backing field for DropCoinNumber, starting at 0. Its setter goes through
	/// SetProperty under the name "DropCoinNumber" and raises nothing else.
	/// </summary>
	[SerializeField]
	float dropCoinNumber = 0;

	/// <summary>
	/// 计算距离分数的倍率
	/// </summary>
	[SerializeField]
	float distanceScoreScale;

	/// <summary>
	/// 计算得到的exp的倍率
	/// </summary>
	[SerializeField]
	float expScale;

	/// <summary>
	/// 角色最大血量
	/// </summary>
	[SerializeField]
	float hp;

	/// <summary>
	/// 角色额外血量
	/// </summary>
	public float extraHP = 0;

	/// <summary>
	/// 角色的的金币倍率
	/// </summary>
	[SerializeField]
	float coinScale;

	/// <summary>
	/// 玩家攻击强度
	/// </summary>
	[SerializeField]
	float attackPoint;

	#region 游戏内天赋表格
	/// <summary>
	/// 货币道具使用值
	/// </summary>
	[Header("Collect Action")]
	public float ironCollectExtraCoin;

	/// <summary>
	/// 分数道具使用值
	/// </summary>
	public float smallScoreCollectExtraCoin;

	/// <summary>
	/// 效果道具使用值
	/// </summary>
	public float effectCollectExtraCoin;

	/// <summary>
	/// 收集果实额外分数值
	/// </summary>
	public float collectSilverExtraScore;

	/// <summary>
	/// 收集鸡腿额外分数值
	/// </summary>
	public float collectDrumstickExtraScore;

	/// <summary>
	/// 撞到障碍额外分数倍率值
	/// </summary>
	[Header("Obstacle")]
	public float damageObstacleExtraScoreScale;

	/// <summary>
	/// 每次受伤奖励的额外金币数
	/// </summary>
	public float damageObstacleExtraCoin;

	/// <summary>
	/// 每次受伤奖励的额外分数
	/// </summary>
	public float damageObstacleExtraScore;

	/// <summary>
	/// 受到陷阱伤害的比例
	/// </summary>
	public float decreaseObstacleDamageScale;

	/// <summary>
	/// 每次受伤抵消陷阱伤害的概率
	/// </summary>
	public float decreaseObstacleDamagePropobility = 0;

	/// <summary>
	/// 每次大P奖励的额外金币值
	/// </summary>
	[Header("Fever Energy")]
	public float feverLevelExtraCoin;

	/// <summary>
	/// 每次收集金币道具 FeverEnergy奖励
	/// </summary>
	public float coinCollectExtraFeverEnergy = 0;

	/// <summary>
	/// 每次收集分数道具 FeverEnergy奖励
	/// </summary>
	public float socreCollectExtraFeverEnergy = 0;

	/// <summary>
	/// 每次收集道具 FeverEnergy奖励
	/// </summary>
	public float effectCollectExtraFeverEnergy = 0;

	/// <summary>
	/// 杀死一只怪物 给予的金币奖励
	/// </summary>
	[Header("Combat")]
	public float killEnemyExtraCoin;

	/// <summary>
	/// 受击敌人伤害的倍率值
	/// </summary>
	public float decreaseEnemyDamageScale;

	/// <summary>
	/// Read and written here only through the ModifyDataType switches and CopyClone. How it is
	/// rolled is left to callers.
	/// </summary>
	public float ignoreEnemyDamagePropobility = 0;

	/// <summary>
	/// 暴击概率值
	/// </summary>
	public float criticalDamagePropobility = 0;

	/// <summary>
	/// 每次击飞 男性敌人 掉落婴儿萝卜几率
	/// </summary>
	public float knockBackEnemyDropTurnipPropbility;

	/// <summary>
	/// 杀死一只怪物 奖励feverEnergy值
	/// </summary>
	public float killEnemyExtraFeverEnergy;

	/// <summary>
	/// 杀死一只怪物 奖励的额外分数值
	/// </summary>
	public float killEnemyExtraScore;

	/// <summary>
	/// 杀死一只男性敌人 额外奖励的金币值
	/// </summary>
	public float killNormalEnemyExtraCoin;

	/// <summary>
	/// 杀死一只怪物 给予分数倍率值
	/// </summary>
	public float killEnemyScoreScale;

	/// <summary>
	/// 杀死一只敌人 额外奖励的得分倍率的百分比值(killEnemyScoreScale)
	/// </summary>
	public float killEnemyExtraScoreScale = 0;

	/// <summary>
	/// 额外奖励技能冷却时间
	/// </summary>
	public float killEnemySkillCoolDown = 0;

	/// <summary>
	/// 完美击杀时额外奖励的分数
	/// </summary>
	public float perfectKillExtraScore = 0;

	/// <summary>
	/// 完美击杀的额外额外金币奖励值
	/// </summary>
	public float perfectAttackExtraCoin;

	/// <summary>
	/// 完美击杀额外奖励金币
	/// </summary>
	public float forwardPerfectCoin;

	/// <summary>
	/// 技能描述额外天赋————技能持续时间
	/// </summary>
	[Header("Skill")]
	public float skillExtraDuration;

	/// <summary>
	/// 技能额外天赋—————额外分数倍率
	/// </summary>
	public float skillExtraScoreScale;

	/// <summary>
	/// 技能额外天赋—————额外磁铁持续时间
	/// </summary>
	public float skillMagnetDuration;

	/// <summary>
	/// 技能额外天赋—————额外奖励敌人击杀时间
	/// </summary>
	public float skillKillCoolDown;

	/// <summary>
	/// 技能额外天赋—————额外奖励敌人击杀分数
	/// </summary>
	public float skillKillExtraScore;

	/// <summary>
	/// 技能额外天赋————技能额外盾牌持续时间
	/// </summary>
	public float skillShieldDuration;

	/// <summary>
	/// 技能额外天赋—————技能额外冷却时间
	/// </summary>
	public float skillCoolDown;

	/// <summary>
	/// 技能额外天赋—————技能每次伤害额外奖励分数
	/// </summary>
	public float skillDamageObstacleScore;

	/// <summary>
	/// 战斗界面 额外加成面板 天赋txt
	/// </summary>
	[Header("Statistic")]
	public float statisticExtraScoreScale = 0;

	/// <summary>
	/// Private and without [SerializeField], so Unity's serializer skips it, unlike the public
	/// statisticExtraScoreScale above. Within this class it only changes through the
	/// StatisticExtraCoinScale property.
	/// </summary>
	float statisticExtraCoinScale = 0;

	/// <summary>
	/// The coin bonus above the base of 1: coinScale minus 1, plus the statistic extra, floored at
	/// 0 and not rounded. Example: coinScale 1.5 with extra 0.2 gives 0.7, while coinScale 0.8 with
	/// extra 0 gives -0.2, which is clamped to 0. The CoinScale and StatisticExtraCoinScale setters
	/// raise its change.
	/// </summary>
	public float ViewCoinScale
	{
		get { return Mathf.Clamp(coinScale - 1 + statisticExtraCoinScale, 0, float.MaxValue); }
	}

	/// <summary>
	/// 战斗界面 额外加成面板 无限槽Ftxt
	/// </summary>
	public float statisticExtraExpScale = 0;

	/// <summary>
	/// 创建金币的时间间隔
	/// </summary>
	public float createCoinTime = 0;

	/// <summary>
	/// 创建金币的数目
	/// </summary>
	public float creatCoinNumber = 0;

	#endregion

	#region 道具持续天赋
	/// <summary>
	/// 获得道具的通用持续时间 道具时间获取
	/// </summary>
	public float extraPropDuration = 0;

	/// <summary>
	/// 获取坦克车道具的持续时间
	/// </summary>
	public float boostExtraDuration = 0;

	/// <summary>
	/// 获取护盾道具的持续时间
	/// </summary>
	public float shieldExtraDuration = 0;

	/// <summary>
	/// 回复生命道具额外值
	/// </summary>
	public float resumeHpExtraValue = 0;

	/// <summary>
	/// 获取无敌道具额外持续时间
	/// </summary>
	public float invincibleExtraDuration = 0;

	/// <summary>
	/// 获取分数加倍道具的持续时间
	/// </summary>
	public float scoreScaleExtraDuration = 0;

	/// <summary>
	/// 获取金币加倍道具的持续时间
	/// </summary>
	public float coinScaletExtraDuration = 0;

	/// <summary>
	/// 获取强行过关魔方的时间
	/// </summary>
	public float dangerConvertExtraDuration = 0;

	/// <summary>
	/// 获取吃道具，金币变大的时间
	/// </summary>
	public float coinUpgradeExtraDuration = 0;

	/// <summary>
	/// 获取无双的时间
	/// </summary>
	public float autoAttackExtraDuration = 0;

	/// <summary>
	/// 获取强化天赋的时间
	/// </summary>
	public float intensifiedAttackExtraDuration = 0;

	/// <summary>
	/// 获取磁场的额外时间
	/// </summary>
	public float magnetExtraDuration;

	/// <summary>
	/// 获取天降随机道具的创建时间
	/// </summary>
	public float randomEffectCreateTime;

	/// <summary>
	/// 额外背包中卡牌的持续时间
	/// </summary>
	public float gaintExtraDuration = 0f;
	#endregion

	#region 行为天赋
	/// <summary>
	/// 额外获取得到卡牌的数量
	/// </summary>
	public float extraCardCount = 0;

	/// <summary>
	/// 完美生存 最大Hp回复次数
	/// </summary>
	public float hurtResumeHPTimes = 0;

	/// <summary>
	/// 完美收集奖励技能冷却时间
	/// </summary>
	public float perfectColloectSkillCoolDown = 0;

	/// <summary>
	/// 死亡起飞时间
	/// </summary>
	public float deadBoostTime;

	/// <summary>
	/// 连击额外加分
	/// </summary>
	public float comboExtraScore = 0;

	/// <summary>
	/// 获得拔剑技能攻击持续时间
	/// </summary>
	public float tookSkillATKDuration = 0;

	/// <summary>
	/// 双倍金币道具 持续时间
	/// </summary>
	public float doubleCoinExtraDuration = 0;

	/// <summary>
	/// 双倍分数道具 持续时间
	/// </summary>
	public float doubleScoreExtraDuration = 0;

	/// <summary>
	/// 获得完美效果道具的持续时间
	/// </summary>
	public float perfectExtraDuration = 0;

	/// <summary>
	/// 小金币道具额外奖励分值
	/// </summary>
	public float smallScoreCollectExtraScore = 0;

	/// <summary>
	/// 雪球下落的固定时间
	/// </summary>
	public float createShieldTime = 0;

	/// <summary>
	/// 创建无双损毁风车的时间
	/// </summary>
	public float createAttackTime = 0;

	/// <summary>
	/// 创建箭矢下落的固定时间
	/// </summary>
	public float createBulletTime = 0;

	/// <summary>
	/// 强行过关魔方下落的频率
	/// </summary>
	public float createScoreConvertTime = 0;

	/// <summary>
	/// Public float, so OutputTypeField picks it up and the switches reach it as
	/// CreateDangerConvertTime.
	/// </summary>
	public float createDangerConvertTime = 0;

	/// <summary>
	/// 自身飞行状态下击坠飞行敌人，额外奖励分数倍率
	/// </summary>
	public float flyEnemyDoubleScore = 0;

	/// <summary>
	/// 完美炮射额外奖励下落到地上的道具数量
	/// </summary>
	public float perfectFireAttackCount = 0;

	/// <summary>
	/// 完美连击炮射魔方创建数量
	/// </summary>
	public float perfectDangerConvertCount = 0;

	/// <summary>
	/// 击败一个敌人之后 无敌的持续时间
	/// </summary>
	public float killEnemyInvincibleCount = 0;

	/// <summary>
	/// 完美箭矢额外奖励生成箭矢数量
	/// </summary>
	public float perfectAddBulletCount = 0;

	/// <summary>
	/// 每次完美天降道具额外基础
	/// </summary>
	public float perfectPerfectEffectCount = 0;

	/// <summary>
	/// 障碍撞击移动轨迹向上的概率 0~1
	/// </summary>
	public float obstacleAttackEffectCount = 0;

	/// <summary>
	/// 障碍烟雾状态下 触发的野猪冲击地震的概率 0 ~ 1
	/// </summary>
	public float obstacleWaveAttackCount = 0;

	/// <summary>
	/// 每次完美获得无敌道具的时间
	/// </summary>
	public float perfectInvincibleCount = 0;

	/// <summary>
	/// 爆炸召唤现身的金币数量
	/// </summary>
	public float bombGoldNumber = 0;

	/// <summary>
	/// 每次完美收集磁铁增加的time时间
	/// </summary>
	public float perfectCollectMagnetCount = 0;

	/// <summary>
	/// 玩家攻击力提升值
	/// </summary>
	public float weaponAttackScale = 0;

	/// <summary>
	/// 玩家飞行时攻击间隔
	/// </summary>
	public float attackSpeed;

	/// <summary>
	/// 玩家必杀技的攻击系数
	/// </summary>
	public float skillAttackScale;

	/// <summary>
	/// 额外进入技能时间状态的次数
	/// </summary>
	public float extraSkillCount = 0;

	/// <summary>
	/// 额外分数
	/// </summary>
	public float bowLevelScore;

	/// <summary>
	/// 公主伤害倍率
	/// </summary>
	public float femaleAttackScale = 0;

	/// <summary>
	/// 在坡度地形额外得分比例
	/// </summary>
	public float slopeScore = 0;

	#endregion

	/// <summary>
	/// Multiplier that starts at 1 and is read as EffectDurationScale. SetDefaultScale puts it back
	/// to 1.
	/// </summary>
	public float effectDurationScale = 1f;

	/// <summary>
	/// Also starts at 1, but SetDefaultScale leaves it alone, so it keeps whatever
	/// SetFloatParameter or CopyClone last wrote.
	/// </summary>
	public float effectValueScale = 1f;

	#region 其他天赋

	/// <summary>
	/// Computed on every read from the PlayerCharacter singleton and never stored, so neither Clone
	/// nor CopyClone carries a level. It falls back to 1 while PlayerMsg is null.
	/// </summary>
	public int Level
	{
		get { return PlayerCharacter.Instance.PlayerMsg == null ? 1 : PlayerCharacter.Instance.PlayerLevel; }
	}
	#endregion
	/// <summary>
	/// Wraps the private coinScale. Only when SetProperty returns true is ViewCoinScale also
	/// raised, since that value is derived from coinScale.
	/// </summary>
	public float CoinScale
	{
		get { return coinScale; }
		set
		{
			if (SetProperty(ref coinScale, value, "CoinScale"))
			{
				NotifyPropertyChanged("ViewCoinScale");
			}
		}
	}

	/// <summary>
	/// Wraps attackPoint, which has no binding notification. During gameplay the new value is
	/// copied straight to the live player.
	/// </summary>
	public float AttackPoint
	{
		get { return attackPoint; }
		set
		{
			// Equal values return early, so repeated assignments such as those from CopyClone do
			// not touch the player.
			if (attackPoint == value)
			{
				return;
			}
			// The field is stored before the push, so the player receives the new value. Outside
			// gameplay only the model changes.
			attackPoint = value;
			if (inGamePlay)
			{
				var player = PlayerController.Instance;
				// Unity's object truth test is false for a missing or destroyed controller, in
				// which case the push is skipped.
				if (player)
				{
					player.attributeConfig.AttackPoint = attackPoint;
				}
			}
		}
	}

	/// <summary>
	/// Wraps hp. On a real change during gameplay it calls Reset on the player's attributeConfig
	/// rather than writing the value, so whatever Reset does decides how the new hp reaches the
	/// player. An equal value returns early and causes no Reset.
	/// </summary>
	public float Hp
	{
		get { return hp; }
		set
		{
			if (hp == value)
			{
				return;
			}
			hp = value;
			if (inGamePlay)
			{
				var player = PlayerController.Instance;
				if (player)
				{
					player.attributeConfig.Reset();
				}
			}
		}
	}

	/// <summary>
	/// Wraps scoreScale. When SetProperty returns true, ViewScoreScale is raised as well because it
	/// is computed from scoreScale.
	/// </summary>
	public float ScoreScale
	{
		get { return scoreScale; }
		set
		{
			if (SetProperty(ref scoreScale, value, "ScoreScale"))
			{
				NotifyPropertyChanged("ViewScoreScale");
			}
		}
	}

	/// <summary>
	/// Sum of scoreScale and the statistic extra, floored at 0 and rounded to a whole number, but
	/// returned as a float. Unlike ViewCoinScale, the base of 1 is not subtracted. Example: 1 + 0.6
	/// = 1.6 gives 2. Mathf.RoundToInt sends exact halves to the even neighbour, so 2.5 gives 2.
	/// </summary>
	public float ViewScoreScale
	{
		get { return Mathf.RoundToInt(Mathf.Clamp(scoreScale + statisticExtraScoreScale, 0, float.MaxValue)); }
	}

	/// <summary>
	/// Notifies only under its own name, since no view value depends on it.
	/// </summary>
	public float DropCoinNumber
	{
		get { return dropCoinNumber; }
		set { SetProperty(ref dropCoinNumber, value, "DropCoinNumber"); }
	}

	/// <summary>
	/// Plain accessor with no notification or player update, so bound views do not refresh when it
	/// changes.
	/// </summary>
	public float DistanceScoreScale
	{
		get { return distanceScoreScale; }
		set { distanceScoreScale = value; }
	}

	/// <summary>
	/// Plain accessor like DistanceScoreScale: assignments through it raise nothing.
	/// </summary>
	public float ExpScale
	{
		get { return expScale; }
		set { expScale = value; }
	}

	/// <summary>
	/// 拷贝游戏数值
	/// </summary>
	/// <returns></returns>
	public GameDataSourceModel Clone()
	{
		// MemberwiseClone makes a shallow copy of every field, including inGamePlay and BindName.
		// Any reference-type fields, inherited ones included, end up shared with the source. No
		// setter runs, so unlike CopyClone nothing is notified or pushed to the player.
		return (GameDataSourceModel)MemberwiseClone();
	}

	/// <summary>
	/// 检查是否存在某种加成值
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public bool CheckHasAbility(ModifyDataType type, ref float value)
	{
		// The value is written before the test, so the caller gets the raw amount even when the
		// result is false. The ref argument's previous content is always overwritten.
		value = GetFloatParameter(type);

		// Values within 0.001 of zero count as no bonus: 0.0005 gives false, while -0.5 gives
		// true. ModifyDataType members not handled by GetFloatParameter read as 0 and so also give
		// false.
		if (MathUtility.Approximately(value, 0, 0.001f))
		{
			//没有加成
			return false;
		}
		return true;
	}

	/// <summary>
	/// 判断是否触发暴击
	/// </summary>
	/// <param name="damagePoint"></param>
	public static bool CheckCriticalDamage(ref float damagePoint, bool ignoreUI = false)
	{
		// Static, so it always reads the shared GameData instance's model rather than any
		// particular instance. With no GameData it returns false and leaves damagePoint unchanged.
		var gamedata = GameData.Instance;
		if (gamedata == null)
		{
			return false;
		}
		// The chance is the stored criticalDamagePropobility, passed to TestPropbilty. A stored
		// 0.2 gives a crit on roughly one roll in five.
		var hasCriticalAbility = TestPropbilty(gamedata.DataSource.GetFloatParameter(ModifyDataType.CriticalDamagePropobility));

		//如果获得了 暴击效果 伤害加倍
		damagePoint = hasCriticalAbility ? damagePoint * 2 : damagePoint;


		// The damage is already doubled at this point, so ignoreUI only suppresses the tip and
		// never changes the damage.
		if (!ignoreUI)
		{
			//显示暴击UI tips
			if (hasCriticalAbility)
			{
				// With no ScoreAddController instance the tip is skipped without error.
				if (ScoreAddController.Instance)
				{
					ScoreAddController.Instance.EnableCriticalItem();
				}
			}
		}
		// The return value lets callers react to a crit without comparing the damage before and
		// after: a 10 point hit comes back as 20 along with true.
		return hasCriticalAbility;
	}

	/// <summary>
	/// Unity's float Random.Range includes both ends, and the test is a strict less-than. A
	/// probability of 0 or below never passes, one above 1 always passes, and exactly 1 fails only
	/// on a roll of exactly 1.0. Example: 0.25 passes on about a quarter of calls.
	/// </summary>
	public static bool TestPropbilty(float propbility)
	{
		float test = UnityEngine.Random.Range(0, 1.0f);


		if (test < propbility)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ScoreScale and CoinScale go through their properties, so ViewScoreScale and ViewCoinScale
	/// are raised if those values change. effectDurationScale, ExpScale and DistanceScoreScale
	/// change silently. effectValueScale and both statistic extras are left as they were.
	/// </summary>
	public void SetDefaultScale()
	{
		effectDurationScale = 1;
		ScoreScale = 1;
		CoinScale = 1;
		ExpScale = 1;
		DistanceScoreScale = 1;
	}


	#region 自动生成代码
	/// <summary>
	/// Only the two statistic extras accumulate. Every other type is ignored without error and does
	/// not fall back to SetFloatParameter. Both go through their properties, so the matching view
	/// value is raised: for example, StatisticExtraScoreScale at 0.2 plus 0.3 becomes 0.5 and
	/// raises ViewScoreScale. A negative value subtracts.
	/// </summary>
	public void AddFloatParameter(float value, ModifyDataType type)
	{
		switch (type)
		{
			case ModifyDataType.StatisticExtraScoreScale:
				StatisticExtraScoreScale += value;
				break;
			case ModifyDataType.StatisticExtraCoinScale:
				StatisticExtraCoinScale += value;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Direct lookup from enum member to stored value. Private fields are read through their
	/// capitalised properties and public ones directly, following OutputTypeField's pattern. None
	/// and any unlisted member return 0.
	/// </summary>
	public float GetFloatParameter(ModifyDataType type)
	{
		switch (type)
		{
			case ModifyDataType.ScoreScale:
				return ScoreScale;
			case ModifyDataType.DropCoinNumber:
				return DropCoinNumber;
			case ModifyDataType.DistanceScoreScale:
				return DistanceScoreScale;
			case ModifyDataType.ExpScale:
				return ExpScale;
			case ModifyDataType.Hp:
				return Hp;
			case ModifyDataType.ExtraHP:
				return extraHP;
			case ModifyDataType.CoinScale:
				return CoinScale;
			case ModifyDataType.AttackPoint:
				return AttackPoint;
			case ModifyDataType.EffectDurationScale:
				return effectDurationScale;
			case ModifyDataType.EffectValueScale:
				return effectValueScale;
			case ModifyDataType.IronCollectExtraCoin:
				return ironCollectExtraCoin;
			case ModifyDataType.SmallScoreCollectExtraCoin:
				return smallScoreCollectExtraCoin;
			case ModifyDataType.EffectCollectExtraCoin:
				return effectCollectExtraCoin;
			case ModifyDataType.CollectSilverExtraScore:
				return collectSilverExtraScore;
			case ModifyDataType.CollectDrumstickExtraScore:
				return collectDrumstickExtraScore;
			case ModifyDataType.DamageObstacleExtraScoreScale:
				return damageObstacleExtraScoreScale;
			case ModifyDataType.DamageObstacleExtraCoin:
				return damageObstacleExtraCoin;
			case ModifyDataType.DamageObstacleExtraScore:
				return damageObstacleExtraScore;
			case ModifyDataType.DecreaseObstacleDamageScale:
				return decreaseObstacleDamageScale;
			case ModifyDataType.DecreaseObstacleDamagePropobility:
				return decreaseObstacleDamagePropobility;
			case ModifyDataType.FeverLevelExtraCoin:
				return feverLevelExtraCoin;
			case ModifyDataType.CoinCollectExtraFeverEnergy:
				return coinCollectExtraFeverEnergy;
			case ModifyDataType.SocreCollectExtraFeverEnergy:
				return socreCollectExtraFeverEnergy;
			case ModifyDataType.EffectCollectExtraFeverEnergy:
				return effectCollectExtraFeverEnergy;
			case ModifyDataType.KillEnemyExtraCoin:
				return killEnemyExtraCoin;
			case ModifyDataType.DecreaseEnemyDamageScale:
				return decreaseEnemyDamageScale;
			case ModifyDataType.IgnoreEnemyDamagePropobility:
				return ignoreEnemyDamagePropobility;
			case ModifyDataType.CriticalDamagePropobility:
				return criticalDamagePropobility;
			case ModifyDataType.KnockBackEnemyDropTurnipPropbility:
				return knockBackEnemyDropTurnipPropbility;
			case ModifyDataType.KillEnemyExtraFeverEnergy:
				return killEnemyExtraFeverEnergy;
			case ModifyDataType.KillEnemyExtraScore:
				return killEnemyExtraScore;
			case ModifyDataType.KillNormalEnemyExtraCoin:
				return killNormalEnemyExtraCoin;
			case ModifyDataType.KillEnemyScoreScale:
				return killEnemyScoreScale;
			case ModifyDataType.KillEnemyExtraScoreScale:
				return killEnemyExtraScoreScale;
			case ModifyDataType.KillEnemySkillCoolDown:
				return killEnemySkillCoolDown;
			case ModifyDataType.PerfectKillExtraScore:
				return perfectKillExtraScore;
			case ModifyDataType.PerfectAttackExtraCoin:
				return perfectAttackExtraCoin;
			case ModifyDataType.ForwardPerfectCoin:
				return forwardPerfectCoin;
			case ModifyDataType.SkillExtraDuration:
				return skillExtraDuration;
			case ModifyDataType.SkillExtraScoreScale:
				return skillExtraScoreScale;
			case ModifyDataType.SkillMagnetDuration:
				return skillMagnetDuration;
			case ModifyDataType.SkillKillCoolDown:
				return skillKillCoolDown;
			case ModifyDataType.SkillKillExtraScore:
				return skillKillExtraScore;
			case ModifyDataType.SkillShieldDuration:
				return skillShieldDuration;
			case ModifyDataType.SkillCoolDown:
				return skillCoolDown;
			case ModifyDataType.SkillDamageObstacleScore:
				return skillDamageObstacleScore;
			// Reads the public field rather than the StatisticExtraScoreScale property; both give
			// the same value.
			case ModifyDataType.StatisticExtraScoreScale:
				return statisticExtraScoreScale;
			case ModifyDataType.StatisticExtraCoinScale:
				return StatisticExtraCoinScale;
			case ModifyDataType.StatisticExtraExpScale:
				return statisticExtraExpScale;
			case ModifyDataType.CreateCoinTime:
				return createCoinTime;
			case ModifyDataType.CreatCoinNumber:
				return creatCoinNumber;
			case ModifyDataType.ExtraPropDuration:
				return extraPropDuration;
			case ModifyDataType.BoostExtraDuration:
				return boostExtraDuration;
			case ModifyDataType.ShieldExtraDuration:
				return shieldExtraDuration;
			case ModifyDataType.ResumeHpExtraValue:
				return resumeHpExtraValue;
			case ModifyDataType.InvincibleExtraDuration:
				return invincibleExtraDuration;
			case ModifyDataType.ScoreScaleExtraDuration:
				return scoreScaleExtraDuration;
			case ModifyDataType.CoinScaletExtraDuration:
				return coinScaletExtraDuration;
			case ModifyDataType.DangerConvertExtraDuration:
				return dangerConvertExtraDuration;
			case ModifyDataType.CoinUpgradeExtraDuration:
				return coinUpgradeExtraDuration;
			case ModifyDataType.AutoAttackExtraDuration:
				return autoAttackExtraDuration;
			case ModifyDataType.IntensifiedAttackExtraDuration:
				return intensifiedAttackExtraDuration;
			case ModifyDataType.MagnetExtraDuration:
				return magnetExtraDuration;
			case ModifyDataType.RandomEffectCreateTime:
				return randomEffectCreateTime;
			case ModifyDataType.GaintExtraDuration:
				return gaintExtraDuration;
			case ModifyDataType.ExtraCardCount:
				return extraCardCount;
			case ModifyDataType.HurtResumeHPTimes:
				return hurtResumeHPTimes;
			case ModifyDataType.PerfectColloectSkillCoolDown:
				return perfectColloectSkillCoolDown;
			case ModifyDataType.DeadBoostTime:
				return deadBoostTime;
			case ModifyDataType.ComboExtraScore:
				return comboExtraScore;
			case ModifyDataType.TookSkillATKDuration:
				return tookSkillATKDuration;
			case ModifyDataType.DoubleCoinExtraDuration:
				return doubleCoinExtraDuration;
			case ModifyDataType.DoubleScoreExtraDuration:
				return doubleScoreExtraDuration;
			case ModifyDataType.PerfectExtraDuration:
				return perfectExtraDuration;
			case ModifyDataType.SmallScoreCollectExtraScore:
				return smallScoreCollectExtraScore;
			case ModifyDataType.CreateShieldTime:
				return createShieldTime;
			case ModifyDataType.CreateAttackTime:
				return createAttackTime;
			case ModifyDataType.CreateBulletTime:
				return createBulletTime;
			case ModifyDataType.CreateScoreConvertTime:
				return createScoreConvertTime;
			case ModifyDataType.CreateDangerConvertTime:
				return createDangerConvertTime;
			case ModifyDataType.FlyEnemyDoubleScore:
				return flyEnemyDoubleScore;
			case ModifyDataType.PerfectFireAttackCount:
				return perfectFireAttackCount;
			case ModifyDataType.PerfectDangerConvertCount:
				return perfectDangerConvertCount;
			case ModifyDataType.KillEnemyInvincibleCount:
				return killEnemyInvincibleCount;
			case ModifyDataType.PerfectAddBulletCount:
				return perfectAddBulletCount;
			case ModifyDataType.PerfectPerfectEffectCount:
				return perfectPerfectEffectCount;
			case ModifyDataType.ObstacleAttackEffectCount:
				return obstacleAttackEffectCount;
			case ModifyDataType.ObstacleWaveAttackCount:
				return obstacleWaveAttackCount;
			case ModifyDataType.PerfectInvincibleCount:
				return perfectInvincibleCount;
			case ModifyDataType.BombGoldNumber:
				return bombGoldNumber;
			case ModifyDataType.PerfectCollectMagnetCount:
				return perfectCollectMagnetCount;
			case ModifyDataType.WeaponAttackScale:
				return weaponAttackScale;
			case ModifyDataType.AttackSpeed:
				return attackSpeed;
			case ModifyDataType.SkillAttackScale:
				return skillAttackScale;
			case ModifyDataType.ExtraSkillCount:
				return extraSkillCount;
			case ModifyDataType.BowLevelScore:
                return bowLevelScore;
            case ModifyDataType.FemaleAttackScale:
                return femaleAttackScale;
            case ModifyDataType.SlopeScore:
                return slopeScore;
            // A stored 0 and an unhandled type look the same to callers such as CheckHasAbility.
            default:
				return 0;
		}
	}

	/// <summary>
	/// Mirror of GetFloatParameter. Where a property is assigned, its side effects run: ScoreScale,
	/// CoinScale, DropCoinNumber and StatisticExtraCoinScale raise notifications, and Hp and
	/// AttackPoint may reach the live player during gameplay. Unlisted members are ignored.
	/// </summary>
	public void SetFloatParameter(float value, ModifyDataType type)
	{
		switch (type)
		{
			case ModifyDataType.ScoreScale:
				ScoreScale = value;
				break;
			case ModifyDataType.DropCoinNumber:
				DropCoinNumber = value;
				break;
			case ModifyDataType.DistanceScoreScale:
				DistanceScoreScale = value;
				break;
			case ModifyDataType.ExpScale:
				ExpScale = value;
				break;
			case ModifyDataType.Hp:
				// Goes through the Hp property, so a changed value during gameplay triggers
				// attributeConfig.Reset.
				Hp = value;
				break;
			case ModifyDataType.ExtraHP:
				extraHP = value;
				break;
			case ModifyDataType.CoinScale:
				CoinScale = value;
				break;
			case ModifyDataType.AttackPoint:
				// Goes through AttackPoint, so during gameplay the player's attributeConfig is
				// updated at once.
				AttackPoint = value;
				break;
			case ModifyDataType.EffectDurationScale:
				effectDurationScale = value;
				break;
			case ModifyDataType.EffectValueScale:
				effectValueScale = value;
				break;
			case ModifyDataType.IronCollectExtraCoin:
				ironCollectExtraCoin = value;
				break;
			case ModifyDataType.SmallScoreCollectExtraCoin:
				smallScoreCollectExtraCoin = value;
				break;
			case ModifyDataType.EffectCollectExtraCoin:
				effectCollectExtraCoin = value;
				break;
			case ModifyDataType.CollectSilverExtraScore:
				collectSilverExtraScore = value;
				break;
			case ModifyDataType.CollectDrumstickExtraScore:
				collectDrumstickExtraScore = value;
				break;
			case ModifyDataType.DamageObstacleExtraScoreScale:
				damageObstacleExtraScoreScale = value;
				break;
			case ModifyDataType.DamageObstacleExtraCoin:
				damageObstacleExtraCoin = value;
				break;
			case ModifyDataType.DamageObstacleExtraScore:
				damageObstacleExtraScore = value;
				break;
			case ModifyDataType.DecreaseObstacleDamageScale:
				decreaseObstacleDamageScale = value;
				break;
			case ModifyDataType.DecreaseObstacleDamagePropobility:
				decreaseObstacleDamagePropobility = value;
				break;
			case ModifyDataType.FeverLevelExtraCoin:
				feverLevelExtraCoin = value;
				break;
			case ModifyDataType.CoinCollectExtraFeverEnergy:
				coinCollectExtraFeverEnergy = value;
				break;
			case ModifyDataType.SocreCollectExtraFeverEnergy:
				socreCollectExtraFeverEnergy = value;
				break;
			case ModifyDataType.EffectCollectExtraFeverEnergy:
				effectCollectExtraFeverEnergy = value;
				break;
			case ModifyDataType.KillEnemyExtraCoin:
				killEnemyExtraCoin = value;
				break;
			case ModifyDataType.DecreaseEnemyDamageScale:
				decreaseEnemyDamageScale = value;
				break;
			case ModifyDataType.IgnoreEnemyDamagePropobility:
				ignoreEnemyDamagePropobility = value;
				break;
			case ModifyDataType.CriticalDamagePropobility:
				criticalDamagePropobility = value;
				break;
			case ModifyDataType.KnockBackEnemyDropTurnipPropbility:
				knockBackEnemyDropTurnipPropbility = value;
				break;
			case ModifyDataType.KillEnemyExtraFeverEnergy:
				killEnemyExtraFeverEnergy = value;
				break;
			case ModifyDataType.KillEnemyExtraScore:
				killEnemyExtraScore = value;
				break;
			case ModifyDataType.KillNormalEnemyExtraCoin:
				killNormalEnemyExtraCoin = value;
				break;
			case ModifyDataType.KillEnemyScoreScale:
				killEnemyScoreScale = value;
				break;
			case ModifyDataType.KillEnemyExtraScoreScale:
				killEnemyExtraScoreScale = value;
				break;
			case ModifyDataType.KillEnemySkillCoolDown:
				killEnemySkillCoolDown = value;
				break;
			case ModifyDataType.PerfectKillExtraScore:
				perfectKillExtraScore = value;
				break;
			case ModifyDataType.PerfectAttackExtraCoin:
				perfectAttackExtraCoin = value;
				break;
			case ModifyDataType.ForwardPerfectCoin:
				forwardPerfectCoin = value;
				break;
			case ModifyDataType.SkillExtraDuration:
				skillExtraDuration = value;
				break;
			case ModifyDataType.SkillExtraScoreScale:
				skillExtraScoreScale = value;
				break;
			case ModifyDataType.SkillMagnetDuration:
				skillMagnetDuration = value;
				break;
			case ModifyDataType.SkillKillCoolDown:
				skillKillCoolDown = value;
				break;
			case ModifyDataType.SkillKillExtraScore:
				skillKillExtraScore = value;
				break;
			case ModifyDataType.SkillShieldDuration:
				skillShieldDuration = value;
				break;
			case ModifyDataType.SkillCoolDown:
				skillCoolDown = value;
				break;
			case ModifyDataType.SkillDamageObstacleScore:
				skillDamageObstacleScore = value;
				break;
			// Writes the field directly, so ViewScoreScale listeners are not told, unlike a change
			// made through AddFloatParameter.
			case ModifyDataType.StatisticExtraScoreScale:
				statisticExtraScoreScale = value;
				break;
			case ModifyDataType.StatisticExtraCoinScale:
				StatisticExtraCoinScale = value;
				break;
			case ModifyDataType.StatisticExtraExpScale:
				statisticExtraExpScale = value;
				break;
			case ModifyDataType.CreateCoinTime:
				createCoinTime = value;
				break;
			case ModifyDataType.CreatCoinNumber:
				creatCoinNumber = value;
				break;
			case ModifyDataType.ExtraPropDuration:
				extraPropDuration = value;
				break;
			case ModifyDataType.BoostExtraDuration:
				boostExtraDuration = value;
				break;
			case ModifyDataType.ShieldExtraDuration:
				shieldExtraDuration = value;
				break;
			case ModifyDataType.ResumeHpExtraValue:
				resumeHpExtraValue = value;
				break;
			case ModifyDataType.InvincibleExtraDuration:
				invincibleExtraDuration = value;
				break;
			case ModifyDataType.ScoreScaleExtraDuration:
				scoreScaleExtraDuration = value;
				break;
			case ModifyDataType.CoinScaletExtraDuration:
				coinScaletExtraDuration = value;
				break;
			case ModifyDataType.DangerConvertExtraDuration:
				dangerConvertExtraDuration = value;
				break;
			case ModifyDataType.CoinUpgradeExtraDuration:
				coinUpgradeExtraDuration = value;
				break;
			case ModifyDataType.AutoAttackExtraDuration:
				autoAttackExtraDuration = value;
				break;
			case ModifyDataType.IntensifiedAttackExtraDuration:
				intensifiedAttackExtraDuration = value;
				break;
			case ModifyDataType.MagnetExtraDuration:
				magnetExtraDuration = value;
				break;
			case ModifyDataType.RandomEffectCreateTime:
				randomEffectCreateTime = value;
				break;
			case ModifyDataType.GaintExtraDuration:
				gaintExtraDuration = value;
				break;
			case ModifyDataType.ExtraCardCount:
				extraCardCount = value;
				break;
			case ModifyDataType.HurtResumeHPTimes:
				hurtResumeHPTimes = value;
				break;
			case ModifyDataType.PerfectColloectSkillCoolDown:
				perfectColloectSkillCoolDown = value;
				break;
			case ModifyDataType.DeadBoostTime:
				deadBoostTime = value;
				break;
			case ModifyDataType.ComboExtraScore:
				comboExtraScore = value;
				break;
			case ModifyDataType.TookSkillATKDuration:
				tookSkillATKDuration = value;
				break;
			case ModifyDataType.DoubleCoinExtraDuration:
				doubleCoinExtraDuration = value;
				break;
			case ModifyDataType.DoubleScoreExtraDuration:
				doubleScoreExtraDuration = value;
				break;
			case ModifyDataType.PerfectExtraDuration:
				perfectExtraDuration = value;
				break;
			case ModifyDataType.SmallScoreCollectExtraScore:
				smallScoreCollectExtraScore = value;
				break;
			case ModifyDataType.CreateShieldTime:
				createShieldTime = value;
				break;
			case ModifyDataType.CreateAttackTime:
				createAttackTime = value;
				break;
			case ModifyDataType.CreateBulletTime:
				createBulletTime = value;
				break;
			case ModifyDataType.CreateScoreConvertTime:
				createScoreConvertTime = value;
				break;
			case ModifyDataType.CreateDangerConvertTime:
				createDangerConvertTime = value;
				break;
			case ModifyDataType.FlyEnemyDoubleScore:
				flyEnemyDoubleScore = value;
				break;
			case ModifyDataType.PerfectFireAttackCount:
				perfectFireAttackCount = value;
				break;
			case ModifyDataType.PerfectDangerConvertCount:
				perfectDangerConvertCount = value;
				break;
			case ModifyDataType.KillEnemyInvincibleCount:
				killEnemyInvincibleCount = value;
				break;
			case ModifyDataType.PerfectAddBulletCount:
				perfectAddBulletCount = value;
				break;
			case ModifyDataType.PerfectPerfectEffectCount:
				perfectPerfectEffectCount = value;
				break;
			case ModifyDataType.ObstacleAttackEffectCount:
				obstacleAttackEffectCount = value;
				break;
			case ModifyDataType.ObstacleWaveAttackCount:
				obstacleWaveAttackCount = value;
				break;
			case ModifyDataType.PerfectInvincibleCount:
				perfectInvincibleCount = value;
				break;
			case ModifyDataType.BombGoldNumber:
				bombGoldNumber = value;
				break;
			case ModifyDataType.PerfectCollectMagnetCount:
				perfectCollectMagnetCount = value;
				break;
			case ModifyDataType.WeaponAttackScale:
				weaponAttackScale = value;
				break;
			case ModifyDataType.AttackSpeed:
				attackSpeed = value;
				break;
			case ModifyDataType.SkillAttackScale:
				skillAttackScale = value;
				break;
			case ModifyDataType.ExtraSkillCount:
				extraSkillCount = value;
				break;
			case ModifyDataType.BowLevelScore:
				bowLevelScore = value;
				break;
            case ModifyDataType.FemaleAttackScale:
                femaleAttackScale = value;
                break;
            case ModifyDataType.SlopeScore:
                slopeScore = value;
                break;
            // Unlisted members, None included, change nothing.
            default:
				break;
		}
	}

	/// <summary>
	/// Overwrites this object's float values with target's, keeping this instance, its bindings,
	/// inGamePlay and BindName. Values assigned through properties run their setters, so while this
	/// object is inGamePlay the player and bound views follow the copy. A null target throws on the
	/// first line.
	/// </summary>
	public void CopyClone(GameDataSourceModel target)
	{
		this.ScoreScale = target.ScoreScale;
		this.DropCoinNumber = target.DropCoinNumber;
		this.DistanceScoreScale = target.DistanceScoreScale;
		this.ExpScale = target.ExpScale;
		// Hp is assigned before AttackPoint, so during gameplay Reset runs before the new attack
		// value is pushed to the player.
		this.Hp = target.Hp;
		this.extraHP = target.extraHP;
		this.CoinScale = target.CoinScale;
		this.AttackPoint = target.AttackPoint;
		this.effectDurationScale = target.effectDurationScale;
		this.effectValueScale = target.effectValueScale;
		this.ironCollectExtraCoin = target.ironCollectExtraCoin;
		this.smallScoreCollectExtraCoin = target.smallScoreCollectExtraCoin;
		this.effectCollectExtraCoin = target.effectCollectExtraCoin;
		this.collectSilverExtraScore = target.collectSilverExtraScore;
		this.collectDrumstickExtraScore = target.collectDrumstickExtraScore;
		this.damageObstacleExtraScoreScale = target.damageObstacleExtraScoreScale;
		this.damageObstacleExtraCoin = target.damageObstacleExtraCoin;
		this.damageObstacleExtraScore = target.damageObstacleExtraScore;
		this.decreaseObstacleDamageScale = target.decreaseObstacleDamageScale;
		this.decreaseObstacleDamagePropobility = target.decreaseObstacleDamagePropobility;
		this.feverLevelExtraCoin = target.feverLevelExtraCoin;
		this.coinCollectExtraFeverEnergy = target.coinCollectExtraFeverEnergy;
		this.socreCollectExtraFeverEnergy = target.socreCollectExtraFeverEnergy;
		this.effectCollectExtraFeverEnergy = target.effectCollectExtraFeverEnergy;
		this.killEnemyExtraCoin = target.killEnemyExtraCoin;
		this.decreaseEnemyDamageScale = target.decreaseEnemyDamageScale;
		this.ignoreEnemyDamagePropobility = target.ignoreEnemyDamagePropobility;
		this.criticalDamagePropobility = target.criticalDamagePropobility;
		this.knockBackEnemyDropTurnipPropbility = target.knockBackEnemyDropTurnipPropbility;
		this.killEnemyExtraFeverEnergy = target.killEnemyExtraFeverEnergy;
		this.killEnemyExtraScore = target.killEnemyExtraScore;
		this.killNormalEnemyExtraCoin = target.killNormalEnemyExtraCoin;
		this.killEnemyScoreScale = target.killEnemyScoreScale;
		this.killEnemyExtraScoreScale = target.killEnemyExtraScoreScale;
		this.killEnemySkillCoolDown = target.killEnemySkillCoolDown;
		this.perfectKillExtraScore = target.perfectKillExtraScore;
		this.perfectAttackExtraCoin = target.perfectAttackExtraCoin;
		this.forwardPerfectCoin = target.forwardPerfectCoin;
		this.skillExtraDuration = target.skillExtraDuration;
		this.skillExtraScoreScale = target.skillExtraScoreScale;
		this.skillMagnetDuration = target.skillMagnetDuration;
		this.skillKillCoolDown = target.skillKillCoolDown;
		this.skillKillExtraScore = target.skillKillExtraScore;
		this.skillShieldDuration = target.skillShieldDuration;
		this.skillCoolDown = target.skillCoolDown;
		this.skillDamageObstacleScore = target.skillDamageObstacleScore;
		// Direct field write with no ViewScoreScale notification, while the next line goes through
		// StatisticExtraCoinScale and does notify.
		this.statisticExtraScoreScale = target.statisticExtraScoreScale;
		this.StatisticExtraCoinScale = target.StatisticExtraCoinScale;
		this.statisticExtraExpScale = target.statisticExtraExpScale;
		this.createCoinTime = target.createCoinTime;
		this.creatCoinNumber = target.creatCoinNumber;
		this.extraPropDuration = target.extraPropDuration;
		this.boostExtraDuration = target.boostExtraDuration;
		this.shieldExtraDuration = target.shieldExtraDuration;
		this.resumeHpExtraValue = target.resumeHpExtraValue;
		this.invincibleExtraDuration = target.invincibleExtraDuration;
		this.scoreScaleExtraDuration = target.scoreScaleExtraDuration;
		this.coinScaletExtraDuration = target.coinScaletExtraDuration;
		this.dangerConvertExtraDuration = target.dangerConvertExtraDuration;
		this.coinUpgradeExtraDuration = target.coinUpgradeExtraDuration;
		this.autoAttackExtraDuration = target.autoAttackExtraDuration;
		this.intensifiedAttackExtraDuration = target.intensifiedAttackExtraDuration;
		this.magnetExtraDuration = target.magnetExtraDuration;
		this.randomEffectCreateTime = target.randomEffectCreateTime;
		this.gaintExtraDuration = target.gaintExtraDuration;
		this.extraCardCount = target.extraCardCount;
		this.hurtResumeHPTimes = target.hurtResumeHPTimes;
		this.perfectColloectSkillCoolDown = target.perfectColloectSkillCoolDown;
		this.deadBoostTime = target.deadBoostTime;
		this.comboExtraScore = target.comboExtraScore;
		this.tookSkillATKDuration = target.tookSkillATKDuration;
		this.doubleCoinExtraDuration = target.doubleCoinExtraDuration;
		this.doubleScoreExtraDuration = target.doubleScoreExtraDuration;
		this.perfectExtraDuration = target.perfectExtraDuration;
		this.smallScoreCollectExtraScore = target.smallScoreCollectExtraScore;
		this.createShieldTime = target.createShieldTime;
		this.createAttackTime = target.createAttackTime;
		this.createBulletTime = target.createBulletTime;
		this.createScoreConvertTime = target.createScoreConvertTime;
		this.createDangerConvertTime = target.createDangerConvertTime;
		this.flyEnemyDoubleScore = target.flyEnemyDoubleScore;
		this.perfectFireAttackCount = target.perfectFireAttackCount;
		this.perfectDangerConvertCount = target.perfectDangerConvertCount;
		this.killEnemyInvincibleCount = target.killEnemyInvincibleCount;
		this.perfectAddBulletCount = target.perfectAddBulletCount;
		this.perfectPerfectEffectCount = target.perfectPerfectEffectCount;
		this.obstacleAttackEffectCount = target.obstacleAttackEffectCount;
		this.obstacleWaveAttackCount = target.obstacleWaveAttackCount;
		this.perfectInvincibleCount = target.perfectInvincibleCount;
		this.bombGoldNumber = target.bombGoldNumber;
		this.perfectCollectMagnetCount = target.perfectCollectMagnetCount;
		this.weaponAttackScale = target.weaponAttackScale;
		this.attackSpeed = target.attackSpeed;
		this.skillAttackScale = target.skillAttackScale;
		this.extraSkillCount = target.extraSkillCount;
		this.bowLevelScore = target.bowLevelScore;
		this.femaleAttackScale = target.femaleAttackScale;
        this.slopeScore = target.slopeScore;
    }
    #endregion
    #region 扩展功能--自动生成switch类型内容

    /// <summary>
    /// Prints C# source for ModifyDataType, GetFloatParameter, SetFloatParameter and CopyClone by
    /// reflecting over instance fields. It covers public and non-public fields declared here and
    /// public inherited ones, keeping only float fields. Each enum name is the field name with its
    /// first letter upper-cased. Private fields are referenced by that capitalised name, so each
    /// private float field needs a property named that way for the printed code to compile, as hp
    /// has Hp.
    /// </summary>
    private static void OutputTypeField()
    {
        Type dataSourceType = typeof(GameDataSourceModel);
        StringBuilder stringBuilder = new StringBuilder();
        FieldInfo[] fields = dataSourceType.GetFields(BindingFlags.Instance
                                                       | BindingFlags.NonPublic
                                                       | BindingFlags.Public);
        var index = 1;
        // Attribute line copied into the printed enum as it stands.
        stringBuilder.AppendLine("[ExcelSerializer.IgnoreEnumValidation]");
        stringBuilder.AppendLine("public enum ModifyDataType");
        stringBuilder.AppendLine("{");
        // None is printed first, so it takes the value 0. The real members follow in the order
        // GetFields returns the fields.
        stringBuilder.AppendLine("\tNone,");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                // Example: the field "hp" becomes "Hp" and "extraHP" becomes "ExtraHP". Characters
                // after the first are kept as they are.
                string temp = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
                stringBuilder.AppendLine(string.Format("\t{0},", temp));
                index++;
            }
        }
        stringBuilder.AppendLine("}");

        stringBuilder.AppendLine();
        stringBuilder.AppendLine("\t#region GameDataSource Getter and Setter");

        stringBuilder.AppendLine("\tpublic float GetFloatParameter(ModifyDataType type)");
        stringBuilder.AppendLine("\t{");
        stringBuilder.AppendLine("\t\tswitch (type)");
        stringBuilder.AppendLine("\t\t{");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                string temp = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
                // This private/public split is why GetFloatParameter reads Hp and ScoreScale
                // through properties but ironCollectExtraCoin directly. statisticExtraScoreScale
                // is public, so its printed case bypasses the StatisticExtraScoreScale property.
                if (field.IsPrivate)
                {

                    // Each case is formatted with embedded line breaks, and AppendLine adds
                    // another, leaving a blank line between cases.
                    stringBuilder.AppendLine(string.Format("\t\t\tcase ModifyDataType.{0}:\n\t\t\t\treturn {1};\n", temp, temp));
                }
                else
                {
                    stringBuilder.AppendLine(string.Format("\t\t\tcase ModifyDataType.{0}:\n\t\t\t\treturn {1};\n", temp, field.Name));
                }
            }
        }
        // The printed default returns 0, the behaviour GetFloatParameter has for unhandled
        // members.
        stringBuilder.AppendLine("\t\t\tdefault:\n\t\t\t\treturn 0;\n");
        stringBuilder.AppendLine("\t\t}");
        stringBuilder.AppendLine("\t}");
        stringBuilder.AppendLine();

        stringBuilder.AppendLine("\tpublic void SetFloatParameter(float value, ModifyDataType type)");
        stringBuilder.AppendLine("\t{");
        stringBuilder.AppendLine("\t\tswitch (type)");
        stringBuilder.AppendLine("\t\t{");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                string temp = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
                if (field.IsPrivate)
                {
                    // The assignment line is printed without leading tabs, so the printed setter
                    // needs re-indenting.
                    stringBuilder.AppendLine(string.Format("\t\t\tcase ModifyDataType.{0}:\n{1} = value;\n\t\t\t\tbreak;\n", temp, temp));
                }
                else
                {
                    stringBuilder.AppendLine(string.Format("\t\t\tcase ModifyDataType.{0}:\n{1} = value;\n\t\t\t\tbreak;\n", temp, field.Name));
                }
            }
        }
        // The printed default does nothing, matching SetFloatParameter's handling of unknown
        // members.
        stringBuilder.AppendLine("\t\t\tdefault:\n\t\t\t\tbreak;\n");
        stringBuilder.AppendLine("\t\t}");
        stringBuilder.AppendLine("\t}");
        stringBuilder.AppendLine("#endregion");
        stringBuilder.AppendLine();
        stringBuilder.AppendLine("\tpublic void CopyClone(GameDataSourceModel target)");
        stringBuilder.AppendLine("\t{");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                string temp = char.ToUpper(field.Name[0]) + field.Name.Substring(1);

                // Same private/public rule: private values are copied through their setters with
                // any notifications or player updates, public ones by plain field assignment.
                if (field.IsPrivate)
                {
                    stringBuilder.AppendLine(string.Format("\t\tthis.{0} = target.{1};", temp, temp));
                }
                else
                {
                    stringBuilder.AppendLine(string.Format("\t\tthis.{0} = target.{1};", field.Name, field.Name));
                }
            }
        }
        stringBuilder.AppendLine("\t}");

        // Written with System.Console rather than Unity's logging, so the text goes wherever the
        // process's standard output is directed.
        Console.Write(stringBuilder.ToString());
    }
    #endregion
}
