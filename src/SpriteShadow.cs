/*
 * Every LateUpdate, moves a sprite shadow straight down onto whatever the raycast hits and fades
 * its color with height. It hides the shadow when nothing is within maxDistance.
 */
using UnityEngine;

public class SpriteShadow : MonoBehaviour
{
	private void LateUpdate()
	{
		this.UpdateShadow();
	}

	private void UpdateShadow()
	{
		bool hasHit = Physics.Raycast(base.transform.position, Vector3.down, out this.hitInfo, this.maxDistance, this.layerMask);
		if (hasHit)
		{
			Vector3 shadowPosition = base.transform.position + Vector3.down * this.hitInfo.distance;
			shadowPosition += this.offset;
			this.shadow.transform.position = shadowPosition;
			// Example: a hit 2.5 units below with maxDistance 10 gives t 0.25, a quarter of the
			// way from colorNear to colorFar.
			float t = Mathf.Clamp01(this.hitInfo.distance / this.maxDistance);
			if (this.alphaOnly)
			{
				// Only alpha is blended here, so the sprite's own RGB stays.
				Color shadowColor = this.shadow.color;
				shadowColor.a = Mathf.Lerp(this.colorNear.a, this.colorFar.a, t);
				this.shadow.color = shadowColor;
			}
			else
			{
				Color shadowColor = Color.Lerp(this.colorNear, this.colorFar, t);
				this.shadow.color = shadowColor;
			}
			if (!this.shadow.gameObject.activeSelf)
			{
				this.shadow.gameObject.SetActive(true);
			}
		}
		else if (this.shadow.gameObject.activeSelf)
		{
			this.shadow.gameObject.SetActive(false);
		}
	}

	public SpriteRenderer shadow;

	public Vector3 offset;

	public Color colorNear;

	public Color colorFar;

	public bool alphaOnly;

	public float maxDistance = 10f;

	public LayerMask layerMask = -1;

	public float spriteVisibleDistance = 50f;

	private RaycastHit hitInfo = default(RaycastHit);
}
