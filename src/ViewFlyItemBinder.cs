/*
 * Spawns flying item prefabs from this object toward a target chosen by the manager, or from that
 * target back here. The spawn is triggered either through a data-bound trigger event or from the
 * context menu. Start binds the trigger, the completion command, the icon name and the target type
 * from the nearest data context, and OnDestroy removes them. Each spawned item is staggered and
 * jittered, and given a duration based on distance. When each item finishes it plays the end
 * effect and runs the bound command.
 */
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.Events;
using Gravity.DravoRo;

public class ViewFlyItemBinder : MonoBehaviour
{
    public string sourcePath;

    public string callbackPath;

    public string iconNamePath;

    public string targetTypePath;

    public bool reverseMove;

    public GameObject prefab;

    public int spawnNumberMin;

    public int spawnNumberMax;

    public float positionRange;

    public float holdSpan;

    public Vector3 offset;

    public ParticleSystem endFx;

    [SerializeField]
    private ItemFlyManager.TargetType targetType;
    private bool flyDone;

    /// <summary>
    /// Trigger source whose SetEvent is wired to SetTrigger through the TriggerEvent setter.
    /// </summary>
    private AnimatorTrigger triggerEvent;
    private List<IBinding> bindingList;

    private IDataContext dataContext;

    private Binding flyDoneBinding;

    private ICommand flyDoneCommand;

    private string iconName;

    public bool uiElement = true;
    public float moveSpeed = 10;

    public ICommand FlyDoneCommand
    {
        set
        {
            this.flyDoneCommand = value;
        }
    }

    public ItemFlyManager.TargetType TargetType
    {
        get
        {
            return this.targetType;
        }
        set
        {
            this.targetType = value;
        }
    }



    public string IconName
    {
        get
        {
            return this.iconName;
        }
        set
        {
            this.iconName = value;
        }
    }

    public AnimatorTrigger TriggerEvent
    {
        set
        {
            // Unsubscribes from the previous trigger before subscribing to the new one, so
            // replacing or clearing the binding never leaves SetTrigger attached twice or to a
            // stale source.
            if (this.triggerEvent != null)
            {
                this.triggerEvent.SetEvent -= this.SetTrigger;
            }
            if (value != null)
            {
                value.SetEvent += this.SetTrigger;
            }
            this.triggerEvent = value;
        }
    }

    /// <summary>
    /// Bindings are built before the data context lookup. If no context is found an error is logged
    /// and nothing is registered.
    /// </summary>
    private void Start()
    {
        this.CreateBinding();
        this.dataContext = BindingUtility.FindDataContext(base.transform);
        if (this.dataContext == null)
        {
            Debug.LogError("Failed to find DataContext");
            return;
        }
        this.dataContext.AddBinding(this.bindingList);
    }

    private void OnDestroy()
    {
        // Assigning null goes through the setter, which unsubscribes from the current trigger.
        this.TriggerEvent = null;
        if (this.dataContext != null)
        {
            this.dataContext.RemoveBinding(this.bindingList);
        }
    }

    private void CreateBinding()
    {
        this.bindingList = new List<IBinding>();
        // The trigger binding is always created; the command, icon name and target type bindings
        // are added only when their paths are non-empty.
        this.bindingList.Add(new Binding(this.sourcePath, this, "TriggerEvent"));
        if (!string.IsNullOrEmpty(this.callbackPath))
        {
            this.flyDoneBinding = new Binding(this.callbackPath, this, "FlyDoneCommand");
            this.bindingList.Add(this.flyDoneBinding);
        }
        if (!string.IsNullOrEmpty(this.iconNamePath))
        {
            this.bindingList.Add(new Binding(this.iconNamePath, this, "IconName"));
        }
        if (!string.IsNullOrEmpty(this.targetTypePath))
        {
            this.bindingList.Add(new Binding(this.targetTypePath, this, "TargetType"));
        }
    }

    [ContextMenu("DoFly")]
    public void DoFly()
    {
        this.SetTrigger();
    }

    private void SetTrigger()
    {
        ItemFlyManager itemFlyManager = ItemFlyManager.Instance;
        if (itemFlyManager != null)
        {
            Transform target = itemFlyManager.GetTarget(this.targetType);
            if (target != null)
            {
                // The integer Random.Range excludes its maximum, so min 3 and max 6 give 3 to 5
                // items. A result of 0 is raised to 1, so at least one item spawns.
                int spawnCount = UnityEngine.Random.Range(this.spawnNumberMin, this.spawnNumberMax);
                if (spawnCount == 0)
                {
                    spawnCount = 1;
                }
                for (int i = 0; i < spawnCount; i++)
                {
                    GameObject flyItemObject = UnityEngine.Object.Instantiate<GameObject>(this.prefab);
                    Transform parent = itemFlyManager.flyItemParent;
                    // UI items are parented under the manager's fly container, placed last so they
                    // draw on top, and reset to unit scale.
                    if (uiElement)
                    {
                        flyItemObject.transform.SetParent(parent);
                        flyItemObject.transform.SetAsLastSibling();
                        flyItemObject.transform.localScale = Vector3.one;
                    }
                    ViewFlyItem flyItem = flyItemObject.GetComponent<ViewFlyItem>();
                    // Item i waits i × holdSpan in its Delay phase, so items leave one after
                    // another.
                    flyItem.delayTime = this.holdSpan * i;
                    flyItem.indexOffset = i;
                    // Jitters each start point within a sphere of radius `positionRange` around
                    // this object.
                    flyItemObject.transform.position = base.transform.position + UnityEngine.Random.insideUnitSphere * this.positionRange;
                    Vector3 position = flyItemObject.transform.position;
                    Vector3 targetPosition = itemFlyManager.GetTargetPosition(this.targetType);
                    float distance = (targetPosition - flyItemObject.transform.position).magnitude;
                    // Flight time is distance over `moveSpeed`, capped by the manager's maximum. A
                    // distance of 500 at speed 10 gives 50 seconds before the cap.
                    flyItem.duration = Mathf.Clamp(distance / moveSpeed, 0, ItemFlyManager.Instance.maxFlyDuration);
                    if (this.reverseMove)
                    {
                        // In reverse mode the item starts at the target and flies back to this
                        // object. Its duration was still measured from the jittered spawn point.
                        flyItemObject.transform.position = targetPosition;
                        Transform selfTransform = base.transform;
                        flyItem.StartFlyingFromUI2UI(targetPosition + this.offset, selfTransform.position + this.offset, delegate
                        {
                            // Every item's completion calls PlayAnimation, so N spawned items play
                            // the effect and run the command N times.
                            this.PlayAnimation(target);
                        }, true);
                    }
                    else
                    {
                        flyItem.StartFlyingFromUI2UI(position + this.offset, targetPosition + this.offset, delegate
                        {
                            this.PlayAnimation(target);
                        }, true);
                    }
                    // The icon is applied only when an icon path is bound; otherwise the prefab's
                    // own sprite stays.
                    if (!string.IsNullOrEmpty(this.iconNamePath))
                    {
                        flyItem.SetIcon(this.IconName);
                    }
                }
            }
        }
    }

    private void PlayAnimation(Transform target)
    {
        if (this.endFx)
        {
            ParticleSystemPlayHelper.PlayFx(this.endFx, true);
        }
        // Runs the bound completion command only when one is set and reports that it can execute.
        if (this.flyDoneCommand != null && this.flyDoneCommand.CanExecute())
        {
            this.flyDoneCommand.Execute();
        }
    }
}
