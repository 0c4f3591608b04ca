/*
 * Forwards Unity's OnTriggerExit to the SensorController on the same object, which
 * RequireComponent guarantees. Without this component, exit callbacks do not reach the sensor.
 */
using UnityEngine;

[RequireComponent(typeof(SensorController))]
public class SensorExitHandler : MonoBehaviour
{

    private SensorController owner;

    // Use this for initialization
    void Awake()
    {
        owner = GetComponent<SensorController>();
    }

    void OnTriggerExit(Collider other)
    {
        owner.HandleTriggerExit(other);
    }
}
