/// <summary>
/// What the unit preview tells about a weapon; null values are not shown.
/// </summary>
public interface IWeaponInfo
{
    bool HideInfo { get; }

    float DamageAmount { get; }

    float? DamageRange { get; }

    ArmourPiercingIdent? ArmourPiercing_ { get; }

    float? FireRPM { get; }

    int? AmmoCapacity { get; }

    bool AmmoResupply { get; }

    float? StrikingRange { get; }

    float? HorizontalTurnSpeed { get; }

    float? VerticalTurnSpeed { get; }

    float? BurstInterval { get; }

    int? BurstLength { get; }
}
