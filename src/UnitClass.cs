using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a unit's root and holds its classification, set in the inspector; parts forward to it
/// through UnitPartClass.
/// </summary>
public class UnitClass : MonoBehaviour, IUnitClass
{
    public UnitType UnitType;
    public UnitHeaviness Heaviness;
    public MobilityType MobilityType;
    public List<UnitTag> UnitTags;
    public UnitIdent UnitIdent;

    bool IUnitClass.IsPart
    {
        get { return false; }
    }

    UnitHeaviness IUnitClass.Heaviness
    {
        get { return Heaviness; }
    }

    MobilityType IUnitClass.MobilityType
    {
        get { return MobilityType; }
    }

    ICollection<UnitTag> IUnitClass.UnitTags
    {
        get { return UnitTags; }
    }

    UnitType IUnitClass.UnitType
    {
        get { return UnitType; }
    }

    UnitIdent IUnitClass.UnitIdent
    {
        get { return UnitIdent; }
    }
}
