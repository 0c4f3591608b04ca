/*
 * Serves circle and rectangle shadow materials by style name from a configured list. It caches the
 * last style found so repeated requests skip the search.
 */
using System;
using UnityEngine;

public class ShadowMaterialManager : MonoBehaviour
{
	public static ShadowMaterialManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.FindObjectOfType<ShadowMaterialManager>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDisable()
	{
		// Clearing on disable makes the next Instance access search the scene again.
		instance = null;
	}

	public void GetMaterial(string style, ref Material circleMaterial, ref Material rectangleMaterial)
	{
		// Before any match the cached style is null, so a null style returns null materials.
		if (style == currentCacheStyle)
		{
			circleMaterial = cachedCircleMaterial;
			rectangleMaterial = cachedRectangleMaterial;
			return;
		}
		// The first matching config wins; with no match the refs and the cache are left unchanged.
		foreach (ShadowMaterialManager.ShadowConfig shadowConfig in shadowConfigs)
		{
			if (!(style != shadowConfig.style))
			{
				currentCacheStyle = style;
				cachedCircleMaterial = shadowConfig.circleMaterial;
				cachedRectangleMaterial = shadowConfig.rectangleMaterial;
				circleMaterial = shadowConfig.circleMaterial;
				rectangleMaterial = shadowConfig.rectangleMaterial;
				break;
			}
		}
	}

	private static ShadowMaterialManager instance;

	public ShadowMaterialManager.ShadowConfig[] shadowConfigs;

	private string currentCacheStyle;

	private Material cachedCircleMaterial;

	private Material cachedRectangleMaterial;
	[Serializable]
	public class ShadowConfig
	{
		public string style;

		public Material circleMaterial;

		public Material rectangleMaterial;
	}
}
