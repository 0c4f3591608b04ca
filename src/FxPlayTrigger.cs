/*
 * When a collider with one of the listed tags enters, plays the particle effect, enables the
 * attack box and starts a countdown of fxDuration seconds. Update then subtracts scaled frame time
 * and ends the attack once the countdown drops below zero. On activation from recycling, the
 * attack box is disabled and the effect stopped, so a reused instance starts idle.
 */
using UnityEngine;
using Gravity;

public class FxPlayTrigger : MonoBehaviour, IRecyclableInstance
{
  public ParticleSystem fx;
  public AttackBox attackBox;
  public float fxDuration;
  [Tag]
  public string[] tagetTags;
  /// <summary>
  /// True only between a qualifying trigger entry and the end of the countdown.
  /// </summary>
  bool attackEnabled;
  float timer;

  void Update()
  {
    if (!attackEnabled)
    {
      return;
    }

    timer -= Time.deltaTime;
    // Strictly below zero: with fxDuration 0 the attack still lasts until the next Update with a
    // positive deltaTime.
    if (timer < 0)
    {
      attackEnabled = false;
      if(attackBox)
      {
        ParticleSystemPlayHelper.PlayFx(fx, false);
        attackBox.SetEnable(false);
      }
    }
  }

  void OnTriggerEnter(Collider other)
  {
    if(!Tag.CheckTag(other, tagetTags))
    {
      return;
    }

    // Re-entering while active restarts the countdown from the full duration.
    timer = fxDuration;
    ParticleSystemPlayHelper.PlayFx(fx, true);
    attackEnabled = true;
    if(attackBox)
    {
      attackBox.SetEnable(true);
    }
  }

  #region IRecyclableInstance implementation
  public void ActiveInstance()
  {
    if(attackBox)
    {
      attackBox.SetEnable(false);
    }
    ParticleSystemPlayHelper.PlayFx(fx, false);
  }

  public void DeActiveInstance()
  {

  }

  public GameObject GameObject
  {
    get
    {
      return this.gameObject;
    }
  }
  #endregion
}
