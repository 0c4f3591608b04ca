/*
 * Swaps an obstacle for a wreck prefab, then destroys the original, when its child DamageZone
 * fires or Damage is called.
 */
using UnityEngine;

public class LevelObstacle : MonoBehaviour
{
    public GameObject wreckPrefab;

	void Awake ()
	{
		var damageZone = GetComponentInChildren<DamageZone>();
		if( damageZone != null )
		{
			damageZone.DamageEvent += (collider) => { Smash(); };
		}
    }

    void Damage( DamageArgs args )
    {
        Smash();
    }

    void Smash()
    {
        if( wreckPrefab != null )
        {
            // The prefab's own position acts as an offset from this object's position, and its
            // rotation is combined with this object's rotation.
            var pos = transform.position + wreckPrefab.transform.position;
            var rotation = wreckPrefab.transform.rotation * transform.rotation;
            Instantiate(wreckPrefab, pos, rotation);
        }
        Destroy(gameObject);
    }
}
