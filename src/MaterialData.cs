/*
 * Replaces or reads the material in one slot, materialIndex, of the Renderer on the same object;
 * both methods log an error and stop when no Renderer exists.
 */
using UnityEngine;

public class MaterialData : MonoBehaviour {
    public int materialIndex;

    public void Apply(Material mat) {
        var renderer = GetComponent<Renderer>();
        if (renderer == null) {
            Debug.LogError("Renderer is null");
            return;
        }
        // renderer.materials hands back a copied array, so the edited array must be assigned back
        // for the swap to show.
        Material[] materials = renderer.materials;
        materials[materialIndex] = mat;
        renderer.materials = materials;
    }

    public Material GetMaterial() {
        var renderer = GetComponent<Renderer>();
        if (renderer == null) {
            Debug.LogError("Renderer is null");
            return null;
        }
        // sharedMaterials reads the slot without creating per-renderer material instances.
        var sharedMaterials = renderer.sharedMaterials;
        var result = sharedMaterials[materialIndex];
        return result;
    }
}
