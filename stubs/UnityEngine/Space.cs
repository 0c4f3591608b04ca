// Engine stand-in: UnityEngine.Space, the coordinate space a rotation is applied in.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
