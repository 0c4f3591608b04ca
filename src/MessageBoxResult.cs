/// <summary>
/// 弹窗的动作选择.
/// </summary>
public enum MessageBoxResult
{
    /// <summary>
    /// None is 0, the value of an unset result.
    /// </summary>
    None,
    Yes,
    No,
    Cancel
}
