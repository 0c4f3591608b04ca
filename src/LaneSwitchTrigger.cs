/*
 * Forces a lane-switching segment type on the player's locomotion while a collider is inside
 * lockSwitchSensor. When the collider leaves, the type is reset to None. The sensor handlers are
 * subscribed once, in Start.
 */
using UnityEngine;

public class LaneSwitchTrigger : MonoBehaviour
{
    public LaneSegment.SegmentType overrideType;
    public SensorController lockSwitchSensor;
    private bool savedOverrideType = false;
    private LaneSegment.SegmentType savedType;

    void Start()
    {
        lockSwitchSensor.TriggerEnter += LockSwitch;
        lockSwitchSensor.TriggerExit += ResumeSwitch;
    }

    void OnEnable()
    {
        // The first enable records the inspector value of overrideType. Later enables restore that
        // value, undoing any change made while the object was active.
        if (!savedOverrideType)
        {
            savedOverrideType = true;
            savedType = overrideType;
        }
        else
        {
            overrideType = savedType;
        }
    }
    void ResumeSwitch(Collider obj)
    {
        var locomotion = PlayerController.Instance.locomotion;
        // Exit writes None instead of restoring an earlier value.
        locomotion.triggerOverrideControl = LaneSegment.SegmentType.None;
    }

    void LockSwitch(Collider obj)
    {
        var locomotion = PlayerController.Instance.locomotion;
        locomotion.triggerOverrideControl = overrideType;
    }
}
