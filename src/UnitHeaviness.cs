/// <summary>
/// Weight class of a unit; values are contiguous and a larger value is a heavier unit.
/// </summary>
public enum UnitHeaviness
{
    Light,
    Medium,
    Heavy,
    SuperHeavy,
    UltraHeavy
}
