/// <summary>
/// Three message values: none, start hunting and exit hunting.
/// </summary>
public enum Message
{
    None,
    Hunting,
    ExitHunting,
}
