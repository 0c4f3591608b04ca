/*
 * Forwards Unity's OnTriggerStay to the SensorController on the same object, which
 * RequireComponent guarantees. Without this component, stay callbacks do not reach the sensor.
 */
using UnityEngine;

[RequireComponent(typeof(SensorController))]
public class SensorStayHandler : MonoBehaviour
{

    private SensorController owner;

    // Use this for initialization
    void Awake()
    {
        owner = GetComponent<SensorController>();
    }

    void OnTriggerStay(Collider other)
    {
        owner.HandleTriggerStay(other);
    }
}
