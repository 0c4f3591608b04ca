/// <summary>
/// 障碍物类型.
/// </summary>
public enum BlockType
{
    /// <summary>
    /// These are plain sequential codes 0 to 5 written in hex, not bit flags.
    /// </summary>
    NormalStaticBlock     = 0x00000000,      //地面木块

    RollStaticBlock       = 0x00000001,      //滚动障碍物

    JumpStaticBlock       = 0x00000002,      //跳跃障碍物石块

    NormalMoveBlock       = 0x00000003,      //地面移动障碍物

    JumpMoveBlock         = 0x00000004,      //跳跃移动障碍物

    EventBlock            = 0x00000005,      //事件链障碍物
}
