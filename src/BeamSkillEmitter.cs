/*
 * Per-pet data for BeamSkill: isLeft sets escape side, trailRender toggles.
 */
using UnityEngine;

public class BeamSkillEmitter : MonoBehaviour
{
	public Transform emitterPoint;

	public bool isLeft;

	public GameObject trailRender;
}
