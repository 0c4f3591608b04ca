/*
 * Keeps the player's bindable attributes (current and maximum HP, attack power, view flags and the
 * hurt trigger) and raises change notices through SetProperty and NotifyPropertyChanged, so views
 * bound by name can refresh. Reset and ResetWithHP load the maximum HP from GameData before they
 * set HP. The AttackPoint setter copies its value into each hit source, and BindSource adds this
 * object to the BindingManager or removes it.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

public class PlayerConfig : BindableMonoBehaviour
{
    public readonly string BindName = "PlayerAttrModel";
    private AnimatorTrigger hurtAnimationEvent = new AnimatorTrigger();

	public AttackBox[] attackBoxs;

	public AvailableTargets sliceAttackBox;

	public CounterController counterAttackBox;

	public GameObject flyMovePrefab;

	public GameObject moveOverFxPrefab;

	public float hpConfig;

	private float hp;

	private float normalizedHP;

	[SerializeField]
	private float attackPoint;

	private bool enableRelayView;

	private bool enableVictoryView;

	public bool EnableVictoryView
	{
		get
		{
			return this.enableVictoryView;
		}
		set
		{
			base.SetProperty(ref this.enableVictoryView, value, "EnableVictoryView");
		}
	}

	public bool EnableRelayView
	{
		get
		{
			return this.enableRelayView;
		}
		set
		{
			base.SetProperty(ref this.enableRelayView, value, "EnableRelayView");
		}
	}

	public AnimatorTrigger HurtAnimationEvent
	{
		get
		{
			return this.hurtAnimationEvent;
		}
		set
		{
			base.SetProperty(ref this.hurtAnimationEvent, value, "HurtAnimationEvent");
		}
	}

	public float HP
	{
		get
		{
			return this.hp;
		}
		set
		{
			// Clamping and the HPCount notice run only when SetProperty reports a change; with
			// hpConfig 10, assigning 12 stores 10 and assigning -3 stores 0.
			if (base.SetProperty(ref this.hp, value, "HP"))
			{
				this.hp = Mathf.Clamp(this.hp, 0f, this.hpConfig);
				base.NotifyPropertyChanged("HPCount");
			}
		}
	}

	public int HPConfig
	{
		get
		{
			return Mathf.RoundToInt(this.hpConfig);
		}
	}

	public int HPCount
	{
		get
		{
			// Mathf.RoundToInt rounds halves to the nearest even number, so 2.5 HP shows as 2 and
			// 3.5 HP shows as 4.
			return Mathf.RoundToInt(this.HP);
		}
	}

	public float NormalizedHP
	{
		get
		{
			return this.normalizedHP;
		}
		set
		{
			base.SetProperty(ref this.normalizedHP, value, "NormalizedHP");
		}
	}

	public bool IsDead
	{
		get
		{
			return this.hp <= 0f;
		}
	}

	public float AttackPoint
	{
		get
		{
			return this.attackPoint;
		}
		set
		{
			this.attackPoint = value;
			// The value is copied into every attack box, the slice and counter boxes and the
			// player's AttackController, so all of these and PlayerController.Instance must be
			// assigned before this setter runs.
			for (int i = 0; i < this.attackBoxs.Length; i++)
			{
				this.attackBoxs[i].damage.damagePoint = this.attackPoint;
			}
			this.sliceAttackBox.args.damagePoint = this.attackPoint;
			this.counterAttackBox.args.damagePoint = this.attackPoint;
			AttackController attackController = PlayerController.Instance.attackController;
			attackController.damage.damagePoint = this.attackPoint;
		}
	}

	public PlayerConfig()
	{
		this.attackPoint = 1f;
		this.HP = this.hpConfig;
	}

	public void ResetWithHP(float hp, bool alwaysUpdateConfig = false)
	{
		GameData instance = GameData.Instance;
		if (!(instance == null))
		{
			// The maximum only grows unless the update is forced: with hpConfig 10, hp 8 keeps the
			// maximum at 10 while hp 15 raises it to 15. The maximum is set before HP so that the
			// clamp uses the new limit.
			if (hp > this.hpConfig || alwaysUpdateConfig)
			{
				this.hpConfig = hp;
				base.NotifyPropertyChanged("HPConfig");
			}
			this.HP = hp;
		}
	}

	public void Reset()
	{
		GameData instance = GameData.Instance;
		if (!(instance == null))
		{
			float floatParameter = instance.DataSource.GetFloatParameter(ModifyDataType.Hp);
			float floatParameter2 = instance.DataSource.GetFloatParameter(ModifyDataType.ExtraHP);
			// Maximum HP is the base value plus the extra value, for example 5 + 2 = 7. It is
			// assigned before HP so that the clamp in the HP setter allows the full amount.
			this.hpConfig = (floatParameter + floatParameter2);
			this.HP = this.hpConfig;
			base.NotifyPropertyChanged("HPConfig");
		}
	}

	public void BindSource(bool isBind = true)
	{
		BindingManager instance = BindingManager.Instance;
		if (isBind)
		{
			// Registers this object under BindName so bindings can find the model by that name.
			instance.AddSource(this, this.BindName);
		}
		else
		{
			instance.RemoveSource(this);
		}
	}

	public void ApplyHurtResumeHpAbility()
	{
		GameDataSourceModel gameDataSourceModel = (bool)GameData.Instance ? GameData.Instance.DataSource : null;
		if (!(gameDataSourceModel == null))
		{
			float floatParameter = gameDataSourceModel.GetFloatParameter(ModifyDataType.HurtResumeHPTimes);
			// Each charge restores HURT_HP_RESUME_POINT, still capped at hpConfig, and is then
			// used up, so a count of 2 allows two heals. The fly effect moves from the player to
			// the GUI HP target only when a GUI instance exists.
			if (floatParameter > 0f)
			{
				this.HP += GameData.HURT_HP_RESUME_POINT;
				gameDataSourceModel.SetFloatParameter(floatParameter - 1f, ModifyDataType.HurtResumeHPTimes);
				if (!(GameGUIInstance.Instance == null))
				{
					Vector3 position = GameGUIInstance.Instance.hpTarget.position;
					Vector3 position2 = base.transform.position;
					GameElementSplineMove.Instance.CreateSplineMoveItemInGUISpace(this.flyMovePrefab, position2, position, null, this.moveOverFxPrefab);
				}
			}
		}
	}
}
