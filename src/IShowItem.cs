/// <summary>
/// Display data for an item: icon, background icon and rarity grade.
/// </summary>
public interface IShowItem
{
    string IconName { get; }

    string IconBgName { get; }

    /// <summary>
    /// 稀有度.
    /// </summary>
    string Grade { get; }
}
