/*
 * Flies one item along a curve between two points through a timed sequence of states: Prepare
 * (hold), Delay, Flying, then None. Setting `FlyState` creates a fresh timer for the new phase.
 * Each Update steps the current phase, and on arrival runs the completion callback, then destroys
 * or deactivates the object.
 */
using System;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class ViewFlyItem : MonoBehaviour
{
	public enum FlyStateType
	{
		None,
		Prepare,
		Flying,
		Delay
	}

	public float duration;

	public float constValue;

	public bool isDestroy;

	public Image icon;

	public string valueConverterName;

	public float holdTime;

	public float delayTime;

	public Vector2 handleInRange = new Vector2(-1f, 1f);

	public bool enableScale;

	public Vector3 targetScale;

	public Vector3 scaleOffset;

	public bool enableRotation;

	[Rotation]
	public Quaternion targetRotation;

	public bool ignoreTimeScale;

	private Timer timer;

	private Vector3 startPosition;

	private Vector3 targetPosition;

	private Vector3 currentHandleIn;

	private Action completeAction;

	private Vector3 forceDirection;

	private FlyStateType flyState;

	/// <summary>
	/// Position of this item within its batch; Flying shrinks the item's scale by `scaleOffset`
	/// times this value.
	/// </summary>
	internal float indexOffset;

	public FlyStateType FlyState
	{
		get
		{
			return flyState;
		}
		set
		{
			// Assigning the current state again does nothing, so no new timer is created in that
			// case.
			if (flyState != value)
			{
				flyState = value;
				switch (flyState)
				{
				case FlyStateType.Prepare:
					timer = new Timer(holdTime, false);
					forceDirection = UnityEngine.Random.onUnitSphere;
					break;
				case FlyStateType.Flying:
					timer = new Timer(duration, false);
					// Example: with indexOffset 2 and scaleOffset (0.1, 0.1, 0.1), the item starts
					// flying at scale 0.8.
					base.transform.localScale = Vector3.one - scaleOffset * indexOffset;
					break;
				case FlyStateType.Delay:
					timer = new Timer(delayTime, false);
					break;
				}
			}
		}
	}

	private void Update()
	{
		// Phases run in hold, delay, fly order, so a phase that ends this frame lets the next one
		// advance within the same frame.
		UpdateHoldState();
		UpdateDelay();
		UpdateFlyingState();
	}

	public void SetIcon(string iconName)
	{
		if (!(icon == null))
		{
			// Looks up the converter named by `valueConverterName` and uses it to turn the icon
			// name into a Sprite.
			IValueConverter valueConverter = ValueConverterProvider.Instance.GetValueConverter(valueConverterName);
			icon.sprite = (valueConverter.Convert(iconName, typeof(Sprite)) as Sprite);
		}
	}

	public void StartFlyingFromUI2UI(Vector3 scrPosition, Vector3 destPosition, Action action, bool enablePrepare = false)
	{
		// The timer is also set here because the FlyState setter skips timer creation when the
		// state is unchanged.
		if (!enablePrepare)
		{
			FlyState = FlyStateType.Flying;
			timer = new Timer(duration, false);
		}
		else
		{
			FlyState = FlyStateType.Prepare;
			timer = new Timer(holdTime, false);
		}
		base.transform.position = scrPosition;
		startPosition = scrPosition;
		targetPosition = destPosition;
		completeAction = action;
		// Picks a random horizontal handle offset within `handleInRange`, with `constValue` as its
		// vertical part, so each item bends differently.
		float x = UnityEngine.Random.Range(handleInRange.x, handleInRange.y);
		currentHandleIn = new Vector3(x, constValue, 0f);
	}

	private void UpdateDelay()
	{
		if (FlyState == FlyStateType.Delay)
		{
			// The delay phase always uses unscaled time, whatever `ignoreTimeScale` says.
			timer.Update(UnityEngine.Time.unscaledDeltaTime);
			if (timer.IsEnd)
			{
				FlyState = FlyStateType.Flying;
			}
		}
	}

	private void UpdateFlyingState()
	{
		if (flyState == FlyStateType.Flying)
		{
			if (ignoreTimeScale)
			{
				timer.Update(UnityEngine.Time.unscaledDeltaTime);
			}
			else
			{
				timer.Update();
			}
			float normalizedTime = timer.NormalizedTime;
			// Moves along a curve built from the start point, the start point plus the random
			// handle, and the target point, at the timer's normalized progress.
			base.transform.position = BezierCurvy.Bezier(startPosition + currentHandleIn, startPosition, targetPosition, targetPosition, normalizedTime);
			if (enableScale)
			{
				base.transform.localScale = Vector3.Lerp(Vector3.one, targetScale, normalizedTime);
			}
			if (enableRotation)
			{
				base.transform.localRotation = Quaternion.Lerp(base.transform.rotation, targetRotation, normalizedTime);
			}
			// The callback runs before the object is destroyed or hidden; the state is then reset
			// to None.
			if (timer.IsEnd)
			{
				if (completeAction != null)
				{
					completeAction();
				}
				if (isDestroy)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					base.gameObject.SetActive(false);
				}
				FlyState = FlyStateType.None;
			}
		}
	}

	private void UpdateHoldState()
	{
		if (FlyState == FlyStateType.Prepare)
		{
			if (ignoreTimeScale)
			{
				timer.Update(UnityEngine.Time.unscaledDeltaTime);
			}
			else
			{
				timer.Update();
			}
			if (timer.IsEnd)
			{
				FlyState = FlyStateType.Delay;
			}
		}
	}
}
