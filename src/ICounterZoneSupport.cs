/*
 * Receives one Vector3 world position as the counter zone target.
 */
using UnityEngine;

public interface ICounterZoneSupport
{
    void SetTarget2CounterZone(Vector3 position);
}
