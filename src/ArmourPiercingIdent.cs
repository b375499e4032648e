using System;

/// <summary>
/// The kind and heaviness of a weapon's piercing; MechanicsManager keys damage descriptors by it.
/// </summary>
[Serializable]
public struct ArmourPiercingIdent
{
    public ArmourPiercingKind ArmourPiercingKind;
    public UnitHeaviness Heaviness;

    /// <summary>
    /// Standard piercing of medium heaviness, the "regular" piercing.
    /// </summary>
    public static readonly ArmourPiercingIdent STANDARD = new ArmourPiercingIdent() { ArmourPiercingKind = ArmourPiercingKind.Standard, Heaviness = UnitHeaviness.Medium };
}
