/*
 * Plays a child particle effect. The effect follows its parent for delayFollow seconds, then
 * detaches to world space, and stops once fxDuration ends. PlayFx restores the original parent and
 * local transform captured in Start, so the effect can be replayed.
 */
using UnityEngine;

public class FxPositionController : MonoBehaviour
{
	public float delayFollow;
	public float fxDuration;
	
	Transform parent;
	Quaternion originalRotation;
	Vector3 localScale;
	Vector3 localPosition;
	
	Timer timer;
	bool detached;
	bool init;

	void Start()
	{
		parent = transform.parent;
		originalRotation = transform.localRotation;
		localScale = transform.localScale;
		localPosition = transform.localPosition;
		
		timer = new Timer(fxDuration, false);
		init = true;
	}

	void Update()
	{
		timer.Update();

		if (!detached && timer.Exceed(delayFollow))
			transform.SetParent(null, true);
		
		if (timer.IsEnd)
			ParticleSystemPlayHelper.PlayFx(gameObject, false);
	}

	public void PlayFx()
	{
		ParticleSystemPlayHelper.PlayFx(gameObject, true);
		timer.Reset();

		detached = false;
		// init guards calls made before Start has captured the parent and local values.
		if (init)
		{
			transform.SetParent(parent);
			transform.localPosition = localPosition;
			transform.localScale = localScale;
			transform.localRotation = originalRotation;
		}
	}
}
