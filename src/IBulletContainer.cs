/*
 * Takes back a fired bullet instance along with its prefab.
 */
using UnityEngine;

public interface IBulletContainer
{
    void RecycleBullet(GameObject instance, GameObject prefab);
}
