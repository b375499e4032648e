/*
 * Swaps painted terrain trees for real prefab instances near impacts and around a preset area,
 * hiding each painted tree by zeroing its scale. A grid of cells maps normalized terrain positions
 * to tree indices, so lookups only visit cells under the search square. Every hide marks the
 * terrain dirty, and a throttled height-map write runs in Update or FixedUpdate depending on game
 * speed. Awake backs up the tree array for OnDestroy to restore, indexes the trees, then runs the
 * pre-add step, which compacts the array and rebuilds the index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class TerrainTreeController : MonoBehaviour
{
    [ComponentReference]
    private Terrain Terrain;
    private float TreeRadius = 3.5f;
    /// <summary>
    /// Cells per axis; the grid holds Resolution + 1 cells each way, so a normalized coordinate of
    /// exactly 1 maps to the last cell.
    /// </summary>
    private int TreeIndexResolution = 250;
    private bool HeightMapDirty;
    private List<int>[,] TreeIndexByCoords;
    /// <summary>
    /// Snapshot taken after hidden trees were made visible again, written back in OnDestroy so tree
    /// changes made during play are undone.
    /// </summary>
    private TreeInstance[] OldTreeInstances;
    private float LastHeightMapUpdate;
    private float HeightMapUpdateFrequency = 0.5f;

    public bool UsePreAdd = true;
    public Vector3 PreAddCenter = new Vector3(500f, 0f, 500f);
    public float PreAddRadius = 300f;
    public float MaxAddRadius = 300f;

    private bool UseFixedUpdate {
        get {
            return GameSpeedManager.Instance.SuperSpeed;
        }
    }

    private List<GameObject> AddRealTrees(Vector3 position)
    {
        List<int> treeIndices = GetTreeIndicesByCoords(position, TreeRadius);
        List<GameObject> ret = new List<GameObject>();
        foreach (int index in treeIndices)
        {
            GameObject go = AddRealTree(index);
            ret.Add(go);
            RemoveTreeAtIndex(index);
        }
        return ret;
    }

    public void OnTerrainCollision(GameObject g, Vector3 position)
    {
        AddRealTrees(position);
    }

    void OnCollisionEnter(Collision collision) { }

    private GameObject AddRealTree(int treeIndex)
    {
        Terrain t = Terrain;
        TreeInstance tree = t.terrainData.GetTreeInstance(treeIndex);
        Vector3 pos = TreeCoordsToWorldCoords(tree.position);
        // Converts the tree's rotation from radians to degrees and negates it. Example: 1.0 rad
        // gives about -57.3°, which then snaps to -60°.
        float yRotation = -tree.rotation * 360f / (Mathf.PI * 2);
        yRotation = Mathf.Round(yRotation / 60f) * 60f; //hexidecimal rotation
        Quaternion rot = Quaternion.AngleAxis(yRotation, Vector3.up);
        GameObject prefab = t.terrainData.treePrototypes[tree.prototypeIndex].prefab;
        GameObject ret = AssetManager.Instance.InstantiateAsset(prefab, pos, rot);
        ret.transform.localScale = new Vector3(tree.widthScale, tree.heightScale, tree.widthScale);
        return ret;
    }

    private void TouchHeightMap()
    {
        HeightMapDirty = true;
    }

    private void RemoveTreeAtIndex(int index)
    {
        Terrain t = Terrain;
        TreeInstance tree = t.terrainData.GetTreeInstance(index);
        tree.heightScale = 0f;
        tree.widthScale = 0f;
        t.terrainData.SetTreeInstance(index, tree);
        // Uses the same rounding and clamping as StartTreeIndex, so the index is removed from the
        // cell it was filed in. Example: normalized x 0.5 gives cell 125.
        int xIndex = Mathf.RoundToInt(tree.position.x * TreeIndexResolution);
        xIndex = Mathf.Max(0, Mathf.Min(TreeIndexResolution, xIndex));
        int zIndex = Mathf.RoundToInt(tree.position.z * TreeIndexResolution);
        zIndex = Mathf.Max(0, Mathf.Min(TreeIndexResolution, zIndex));
        if (TreeIndexByCoords[xIndex, zIndex] != null)
            TreeIndexByCoords[xIndex, zIndex].Remove(index);
        // Zero scale alone does not make the terrain show the change here; the flag lets
        // UpdateHeightMap follow it up.
        TouchHeightMap();
    }

    private Vector3 TreeCoordsToWorldCoords(Vector3 coords)
    {
        TerrainData td = Terrain.terrainData;
        Vector3 ts = td.size;
        Vector3 tp = gameObject.transform.position;
        // Tree positions are normalized 0 to 1 across the terrain. Example: size 1000 on x,
        // coordinate 0.5 and terrain at x 200 give world x 700.
        return Vector3.Scale(ts, coords) + tp;
    }

    private Vector3 WorldCoordsToTreeCoords(Vector3 coords)
    {
        TerrainData td = Terrain.terrainData;
        Vector3 ts = td.size;
        Vector3 tp = gameObject.transform.position;
        return Vector3.Scale(new Vector3(1f / ts.x, 1f / ts.y, 1f / ts.z), coords - tp);
    }

    //Gets distance from position in XZ plane
    private float GetTreeDistance(Vector3 position, TreeInstance treeInstance)
    {
        Vector3 treePosition = TreeCoordsToWorldCoords(treeInstance.position);
        position.y = 0f;
        treePosition.y = 0f;
        return Vector3.Distance(position, treePosition);
    }

    //get trees from list, remove invisible ones
    private List<int> GetTreeIndicesByCoords(Vector3 position, float radius)
    {
        // Turns the square around the position into a range of grid cells. Floor and ceiling widen
        // the range so that trees rounded into edge cells are still visited.
        Vector3 coordsMin = WorldCoordsToTreeCoords(new Vector3(position.x - radius, 0f, position.z - radius));
        Vector3 coordsMax = WorldCoordsToTreeCoords(new Vector3(position.x + radius, 0f, position.z + radius));
        int xMin = Mathf.FloorToInt(coordsMin.x * TreeIndexResolution);
        xMin = Mathf.Max(0, xMin);
        int zMin = Mathf.FloorToInt(coordsMin.z * TreeIndexResolution);
        zMin = Mathf.Max(0, zMin);
        int xMax = Mathf.CeilToInt(coordsMax.x * TreeIndexResolution);
        xMax = Mathf.Min(TreeIndexResolution, xMax);
        int zMax = Mathf.CeilToInt(coordsMax.z * TreeIndexResolution);
        zMax = Mathf.Min(TreeIndexResolution, zMax);
        List<int> ret = new List<int>();
        Terrain t = Terrain;
        for (int x = xMin; x <= xMax; x++)
        {
            for (int z = zMin; z <= zMax; z++)
            {
                if (TreeIndexByCoords[x, z] == null)
                    continue;
                foreach (int index in TreeIndexByCoords[x, z])
                {
                    TreeInstance tree = t.terrainData.GetTreeInstance(index);
                    float distance = GetTreeDistance(position, tree);
                    // Keeps only trees inside the circle on the XZ plane that are still visible,
                    // so trees already replaced are not spawned twice.
                    if (distance < radius && tree.heightScale > 0.01f)
                        ret.Add(index);
                }
            }
        }
        return ret;
    }


    private void StartTreeIndex()
    {
        // Cells stay null until a tree lands in them; readers check for null before use.
        TreeIndexByCoords = new List<int>[TreeIndexResolution + 1, TreeIndexResolution + 1];
        Terrain t = Terrain;
        for (int i = 0; i < t.terrainData.treeInstanceCount; i++)
        {
            TreeInstance instance = t.terrainData.GetTreeInstance(i);
            // Trees that are already hidden are left out of the index.
            if (instance.heightScale < 0.01f || instance.widthScale < 0.01f)
                continue;
            int xIndex = Mathf.RoundToInt(instance.position.x * TreeIndexResolution);
            xIndex = Mathf.Max(0, Mathf.Min(TreeIndexResolution, xIndex));
            int zIndex = Mathf.RoundToInt(instance.position.z * TreeIndexResolution);
            zIndex = Mathf.Max(0, Mathf.Min(TreeIndexResolution, zIndex));
            if (TreeIndexByCoords[xIndex, zIndex] == null)
                TreeIndexByCoords[xIndex, zIndex] = new List<int>();
            TreeIndexByCoords[xIndex, zIndex].Add(i);
        }
    }

    private void BackupTreeData()
    {
        Terrain t = Terrain;
        for (int i = 0; i < t.terrainData.treeInstanceCount; i++)
        {
            TreeInstance instance = t.terrainData.GetTreeInstance(i);
            if (instance.heightScale < 0.01f || instance.widthScale < 0.01f)
            {
                // Hidden trees are made visible again with a scale between 0.9 and 1.1, so every
                // run starts with a full forest.
                instance.heightScale = 1f * UnityEngine.Random.Range(0.9f, 1.1f);
                instance.widthScale = 1f * UnityEngine.Random.Range(0.9f, 1.1f);
                t.terrainData.SetTreeInstance(i, instance);
            }
        }
        OldTreeInstances = t.terrainData.treeInstances;
        TouchHeightMap();
    }

    private void OnDestroy()
    {
        Terrain t = Terrain;
        t.terrainData.treeInstances = OldTreeInstances;
    }

    private void UpdateHeightMap()
    {
        // Runs at most once per HeightMapUpdateFrequency seconds, however many trees were removed
        // in between.
        if(HeightMapDirty &&
            Time.time - LastHeightMapUpdate > HeightMapUpdateFrequency)
        {
            Terrain t = Terrain;
            // Writes a zero-size height block back; this is the only place that clears
            // HeightMapDirty.
            float[,] heights = t.terrainData.GetHeights(0, 0, 0, 0);
            t.terrainData.SetHeights(0, 0, heights);
            HeightMapDirty = false;
            LastHeightMapUpdate = Time.time;
        }
    }

    void FixedUpdate()
    {
        // Under SuperSpeed the refresh follows the physics step; otherwise it runs once per frame.
        if(UseFixedUpdate)
            UpdateHeightMap();
    }

    void Update()
    {
        if (!UseFixedUpdate)
            UpdateHeightMap();
    }

    void OnDrawGizmosSelected()
    {
        DebugExtension.DrawCircle(PreAddCenter, PreAddRadius);
    }

    public void ReplaceWithRealTrees(Vector3 position, float radius)
    {
        List<int> treeIndices = GetTreeIndicesByCoords(position, radius);
        foreach(int index in treeIndices)
        {
            AddRealTree(index);
            RemoveTreeAtIndex(index);
        }
    }

    private void PreAddTrees()
    {
        if (UsePreAdd)
        {
            // Replaced trees keep their array slots at zero scale until OptimizeTrees drops them.
            // Indices then shift, so the grid must be rebuilt afterwards.
            ReplaceWithRealTrees(PreAddCenter, PreAddRadius);
            OptimizeTrees();
            StartTreeIndex();
        }
    }

    /// <summary>
    /// Compacts the tree array by dropping hidden trees. Run after the pre-add step, this shrinks
    /// the terrain's tree array and changes tree indices, so PreAddTrees rebuilds TreeIndexByCoords
    /// after it.
    /// </summary>
    private void OptimizeTrees()
    {
        // Works on the active terrain rather than the referenced Terrain component.
        UnityEngine.TerrainData terrainData = UnityEngine.Terrain.activeTerrain.terrainData;
        TreeInstance[] oldTreeInstances = terrainData.treeInstances;

        Debug.Log("Initial tree count: " + terrainData.treeInstanceCount);

        // Remove trees that are broken or too small
        int count = terrainData.treeInstanceCount;
        int removeCount = 0;
        int i = 0;
        // Each removed slot takes the last entry and i does not advance, so the moved entry is
        // checked too; tree order is not kept. Example: scales ok, 0, ok2, 0 end as ok, ok2 with
        // removeCount 2.
        while (i < count)
        {
            TreeInstance instance = oldTreeInstances[i];
            if (instance.widthScale < 0.01f || instance.heightScale < 0.01f)
            {
                // Move the last tree to here, replacing the broken
                // tree
                oldTreeInstances[i] = oldTreeInstances[count - 1];
                count--;
                removeCount++;
            }
            else
                i++;
        }

        TreeInstance[] newTreeInstances = new TreeInstance[count];
        Array.Copy(oldTreeInstances, newTreeInstances, count);

        terrainData.treeInstances = newTreeInstances;

        Debug.Log("Optimization removed: " + removeCount + " trees");
        Debug.Log("Final tree count: " + terrainData.treeInstanceCount);
    }

    void Awake()
    {
        ComponentReference.Init(this);
        // Order matters: the backup must come before indexing so restored trees are indexed, and
        // the pre-add step must come last because it rebuilds the index.
        BackupTreeData();
        StartTreeIndex();
        LastHeightMapUpdate = -1f;
        PreAddTrees();
    }

}
