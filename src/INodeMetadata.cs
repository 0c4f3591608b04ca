/// <summary>
/// 节点挂载的元数据.
/// </summary>
public interface INodeMetadata
{
    /// <summary>
    /// Metadata is exposed only as a JSON string.
    /// </summary>
    string GetJson();
}
