/// <summary>
/// 可移动接口.
/// </summary>
public interface IMoveable
{
    bool IsMoving { get; }

    /// <summary>
    /// Write-only; callers cannot read back CanMove or SwitchLane.
    /// </summary>
    bool CanMove { set; }

    EenemySwitchDirection SwitchLane { set; }
}
