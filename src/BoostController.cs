// BoostController: the player's boost attack. While a boost runs (an item's boost, the giant form, or the
// short boost of a double tap), attackBox hits what the player runs into and the boost effect plays: the
// one a character skill set for this boost, else boostFx. A short boost lasts smallBoostDuration and can
// start again smallBoostCoolDown after it ends. An acceleration zone turns the box on with its attack type.
using UnityEngine;

public class BoostController : MonoBehaviour
{
    public enum AttackType
    {
        None,
        Boost,
        Gaint,
    }

    public AttackBox attackBox;

    [SerializeField]
    private ParticleSystem boostFx;
    [SerializeField]
    private float smallBoostDuration = 1f;
    [SerializeField]
    private float smallBoostCoolDown = 3f;

    internal ParticleSystem runningTimeBoostFx;

    private AttackType boostType;
    private bool smallBoost;
    private float smallBoostTimer;
    private float smallBoostReadyTime;
    private bool accelerationZone;

    public bool BoostEnabled { get; private set; }

    void Update()
    {
        if (!smallBoost)
            return;
        smallBoostTimer -= Time.deltaTime;
        if (smallBoostTimer > 0)
            return;
        EndBoost(boostType);
        smallBoostReadyTime = Time.time + smallBoostCoolDown;
    }

    public void StartBoost(AttackType type)
    {
        boostType = type;
        smallBoost = false;
        BoostEnabled = true;
        Apply();
    }

    /// <summary>
    /// Only the boost of that type ends.
    /// </summary>
    public void EndBoost(AttackType type)
    {
        if (!BoostEnabled || type != boostType)
            return;
        smallBoost = false;
        BoostEnabled = false;
        Apply();
        runningTimeBoostFx = null;
    }

    public bool CanSmallBoost()
    {
        return !BoostEnabled && Time.time >= smallBoostReadyTime;
    }

    public void StartSmallBoost(AttackType type)
    {
        StartBoost(type);
        smallBoost = true;
        smallBoostTimer = smallBoostDuration;
    }

    public void EnableAccelerationZoneAttack(bool enable, GenericAttackType attackType)
    {
        accelerationZone = enable;
        if (enable)
            attackBox.damage.attackType = attackType;
        Apply();
    }

    void Apply()
    {
        attackBox.SetEnable(BoostEnabled || accelerationZone);
        ParticleSystemPlayHelper.PlayFx(runningTimeBoostFx ? runningTimeBoostFx : boostFx, BoostEnabled);
    }
}
