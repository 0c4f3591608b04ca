/*
 * Forwards Unity's OnTriggerEnter to the SensorController on the same object, which
 * RequireComponent guarantees. Without this component, enter callbacks do not reach the sensor.
 */
using UnityEngine;

[RequireComponent(typeof(SensorController))]
public class SensorEnterHandler : MonoBehaviour {

    private SensorController owner;

	// Use this for initialization
	void Awake () 
    {
        owner = GetComponent<SensorController>();
	}

    void OnTriggerEnter(Collider other)
    {
        owner.HandleTriggerEnter(other);
    }
}
