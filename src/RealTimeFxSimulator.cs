/*
 * Advances a particle system, by default the one on this object, by unscaled frame time each
 * Update.
 */
using UnityEngine;

public class RealTimeFxSimulator : MonoBehaviour
{
	private void Start()
	{
		if (!fx)
        {
            fx = GetComponent<ParticleSystem>();
		}
	}

	private void Update()
	{
		if (fx)
		{
			this.fx.Simulate(UnityEngine.Time.unscaledDeltaTime, true, false);
		}
	}


	public ParticleSystem fx;
}
