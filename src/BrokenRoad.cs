/*
 * Shows a road object between two sensors, but only if the player is boost-moving on entering, and
 * records itself in the LevelManager as the current broken road until the exit sensor fires.
 */
using UnityEngine;

public class BrokenRoad : MonoBehaviour
{
    public GameObject road;
    public SensorController enterTrigger;
    public SensorController exitTrigger;

    private void Awake()
    {
        road.SetActive(false);
        enterTrigger.TriggerEnter += EnterTrigger;
        exitTrigger.TriggerExit += ExitTrigger;
    }

    public void EnableRoad()
    {
        road.SetActive(true);
    }

    public void DisableRoad()
    {
        road.SetActive(false);
    }

    private void EnterTrigger(Collider other)
    {
        if (LevelManager.Instance)
            LevelManager.Instance.currentBrokenRoad = this;

        // Registration happens before this check, so a player who is not boosting still marks this
        // road as current while it stays hidden.
        if (!PlayerController.Instance.IsBoostMoving)
            return;
        road.SetActive(true);
    }

    private void ExitTrigger(Collider other)
    {
        if (LevelManager.Instance)
            LevelManager.Instance.currentBrokenRoad = null;

        road.SetActive(false);
    }
}
