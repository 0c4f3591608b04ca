/*
 * Spins the object about its local Y axis at rotateSpeed degrees per second, starting from a
 * random yaw each time it is enabled.
 */
using UnityEngine;

public class WeaponRotateController : MonoBehaviour
{
    public float rotateSpeed;

    void OnEnable()
    {
        transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
    }

    void LateUpdate()
    {
        transform.localRotation *= Quaternion.Euler(0, rotateSpeed * Time.deltaTime, 0);
    }
}
