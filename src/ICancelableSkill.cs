/// <summary>
/// 可以取消的技能接口.
/// </summary>
public interface ICancelableSkill
{
    /// <summary>
    /// 取消技能.
    /// </summary>
    void CancelSkill();
}
