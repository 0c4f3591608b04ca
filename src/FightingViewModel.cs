/*
 * Exposes a bindable TotalFighting value under the name FightingViewModel and animates it toward
 * each new value raised by BagManager.FightingChanged. Each change starts a coroutine that adds an
 * equal step every frame for coinFrameCount frames and then sets the exact target.
 */
using Gravity.DataBinding;
using System.Collections;
using UnityEngine;
public class FightingViewModel : BindableMonoBehaviour
{
    const string bindName = "FightingViewModel";

    BagManager bag;
    long totalFighting;

    public int coinFrameCount = 60;

    public long TotalFighting
    {
        get
        {
            return totalFighting;
        }
        set
        {
            SetProperty(ref totalFighting, value);
        }
    }

    void Awake()
    {
        bag = BagManager.Instance;
        BindUtility.AddSource(this, bindName);
        bag.FightingChanged += FightingChanged;
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
        bag.FightingChanged -= FightingChanged;
    }

    void FightingChanged(long fighting)
    {
        // Each event starts its own coroutine without stopping earlier ones, so overlapping
        // changes each add their own steps.
        StartCoroutine(CoinScroll(fighting));
    }

    IEnumerator CoinScroll(long target)
    {
        int duration = coinFrameCount;
        // Integer division drops the remainder; a change of 125 over 60 frames steps by 2, and the
        // final assignment snaps to the target.
        long coinStep = (target - TotalFighting) / (long)duration;

        while (duration > 0)
        {
            // A target of zero or below skips the stepping, so the value holds until the final
            // assignment.
            if (target > 0)
            {
                TotalFighting += coinStep;
            }
            duration--;
            yield return 0;
        }
        TotalFighting = target;
    }
}
