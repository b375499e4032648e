/// <summary>
/// How a unit moves: on the ground, in the air, standing in place (Stationary: a gun that can turn but
/// not drive, and bases, which escorts patrol around), or not at all (Static: mines). Values are dense
/// from 0 (lookup tables are sized by the largest).
/// </summary>
public enum MobilityType
{
    Ground,
    Air,
    Stationary,
    Static
}
