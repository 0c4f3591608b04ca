/*
 * Training or preview dummy that loses one point per hit regardless of damage, shows its HP bar
 * from the first hit, and plays Die at zero. After enemyDieDuration it deactivates itself;
 * OnEnable then restores full HP for the next activation.
 */
using UnityEngine;

public class PreviewEnemy : MonoBehaviour, IDamageable
{
	public EnemyInfoItem enemyInfo;
	public Animator animator;
	public float enemyDieDuration;
	public GameObject sensor;

	internal float maxHP;
	internal GameObject hurtFx;
	internal Vector3 deadFxOffset;
	internal GameObject enemyDeadFx;

	internal float currentEnemyHP;
    internal bool dead;
	Timer timer;
	private void OnEnable()
	{
		currentEnemyHP = maxHP;
		enemyInfo.gameObject.SetActive (false);

        dead = false;
        sensor.SetActive(true);
	}

	private void Update()
	{
        if (!dead)
        {
            return;
        }
        // The timer only exists and runs after Dead, which is why Update returns early while
        // alive.
        timer.Update();
		if(timer.IsEnd)
        {
            dead = false;
			this.gameObject.SetActive(false);
		}
    }
	public void Dead()
	{
        animator.SetTrigger("Die");
        // A new timer is created per death, so enemyDieDuration is read at the moment of death.
        timer = new Timer(enemyDieDuration, false);
        dead = true;
        sensor.SetActive(false);
        enemyInfo.gameObject.SetActive(false);
	}
	#region implemented abstract members of Damageable

    public bool Damage(DamageArgs args)
	{
        if(dead) return false;
        if(!enemyInfo.gameObject.activeInHierarchy)
        {
            enemyInfo.gameObject.SetActive(true);
        }
        // One point per hit. For example, maxHP 3 gives fill 0.67, then 0.33, then 0, and the
        // third hit calls Dead.
        currentEnemyHP--;
        enemyInfo.FillAmount = Mathf.Clamp01(currentEnemyHP / maxHP);
        ParticlePool.Instance.SkillPreviewCreateFx(hurtFx, transform.position + new Vector3(0, 1, 0), Quaternion.identity, LayerMask.NameToLayer("SkillHint"));
        if (this.currentEnemyHP <= 0)
		{
            Dead();
		}
        else
        {
            animator.Play("EnemyHurt", 3);
        }
        return true;
	}
    #endregion
}
