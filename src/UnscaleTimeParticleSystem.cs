/*
 * Advances the particle system found on this object or its children by unscaled time each frame,
 * so it plays regardless of Time.timeScale.
 */
using UnityEngine;

public class UnscaleTimeParticleSystem : MonoBehaviour
{
    private ParticleSystem fx;

	void Start()
	{
        fx = GetComponentInChildren<ParticleSystem>();
	}

    void Update()
    {
        fx.Simulate(Time.unscaledDeltaTime, true, false);
    }
}
