/*
 * When its unit dies, registers a fire bonus, an armour bonus or both with BonusManager, as
 * penalties when IsPenalty is set, for the targets chosen by Applicability. Right after
 * registering, it passes each handle back to UnregisterBonus together with Delay.
 */
using UnityEngine;

/// <summary>
/// Bonus setting for bonuses that trigger on death
/// </summary>
public class BonusOnDeath : MonoBehaviour, IDeathListener, IBonusInfo
{
    public FireBonusBase FireBonus;
    public ArmourBonusBase ArmourBonus;

    public BonusApplicabilityBase Applicability;

    public bool IsPenalty;

    public float Delay = 20.0f;

    /// <summary>
    /// The handle stays -1 until a bonus of that kind is registered, and remains -1 when that bonus
    /// field is empty.
    /// </summary>
    public int FireBonusHandle = -1;
    public int ArmourBonusHandle = -1;

    // The preview panel's bonus row: the fire bonus, or else the armour bonus
    string IBonusInfo.BonusName { get { return (FireBonus != null ? "Fire" : "Armour") + (IsPenalty ? " penalty" : " bonus") + " on death"; } }
    float? IBonusInfo.PointBonus { get { return FireBonus != null ? FireBonus.PointBonus : ArmourBonus.PointBonus; } }
    float? IBonusInfo.PercentageBonus { get { return FireBonus != null ? FireBonus.PercentageBonus : ArmourBonus.PercentageBonus; } }
    string IBonusInfo.ApplicabilityDesc { get { return Applicability.ApplicabilityDesc; } }
    
    // On death register the respective bonuses with the bonus manager
    void IDeathListener.OnDeath()
    {
        BonusManager bm = BonusManager.Instance;
        if (FireBonus != null)
        {
            if (IsPenalty)
                FireBonusHandle = bm.RegisterFirePenalty(Applicability, FireBonus);
            else
                FireBonusHandle = bm.RegisterFireBonus(Applicability, FireBonus);
            bm.UnregisterBonus(FireBonusHandle, Delay);
        }
        if (ArmourBonus != null)
        {
            if (IsPenalty)
                ArmourBonusHandle = bm.RegisterArmourPenalty(Applicability, ArmourBonus);
            else
                ArmourBonusHandle = bm.RegisterArmourBonus(Applicability, ArmourBonus);
            bm.UnregisterBonus(ArmourBonusHandle, Delay);
        }
    }

}
