/// <summary>
/// 被动技能接口.
/// </summary>
public interface IPassiveSkill
{
    /// <summary>
    /// A parameterless entry point for the passive skill.
    /// </summary>
    void OnAutoTakeSkill();
}
