/// <summary>
/// 新手指导节点类型.
/// </summary>
public enum GuideStageType
{
    None,

    ChallengeLevel1,           //关卡1

    CharacterPanel,            //角色面板

    WeaponPanel,               //武器面板

    ChallengeLevel2,           //关卡2

    /// <summary>
    /// Kept last, its value 5 equals the number of members above it.
    /// </summary>
    MaxCount,                  //最大计数
}
