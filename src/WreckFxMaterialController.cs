// WreckFxMaterialController: on a debris effect, gives the debris the material of what broke.
using UnityEngine;

public class WreckFxMaterialController : MonoBehaviour
{
    public void SetMaterial(Material material)
    {
        foreach (var renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.sharedMaterial = material;
        }
    }
}
