/// <summary>
/// Whether a UI condition is met, as an int index for the views that switch on it.
/// </summary>
public static class UICondition
{
    public enum SatisfyCondition
    {
        True,
        False,
    }
}
