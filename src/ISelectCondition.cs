/// <summary>
/// 选择条件的接口.
/// </summary>
public interface ISelectCondition
{
    /// <summary>
    /// There are two separate checks, one for whether an item is selectable and one for whether it
    /// is owned.
    /// </summary>
    bool CheckCanSelect();

    bool CheckIsOwn();
}
