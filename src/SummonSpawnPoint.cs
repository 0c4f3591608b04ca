/*
 * Spawn marker holding enemy stats and a spline, drawn as a red sphere in the scene view. Its Snap
 * command moves it onto the closest point of that spline.
 */
using UnityEngine;
using FluffyUnderware.Curvy;

public class SummonSpawnPoint : MonoBehaviour
{
	public float enemyHP;
	public float enemyScore;
	public float feverEnergy;
	public bool canMove;
	public CurvySpline spline;

	[ContextMenu ("Snap")]
	public void Snap()
	{
		Vector3 position = Vector3.zero;
		// The nearest-point search works in the spline's local space, so the position is converted
		// into it and the result converted back to world space.
		Vector3 dir = spline.transform.InverseTransformPoint (transform.position);
		var tf = spline.GetNearestPointTF (dir, out position);
		transform.position = spline.transform.TransformPoint (position);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (transform.position, 0.2f);
	}

}
