using Gravity.DataBinding;

/// <summary>
/// Extends IItem, so bag entries also carry type, ID, icon and name.
/// </summary>
public interface IBagItemCollect : IItem
{
    /// <summary>
    /// Desc and BagDesc are two separate texts.
    /// </summary>
    string Desc { get; }

    string BagDesc { get; }

    /// <summary>
    /// The item's current total count..
    /// </summary>
    int Count { get; }

    /// <summary>
    /// 是否使用稀有度图标.
    /// </summary>
    bool IsUseGradeIcon { get; }

    /// <summary>
    /// 稀有度资源名.
    /// </summary>
    string GradeIconName { get; }

    /// <summary>
    /// 稀有度图片名.
    /// </summary>
    string GradeImageName { get; }

    /// <summary>
    /// 出售的具体价值.
    /// </summary>
    int SellPrices { get; }

    /// <summary>
    /// The click command for every item model.
    /// </summary>
    ICommand ClickCommand { get; set; }
}
