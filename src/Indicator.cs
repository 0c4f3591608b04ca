using UnityEngine;
using Gravity.DravoRo;


/// <summary>
/// 应该代表路径上面的交互对象 作为基础对象
/// </summary>
public class Indicator {
    /// <summary>
    /// 对应物体对象
    /// </summary>
    public GameObject obj;

    public ISlicableTarget slicableTarget;

    public IEnemy enemy;

    /// <summary>
    /// 可发射物体必须拥有可攻击特性 用于控制Enemy的Animator
    /// </summary>
    public IDamageable damageable;

    public IMoveable moveable;

    public bool isFlyingEnemy;
    /// <summary>
    /// 等比例缩放
    /// </summary>
    public float recalculatedScaleY;
    /// <summary>
    /// 用于记录角色y轴的起始值
    /// </summary>
    public float playerStartY;
    /// <summary>
    /// 指示Enemy 是可跳跃的类型 所以之前的slice是无法奏效的
    /// </summary>
    public bool markedAsJumpEnemy;

    public JumpAttackType jumpAttackType;

    /// <summary>
    /// 必须完美处理
    /// </summary>

    internal bool mustPerfect;
    /// <summary>
    /// 需要动画播放 冲刺后的正常跑动作
    /// </summary>
    internal bool markAsForward;

    /// <summary>
    /// Valid only when a slicable target exists, reports itself valid, and is not currently moving.
    /// A null moveable counts as not moving.
    /// </summary>
    public bool CheckTargetValid()
    {
        if (slicableTarget == null)
        {
            return false;
        }

        if (!slicableTarget.IsValidTarget)
        {
            return false;
        }

        if (moveable != null && moveable.IsMoving)
        {
            return false;
        }

        return true;
    }
}
