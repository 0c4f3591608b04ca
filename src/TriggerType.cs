/// <summary>
/// Two trigger points, Start at zero and End at one.
/// </summary>
public enum TriggerType
{
    Start,

    End,
}
