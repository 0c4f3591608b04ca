/*
 * A breakable obstacle that is knocked away along a curved arc and then recycled when it is hit by
 * a bomb, player boost or special-skill attack. Damage does the one-time work: lane-switch
 * overrides, an optional coin drop, kill-event flags on the linked obstacle and mover, removal of
 * linked instances, the flight direction, collider shutdown, the spin animation, task and score
 * updates, and setting floating. Update then drives DoFloating each frame until floatingTimer
 * ends. ReleaseInstance then deactivates the object, kills the owning or own obstacle and raises
 * FloatingOver. ActiveInstance and DeActiveInstance restore colliders, animator and transform for
 * pool reuse.
 */
using System.Collections;
using System.Collections.Generic;
using Gravity.DravoRo;
using UnityEngine;
using UnityEngine.Serialization;

[DisallowMultipleComponent]
public class KnockOutController : MonoBehaviour, IDamageable,IRecyclableInstance,IMultipleElement
{
    /// <summary>
    /// Coins requested on a DropCoinAttack when the attack does not override the count.
    /// </summary>
    public const int CoinNumber = 5;

    public float forwardMaxSpeed = 10;
    public float acceleration = 8;
    /// <summary>
    /// The flight height offset is curve sampled at normalized flight time, times scale, measured
    /// from the y at hit time.
    /// </summary>
    public AnimationCurve curve;
    public float scale;
    public float score = 1;
    /// <summary>
    /// Scales score in Statistic; ActiveInstance sets it back to 1 on every reuse.
    /// </summary>
    public float multiplier = 1;
    public bool animateScale;

    public Vector3 targetScale;

    public float floatingTime;
    /// <summary>
    /// Raised when the flight ends, after ReleaseInstance has run or returned early.
    /// </summary>
    internal System.Action FloatingOver;
    internal bool ignoreDeactive;
    /// <summary>
    /// When set, ReleaseInstance returns at once, leaving the object active and its kill-event
    /// flags still raised.
    /// </summary>
    internal bool floating;
    internal bool ignoreAnimation;
    /// <summary>
    /// Normalized in Start and used to clamp the flight direction's x when forceForward is off.
    /// </summary>
    public Vector3 maxDirection;
    public Vector2 randomRange;
    public bool followPlayerSpeed;
    /// <summary>
    /// When set, coin drops and Statistic are skipped, and release kills the owner's obstacle
    /// instead of this one's.
    /// </summary>
    internal GroupKnockOutController owner;
    public bool forceForward;
    [Header("Collide Fx")]
    public GameObject bombFx;
    public Vector3 offset;
    public int elementCount = 1;

    internal GameElementExtension laneSwitchComponent;

    public Animator animator;
    Transform animationEffectNode;
    Vector3 startPostion;
    float startY;
    Timer floatingTimer;
    float forwardSpeed;
    Vector3 floatingForward;
    Quaternion startRotation;
    Obstacle obstacle;
    IMoveGameElement moveableComponent;
    private JumpPointController jumpPointController;
    List<IRecyclableInstance> effectedInstances;
    List<GameElementPoint> effectedDynamicInstances;
    private IParticleUser[] particleUsers;

    void Start()
    {
        maxDirection.Normalize();
        floatingTimer = new Timer(floatingTime, false);

        // This local pose is what DeActiveInstance and ResetTransform restore.
        startPostion = transform.localPosition;
        startRotation = transform.localRotation;

        obstacle = GetComponentInChildren<Obstacle>();
        moveableComponent = GetComponent<IMoveGameElement>();
        jumpPointController = GetComponentInChildren<JumpPointController>();

        // An Animator found on this object is disabled until Damage needs it; an animator assigned
        // in the inspector is left as it is.
        if (animator == null)
        {
            animator = GetComponent<Animator>();
            if (animator)
                animator.enabled = false;
        }
        if( animator )
        {
            // Only direct children are searched, and the first one named GPE becomes the node
            // whose local pose ActiveInstance resets.
            foreach (Transform child in transform)
            {
                if( child.name == "GPE" )
                {
                    animationEffectNode = child;
                    break;
                }
            }
        }

        if (laneSwitchComponent == null)
        {
            laneSwitchComponent = GetComponent<GameElementExtension>();
        }

        // Inactive children are included so that particle users under hidden nodes are still
        // recycled in Damage.
        particleUsers = GetComponentsInChildren<IParticleUser>(true);
    }

    void Update()
    {
        DoFloating();
    }

    /// <summary>
    /// Replaces, not appends to, the linked instances that Damage will deactivate; the list object
    /// is reused between calls.
    /// </summary>
    public void PushEffectInstances(IEnumerable<IRecyclableInstance> instances)
    {
        if( effectedInstances == null )
        {
            effectedInstances = new List<IRecyclableInstance>();
        }
        else
        {
            effectedInstances.Clear();
        }
        effectedInstances.AddRange(instances);
    }
    /// <summary>
    /// The same replace-not-append rule for dynamic points; Damage skips any point whose
    /// elementInstance is null and kills the rest.
    /// </summary>
    public void PushEffectInstances(IEnumerable<GameElementPoint> instances)
    {
        if( effectedDynamicInstances == null )
        {
            effectedDynamicInstances = new List<GameElementPoint>();
        }
        else
        {
            effectedDynamicInstances.Clear();
        }
        effectedDynamicInstances.AddRange(instances);
    }
    public bool Damage(DamageArgs args)
    {
        // Only these three attack types knock the obstacle away; any other attack returns false
        // and changes nothing.
        if( args.attackType == GenericAttackType.GPEBombAttack
            || args.attackType == GenericAttackType.PlayerBoost
            || args.attackType == GenericAttackType.PlayerSpecialSkill)
        {
            // block lane switch
            if( laneSwitchComponent )
            {
                foreach (var item in laneSwitchComponent.laneSwitchItems)
                {
                    PlayerController.Instance.OverrideLaneSwitch(item.overrideLaneSwitch, item.overrideSegment,  item.overrideType);
                }
            }

            // Group members, which have an owner, never drop coins. With overrideDropNumber set
            // and overridedNumber 8, eight coins are requested instead of CoinNumber.
            if(owner == null && args.additionalEffect == AdditionalEffect.DropCoinAttack )
            {
                if (args.overrideDropNumber)
                {
                    GameElementSplineMove.Instance.StartInstantiateModel(args.overridedNumber, false);
                }
                else
                {
                    GameElementSplineMove.Instance.StartInstantiateModel(CoinNumber, false);
                }
            }
            
            // These flags are raised for the duration of the flight and cleared in ReleaseInstance
            // before the obstacle is killed there.
            if( obstacle )
            {
                obstacle.ignoreKillEvent = true;
            }

            if( moveableComponent!= null )
            {
                moveableComponent.IgoreKillEvent = true;
                moveableComponent.StopMove();
            }

            if( effectedInstances != null )
            {
                foreach (var item in effectedInstances)
                {
                    item.DeActiveInstance();
                }
            }

            if( effectedDynamicInstances != null )
            {
                foreach (var item in effectedDynamicInstances)
                {
                    if(item.elementInstance == null)
                        continue;
                    item.elementInstance.Kill();
                }
            }

            CalculateForward(args);
            // The flight direction is kept horizontal; vertical motion comes only from curve in
            // DoFloating, relative to startY.
            floatingForward.y = 0;
            startY = transform.position.y;
            floating = true;
            forwardSpeed = forwardMaxSpeed;
            floatingTimer.Reset();
            // With colliders off the flying object takes part in no further collisions or
            // triggers; ActiveInstance turns them back on.
            SetEnableColliders(false);

            if( animator && !ignoreAnimation )
            {
                animator.enabled = true;
                animator.SetTrigger("Rotate");
                // Update(0) evaluates the animator at once so the Rotate trigger takes effect in
                // this frame.
                animator.Update(0);
                StartCoroutine(PlayJumpOverAudio());
            }

            // Task progress is credited only when the player itself is the attacker.
            if( args.sender == PlayerController.Instance.gameObject )
            {
                UpdateDataToTask(args.attackType);
            }
            if( bombFx )
            {
                ParticlePool.Instance.CreateFx(bombFx, transform.position + offset, transform.rotation);
            }
            if( owner == null )
            {
                Statistic();
            }

            if (jumpPointController)
            {
                jumpPointController.disableHint = true;
            }

            foreach (var item in particleUsers)
            {
                item.RecycleParticle();
            }
            return true;
        }
        return false;
    }

    public void DoFloating()
    {
        if( !floating )
            return;
        floatingTimer.Update();
        // The horizontal step grows as forwardSpeed rises by acceleration per second, e.g. 10 at
        // the hit and 18 one second later with the defaults.
        var deltaPos = floatingForward * forwardSpeed * Time.deltaTime;
        var deltaY = (curve.Evaluate(floatingTimer.NormalizedTime) * scale);
        // y is set absolutely: the step lands position.y on startY + curve(t) * scale, e.g. startY
        // 1, curve 0.5 and scale 4 give y 3.
        deltaPos.y = startY + deltaY - transform.position.y;
        if( followPlayerSpeed )
        {
            // Adds the player's forward travel so the object keeps pace with a moving player.
            deltaPos += PlayerController.Instance ? PlayerController.Instance.MoveSpeed * PlayerController.Instance.transform.forward * Time.deltaTime : Vector3.zero;
        }
        transform.position += deltaPos;
        forwardSpeed += acceleration * Time.deltaTime;
        if( animateScale )
        {
            // Scale blends from one to targetScale over the flight.
            transform.localScale = Vector3.Lerp(Vector3.one, targetScale, floatingTimer.NormalizedTime);
        }
        if( floatingTimer.IsEnd )
        {
            // The timer is reset and floating cleared before release, so a later hit starts a
            // fresh flight.
            floatingTimer.Reset();
            floating = false;
            ReleaseInstance();

            if( FloatingOver != null )
                FloatingOver();
        }
    }
    private void CalculateForward(DamageArgs args)
    {
        if( forceForward )
        {
            // With forceForward the flight follows the player's facing; otherwise it points away
            // from the attacker. A random yaw from randomRange is then applied in either case.
            floatingForward = PlayerController.Instance.transform.forward;
        }
        else
        {
            floatingForward = (transform.position - args.sender.transform.position).normalized;
        }
        var rotation = Quaternion.Euler(0, Random.Range(randomRange.x, randomRange.y), 0);
        floatingForward = rotation*floatingForward;
        if( !forceForward )
        {
            // Example with maxDirection normalized to (0.6, 0, 0.8): x 0.9 becomes (0.6, 0, 0.8)
            // and x -0.9 becomes (-0.6, 0, 0.8), while x inside ±0.6 is kept. The clamp replaces
            // the whole vector, not only x.
            if( floatingForward.x > maxDirection.x )
            {
                floatingForward = maxDirection;
            }
            // force negative value
            else if( floatingForward.x < 0 && floatingForward.x < -maxDirection.x )
            {
                floatingForward = maxDirection;
                floatingForward.x = -maxDirection.x;
            }
        }

    }

    private void ReleaseInstance()
    {
        if(ignoreDeactive)
            return;
        if( obstacle )
        {
            obstacle.ignoreKillEvent = false;
        }

        if(moveableComponent != null )
        {
            moveableComponent.IgoreKillEvent = false;
        }
        // The object is deactivated and its pose reset before the obstacle is killed.
        DeActiveInstance();
        if( owner != null && owner.obstacle )
        {
            owner.obstacle.Kill();
        }
        else if( obstacle )
        {
            obstacle.Kill();
        }
        // A mover that is a MoveableCar is killed as well.
        if( moveableComponent != null && moveableComponent is MoveableCar )
        {
            (moveableComponent as MoveableCar).Kill();
        }
    }

    private void SetEnableColliders(bool enable)
    {
        // Inactive children are included so that no collider is missed when toggling.
        Collider[] cols = GetComponentsInChildren<Collider>(true);
        foreach (var item in cols)
        {
            item.enabled = enable;
        }
    }
    /// <summary>
    /// Every counted hit adds 1 to BrokenObstacle; a boost hit also adds 1 to BoostBrokenObstacle.
    /// </summary>
    private void UpdateDataToTask(GenericAttackType attackType)
    {
        var taskViewModel = TaskViewModel.Instance;
        if (taskViewModel)
        {
            switch( attackType )
            {
                case GenericAttackType.PlayerBoost:
                    taskViewModel.AddData(1, KPIType.BoostBrokenObstacle);
                    break;

                case GenericAttackType.PlayerSkill:
                    break;
                default:
                    break;

            }
            taskViewModel.AddData(1, KPIType.BrokenObstacle);
        }
    }

    #region IRecyclableInstance implementation
    /// <summary>
    /// Prepares a pooled object for reuse: colliders back on, floating stopped, the jump hint
    /// re-enabled, the animator paused, the GPE node pose reset and multiplier back to 1. The
    /// transform itself was already reset in DeActiveInstance.
    /// </summary>
    public void ActiveInstance()
    {
        SetEnableColliders(true);
        floating = false;
        gameObject.SetActive(true);
        if( jumpPointController )
        {
            jumpPointController.disableHint = false;
        }

        if( animator )
        {
            animator.enabled = false;
        }
        if( animationEffectNode )
        {
            animationEffectNode.localRotation = Quaternion.identity;
            animationEffectNode.localPosition = Vector3.zero;
            animationEffectNode.localScale = Vector3.one;
        }

        multiplier = 1;
    }

    public void DeActiveInstance()
    {
        gameObject.SetActive(false);
        // Plays GPENormal from its start and evaluates it once so the next activation shows the
        // rest pose, then re-enables the animator and clears any pending Rotate trigger.
        if( animator &&  animator.isInitialized)
        {
            animator.Play("GPENormal", 0, 0);
            animator.Update(0);
            animator.enabled = true;
            animator.ResetTrigger("Rotate");
        }

        transform.localPosition = startPostion;
        transform.localScale = Vector3.one;
        transform.localRotation = startRotation;
    }

    /// <summary>
    /// Restores the same pose as DeActiveInstance without deactivating the object.
    /// </summary>
    public void ResetTransform()
    {
        transform.localPosition = startPostion;
        transform.localScale = Vector3.one;
        transform.localRotation = startRotation;
    }
    #endregion
    #region IMultipleElement implementation
    public int ElementCount
    {
        get
        {
            return elementCount;
        }
    }
    #endregion

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    private void Statistic()
    {
        var gameData = GameData.Instance;
        if (gameData)
        {
            var dataModel = gameData.DataSource;
            var extraScore = dataModel.GetFloatParameter(ModifyDataType.DamageObstacleExtraScore);
            // Score gains extraScore plus CalculateFloatScore(score * multiplier), e.g. score 1
            // and multiplier 2 pass 2; the extras are cast to int only for the popups.
            gameData.Score += extraScore + GameData.CalculateFloatScore(score * multiplier);
            var extraCoin = dataModel.GetFloatParameter(ModifyDataType.DamageObstacleExtraCoin);
            gameData.GoldNumber += extraCoin;

            ScoreAddController.Instance.AddScoreItem((int)extraScore);
            ScoreAddController.Instance.AddCoinItem((int)extraCoin);
        }
    }

    IEnumerator PlayJumpOverAudio()
    {
        // Plays the puff sound 0.2 s after the spin animation starts.
        yield return new WaitForSeconds(0.2f);
        var audioMgr = GameAudioManager.GetInstance();
        if (audioMgr)
        {
            audioMgr.PlaySingleAudio(AudioName.PuffBomb);
        }
    }
}
