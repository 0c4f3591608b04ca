// LevelManager: the kind of the level the scene holds, and the broken road the player is crossing, which
// shows its road once the player boosts.
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public LevelType levelType;

    internal BrokenRoad currentBrokenRoad;

    private static LevelManager instance;

    public static LevelManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(LevelManager)) as LevelManager;
                if (!instance)
                    Debug.Log("Can not find LevelManager instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }

    void Update()
    {
        if (currentBrokenRoad && PlayerController.Instance.IsBoostMoving)
        {
            currentBrokenRoad.EnableRoad();
        }
    }
}
