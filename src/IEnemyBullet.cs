/*
 * Initializes a bullet with spline, position, rotation, owning container and source prefab.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public interface IEnemyBullet
{
    void Init(CurvySpline spline, Vector3 position, Quaternion _startRotation, IBulletContainer owner, GameObject prefab);
}
