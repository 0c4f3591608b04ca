/*
 * Drops a shadow object straight down from this transform onto whatever the raycast hits, shrinks
 * it with height and hides it when nothing is within maxDistance. Static shadows update only on
 * Start and enable; the others update every LateUpdate.
 */
using UnityEngine;

public class OpaqueShadow : MonoBehaviour
{
    public Transform shadow;
    public Vector3 offset;
    public bool staticShadow;
    public Vector3 minScale = Vector3.zero;
    public Vector3 maxScale = Vector3.one;
    public float maxDistance = 10;
    public LayerMask layerMask = -1;
    RaycastHit hitInfo = new RaycastHit();

    private void Start()
	{
		// The shadow's own scale becomes the full-size scale at distance zero. OnEnable runs
		// before Start, so a static shadow is recomputed here with this value.
		this.maxScale = shadow.transform.localScale;
		if (!this.staticShadow)
		{
			return;
		}
		this.UpdateShadow();
	}

	private void OnEnable()
	{
		if (!this.staticShadow)
		{
			return;
		}
		this.UpdateShadow();
	}

    void LateUpdate ()
    {
        if (staticShadow)
        {
            return;
        }
        UpdateShadow();
    }

	private void UpdateShadow()
	{
        bool hasHit = Physics.Raycast(transform.position, Vector3.down, out hitInfo, maxDistance, layerMask);
		if (hasHit)
		{
			Vector3 shadowPosition = this.transform.position + Vector3.down * this.hitInfo.distance;
			shadowPosition += this.offset;
			this.shadow.transform.position = shadowPosition;
			// Example: a hit 5 units below with maxDistance 10 gives t 0.5, so the scale lands
			// halfway between maxScale and minScale.
			float t = Mathf.Clamp01(this.hitInfo.distance / this.maxDistance);
			this.shadow.transform.localScale = Vector3.Lerp(this.maxScale, this.minScale, t);
            if (!shadow.gameObject.activeSelf)
				this.shadow.gameObject.SetActive(true);
		}
		else if(this.shadow.gameObject.activeSelf) this.shadow.gameObject.SetActive(false);
	}
}
