/// <summary>
/// Three chunk styles, Forest, Canyon and IceWorld, numbered zero to two.
/// </summary>
public enum ChunkStyle
{
    Forest,

    Canyon,

    IceWorld,
}
