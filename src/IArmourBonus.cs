/// <summary>
/// Contract returning armour and immobilize-level bonuses, each computed from a given value.
/// </summary>
public interface IArmourBonus
{
    float GetArmourBonus(float armour);

    float GetImmobilizeLevelBonus(float level);
}
