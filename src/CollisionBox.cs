// CollisionBox: a trigger box that reports what enters it (a crate's trap area).
using System;
using UnityEngine;

public class CollisionBox : MonoBehaviour
{
    public event Action<Collider> TriggerEnter;

    void OnTriggerEnter(Collider other)
    {
        if (TriggerEnter != null)
        {
            TriggerEnter(other);
        }
    }
}
