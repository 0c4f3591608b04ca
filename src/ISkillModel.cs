/// <summary>
/// 技能模型接口.
/// </summary>
public interface ISkillModel
{
    /// <summary>
    /// 数值-越高越好.
    /// </summary>
    float Value { get; }

    /// <summary>
    /// 额外的数值提升部分.
    /// </summary>
    float ExtraValue { get; }

    /// <summary>
    /// 技能描述名称.
    /// </summary>
    string SkillDescName { get; }

    /// <summary>
    /// 技能描述信息.
    /// </summary>
    string SkillDescInfo { get; }

    /// <summary>
    /// 技能的图标.
    /// </summary>
    string SkillIconName { get; }

    /// <summary>
    /// 未解锁的.
    /// </summary>
    bool IsLocked { get; set; }

    /// <summary>
    /// 基础数值描述文本.
    /// </summary>
    string BasicSkillDesc { get; }
}
