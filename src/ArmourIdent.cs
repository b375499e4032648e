using System;

/// <summary>
/// The kind and heaviness of a unit's armour; MechanicsManager keys damage descriptors by it.
/// </summary>
[Serializable]
public struct ArmourIdent
{
    public ArmourKind ArmourKind;
    public UnitHeaviness Heaviness;
}
