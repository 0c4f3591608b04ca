/*
 * Shows an enemy's hit points by enabling one of a list of number objects, and its fill bar
 * through a sliced mesh. It also plays a one-shot scale pulse on root, driven by a curve sampled
 * over a timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyInfoItem : MonoBehaviour
{
	public int HP { 
		set 
		{
			// HP is one-based. For example, HP 3 enables only numberMap[2], while HP 0, or HP
			// above the list count, hides every node.
			var index = value - 1;
			for (var i = 0; i < numberMap.Count; i++)
			{
				var node = numberMap[i];
				node.SetActive(index == i);
			}
		}
	}
	public float FillAmount {
		set
		{
			fillImage.FillAmount = value;
		}
	}
	
	public Transform root;
	public Vector3 scale = new Vector3(0.5f, 0.5f, 0.5f);
	public Vector3 offset = new Vector3(0.67f, 0.0f, 0.0f);
	public Vector3 itemOffset = new Vector3(-0.2f, 0.0f, 0.0f);
	public AnimationCurve scaleCurve;
	public float scaleDuration;

	public List<GameObject> numberMap;
	public SlicedMesh fillImage;
	
	bool scaled = false;
	Timer scaleTimer;

	void Start()
	{
		scaleTimer = new Timer(scaleDuration, false);
	}

	void Update()
	{
		if (!scaled) return;

		scaleTimer.Update();
		root.localScale = scaleCurve.Evaluate(scaleTimer.NormalizedTime) * Vector3.one;

		if (scaleTimer.IsEnd)
		{
			scaled = false;
			// Snaps back to full scale so the pulse never ends at the curve's last value.
			root.localScale = Vector3.one;
		}
	}

	public void StartScaleAnimation()
	{
		// Start must already have run, because scaleTimer is created there.
		scaleTimer.Reset();
		scaled = true;
	}

	public void Reset()
	{
		scaled = false;
		root.localScale = Vector3.one;
	}
}
