/// <summary>
/// Kind of a unit. Values are dense from 0 (lookup tables are sized by the largest value), saves
/// store the member names, and the stats screen lists unit rows in this order.
/// </summary>
public enum UnitType
{
    None,
    LightTank,
    MediumTank,
    HeavyTank,
    SuperHeavyTank,
    UltraHeavyTank,
    LightFireTank,
    TankDestroyer,
    HeavyTankDestroyer,
    AntiTank,
    Artillery,
    HeavyArtillery,
    ArtilleryTank,
    ArtilleryTruck,
    AntiAirGun,
    AntiAirTruck,
    FighterPlane,
    DiveBomber,
    LandMine,
    HeavyLandMine,
    TrackedMine,
    MilitaryBase,
    MilitaryBunker,
    AirportBase,
    OfficerCar,
    SpecialWeapon,
    Unknown,
    Tank
}
