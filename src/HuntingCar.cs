/*
 * Drives a chase vehicle along a spline lane. It stays hidden and still until a Hunting message
 * arrives. While hunting, each frame advances LaneLocomotion and moves the CharacterController by
 * the difference to the new lane position. Its speed matches the player's baked move speed, or
 * follows speedCurve during a fast-move burst. When the attack box hits the Player, an unscaled
 * delay starts, and EndHunting then hides the models and turns off colliders, triggers and the
 * item spawner. An ExitHunting message ends the hunt at once. Starting and ending also start and
 * stop the DirectionGuider search.
 */
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;

public class HuntingCar : MonoBehaviour, ICollideMessageReceiver
{
    public LaneLocomotion locomotion;
    public GameObject[] models;
    public CurvySpline spline;
    public AttackBox attackBox;
    public Animator[] animators;
    public float maxDistance = 25f;

    public float normalSpeed;
    public float fastSpeed;
    public float delayDisableCars = 2f;
    public SensorController sensor;

    public GameObject powerUpItemSpawner;
    public GameObject[] triggers;

    public AnimationCurve speedCurve;
    public float duration;
    public float speedScale;

    bool enableFastSpeed;
    Timer fastMoveTimer;

    // Use this for initialization
    bool enableHunting;
    void Start()
    {
        foreach(var model in models)
            model.SetActive(false);

        enableHunting = false;

        locomotion.ignoreDirection = true;
        characterController = GetComponent<CharacterController>();
        // The CharacterController stays disabled until StartHunting turns it on.
        characterController.enabled = false;

        attackBox.DamageEvent += DamageEvent;
        attackBox.SetEnable(false);

        // The lane starts from the position where the car was placed.
        locomotion.Init(spline, transform.position);

        sensor.TriggerEnter += OnPlayerEnterCloseRange;
        sensor.TriggerExit += OnPlayerExitCloseRange;

        // EnableFastMove resets this timer, so it can only be called after Start has run.
        fastMoveTimer = new Timer(duration, false);
    }

    void OnDestroy()
    {
        sensor.TriggerEnter -= OnPlayerEnterCloseRange;
        sensor.TriggerExit -= OnPlayerExitCloseRange;
    }

    // Update is called once per frame
    void Update()
    {
        if (!enableHunting)
            return;

        UpdateTransform();

        if (enableFastSpeed)
        {
            UpdateFastMoveTimer();
        }
        else
            locomotion.Speed = PlayerController.Instance.MoveSpeedBake;

        UpdateDelayTimer();
    }

    void UpdateFastMoveTimer()
    {
        if (!enableFastSpeed)
            return;

        fastMoveTimer.Update();

        // With a curve value of 0.5, speedScale 4 and normalSpeed 6, the speed is 8. Outside a
        // burst, normalSpeed is not used.
        var scale = speedCurve.Evaluate(fastMoveTimer.NormalizedTime) * speedScale + normalSpeed;
        locomotion.Speed = scale;

        if (fastMoveTimer.IsEnd)
            enableFastSpeed = false;
    }

    CharacterController characterController;
    private void UpdateTransform()
    {
        var position = transform.position;
        locomotion.UpdateLocomotion();
        // Move takes a displacement, so the difference from the current position is passed. A
        // collision can stop the car short of the lane point.
        var newPosition = locomotion.WorldPosition - position;
        characterController.Move(newPosition);

        transform.rotation = locomotion.LocalRotation;
    }

    bool damagedTarget;
    float delayTimer;
    private void UpdateDelayTimer()
    {
        if (!damagedTarget)
            return;

        // Time.unscaledDeltaTime ignores Time.timeScale, so the delay runs out even when game time
        // is slowed or paused.
        delayTimer += Time.unscaledDeltaTime;

        if(delayTimer > delayDisableCars)
        {
            delayTimer = 0f;
            damagedTarget = false;
            EndHunting();
        }
    }

    private void DamageEvent(GameObject other)
    {
        if (!other.CompareTag("Player"))
            return;

        // Each further hit on the Player restarts the delay from zero.
        delayTimer = 0f;
        damagedTarget = true;
    }

    void StartHunting()
    {
        foreach(var model in models)
            model.SetActive(true);

        enableHunting = true;
        characterController.enabled = true;

        foreach(var animator in animators)
            animator.Play("HuntingCar", 0, Random.Range(0f, 1f));

        attackBox.SetEnable(true);

        if (DirectionGuider.Instance)
            DirectionGuider.Instance.StartSearch();
    }

    void OnPlayerEnterCloseRange(Collider other)
    {
        if (!enableHunting)
            return;
    }

    void OnPlayerExitCloseRange(Collider other)
    {
    }

    void EndHunting()
    {
        if (powerUpItemSpawner)
            powerUpItemSpawner.SetActive(false);

        foreach (var model in models)
            model.SetActive(false);

        enableHunting = false;
        attackBox.SetEnable(false);

        // Only colliders on active objects are found. StartHunting does not turn these colliders
        // back on.
        var list = GetComponentsInChildren<Collider>(false);
        foreach (var collider in list)
            collider.enabled = false;

        foreach(var t in triggers)
            t.SetActive(false);

        if (DirectionGuider.Instance)
            DirectionGuider.Instance.EndSearch();
    }

    public void EnableFastMove()
    {
        enableFastSpeed = true;
        fastMoveTimer.Reset();
    }

    public void HandleMessage(Message message, GameObject sender)
    {
        switch (message)
        {
            case Message.None:
                break;
            case Message.Hunting:
                StartHunting();
                break;
            case Message.ExitHunting:
                EndHunting();
                break;
            default:
                break;
        }
    }
}
