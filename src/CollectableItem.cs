// CollectableItem: base of the pickups on the track (coins, score items, effect items, energy runes). The
// player's touch collects it once: CollectionAction gives what it is worth, then it flies to its HUD counter
// (DoSplineMove) or goes at once (Kill): back to GameElementController's pool when it came from there, else
// hidden until its chunk is used again. A magnet or a doubling effect marks it on the way.
using UnityEngine;

public abstract class CollectableItem : MonoBehaviour, IRecyclableInstance, IDynamicGroupElement
{
    public GameObject glowFx;
    public CollectableGPEType gpeType;

    internal bool isDoubleScale;
    internal bool markedAsMagnetEffected;
    internal bool splineMove;
    internal bool recycleByGameElementController;
    // The phase its spin starts at, so items of a group do not turn in step.
    internal float loopOffset;

    private bool collected;
    private Animator animator;

    protected virtual bool IsCollectPop
    {
        get { return true; }
    }

    /// <summary>
    /// The score counter on the HUD, or where the item is when there is no HUD.
    /// </summary>
    protected virtual Vector3 TargetPosition
    {
        get { return GameGUIInstance.Instance ? GameGUIInstance.Instance.scoreTarget.position : transform.position; }
    }

    public GameObject GameObject
    {
        get { return gameObject; }
    }

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        OnUpdate();
    }

    void OnTriggerEnter(Collider other)
    {
        if (collected || !other.CompareTag("Player"))
            return;
        collected = true;
        CollectionAction();
    }

    public void Init()
    {
        collected = false;
        splineMove = false;
        isDoubleScale = false;
        markedAsMagnetEffected = false;
        if (glowFx)
            ParticleSystemPlayHelper.PlayFx(glowFx);
        if (animator)
        {
            animator.Play("Rotation", 0, loopOffset);
            animator.Update(0);
        }
    }

    public void ActiveInstance()
    {
        gameObject.SetActive(true);
        Init();
    }

    public void DeActiveInstance()
    {
        gameObject.SetActive(false);
    }

    public void Kill()
    {
        if (recycleByGameElementController && GameElementController.Instance)
            GameElementController.Instance.pool.SetFreeObject(gameObject);
        else
            DeActiveInstance();
    }

    public virtual void CollectedByEnemy(NavagationEnemy enemy)
    {
    }

    protected virtual void CollectionAction()
    {
        DoSplineMove();
    }

    protected virtual void DoSplineMove()
    {
        splineMove = true;
        var splineMoveControl = GameElementSplineMove.Instance;
        if (IsCollectPop && splineMoveControl && splineMoveControl.CanFlying())
            splineMoveControl.OnCollectItem(transform, Kill, TargetPosition);
        else
            Kill();
    }

    protected virtual void OnUpdate()
    {
    }
}
