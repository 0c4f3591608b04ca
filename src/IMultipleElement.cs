/// <summary>
/// 复合物体.
/// </summary>
public interface IMultipleElement
{
    /// <summary>
    /// Reports how many elements make up this compound object.
    /// </summary>
    int ElementCount { get; }
}
