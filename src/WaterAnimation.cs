/*
 * Scrolls the _MainTex offset of one of this renderer's materials by velocity units per second.
 */
using UnityEngine;

public class WaterAnimation : MonoBehaviour {

	public int materialIndex = 0;
	public Vector2 velocity;
	Vector2 offset;
	Material material;

	void Awake()
	{
		Renderer r = GetComponent<Renderer> ();
		// Renderer.materials returns instanced copies, so only this renderer's material scrolls.
		material = r.materials [materialIndex];
	}
	// Update is called once per frame
	void Update ()
    {
        if (material != null)
        {
		    offset += (velocity * Time.deltaTime);

		    material.SetTextureOffset ("_MainTex", offset);
        }
	}
}
