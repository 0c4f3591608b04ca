/// <summary>
/// 持续时间修改接口.
/// </summary>
public interface IParaModifiable
{
    /// <summary>
    /// Duration and value are changed through separate calls.
    /// </summary>
    void ModifyDuration(float newDuration);

    void ModifyValue(float newValue);
}
