/*
 * Trigger volume that sends each collider passing the tag filter its own copy of the configured
 * damage, then raises DamageEvent with that collider. The Damage message goes to the attached
 * rigidbody's GameObject when there is one, not to the child collider's. SetEnable toggles the
 * whole object and wakes the rigidbody cached in Awake, so Awake must run before SetEnable(true).
 */
using System;
using UnityEngine;

/// <summary>
/// 伤害区
/// </summary>
public class DamageZone : MonoBehaviour
{
    [Tag]
    public string[] targetTags;
    public DamageArgs damage;
    public bool showGizmos;
    public bool enableDebug;

    private Rigidbody rigidbody;

    public event Action<Collider> DamageEvent;

	// Use this for initialization
	void Awake ()
    {
        rigidbody = GetComponent<Rigidbody>();
	}

    private void OnTriggerEnter(Collider other)
    {
        if (!Tag.CheckTag(other, targetTags))
        {
            return;
        }

        if (enableDebug)
        {
            Debug.Log("DamageZone OnTriggerEnter " + other.name, other.gameObject);
        }

        // Cloned per hit so a receiver that changes its arguments cannot alter the inspector
        // template or later hits.
        var damageArgs = damage.Clone();
        if (other.attachedRigidbody)
        {
            other.attachedRigidbody.SendMessage("Damage", damageArgs, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            other.SendMessage("Damage", damageArgs, SendMessageOptions.DontRequireReceiver);
        }

        if (DamageEvent != null)
        {
            DamageEvent(other);
        }
    }

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            gameObject.SetActive(true);
            rigidbody.WakeUp();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDrawGizmos()
    {
        if (!showGizmos)
        {
            return;
        }

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            Gizmos.color = Color.red;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
        }
    }
}
