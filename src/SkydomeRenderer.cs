/*
 * Draws a skydome mesh for this camera alone, before each cull, at an offset in the camera's local
 * space so the dome travels with it. It also runs in the editor and switches itself off if the
 * mesh or material is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class SkydomeRenderer : MonoBehaviour
{
	private void OnEnable()
	{
		this.camera = base.GetComponent<Camera>();
		bool isMissingAsset = false;
		if (this.skydomeMesh == null)
		{
			Debug.LogWarning("No mesh", this);
			isMissingAsset = true;
		}
		if (this.skydomeMaterial == null)
		{
			Debug.LogWarning("No material", this);
			isMissingAsset = true;
		}
		if (isMissingAsset)
		{
			base.enabled = false;
		}
	}

	private void OnPreCull()
	{
		Vector3 position = base.transform.TransformPoint(this.offset);
		Matrix4x4 matrix = Matrix4x4.TRS(position, this.rotation, Vector3.one * this.scale);
		// The dome neither casts nor receives shadows and uses submesh 0.
		Graphics.DrawMesh(this.skydomeMesh, matrix, this.skydomeMaterial, SkydomeRenderer.LayerIndex(this.layer), this.camera, 0, null, false, false);
	}

	private static int LayerIndex(int mask)
	{
		uint bits = (uint)mask;
		int index = 0;
		// Returns the position of the lowest set bit: mask 12 (binary 1100) shifts twice and gives
		// 2, and a zero mask gives 0.
		while (bits > 1u && (bits & 1u) == 0u)
		{
			bits >>= 1;
			index++;
		}
		return index;
	}

	public Mesh skydomeMesh;

	public Material skydomeMaterial;

	public Vector3 offset;

	public float scale = 1f;

	[Rotation]
	public Quaternion rotation;

	public LayerMask layer;

	private Camera camera;
}
