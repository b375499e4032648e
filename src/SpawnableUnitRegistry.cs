using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The spawnable units of the game, registered once by GameManager and looked up by ident in
/// later scenes. Found by name or created on first use and kept across scene loads.
/// </summary>
public class SpawnableUnitRegistry : MonoBehaviour
{
    private static GameObject _Instance;

    private List<SpawnableUnit> Units = new List<SpawnableUnit>();

    public static GameObject CreateSpawnableUnitRegistry()
    {
        GameObject registry = new GameObject();
        registry.name = "SpawnableUnitRegistry";
        registry.AddComponent<SpawnableUnitRegistry>();
        return registry;
    }

    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("SpawnableUnitRegistry");
                if (_Instance == null)
                {
                    _Instance = CreateSpawnableUnitRegistry();
                }
            }
            return _Instance;
        }
    }

    public static SpawnableUnitRegistry Instance
    {
        get { return InstanceObject.GetComponent<SpawnableUnitRegistry>(); }
    }

    public void RegisterSpawnable(SpawnableUnit unit)
    {
        if (!Units.Contains(unit))
            Units.Add(unit);
    }

    /// <summary>
    /// Returns null for an ident no registered unit has.
    /// </summary>
    public SpawnableUnit FindSpawnable(SpawnableUnitIdent ident)
    {
        return Units.Find(u => u.UnitIdent == ident);
    }

    public GameObject GetSpawnablePrefab(SpawnableUnit unit)
    {
        return unit.Prefab;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
