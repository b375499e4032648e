/*
 * Lets a part answer unit-class queries as its parent unit: Awake looks up IUnitClass on Parent,
 * and every property except IsPart, which is always true, forwards to it. Parent must be assigned
 * and carry an IUnitClass before any property is read.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPartClass : MonoBehaviour, IUnitClass
{
    public GameObject Parent;
    public IUnitClass ParentUnitClass;

    public bool IsPart
    {
        get { return true; }
    }

    public UnitHeaviness Heaviness
    {
        get { return ParentUnitClass.Heaviness; }
    }

    public MobilityType MobilityType
    {
        get { return ParentUnitClass.MobilityType; }
    }

    public ICollection<UnitTag> UnitTags
    {
        get { return ParentUnitClass.UnitTags; }
    }

    public UnitType UnitType
    {
        get { return ParentUnitClass.UnitType; }
    }

    public UnitIdent UnitIdent
    {
        get { return ParentUnitClass.UnitIdent; }
    }

    void Awake()
    {
        ParentUnitClass = Parent.GetComponent<IUnitClass>();
    }
}
