// GameElementExtension: on an obstacle that blocks a lane switch, the lane-switch locks its breaking lifts
// (each pushed to PlayerController.OverrideLaneSwitch).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameElementExtension : MonoBehaviour
{
    [Serializable]
    public class LaneSwitchItem
    {
        public LaneSwitchTrigger overrideLaneSwitch;
        public LaneSegment overrideSegment;
        public LaneSegment.SegmentType overrideType;
    }

    public List<LaneSwitchItem> laneSwitchItems;
}
