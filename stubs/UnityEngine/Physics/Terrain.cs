// Stand-in for UnityEngine (physics): Terrain and TerrainData — heights, alphamaps and tree instances
// as real arrays, sampled the way the engine's terrain is.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TreeInstance
    {
        public Vector3 position;      // 0..1 across the terrain; y 0..1 of its height
        public float widthScale;
        public float heightScale;
        public float rotation;        // radians
        public int prototypeIndex;
    }

    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
    }

    public sealed class TerrainLayer : Object { }

    public sealed class TerrainData : Object
    {
        int m_Resolution = 33, m_AlphaResolution = 16;
        Vector3 m_Size = new Vector3(1000f, 600f, 1000f);
        float[,] m_Heights = new float[33, 33];
        float[,,] m_Alphamaps = new float[16, 16, 0];
        TerrainLayer[] m_Layers = new TerrainLayer[0];
        TreeInstance[] m_Trees = new TreeInstance[0];
        TreePrototype[] m_TreePrototypes = new TreePrototype[0];

        public int heightmapResolution
        {
            get => m_Resolution;
            // Unity also snaps the resolution to one of 33, 65, 129 and so on up to 4097 (a power
            // of two plus one), but this stub only clamps, so 100 stays 100. In both cases the old
            // heights are dropped for a zeroed array.
            set { m_Resolution = Mathf.Clamp(value, 33, 4097); m_Heights = new float[m_Resolution, m_Resolution]; }
        }
        public int heightmapWidth => m_Resolution;
        public int heightmapHeight => m_Resolution;
        public Vector3 size { get => m_Size; set => m_Size = value; }

        // Heights are 0..1 of size.y, indexed [z, x] as the engine's arrays are.
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            Check(xBase, yBase, width, height, m_Resolution, m_Resolution, "height");
            var a = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) a[y, x] = m_Heights[yBase + y, xBase + x];
            return a;
        }
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int h = heights.GetLength(0), w = heights.GetLength(1);
            Check(xBase, yBase, w, h, m_Resolution, m_Resolution, "height");
            for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }
        static void Check(int x, int y, int w, int h, int width, int height, string what)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException("Trying to access out-of-bounds terrain " + what + " information.");
        }

        // Height in world units at normalized coordinates, between the four samples around it.
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (m_Resolution - 1), fy = Mathf.Clamp01(y) * (m_Resolution - 1);
            int x0 = Mathf.Min((int)fx, m_Resolution - 2), y0 = Mathf.Min((int)fy, m_Resolution - 2);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.LerpUnclamped(m_Heights[y0, x0], m_Heights[y0, x0 + 1], tx);
            float b = Mathf.LerpUnclamped(m_Heights[y0 + 1, x0], m_Heights[y0 + 1, x0 + 1], tx);
            return Mathf.LerpUnclamped(a, b, ty) * m_Size.y;
        }
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float dx = 1f / (m_Resolution - 1), dy = dx;
            float sx = (GetInterpolatedHeight(x + dx, y) - GetInterpolatedHeight(x - dx, y)) / (2f * dx * m_Size.x);
            float sz = (GetInterpolatedHeight(x, y + dy) - GetInterpolatedHeight(x, y - dy)) / (2f * dy * m_Size.z);
            return new Vector3(-sx, 1f, -sz).normalized;
        }

        public int alphamapResolution
        {
            get => m_AlphaResolution;
            set { m_AlphaResolution = Mathf.Clamp(value, 16, 2048); ResetAlphamaps(); }
        }
        public int alphamapWidth => m_AlphaResolution;
        public int alphamapHeight => m_AlphaResolution;
        public int alphamapLayers => m_Layers.Length;
        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])m_Layers.Clone();
            set { m_Layers = (TerrainLayer[])value.Clone(); ResetAlphamaps(); }
        }
        // The first layer covers everything, as on a new terrain.
        void ResetAlphamaps()
        {
            m_Alphamaps = new float[m_AlphaResolution, m_AlphaResolution, m_Layers.Length];
            if (m_Layers.Length > 0)
                for (int y = 0; y < m_AlphaResolution; y++) for (int x = 0; x < m_AlphaResolution; x++) m_Alphamaps[y, x, 0] = 1f;
        }
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            Check(x, y, width, height, m_AlphaResolution, m_AlphaResolution, "alphamap");
            int layers = m_Layers.Length;
            var a = new float[height, width, layers];
            for (int j = 0; j < height; j++) for (int i = 0; i < width; i++) for (int l = 0; l < layers; l++) a[j, i, l] = m_Alphamaps[y + j, x + i, l];
            return a;
        }
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int h = map.GetLength(0), w = map.GetLength(1);
            Check(x, y, w, h, m_AlphaResolution, m_AlphaResolution, "alphamap");
            if (map.GetLength(2) != m_Layers.Length) throw new ArgumentException("X or Y base out of bounds. Setting up to " + map.GetLength(2) + " layers");
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) for (int l = 0; l < m_Layers.Length; l++) m_Alphamaps[y + j, x + i, l] = map[j, i, l];
        }

        public TreeInstance[] treeInstances
        {
            get => (TreeInstance[])m_Trees.Clone();
            set => m_Trees = (TreeInstance[])value.Clone();
        }
        public int treeInstanceCount => m_Trees.Length;
        public TreeInstance GetTreeInstance(int index) => m_Trees[index];
        public void SetTreeInstance(int index, TreeInstance instance) { m_Trees[index] = instance; }
        public TreePrototype[] treePrototypes
        {
            get => (TreePrototype[])m_TreePrototypes.Clone();
            set => m_TreePrototypes = (TreePrototype[])value.Clone();
        }
    }

    public sealed class Terrain : Behaviour
    {
        static readonly List<Terrain> s_All = new List<Terrain>();
        public Terrain() { s_All.Add(this); }

        [SerializeField] TerrainData m_TerrainData;
        public TerrainData terrainData { get => m_TerrainData; set => m_TerrainData = value; }

        // The engine's active terrain: the last loaded one still active and enabled.
        public static Terrain activeTerrain
        {
            get
            {
                s_All.RemoveAll(t => t.m_Destroyed);
                for (int i = s_All.Count - 1; i >= 0; i--)
                {
                    var t = s_All[i];
                    if (t.enabled && t.gameObject.IsLive && t.gameObject.activeInHierarchy) return t;
                }
                return null;
            }
        }

        public Vector3 GetPosition() => transform.position;
        // Height of the surface above the terrain's own position at the world point's x and z.
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 p = worldPosition - transform.position, size = m_TerrainData.size;
            return m_TerrainData.GetInterpolatedHeight(p.x / size.x, p.z / size.z);
        }
    }
}
