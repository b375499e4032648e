/*
 * Spawns units in two layers. UnitSpawnerBase asks each spawn blocker first and returns null if
 * any one refuses; otherwise it lets the subclass create the object and passes that object to
 * every spawn extension. UnitSpawner creates its prefab at an anchor point in its own local space,
 * with its rotation, and stamps the spawner's team on the new unit.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class UnitSpawnerBase : MonoBehaviour, IUnitSpawner
{
    [ComponentReferenceList]
    ISpawnBlocker[] SpawnBlockers;

    [ComponentReferenceList]
    ISpawnExtension[] SpawnExtensions;

    public GameObject SpawnUnit()
    {
        foreach (var bl in SpawnBlockers)
        {
            if (!bl.CanSpawn())
                return null;
        }
        
        GameObject ret = DoSpawnUnit();

        foreach (var ex in SpawnExtensions)
        {
            ex.OnNewSpawn(ret);
        }

        return ret;
    }

    protected abstract GameObject DoSpawnUnit();
    public abstract GameObject SpawnPrefab { get; }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}

public class UnitSpawner : UnitSpawnerBase
{
    /// <summary>
    /// FormerlySerializedAs lets values saved under the name UnitPrefab load into this field.
    /// </summary>
    [FormerlySerializedAs("UnitPrefab")]
    public GameObject _SpawnPrefab;
    public GameTeam Team;
    public Vector3 SpawnAnchor;

    public override GameObject SpawnPrefab
    {
        get
        {
            return _SpawnPrefab;
        }
    }

    public Vector3 SpawnPosition
    {
        get
        {
            // The anchor is in local space, so it moves and rotates with the spawner.
            return gameObject.transform.TransformPoint(SpawnAnchor);
        }
    }

    public Vector3 SpawnDirection
    {
        get
        {
            return transform.forward;
        }
    }

    void OnDrawGizmosSelected()
    {
        DebugExtension.DrawCylinder(SpawnPosition, SpawnPosition + new Vector3(0, 3.0f, 0), 1.5f);
    }

    protected override GameObject DoSpawnUnit()
    {
        var ret = Instantiate(SpawnPrefab, SpawnPosition, transform.rotation) as GameObject;

        var ident = ret.GetComponent<IdentTeamAssignment>();
        if (ident == null)
        {
            // Adds the team component when the prefab lacks one, so every spawned unit carries the
            // spawner's team.
            ident = ret.AddComponent<IdentTeamAssignment>();
        }

        ident.Team = Team;

        return ret;
    }
}
