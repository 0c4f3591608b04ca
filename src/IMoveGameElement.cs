/// <summary>
/// 可移动的游戏元素.
/// </summary>
public interface IMoveGameElement
{
    /// <summary>
    /// 停止移动.
    /// </summary>
    void StopMove();

    /// <summary>
    /// 忽略Kill对象的事件.
    /// </summary>
    bool IgoreKillEvent { set; }
}
