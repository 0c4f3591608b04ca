/*
 * Places a hint marker on the lane spline at the spot where the player must take off to land on
 * landedPoint. Start reads the player's jump config once and turns the height of landedPoint above
 * groundPoint into a take-off lead time. LateUpdate turns that time into a distance and walks back
 * from the LaneLocomotion position along the current spline, or along the previous one.
 */
using FluffyUnderware.Curvy;
using Gravity.DravoRo;
using UnityEngine;

public class JumpPointController : MonoBehaviour
{
    public Transform landedPoint;
    public Transform groundPoint;
    public Transform hintPoint;

    internal bool disableHint = false;
    // Use this for initialization
	void Start ()
    {

        heightOffset = landedPoint.transform.position.y - groundPoint.position.y;
        PlayerController c = PlayerController.Instance;
        jumpCurve = c.jumpConfig.curve;   
        jumpHeight = c.jumpConfig.height;
        jumpTime = c.jumpConfig.jumpTime;
        upPercentage = c.jumpConfig.upPercentage;     
        // CalculateJumpTime returns a fraction of the jump, so multiplying by jumpTime gives
        // seconds.
        timeOffset = CalculateJumpTime(heightOffset, jumpHeight, upPercentage, jumpCurve) * jumpTime;

        locomotion = GetComponentInChildren<LaneLocomotion>();
    }

	// Update is called once per frame
	void LateUpdate ()
    {
        if (disableHint || hintPoint == null || locomotion == null)
            return;
        // The distance covered in timeOffset, less the landing point's local z along the track.
        float offset = timeOffset * PlayerController.Instance.MoveSpeedBake - landedPoint.localPosition.z;         
        CurvySpline spline = locomotion.CurrentSpline;
        float dis = spline.TFToDistance(locomotion.CurrentTF);
        float distance = dis - offset;
        // Example: dis 3 and offset 5 give -2, and a previous spline 20 long puts the hint at 18
        // on it. With no previous spline, the hint stays where it was last placed.
        if (distance < 0)
        {
            spline = CurvySplineHelper.GetPreviousSpline(spline);
            if (spline == null)
            {
                return;
            }
            distance += spline.Length;
        }
        Vector3 localHintPosition = spline.InterpolateByDistance(distance);
        Vector3 hintPosition = spline.transform.TransformPoint(localHintPosition);
        hintPosition.y += 0.1f;
        hintPoint.position = hintPosition;
    }

    AnimationCurve jumpCurve;
    float jumpTime;
    float jumpHeight;
    float upPercentage;
    float heightOffset;
    float timeOffset;
    LaneLocomotion locomotion;

    /// <summary>
    /// Scans normalized time from upPercentage towards 1 in steps. It returns the last sample where
    /// the curve height times maxHeight is still above targetHeight, and stops at the first sample
    /// that is not. If the first sample already fails, it returns upPercentage. Example: a curve
    /// falling linearly from 1 at 0.5 to 0 at 1, with maxHeight 2 and target 1, gives about 0.749.
    /// </summary>
    float CalculateJumpTime(float targetHeight, float maxHeight, float upPercentage, AnimationCurve curve, float step = 0.001f)
    {
        float time = upPercentage;
        for (float i = upPercentage; i <= 1; i += step)
        {
            if (curve.Evaluate(i) * maxHeight > targetHeight)
            {
                time = i;
            }
            else
                break;
        }
        return time;
    }
}
