/*
 * Records the lane distance at this object's position on its owning chunk and passes it to the
 * player controller when an object tagged Player enters its trigger.
 */
using FluffyUnderware.Curvy;
using UnityEngine;

public class DistanceModifier : MonoBehaviour {
	public Chunk owner;
	public float distance;
	public bool updateMinimapDistance;

	[ContextMenu("GetDistance")]
	public void GetDistance()
	{
		var centerSpline = owner.centerLane.GetComponent<CurvySpline>();
		var extraSplines = new System.Collections.Generic.List<CurvySpline>();
		foreach (Lane item in owner.extraLanes)
		{
			extraSplines.Add(item.GetComponent<CurvySpline>());
		}
		var extraSplinesArray = extraSplines.ToArray();
		int splineIndex = 0;
		// Fills distance through the out argument; until this runs from the context menu, distance
		// keeps its serialized value.
		CurvySplineHelper.GetNeanestSpline(transform.position, centerSpline, extraSplinesArray, out splineIndex, out distance);
		
	}

	void OnTriggerEnter(Collider other) {
		if (!other.CompareTag("Player"))
			return;
		PlayerController.Instance.calculatedDistance = distance;
		if (updateMinimapDistance)
			PlayerController.Instance.Distance = distance;
	}
}
