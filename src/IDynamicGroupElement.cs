/// <summary>
/// 动态群组元素.
/// </summary>
public interface IDynamicGroupElement
{
    /// <summary>
    /// Killing is the only thing group code can ask of an element.
    /// </summary>
    void Kill();
}
