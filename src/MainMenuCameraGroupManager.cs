// MainMenuCameraGroupManager: the main menu's camera groups, one object each, named after the panel they
// film; the panels switch to their group and move the camera to their place.
using System.Collections.Generic;
using UnityEngine;

public class MainMenuCameraGroupManager : MonoBehaviour
{
    public GameObject[] cameraGroups;

    /// <summary>
    /// Where the camera moves when the growth (role, weapon, avatar), main and pet panels are entered.
    /// </summary>
    public MoveToTargetEffect.MoveToTargetTargetArgs enterGrowthMenuArgs;
    public MoveToTargetEffect.MoveToTargetTargetArgs enterMainMenuArgs;
    public MoveToTargetEffect.MoveToTargetTargetArgs enterPetMenuArgs;

    private Dictionary<string, GameObject> cameraGroupDic;
    private static MainMenuCameraGroupManager instance;

    public static MainMenuCameraGroupManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<MainMenuCameraGroupManager>();
        }
        return instance;
    }

    void Awake()
    {
        instance = this;
        // Names must be unique; Add throws on a second group of the same name.
        cameraGroupDic = new Dictionary<string, GameObject>();
        foreach (GameObject group in cameraGroups)
        {
            cameraGroupDic.Add(group.name, group);
        }
    }

    /// <summary>
    /// Activates the named group and deactivates every other.
    /// </summary>
    public void ActiveSingleCamera(string name)
    {
        foreach (GameObject group in cameraGroups)
        {
            group.SetActive(group.name == name);
        }
    }

    public void SetCameraGroupActive(string name, bool active)
    {
        GameObject group;
        if (cameraGroupDic.TryGetValue(name, out group))
        {
            group.SetActive(active);
        }
    }

    /// <summary>
    /// Places the named group at once where a camera move would end; the rotation is in Euler angles.
    /// </summary>
    public void SetCameraTransform(string name, Vector3 position, Vector3 rotation, Vector3 scale)
    {
        GameObject group;
        if (cameraGroupDic.TryGetValue(name, out group))
        {
            group.transform.position = position;
            group.transform.rotation = Quaternion.Euler(rotation);
            group.transform.localScale = scale;
        }
    }
}
