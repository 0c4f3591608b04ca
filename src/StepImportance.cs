/// <summary>
/// 引导步骤的重要性.
/// </summary>
public enum StepImportance
{
    /// <summary>
    /// The order does not follow rank, since Low at 2 comes after Important at 1.
    /// </summary>
    Normal,
    Important,
    Low
}
