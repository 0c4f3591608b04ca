/// <summary>
/// Exposes a single active skill model, readable but not settable.
/// </summary>
public interface IActiveSkillOwner
{
    /// <summary>
    /// 主动技能
    /// </summary>
    ActiveSkillModel ActiveSkill { get; }
}
