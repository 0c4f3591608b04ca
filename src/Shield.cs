/*
 * Absorbs damage for an AttackEnemy owner, tracking hp against the maxHp set by Init and updating
 * an optional HP bar. Once hp first drops to zero it stops shieldFx, and every damage call after
 * that returns false.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
	public float hp;
	public EnemyInfoItem enemyInfo;
	public AttackEnemy owner;
	public ParticleSystem shieldFx;
	public GameObject brokenFx;
	public Vector3 brokenFxOffset;

	bool shildBroken;
    private float maxHp;
    public void Init(float hpConfig)
    {
        maxHp = hpConfig;
		hp = hpConfig;
		shildBroken = false;

		ParticleSystemPlayHelper.PlayFx (shieldFx);

		UpdateInfoDisplay (false);
	}

	public bool Damage(DamageArgs args)
	{


		// A special-skill hit breaks the shield outright but returns false, so the hit does not
		// count as damage taken.
		if (args.attackType == GenericAttackType.PlayerSpecialSkill) {
			hp = 0;
			UpdateInfoDisplay (false);
			if (!shildBroken) {
				shildBroken = true;
				OnShieldBroken ();
			}
			return false;
		} 

		if (hp <= 0) {
			return false;
		}

		// For example, hp 3 and a damage of 5 leaves -2, which breaks the shield and hides the
		// bar.
		hp -= args.damagePoint;

		if (!shildBroken && this.hp <= 0) {
			UpdateInfoDisplay (false);
			shildBroken = true;
			OnShieldBroken ();
		} else {
			UpdateInfoDisplay (true);
		}
		
		if (owner) {
			owner.UpdateInfoDisplay (true);
		}

		return true;//success damage
	}

	void OnShieldBroken ()
	{
		ParticleSystemPlayHelper.PlayFx (shieldFx, false);
	}

	private void UpdateInfoDisplay(bool enableFill)
	{
		if (enemyInfo == null)
        {
            return;
        }
        // The bar shows only while hp is above zero and the caller asks for it; otherwise it is
        // hidden.
        if (hp > 0)
		{
			enemyInfo.HP = (int)(Mathf.RoundToInt(hp));
            enemyInfo.FillAmount = Mathf.Clamp01(this.hp / maxHp);
            enemyInfo.gameObject.SetActive (enableFill);
		}
		else 
		{
			enemyInfo.gameObject.SetActive (false);
		}
	}
}
