/*
 * ScriptableObject listing crate prefabs; AssetsPath gives the asset's location.
 */
using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;

public class CratePrefabConfig : ScriptableObject
{
    public static string AssetsPath = "Assets/Config/CratePrefabConfig.asset";

    public List<GameObject> prefabConfig;

}
