// MainMenuEffectManager: the menu's named one-shot effects (a pet's star-up, a level-up, the result stars ...),
// each an object that plays when activated.
using System.Collections.Generic;
using UnityEngine;

public class MainMenuEffectManager : MonoBehaviour
{
    public GameObject[] effectItems;

    private Dictionary<string, GameObject> effectDic;
    private static MainMenuEffectManager instance;

    public static MainMenuEffectManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<MainMenuEffectManager>();
        }
        return instance;
    }

    void Awake()
    {
        instance = this;
        effectDic = new Dictionary<string, GameObject>();
        foreach (GameObject item in effectItems)
        {
            effectDic.Add(item.name, item);
        }
    }

    /// <summary>
    /// An effect activated again while still active restarts, as it is deactivated first.
    /// </summary>
    public void SetEffectActive(string name, bool active)
    {
        GameObject item;
        if (!effectDic.TryGetValue(name, out item))
        {
            return;
        }
        item.SetActive(false);
        item.SetActive(active);
    }
}
