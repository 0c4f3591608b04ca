/// <summary>
/// 数据修改器接口.
/// </summary>
public interface IDataModifier
{
    /// <summary>
    /// Nothing is returned, so any change lands on the passed model itself.
    /// </summary>
    void Modify(GameDataSourceModel sourceModel);
}
