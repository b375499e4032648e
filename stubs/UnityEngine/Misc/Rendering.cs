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
        [NonSerialized] private Mesh m_Instance;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // Reading mesh gives this filter its own copy of the shared mesh, made once.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && m_Mesh != m_Instance) { m_Instance = m_Mesh.Copy(); m_Mesh = m_Instance; }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex normal is the area-weighted sum of the normals of the triangles using it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void MarkDynamic() { }

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals, m_Uv = m_Uv, m_Triangles = m_Triangles, bounds = bounds };
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name) { return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name); }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : default(Color); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public bool isEmpty { get { return m_Colors.Count == 0 && m_Floats.Count == 0; } }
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

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
    }

    public sealed class MovieTexture : Texture
    {
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) }; }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f, m_Range = 10f;
        [SerializeField] private Color m_Color = Color.white;
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
