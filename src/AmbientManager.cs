// AmbientManager: switches the level's look to the AmbientSetting of a sky-box name (GeneralTrigger). While
// it swaps the scene's lightmaps for the setting's, lightmap data of chunks placed meanwhile waits and is
// applied after the swap, so it is not lost with the old set.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmbientManager : MonoBehaviour
{
    [SerializeField]
    private AmbientSetting[] settings;

    private List<PrefabLightmapData> pendingLightmapData = new List<PrefabLightmapData>();

    private static AmbientManager instance;

    public static AmbientManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(AmbientManager)) as AmbientManager;
                if (!instance)
                    Debug.Log("Can not find AmbientManager instance");
            }
            return instance;
        }
    }

    public bool LightMapDataLocked { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void ChangeAmbientSetting(string skyBoxName)
    {
        var setting = System.Array.Find(settings, x => x.skyBoxName == skyBoxName);
        if (setting == null)
        {
            Debug.LogWarning("Unknown ambient setting " + skyBoxName, gameObject);
            return;
        }
        StartCoroutine(ChangeSetting(setting));
    }

    public void PendingPrefabLightMapData(PrefabLightmapData data)
    {
        pendingLightmapData.Add(data);
    }

    IEnumerator ChangeSetting(AmbientSetting setting)
    {
        LightMapDataLocked = true;
        foreach (var item in settings)
        {
            item.gameObject.SetActive(item == setting);
        }
        var lightmaps = new LightmapData[setting.lightmaps.Length];
        for (int i = 0; i < lightmaps.Length; i++)
        {
            lightmaps[i] = new LightmapData { lightmapColor = setting.lightmaps[i] };
        }
        LightmapSettings.lightmaps = lightmaps;

        // The swap takes a frame; chunks placed in it are lit once it is done.
        yield return null;

        LightMapDataLocked = false;
        foreach (var data in pendingLightmapData)
        {
            if (data)
                data.ApplyRendererInfo();
        }
        pendingLightmapData.Clear();
    }
}
