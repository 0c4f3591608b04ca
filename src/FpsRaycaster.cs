/*
 * Links a collider to its owner object's IDamageable component.
 */
using UnityEngine;

public class FpsRaycaster : MonoBehaviour
{
    public GameObject owner;

    internal IDamageable damageTarget;

    private void Awake()
    {
        damageTarget = owner.GetComponent<IDamageable>();
    }
}
