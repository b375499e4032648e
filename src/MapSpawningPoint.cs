/*
 * Spawns one batch of units from a SpawnMap onto the active terrain. GetNewSpawns resolves each
 * entry to a prefab through SpawnableUnitRegistry, places it with GetSpawningPosition and
 * GetSpawningRotation, instantiates it, runs every IMapSpawnExtension with the entry, and then
 * gives it Team; SpawningPointBase later runs its own spawn extensions on the returned objects.
 * Land mines follow the terrain's surface normal, while other units keep this point's rotation and
 * rest on the highest ground under their footprint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSpawningPoint : SpawningPointBase
{
    public GameTeam Team;
    public SpawnMap Map;
    public float WidthSeparation = 5.0f;
    public float DepthSeparation = 5.0f;
    public float Height = 0.1f;

    [ComponentReferenceList]
    private IMapSpawnExtension[] MapSpawnExtensions;

    #region GetSpawnPosition

    private Boolean UseRotation(SpawnMap.Entry entry)
    {
        return (entry.UnitIdent.UnitType == UnitType.LandMine
            || entry.UnitIdent.UnitType == UnitType.HeavyLandMine
            );
    }

    private Quaternion GetSpawningRotation(SpawnMap.Entry entry, GameObject prefab)
    {
        Vector3 posWorld = GetSpawningPosition(entry, prefab);
        TerrainData terrainData = Terrain.activeTerrain.terrainData;
        TerrainController terrainController = Terrain.activeTerrain.GetComponent<TerrainController>();

        if (this.UseRotation(entry))
        {
            Vector3 terrainCoord = terrainController.WorldToTerrainPosition(posWorld);
            Vector3 normal = terrainData.GetInterpolatedNormal(terrainCoord.x, terrainCoord.z);
            
            // LookRotation points the local z axis along the surface normal, and the 90 degree
            // turn about x applied first maps local up onto that z axis, so the mine's up follows
            // the slope.
            return Quaternion.LookRotation(normal, -transform.forward) * Quaternion.Euler(90, 0, 0);
        } else {
            /* Simple / not-mine unit spawn */
            return transform.rotation;
        }
    }

    private Vector3 GetSpawningPosition(SpawnMap.Entry entry, GameObject prefab)
    {
        // Map cells are centred on this point and scaled by the separations, ignoring this
        // transform's rotation and scale: with Map.Width 50, entry.X 30 and WidthSeparation 5, x
        // lies 5 * (30 - 25) = 25 units along world x from it.
        Vector3 posWorld = new Vector3(
            WidthSeparation * (entry.X - Map.Width / 2.0f), 
            0.0f, 
            DepthSeparation * (entry.Z - Map.Height / 2.0f)
        ) + transform.position;

        // Position is on ground. Get correct Y.
        float yWorld = Terrain.activeTerrain.SampleHeight(posWorld) + Terrain.activeTerrain.transform.position.y;
        
        // SampleHeight is relative to the terrain, which is why the terrain's y is added.
        // Non-mines take the maximum over footprint samples one cell apart: entry.Width 2 samples
        // x = -1, 0, 1 and Width 3 samples -1.5, -0.5, 0.5, 1.5, each paired with every z offset.
        if (this.UseRotation(entry))
        {
            /* Normal-oriented object like mine */
            yWorld = Terrain.activeTerrain.SampleHeight(posWorld) + Terrain.activeTerrain.transform.position.y;
        } else
        {
            /* Compute a simple best-fit height for the rectangle */
            for (float x = -entry.Width / 2; x <= entry.Width / 2 + 0.5f; x++) {
                for (float z = -entry.Height / 2; z <= entry.Height / 2 + 0.5f; z++)
                {
                    float yWorldChunk = Terrain.activeTerrain.SampleHeight(
                        posWorld + new Vector3(x * WidthSeparation, 0, z * DepthSeparation)
                    ) + Terrain.activeTerrain.transform.position.y;
                    
                    yWorld = Mathf.Max(yWorld, yWorldChunk);
                }
            }
        }

        Rigidbody rigidbody = prefab.GetComponent<Rigidbody>();
        // Only non-kinematic bodies are lifted by Height, so physics-driven prefabs start above
        // the sampled ground.
        if (rigidbody != null && !rigidbody.isKinematic)
        {
            yWorld += Height;
        }

        posWorld.y = yWorld;

        return posWorld;
    }
    #endregion

    public Boolean AlreadySpawned;

    #region GenerateSpawns

    protected override IEnumerable<GameObject> GetNewSpawns()
    {
        if (AlreadySpawned)
            return new List<GameObject>();

        AlreadySpawned = true;

        SpawnableUnitRegistry registry = SpawnableUnitRegistry.Instance;

        List<GameObject> newObjects = new List<GameObject>();

        foreach (SpawnMap.Entry entry in Map.Units)
        {
            SpawnableUnit spawnable = registry.FindSpawnable(entry.UnitIdent);
            GameObject prefab = registry.GetSpawnablePrefab(spawnable);
            Vector3 posWorld = GetSpawningPosition(entry, prefab);
            Quaternion rotWorld = GetSpawningRotation(entry, prefab);

            GameObject newObject = (GameObject)GameObject.Instantiate(prefab, posWorld, rotWorld);

            newObjects.Add(newObject);

            // Extensions see each instance before its team is assigned below.
            foreach (IMapSpawnExtension mapSpawnExtension in this.MapSpawnExtensions)
                mapSpawnExtension.OnNewSpawn(newObject, entry);

            IdentTeamAssignment teamAssignment = newObject.GetComponent<IdentTeamAssignment>();
            if (teamAssignment == null)
                teamAssignment = newObject.AddComponent<IdentTeamAssignment>();
            teamAssignment.Team = Team;
        }

        return newObjects;
    }
    #endregion

    void StartMap()
    {
    }

    /// <summary>
    /// StartMap runs before the base class's first spawn pass.
    /// </summary>
    protected override void StartSpawning()
    {
        StartMap();
        base.StartSpawning();
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
