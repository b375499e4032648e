/// <summary>
/// Contract for hit points with an optional armour value and armour ident.
/// </summary>
public interface IDefenseInfo
{
    float HitPoints { get; }

    float? Armour { get; }

    ArmourIdent? ArmourIdent_ { get; }
}
