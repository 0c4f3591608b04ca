/// <summary>
/// 跳跃攻击类型.
/// </summary>
public enum JumpAttackType
{
	/// <summary>
	/// None is 0, the default, meaning no jump attack.
	/// </summary>
	None,           //无跳跃攻击
    Normal,         //正常跳跃攻击
    Override,       //覆盖跳跃攻击
    Additive        //叠加跳跃攻击
}
