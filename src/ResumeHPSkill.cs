/*
 * Taking the skill adds hpResmueValue to the player's HP at once. If the GUI exists, it then flies
 * a prefab from moveStartPosition to the GUI's HP target, and on arrival triggers that target's
 * "Scale" animation. ModifyValue replaces the amount healed by later takes.
 */
using UnityEngine;
#pragma warning disable 0108
/// <summary>
/// 恢复HP技能
/// </summary>
public class ResumeHPSkill : BaseSkill
{
    /// <summary>
    /// 飞动画预设
    /// </summary>
    public GameObject flyMovePrefab;
    /// <summary>
    /// 飞动画结束特效
    /// </summary>
    public GameObject moveOverFx;
    /// <summary>
    /// 恢复HP值
    /// </summary>
    public float hpResmueValue;


    private const string skillName = "ResumeHPSkill";
    public override void TakeSkill()
    {
        base.TakeSkill();

        PlayerController player = PlayerController.Instance;
        if (player)
        {
            player.attributeConfig.HP += hpResmueValue;
        }
        // HP has already been added at this point, so a missing GUI skips only the flying
        // animation.
        if (GameGUIInstance.Instance == null)
        {
            return;
        }

        Vector3 target = GameGUIInstance.Instance.hpTarget.position;
        GameElementSplineMove.Instance.CreateSplineMoveItemInGUISpace(flyMovePrefab,moveStartPosition, target,
                    OnSplineMoveOver, moveOverFx);
    }

    public override string SkillName
    {
        get { return skillName; }
    }
    public override void ModifyValue(float newValue)
    {
        hpResmueValue = newValue;
    }
    
    /// <summary>
    /// Callback for the end of the flying animation; it expects an Animator on the GUI's HP target.
    /// </summary>
    public void OnSplineMoveOver()
    {
        Animator anim = GameGUIInstance.Instance.hpTarget.GetComponent<Animator>();
        anim.SetTrigger("Scale");
    }
   


    private void Awake()
    {
        OnAwake();
    }
    
}
