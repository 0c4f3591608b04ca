/*
 * Applies a style's shadow material from ShadowMaterialManager to the first child renderer,
 * including inactive ones. It picks the circle or rectangle material by isCircle.
 */
using UnityEngine;

public class ShadowMaterialModifier : MonoBehaviour
{
	public void ModifyMaterial(string style)
	{
		Material material = null;
		Material material2 = null;
		ShadowMaterialManager instance = ShadowMaterialManager.Instance;
		if (instance == null)
		{
			return;
		}
		instance.GetMaterial(style, ref material, ref material2);
		if (this.currentRender == null)
		{
			this.currentRender = base.GetComponentInChildren<Renderer>(true);
		}
		// A style with no materials hides the renderer; if only one material is found, the
		// renderer is left as it is.
		if (material == null && material2 == null)
		{
			if (this.currentRender != null)
			{
				this.currentRender.gameObject.SetActive(false);
			}
			return;
		}
		if (this.currentRender == null || material == null || material2 == null)
		{
			return;
		}
		this.currentRender.gameObject.SetActive(true);
		this.currentRender.sharedMaterial = ((!this.isCircle) ? material2 : material);
	}

	public bool isCircle;

	private Renderer currentRender;
}
