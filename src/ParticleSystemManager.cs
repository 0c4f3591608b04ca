/*
 * A component that only holds a public ObjectPool reference and has no behavior.
 */
using UnityEngine;

public class ParticleSystemManager : MonoBehaviour
{
	public ObjectPool pool;
}
