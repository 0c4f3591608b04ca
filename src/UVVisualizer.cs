/*
 * Builds a flat mesh whose vertices are the source mesh's first UV set multiplied by scale. It
 * keeps the source triangles and assigns the result to this object's MeshFilter. It is run from
 * the component's context menu.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class UVVisualizer : MonoBehaviour
{
    public Mesh mesh;
    public float scale = 10;
    
    [ContextMenu("Generate UV Mesh")]
    void Generate()
    {
        var mesh = GenerateMeshFromUV(this.mesh);
        
        var filter = GetComponent<MeshFilter>();
        filter.mesh = mesh;
    }
    
     Mesh GenerateMeshFromUV(Mesh mesh)
     {
        List<Vector3> uvs = new List<Vector3>();
        foreach (var uv in mesh.uv)
        {
            // A UV of (0.5, 0.2) with scale 10 becomes the vertex (5, 2, 0).
            var uv2 = (Vector3)(uv * scale);
            uvs.Add(uv2);
        }
        
        var mesh2 = new Mesh{
            vertices = uvs.ToArray(),
            triangles = mesh.triangles
        };
        
        return mesh2;
     }
}
