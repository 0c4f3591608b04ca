// UICondition: the two states of a UI condition that a view switches on, such as whether an item can be
// equipped.
public static class UICondition
{
    public enum SatisfyCondition
    {
        False,
        True
    }
}
