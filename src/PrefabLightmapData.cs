/*
 * Reattaches a prefab's baked lightmaps at runtime by merging its lightmap textures into the
 * global LightmapSettings list. Each stored renderer is then pointed at its merged index with its
 * stored scale and offset. InitPrefabLightmapData defers to AmbientManager while that manager
 * reports the data locked; otherwise it applies at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabLightmapData : MonoBehaviour
{
	public void InitPrefabLightmapData()
	{
		if (AmbientManager.Instance && AmbientManager.Instance.LightMapDataLocked)
		{
			AmbientManager.Instance.PendingPrefabLightMapData(this);
		}
		else
		{
			ApplyRendererInfo();
		}
	}

	public void ApplyRendererInfo()
	{
		// With no renderers nothing is merged, even if local lightmaps exist.
		if (this.rendererInfos.Length == 0)
		{
			return;
		}
		LightmapData[] globalLightmaps = LightmapSettings.lightmaps;
		List<LightmapData> mergedLightmaps = null;
		Dictionary<int, int> lightmapIndexMapping = new Dictionary<int, int>();
		// Example: global [G0, G1] and local [G1, X] map local 0 to 1 and local 1 to 2, and the
		// global list becomes [G0, G1, X].
		for (int i = 0; i < this.localLightmaps.Length; i++)
		{
			LightmapData localLightmapData;
			Texture2D localLightMap = this.localLightmaps[i];
			int globalIndex = Array.FindIndex<LightmapData>(globalLightmaps, (LightmapData x) => x.lightmapColor == localLightMap);
			if (globalIndex == -1)
			{
				localLightmapData = new LightmapData
				{
					lightmapColor = localLightMap
				};
				// The global array is copied only when the first missing texture appears, so
				// lightmaps are reassigned only if something was added.
				if (mergedLightmaps == null)
				{
					mergedLightmaps = new List<LightmapData>();
					mergedLightmaps.AddRange(globalLightmaps);
				}
				mergedLightmaps.Add(localLightmapData);
				lightmapIndexMapping.Add(i, mergedLightmaps.Count - 1);
			}
			else
			{
				lightmapIndexMapping.Add(i, globalIndex);
			}
		}
		if (mergedLightmaps != null)
		{
			LightmapSettings.lightmaps = mergedLightmaps.ToArray();
		}
		for (int j = 0; j < this.rendererInfos.Length; j++)
		{
			PrefabLightmapData.RendererInfo rendererInfo = this.rendererInfos[j];
			if (rendererInfo.lightmapIndex == 65534)
			{
				rendererInfo.renderer.lightmapIndex = rendererInfo.lightmapIndex;
			}
			else
			{
				// A stored index outside 0 to localLightmaps.Length-1 throws KeyNotFoundException
				// here.
				int lightmapIndex = lightmapIndexMapping[rendererInfo.lightmapIndex];
				rendererInfo.renderer.lightmapIndex = lightmapIndex;
			}
			rendererInfo.renderer.lightmapScaleOffset = rendererInfo.lightmapOffsetScale;
		}
	}

	[SerializeField]
	private PrefabLightmapData.RendererInfo[] rendererInfos;

	[SerializeField]
	private Texture2D[] localLightmaps;

	[SerializeField]
	private UnityEngine.Object lightmapSnapshot;
	[Serializable]
	private struct RendererInfo
	{
		public Renderer renderer;

		public int lightmapIndex;

		public Vector4 lightmapOffsetScale;
	}
}
