/*
 * Suppresses double-tap input for a set time: DisableDoubleTap starts a countdown that Update,
 * called each frame, runs down until taps count again.
 */
using UnityEngine;

public class PlayerInputExtention
{
	private bool disableDoubleTap = false;
	private float disableTapDuration = 0f;

	public void Update()
	{
		if (!disableDoubleTap)
		{
			return;
		}

		disableTapDuration -= Time.deltaTime;

		if (disableTapDuration < 0f)
		{
			disableDoubleTap = false;
		}
	}

	public void DisableDoubleTap(float duration)
	{
		disableDoubleTap = true;
		disableTapDuration = duration;
	}

	public bool IsDoubleTapValid()
	{
		return disableDoubleTap == false;
	}
}
