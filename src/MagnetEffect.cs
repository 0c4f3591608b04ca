/*
 * Pulls collectables that enter its trigger towards the player. OnTriggerEnter marks each item and
 * queues it in movingTargets. UpdateTargetsPosition moves the queued items; OnUpdate drives it
 * while the effect runs, and Update drives it after OnRemoveEffect. Each item is accelerated
 * towards the player, and items that vanish or switch to spline movement are dropped. Once the
 * effect is removed and no items are left in flight, the object is handed back to
 * ItemEffectManager's free pool. CombineEffect and ModifyDuration keep a snapshot of the timer so
 * a merged pickup's duration can be rescaled later.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity.DravoRo;

public class MagnetEffect : BaseEffect, IEffectCombinable, IParaModifiable
{
    public float acceleration;
    public float maxMoveTime = 2f;
    public Vector3 offset;
    public bool ignoreUpdateTimer = false;

    /// <summary>
    /// pendingList collects the units to drop during a pass, so movingTargets is not changed while
    /// it is being iterated.
    /// </summary>
    List<TargetItemUnit> movingTargets;
    List<TargetItemUnit> pendingList;

    [System.Serializable]
    class TargetItemUnit
    {
        public Transform target;
        public float speed;
        /// <summary>
        /// Seconds this item has been pulled; once this reaches maxMoveTime, the item is snapped
        /// onto the player.
        /// </summary>
        public float timeMoved;

        public TargetItemUnit(Transform pTarget)
        {
            speed = 0;
            target = pTarget;
        }
    }

    Transform destination;

    private readonly string effectName = "MagnetEffect";
    public override string EffectName
    {
        get { return effectName; }
    }


    bool disabled = false;
    private bool combined = false;
    private float timerBeforeCombined;

    void Awake()
    {
        movingTargets = new List<TargetItemUnit>();
        pendingList = new List<TargetItemUnit>();
        // destination stays null if no PlayerController exists when the effect is created.
        destination = PlayerController.Instance ? PlayerController.Instance.transform : null;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Collectable"))
            return;

        CollectableItem colItem = other.attachedRigidbody.GetComponent<CollectableItem>();

        // Items already riding a spline or claimed by a magnet are left alone, so no item is
        // pulled twice.
        if (colItem.splineMove || colItem.markedAsMagnetEffected)
            return;

        if (colItem)
            colItem.markedAsMagnetEffected = true;

        ItemDropping di = colItem.GetComponent<ItemDropping>();
        if (di)
        {
            // Set kinematic so physics does not act against the position writes in
            // UpdateTargetsPosition.
            di.SetRigidbodyKinematic(true);
        }

        movingTargets.Add(new TargetItemUnit(other.attachedRigidbody.transform));
    }
    public override ModifyDataType ExtraDurationType
    {
        get
        {
            return ModifyDataType.MagnetExtraDuration;
        }
    }

    public override void ResetData()
    {
        combined = false;
        timerBeforeCombined = 0;
        movingTargets.Clear();
        pendingList.Clear();
        GetComponent<Collider>().enabled = true;
        disabled = false;
        // Restores the configured duration and discards extras and merges from the last use, so a
        // pooled instance starts fresh.
        EffectDuration = effectDuration;
    }

    public override void OnAddEffect()
    {
        base.OnAddEffect();
        GameData data = GameData.Instance;
        // A zero duration skips both the extra time and the timer reset.
        if (data && this.EffectDuration != 0)
        {
            EffectDuration += data.DataSource.GetFloatParameter(ModifyDataType.MagnetExtraDuration);
            CurrentTimer = EffectDuration;
        }

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlayMultipleAudio(AudioName.Magnet, this);
        }

        Debug.Log("Add Effect");
    }

    public override void OnRemoveEffect()
    {
        if (disabled)
            return;

        // The disabled flag makes a second removal do nothing. The collider is switched off so no
        // new items are caught while the rest fly in.
        disabled = true;
        GetComponent<Collider>().enabled = false;

        TaskViewModel taskViewModel = TaskViewModel.Instance;
        if (taskViewModel)
        {
            // Reports the time the magnet actually ran: full duration minus time left.
            taskViewModel.AddData(EffectDuration - CurrentTimer, KPIType.MagnetDuration);
        }

        // With items still in flight, freeing waits until UpdateTargetsPosition empties the list.
        if (movingTargets.Count == 0)
        {
            ItemEffectManager.Instance.SetFreeInstance(EffectName, this.gameObject);
        }

        OnEffectEnd();

        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().StopMultipleAudio(AudioName.Magnet, this);
        }
    }
    public override void OnUpdate()
    {
        if (!ignoreUpdateTimer)
        {
            // With ignoreUpdateTimer set, base.OnUpdate is skipped, but items still move.
            base.OnUpdate();
        }

        if (LevelStateMachine.GetInstance() && LevelStateMachine.GetInstance().IsPaused)
            return;

        UpdateTargetsPosition();
    }

    public bool CombineEffect(BaseEffect other)
    {
        combined = true;
        timerBeforeCombined = CurrentTimer;
        // Example: 3 s left plus a 10 s pickup gives 13 s, capped at 999. The pre-merge 3 s is
        // kept for ModifyDuration.
        CurrentTimer = Mathf.Clamp(CurrentTimer + other.EffectDuration, 0, 999f);
        EffectDuration = CurrentTimer;
        return true;
    }

    public void ClearTarget()
    {
        foreach (TargetItemUnit t in movingTargets)
        {
            if (t != null && t.target)
            {
                t.target.SendMessage("Kill", null, SendMessageOptions.DontRequireReceiver);
            }
        }
        movingTargets.Clear();
    }

    private void Update()
    {
        // Runs only once OnRemoveEffect has set disabled, so items caught earlier keep moving to
        // the player.
        if (this.disabled && movingTargets.Count > 0)
        {
            UpdateTargetsPosition();
        }
    }
    private void UpdateTargetsPosition()
    {
        if (movingTargets == null) return;

        // The step below is not scaled by deltaTime, so without this check items would still move
        // while time is stopped.
        if (MathUtility.Approximately(Time.timeScale, 0, 0.001f)) return;

        for (int i = 0; i < movingTargets.Count; i++)
        {
            TargetItemUnit t = movingTargets[i];
            if (t.target == null || !t.target.gameObject.activeInHierarchy)
            {
                pendingList.Add(t);
                continue;
            }

            t.timeMoved += Time.deltaTime;

            CollectableItem ci = t.target.GetComponent<CollectableItem>();
            if (ci != null && ci.splineMove)
            {
                pendingList.Add(t);
                continue;
            }
            // Speed grows by acceleration per second, but each frame moves the item by the whole
            // speed value, so speed is a distance per frame.
            t.speed += acceleration * Time.deltaTime;
            Vector3 direction = destination.position + offset - t.target.position;
            direction = direction.normalized * t.speed;
            t.target.position += direction;

            // After maxMoveTime, the item is placed on destination itself, without offset.
            if (t.timeMoved >= maxMoveTime)
            {
                t.target.position = destination.position;
            }
        }

        for (int i = 0; i < pendingList.Count; i++)
        {
            movingTargets.Remove(pendingList[i]);
            pendingList[i] = null;
        }

        pendingList.Clear();

        // Once the last item is gone after removal, this object goes back to the pool.
        if (disabled && movingTargets.Count == 0)
        {
            ItemEffectManager.Instance.SetFreeInstance(EffectName, this.gameObject);
        }
    }

    public override void ModifyValue(float newValue)
    {
    }

    public bool IsCombinedEffect()
    {
        return combined;
    }

    public override void ModifyDuration(float newDuration)
    {
        if (!combined)
        {
            base.ModifyDuration(newDuration);
            return;
        }
        GameData data = GameData.Instance;
        if (data)
            newDuration *= data.DataSource.GetFloatParameter(ModifyDataType.EffectDurationScale);
        // Example: a snapshot of 3 s, a newDuration of 10 and a scale of 1.5 give 3 + 15 = 18 s.
        CurrentTimer = Mathf.Clamp(timerBeforeCombined + newDuration, 0, float.MaxValue);
        EffectDuration = CurrentTimer;
    }
}
