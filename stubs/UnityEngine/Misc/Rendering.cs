// Stand-in for UnityEngine (rendering): renderers, meshes, materials, textures, sprites and lights keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private List<Material> m_Instances;   // copies this renderer made through material(s)
        private MaterialPropertyBlock m_Block;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }

        // Reading material(s) gives this renderer its own copies of the shared materials, made once.
        public Material[] materials
        {
            get
            {
                if (m_Instances == null) m_Instances = new List<Material>();
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null && !m_Instances.Contains(m_Materials[i]))
                    {
                        m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                        m_Instances.Add(m_Materials[i]);
                    }
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        public Material material { get { return m_Materials.Length > 0 ? materials[0] : null; } set { sharedMaterial = value; } }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = new MaterialPropertyBlock(); m_Block.CopyFrom(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); if (m_Block != null) dest.CopyFrom(m_Block); }

        internal virtual Mesh BoundsMesh { get { return null; } }

        // World-space box around the mesh bounds, or a point at the position without a mesh.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds, world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 p = local.min;
                    if ((i & 1) != 0) p.x = local.max.x;
                    if ((i & 2) != 0) p.y = local.max.y;
                    if ((i & 4) != 0) p.z = local.max.z;
                    world.Encapsulate(transform.TransformPoint(p));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh { get { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        internal override Mesh BoundsMesh { get { return m_Mesh; } }
        [SerializeField] private List<float> m_BlendShapeWeights = new List<float>();
        public float GetBlendShapeWeight(int index) { return index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f; }
        public void SetBlendShapeWeight(int index, float value)
        {
            while (m_BlendShapeWeights.Count <= index) m_BlendShapeWeights.Add(0f);
            m_BlendShapeWeights[index] = value;
        }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;
        public float time { get { return m_Time; } set { m_Time = value; } }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            var b = m_Vertices.Length > 0 ? new Bounds(m_Vertices[0], Vector3.zero) : new Bounds();
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        /// <summary>
        /// A new material starts with no properties in this stub, so GetFloat gives 0 and GetColor
        /// gives a zero color, unlike Unity, where a new material takes the shader's default
        /// property values.
        /// </summary>
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : default(Color); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : default(Color); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void Clear() { m_Colors.Clear(); m_Floats.Clear(); }

        internal void CopyFrom(MaterialPropertyBlock o)
        {
            foreach (var kv in o.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in o.m_Floats) m_Floats[kv.Key] = kv.Value;
        }
    }

    public class Texture : Object { }
    public class RenderTexture : Texture { }
    /// <summary>
    /// The width and height are ignored and no pixels are kept in this stub, unlike Unity, which
    /// creates a texture of that size.
    /// </summary>
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }

    public sealed class MovieTexture : Texture
    {
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true from the first Play on, whether or not loop is set, unlike Unity,
        /// where a movie that does not loop stops playing at its end.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored and not kept in this stub, unlike Unity, whose sprite
        /// stores it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }
}
