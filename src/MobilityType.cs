/// <summary>
/// How a unit moves: on the ground, in the air, a gun that can turn but not drive (Stationary), or
/// not at all (Static: mines, bases). Values are dense from 0 (lookup tables are sized by the largest).
/// </summary>
public enum MobilityType
{
    Ground,
    Air,
    Stationary,
    Static
}
