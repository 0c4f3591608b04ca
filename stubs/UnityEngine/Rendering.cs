// Engine stand-in: renderers, materials, meshes, textures and the drawing helpers. Nothing is drawn; each
// keeps what is set on it. As in Unity, a renderer's materials are copied for it on the first read of
// materials (its shared ones stay untouched), and Mesh.CombineMeshes joins the meshes' vertices and
// triangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_LightmapIndex = -1;
        [SerializeField] private Vector4 m_LightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        [SerializeField] private int m_SortingOrder;
        private bool m_Instanced;

        /// <summary>
        /// This stub's bounds are a zero-size box at the transform's position; Unity's enclose the
        /// rendered geometry in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int lightmapIndex { get { return m_LightmapIndex; } set { m_LightmapIndex = value; } }
        public Vector4 lightmapScaleOffset { get { return m_LightmapScaleOffset; } set { m_LightmapScaleOffset = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } }

        public Material material { set { sharedMaterial = value; m_Instanced = true; } }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Materials = m_Materials.Select(m => m != null ? new Material(m) : m).ToArray();
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Transform[] m_Bones = new Transform[0];
        [SerializeField] private Transform m_RootBone;
        [SerializeField] private Mesh m_Mesh;

        public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = (Transform[])value.Clone(); } }
        public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            // An index past the end grows the array in this stub; in Unity the index must be below
            // positionCount, which only positionCount changes.
            if (index >= m_Positions.Length) Array.Resize(ref m_Positions, index + 1);
            m_Positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// This stub's Clear does nothing, since it keeps no trail points; Unity's Clear removes
        /// every point of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (var pair in source.m_Offsets) m_Offsets[pair.Key] = pair.Value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_Offsets[name] = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
        public int subMeshCount { get { return m_SubMeshes.Count; } }

        public int[] triangles
        {
            get { return m_SubMeshes.SelectMany(t => t).ToArray(); }
            set { m_SubMeshes = new List<int[]> { (int[])value.Clone() }; }
        }

        // Each instance's submesh becomes one submesh here, or all one when merged; the vertices stay in
        // their own mesh's space (the instances carry no matrix here).
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var vertices = new List<Vector3>();
            var uv = new List<Vector2>();
            var subMeshes = new List<int[]>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int start = vertices.Count;
                vertices.AddRange(ci.mesh.m_Vertices);
                uv.AddRange(ci.mesh.m_UV);
                uv.AddRange(new Vector2[vertices.Count - uv.Count]);
                subMeshes.Add(ci.mesh.m_SubMeshes[ci.subMeshIndex].Select(i => i + start).ToArray());
            }
            m_Vertices = vertices.ToArray();
            m_UV = uv.ToArray();
            m_SubMeshes = mergeSubMeshes || subMeshes.Count == 0 ? new List<int[]> { subMeshes.SelectMany(t => t).ToArray() } : subMeshes;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
        public Vector4 border { get; internal set; }
        public Rect rect { get; internal set; }
        public Texture2D texture { get; internal set; }
    }

    public sealed class Font : Object
    {
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine
{
    // The manifest of a set of asset bundles; no bundle is read here, so it carries nothing.
    public class AssetBundleManifest : Object
    {
    }
}
