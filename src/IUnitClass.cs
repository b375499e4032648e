using System.Collections.Generic;

/// <summary>
/// Classification of a unit: on the unit root (UnitClass) or forwarded from a part (UnitPartClass).
/// </summary>
public interface IUnitClass
{
    bool IsPart { get; }

    UnitHeaviness Heaviness { get; }

    MobilityType MobilityType { get; }

    ICollection<UnitTag> UnitTags { get; }

    UnitType UnitType { get; }

    UnitIdent UnitIdent { get; }
}
