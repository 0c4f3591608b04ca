// CounterController: the player's counter (QTE). An enemy that supports it (ISupportCounter) entering this
// box, not countered yet, starts one: the player goes into its counter and has CounterTimeSpan for
// CounterMaxCount inputs: swipes in the directions the hint shows (Slide) or taps (the other kinds; the
// single tap fires no weapon skill meanwhile). A wrong swipe or the time running out fails it. Each right
// input is reported by OnCorrectInput (and hurts an enemy that shows it). At the end the enemy hears
// OnCounterEnd(true) when its counter got through, false when the player broke it (a CounterEnemy then dies),
// and the player leaves its counter; DamageTarget deals the counter's blow.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CounterController : MonoBehaviour
{
    private static readonly GameInput.VirtualButton[] Directions =
    {
        GameInput.VirtualButton.Left, GameInput.VirtualButton.Right, GameInput.VirtualButton.Up, GameInput.VirtualButton.Down,
    };

    public DamageArgs args;
    public Vector2 animationSpeedRange = new Vector2(1f, 2f);
    public float delayExitBossCounterDuration = 0.5f;
    public CameraRotateEffect.RotateCameraArgs flyingCounterArgs;

    public event Action<int, int> OnCorrectInput;

    internal ISupportCounter target;
    internal bool disableSingleTap;

    private Queue<GameInput.VirtualButton> inputs = new Queue<GameInput.VirtualButton>();
    private bool countering;
    private int correctInput;
    private float timer;

    public bool InMutipleClickCounter { get; private set; }

    void OnTriggerEnter(Collider other)
    {
        var counter = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<ISupportCounter>() : other.GetComponent<ISupportCounter>();
        if (countering || counter == null || counter.IsCountered)
            return;
        StartCounter(counter);
    }

    void Update()
    {
        if (!countering)
            return;
        timer += Time.deltaTime;
        var hint = CounterHintController.Instance;
        if (hint)
            hint.OnFillProgress(1f - Mathf.Clamp01(timer / target.CounterTimeSpan));
        var hurt = target as ICounterHurtSupport;
        if (hurt != null)
        {
            var levelStateMachine = LevelStateMachine.GetInstance();
            hurt.UpdateAnimator(levelStateMachine && levelStateMachine.IsPaused ? 0f : Time.unscaledDeltaTime);
        }

        var input = GameInput.Instance;
        if (input.IsButtonDown(inputs.Peek()))
        {
            CorrectInput();
        }
        else if (target.InputType == CounterInputType.Slide && Array.Exists(Directions, input.IsButtonDown))
        {
            if (hint)
                hint.SetHintItemState(CounterHintController.HintState.Error);
            EndCounter(false);
        }
        else if (timer > target.CounterTimeSpan)
        {
            EndCounter(false);
        }
    }

    public void DamageTarget()
    {
        if (target == null)
            return;
        var damage = args.Clone();
        damage.sender = PlayerController.Instance.gameObject;
        target.DamageInstance.Damage(damage);
    }

    void StartCounter(ISupportCounter counter)
    {
        target = counter;
        counter.IsCountered = true;
        countering = true;
        correctInput = 0;
        timer = 0;
        disableSingleTap = true;
        InMutipleClickCounter = counter.InputType == CounterInputType.MultipleTouch;
        inputs.Clear();
        for (int i = 0; i < counter.CounterMaxCount; i++)
        {
            inputs.Enqueue(counter.InputType == CounterInputType.Slide
                ? Directions[UnityEngine.Random.Range(0, Directions.Length)]
                : GameInput.VirtualButton.SingleTap);
        }
        var hint = CounterHintController.Instance;
        if (hint)
        {
            hint.EnableCounterHint(true, true);
            hint.CreateHintItems(inputs);
        }
        // The enemy is held at the box while the player answers.
        var zone = counter as ICounterZoneSupport;
        if (zone != null)
            zone.SetTarget2CounterZone(transform.position);
        var hurt = counter as ICounterHurtSupport;
        if (hurt != null && hurt.NeedRotateCamera && CameraEffectManager.GetInstance())
            CameraEffectManager.GetInstance().StartEffect("RotateCameraEffect", flyingCounterArgs);
        counter.OnCounterStart();
        PlayerController.Instance.OnCounterEnter();
    }

    void CorrectInput()
    {
        inputs.Dequeue();
        correctInput++;
        var hint = CounterHintController.Instance;
        if (hint)
            hint.SetHintItemState(CounterHintController.HintState.Correct);
        var hurt = target as ICounterHurtSupport;
        if (hurt != null)
            hurt.PlayCounterHurtAnimation();
        if (OnCorrectInput != null)
            OnCorrectInput(correctInput, target.CounterMaxCount);
        if (inputs.Count == 0)
            EndCounter(true);
    }

    void EndCounter(bool success)
    {
        countering = false;
        disableSingleTap = false;
        InMutipleClickCounter = false;
        var hint = CounterHintController.Instance;
        if (hint)
        {
            hint.SetEnablePerfect(success);
            hint.EnableCounterHint(false, false);
        }
        var hurt = target as ICounterHurtSupport;
        if (success && hurt != null)
            hurt.DoCoinExplode();
        target.OnCounterEnd(!success);
        PlayerController.Instance.OnCounterExit(target);
    }
}
