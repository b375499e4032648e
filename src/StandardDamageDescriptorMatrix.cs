using System;

/// <summary>
/// Inspector table for RegisterStandardDamage: per armour, the multipliers for piercing kinds over
/// a range of piercing heaviness.
/// </summary>
[Serializable]
public class StandardDamageDescriptorMatrix
{
    [Serializable]
    public class ArmourEntry
    {
        public ArmourIdent Armour;
        public PiercingEntry[] Entries;
    }

    [Serializable]
    public class PiercingEntry
    {
        public float Multiplier = 1.0f;
        public UnitHeaviness MinHeaviness;
        public UnitHeaviness MaxHeaviness;
        public ArmourPiercingKind ArmourPiercingKind;
    }

    public ArmourEntry[] Entries;
}
