// Engine stand-in: ScriptableObject, a data asset.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
