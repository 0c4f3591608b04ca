/*
 * Stores a weapon's setup, including its type, bullet and lock-on prefabs, shoot effect and shoot
 * point. It also keeps a saved local rotation, reported through IModelRotationModifier, which
 * editor context-menu commands copy from and back to the transform.
 */
using UnityEngine;

public class WeaponConfig : MonoBehaviour, IModelRotationModifier
{
    public WeaponType weaponType;
    public GameObject bulletPrefab;
    public GameObject targetLockPrefab;

    [Rotation]
    public Quaternion evovleLocalRotation;
    public Transform centerPoint;
    public ParticleSystem shootFx;
    public Vector3 shootPosition;

    [ContextMenu("Save Rotation")]
    void SaveRotation()
    {
        evovleLocalRotation = transform.localRotation;
    }

    [ContextMenu("Set Rotation")]
    void SetRotation()
    {
        transform.localRotation = evovleLocalRotation;
    }

    public Quaternion GetLocalRotation()
    {
        return evovleLocalRotation;
    }

    public enum WeaponType
    {
        SingleHand,
        DoubleHand
    }
}
