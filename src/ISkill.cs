/// <summary>
/// 要带有冷却时间的技能.
/// </summary>
public interface ISkill
{
    string SkillName { get; set; }

    /// <summary>
    /// Timer and cooldown are both settable, so callers can reset or change a cooldown directly.
    /// </summary>
    float CurrentTimer { get; set; }

    /// <summary>
    /// 技能CD.
    /// </summary>
    float CoolDownTime { get; set; }

    /// <summary>
    /// 获取冷却进度.
    /// </summary>
    float NormalizedCount { get; }

    /// <summary>
    /// 接受技能.技能执行的入口.
    /// </summary>
    bool TakeSkill();

    /// <summary>
    /// 当TakeSkill方法返回false时调用,Update固定的每帧调用.
    /// </summary>
    void OnUpdate();

    /// <summary>
    /// 技能是否可用.
    /// </summary>
    bool SkillCanTake { get; }

    bool IsLocked { get; set; }
}
