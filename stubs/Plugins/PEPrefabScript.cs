// Stand-in for the nested-prefab editor asset's runtime component, which is not here: Debuger finds and
// strips it from a prefab; it carries nothing at run time.
using UnityEngine;

namespace PrefabEvolution
{
    public class PEPrefabScript : MonoBehaviour
    {
    }
}
