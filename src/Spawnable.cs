/*
 * Defines value identities for spawnable units, by team, unit type and an optional name, and for
 * placed units, which add base information. It also defines the ScriptableObject asset that pairs
 * an identity with a prefab. Both structs compare field by field and hash the same fields, so
 * equal identities give equal hash codes.
 */
using UnityEngine;
using System;

[Serializable()]
public struct SpawnableUnitIdent
{
    public GameTeam TeamIdent;
    public UnitType UnitType;
    public String UnitIdent;

    public SpawnableUnitIdent(GameTeam teamIdent, UnitType unitType, String unitIdent)
    {
        this.TeamIdent = teamIdent;
        this.UnitType = unitType;
        this.UnitIdent = unitIdent;
    }

    /// <summary>
    /// The name becomes empty, not null; Equals treats those two as different identities.
    /// </summary>
    public SpawnableUnitIdent(GameTeam teamIdent, UnitType unitType)
    {
        this.TeamIdent = teamIdent;
        this.UnitType = unitType;
        this.UnitIdent = String.Empty;
    }

    public override bool Equals(object o)
    {
        if (!(o is SpawnableUnitIdent))
            return false;

        SpawnableUnitIdent so = (SpawnableUnitIdent)o;

        return TeamIdent == so.TeamIdent && UnitType == so.UnitType && UnitIdent == so.UnitIdent;
    }

    public override int GetHashCode()
    {
        // Mixes fields as ((7 + team) * 13 + type) * 17 + name, wrapping on int overflow in C#'s
        // default unchecked context.
        int hash = 7;

        hash += TeamIdent.GetHashCode();
        hash *= 13;
        hash += UnitType.GetHashCode();
        hash *= 17;
        // A default struct has a null UnitIdent, so a null value adds nothing to the hash.
        hash += UnitIdent == null ? 0 : UnitIdent.GetHashCode();

        return hash;
    }

    public static Boolean operator ==(SpawnableUnitIdent s1, SpawnableUnitIdent s2)
    {
        return s1.Equals(s2);
    }

    public static Boolean operator !=(SpawnableUnitIdent s1, SpawnableUnitIdent s2)
    {
        return !s1.Equals(s2);
    }
}

[Serializable()]
public struct UnitIdent {
    public SpawnableUnitIdent SpawnableUnit;

    /// <summary>
    /// Team and type come from SpawnableUnit and are read-only here.
    /// </summary>
    public GameTeam TeamIdent { get { return SpawnableUnit.TeamIdent; } }
    public UnitType UnitType { get { return SpawnableUnit.UnitType; } }

    public Boolean Base;
    public String BaseIdent;

    public override bool Equals(object o)
    {
        if (!(o is UnitIdent))
            return false;

        UnitIdent so = (UnitIdent)o;

        // Uses SpawnableUnitIdent's == for the nested ident, then compares Base and BaseIdent.
        return SpawnableUnit == so.SpawnableUnit && Base == so.Base && BaseIdent == so.BaseIdent;
    }

    public override int GetHashCode()
    {
        int hash = 7;

        hash += SpawnableUnit.GetHashCode();
        hash *= 13;
        hash += Base.GetHashCode();
        hash *= 17;
        // BaseIdent is null by default, so a null value adds nothing to the hash.
        hash += BaseIdent == null ? 0 : BaseIdent.GetHashCode();

        return hash;
    }


    public static Boolean operator ==(UnitIdent u1, UnitIdent u2)
    {
        return u1.Equals(u2);
    }

    public static Boolean operator !=(UnitIdent u1, UnitIdent u2)
    {
        return !u1.Equals(u2);
    }
}

/// <summary>
/// Adds a Spawnable unit entry to the editor's asset creation menu, with SpawnableUnit as the
/// default file name.
/// </summary>
[CreateAssetMenu(fileName = "SpawnableUnit", menuName = "Spawnable unit")]
public class SpawnableUnit : ScriptableObject
{
    public SpawnableUnitIdent UnitIdent;
    public GameObject Prefab;
    public String PrefabResourcePath;
}
