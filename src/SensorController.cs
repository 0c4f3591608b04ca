/*
 * Filters trigger contacts by tag and re-raises them as C# events. Unity's trigger callbacks reach
 * it through separate handler components on the same object, which call the Handle methods. Each
 * Handle method returns early when its event has no subscriber. Otherwise it raises the event only
 * for colliders that pass Tag.CheckTag against targetTags.
 */
using System;
using UnityEngine;

public class SensorController : MonoBehaviour
{
    [TagAttribute]
    public string[] targetTags;
    public bool    showGizmos;

    public bool    enableDebug = false;

    public event Action<Collider> TriggerEnter;
    public event Action<Collider> TriggerExit;
    public event Action<Collider> TriggerStay;

    private Rigidbody rigidbody;

    void Awake()
    {
        // Cached for SetEnable; GetComponent yields null when the object has no Rigidbody.
        rigidbody = GetComponent<Rigidbody>();
    }

    public void HandleTriggerEnter(Collider other)
    {
        if (TriggerEnter == null)
        {
            // No event listener
            return;
        }

        // Tag.CheckTag decides the match against targetTags, and debug logging happens only for
        // colliders that pass.
        if (Tag.CheckTag(other, targetTags))
        {
            if (enableDebug)
            {
                Debug.Log("SensorController OnTriggerEnter " + other.name, other.gameObject);
            }

            TriggerEnter(other);
        }
    }

    public void HandleTriggerExit(Collider other)
    {
        if (TriggerExit == null)
        {
            // No event listener
            return;
        }

        if (Tag.CheckTag(other, targetTags))
        {
            if (enableDebug)
            {
                Debug.Log("SensorController OnTriggerExit " + other.name, other.gameObject);
            }

            TriggerExit(other);
        }
    }

    public void HandleTriggerStay(Collider other)
    {
        if (TriggerStay == null)
        {
            // No event listener
            return;
        }

        if (Tag.CheckTag(other, targetTags))
        {
            if (enableDebug)
            {
                Debug.Log("SensorController OnTriggerStay " + other.name, other.gameObject);
            }

            TriggerStay(other);
        }
    }

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            gameObject.SetActive(true);

            // Wakes the Rigidbody after reactivation so the physics engine evaluates its contacts
            // again.
            rigidbody.WakeUp();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnDrawGizmos()
    {
        if (!showGizmos)
        {
            return;
        }

        var boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            Gizmos.color = Color.cyan;
            // The local matrix draws the collider's center and size in the object's own space,
            // matching its position, rotation and scale.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
        }
    }
}
