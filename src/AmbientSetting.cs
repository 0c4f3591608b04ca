// AmbientSetting: one look of a level's surroundings (sky, lights) under a name, with the lightmaps baked for
// it; AmbientManager shows one at a time.
using UnityEngine;

public class AmbientSetting : MonoBehaviour
{
    public string skyBoxName;
    public Texture2D[] lightmaps;
}
