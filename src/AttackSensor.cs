/*
 * Reports the first collider tagged Player to enter this trigger by sending OnTargetInsight with
 * that object to owner, then sets triggered so later entries are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AttackSensor : MonoBehaviour {
    /// <summary>
    /// 子弹发射的目标对象点
    /// </summary>
    public GameObject owner;
    /// <summary>
    /// 状态信息
    /// </summary>
    public bool triggered;

    public bool enableDebug;

    /// <summary>
    /// 人物能够攻击到本Enemy了
    /// </summary>
    /// <param name="target"></param>
    void OnTriggerEnter(Collider target)
    {
        // triggered is public, so clearing it elsewhere re-arms the sensor.
        if (!triggered)
        {
            if (target.CompareTag("Player"))
            {
                if (enableDebug)
                {
                    Debug.Log("Target in sight");
                }
                owner.SendMessage("OnTargetInsight", target.gameObject);
                triggered = true;
            }
        }
        
    }
}
