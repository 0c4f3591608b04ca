/// <summary>
/// 敌人换道方向.
/// </summary>
public enum EenemySwitchDirection
{
    /// <summary>
    /// None is 0, the default, meaning no lane change.
    /// </summary>
    None,

    Left,

    Right,
}
