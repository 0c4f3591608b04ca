// More of PopManager: the pop-up of a bundle with nothing to run on entering or leaving it.
using Gravity.DravoRo;

public partial class PopManager
{
    /// <summary>
    /// Pops the bundle of the category with its normal buttons, keeping the callbacks it already holds.
    /// </summary>
    public void PopItemWithNoramlState(PackageCategoryFlag category)
    {
        PopItemWithNoramlState(category, null, null);
    }
}
