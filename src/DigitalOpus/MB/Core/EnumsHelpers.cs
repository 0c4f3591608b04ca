/*
 * Shared option enums, a progress callback and a texture-blending contract for baking meshes and
 * texture atlases. MB_OutputOptions and MB2_OutputOptions overlap but number their options
 * differently. bakeIntoPrefab is 0 in the first and 2 in the second, so a cast through int turns
 * it into bakeIntoSceneObject. TextureBlender implementers answer per-shader questions about
 * tinting, per-pixel blending and non-texture properties.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core{
	public enum MB_RenderType{ meshRenderer, skinnedMeshRenderer }
	public enum MB_OutputOptions{ bakeIntoPrefab=0, bakeMeshsInPlace=1, bakeTextureAtlasesOnly=2, bakeIntoSceneObject=3 }
	public enum MB_ObjsToCombineTypes{ prefabOnly, sceneObjOnly, dontCare }
	public enum MB2_OutputOptions{ bakeIntoSceneObject, bakeMeshAssetsInPlace, bakeIntoPrefab }
	public enum MB2_PackingAlgorithmEnum
	{
		UnitysPackTextures, MeshBakerTexturePacker, MeshBakerTexturePacker_Fast
	}
	public enum MB2_ValidationLevel{ none, quick, robust}
    public enum MB2_LogLevel { none, error, warn, info, debug, trace }

	public delegate void ProgressUpdateDelegate(string msg, float progress);

	public interface TextureBlender{
		bool DoesShaderNameMatch(string shaderName);
		void OnBeforeTintTexture(Material sourceMat, string shaderTexturePropertyName);
		Color OnBlendTexturePixel(string shaderPropertyName, Color pixelColor);
		bool NonTexturePropertiesAreEqual(Material a, Material b);
		void SetNonTexturePropertyValuesOnResultMaterial(Material resultMaterial);
		Color GetColorIfNoTexture(Material m, ShaderTextureProperty texPropertyName);
	}
}//end namespace
