/*
 * A group obstacle of KnockOutController elements that breaks only under bomb, player skill,
 * boost, special skill or hunting-car attacks. A qualifying hit stops movement, disables collider
 * and shadow, and may drop coins. The damage is then forwarded to every element with a random
 * animation phase, followed by a blast effect and credit for score and coins. ActiveInstance
 * restores the group for reuse only after DeActiveInstance has marked it recycled.
 */
using UnityEngine;
using Gravity.DravoRo;

public class GroupKnockOutController : MonoBehaviour, IDamageable, IRecyclableInstance, IMultipleElement
{
	public float score = 1f;

	[Header("Collide Fx")]
	public GameObject bombFx;
	public Vector3 offset;
	
	public string animationName;
	
	public KnockOutController[] elements;
	
	internal GameObject spriteShadow;
	internal Obstacle obstacle;

	bool markedRecycled;

	void Start()
	{
		var shadow = GetComponentInChildren<SpriteShadow>();
		if(shadow)
			spriteShadow = shadow.gameObject;
		
		obstacle = GetComponentInChildren<Obstacle>();
	}

	public bool Damage(DamageArgs args)
	{
		if (args.attackType == GenericAttackType.GPEBombAttack || 
		    args.attackType == GenericAttackType.PlayerSkill ||
		    args.attackType == GenericAttackType.PlayerBoost || 
		    args.attackType == GenericAttackType.PlayerSpecialSkill || 
		    args.attackType == GenericAttackType.HuntingCar )
		{
			// Any component with a StopMove method receives this; no receiver is needed.
			gameObject.SendMessage("StopMove", null, SendMessageOptions.DontRequireReceiver);
			DeActiveInstance();

			if (args.additionalEffect == AdditionalEffect.DropCoinAttack)
			{
				if (args.overrideDropNumber)
				{
					GameElementSplineMove.Instance.StartInstantiateModel(args.overridedNumber, false);
				}
				else
				{
					// A coin-drop attack without an override drops 5 coins.
					GameElementSplineMove.Instance.StartInstantiateModel(5, false);
				}
			}
			
			foreach (var element in elements)
			{
				// Each element gets its owner set before it takes the damage.
				element.owner = this;

				// A random normalized start time keeps the elements from animating in sync.
				var offset = Random.Range(0.0f, 1.0f);
				if (element.animator)
				{
					element.animator.Play(animationName, 0, offset);
				}
				element.Damage(args);
			}
			
			if(bombFx)
				ParticlePool.Instance.CreateFx(bombFx, transform.position + offset, transform.rotation);

			Statistic();
			return true;
		}
		// Other attack types leave the group untouched.
		return false;
	}

	public void ActiveInstance()
	{
		// Skips groups that were never deactivated.
		if (!markedRecycled) return;

		GetComponent<Collider>().enabled = true;
		if (spriteShadow)
		{
			spriteShadow.SetActive(true);
		}
		
		foreach (var element in elements)
		{
			element.ResetTransform();
		}
	}

	public void DeActiveInstance()
	{
		GetComponent<Collider>().enabled = false;
		if (spriteShadow)
		{
			spriteShadow.SetActive(false);
		}
		
		markedRecycled = true;
	}

	void Statistic()
	{
		var instance = GameData.Instance;
		if (instance)
		{
			var dataSource = instance.DataSource;
			var extraScore = dataSource.GetFloatParameter(ModifyDataType.DamageObstacleExtraScore);
			// Adds the flat obstacle bonus plus this group's converted score.
			instance.Score += extraScore + GameData.CalculateFloatScore(score);
			var extraCoin = dataSource.GetFloatParameter(ModifyDataType.DamageObstacleExtraCoin);
			instance.GoldNumber += extraCoin;
			ScoreAddController.Instance.AddScoreItem((int)extraScore);
			ScoreAddController.Instance.AddCoinItem((int) extraCoin);
		}
	}
	
	public int ElementCount { get { return elements.Length; } }
	public GameObject GameObject { get { return gameObject; } }
}
