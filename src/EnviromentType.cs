/// <summary>
/// Three environment kinds numbered zero to two; Normal is the default.
/// </summary>
public enum EnviromentType
{
    Normal,

    Coast,

    Glide,
}
