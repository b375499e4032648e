/*
 * Keeps a fire bonus, an armour bonus or both registered with BonusManager while its unit lives,
 * as penalties when IsPenalty is set. It registers them in Start and unregisters them by handle in
 * OnDeath.
 */
using UnityEngine;

/// <summary>
/// Unit lifetime bonus
/// </summary>
public class UnitLifetimeBonus : MonoBehaviour, IDeathListener, IBonusInfo
{
    public FireBonusBase FireBonus;
    public ArmourBonusBase ArmourBonus;

    public BonusApplicabilityBase Applicability;

    public bool IsPenalty;

    /// <summary>
    /// -1 marks that nothing is registered; Start replaces it with the handle returned by the
    /// manager.
    /// </summary>
    public int FireBonusHandle = -1;
    public int ArmourBonusHandle = -1;

    // The preview panel's bonus row: the fire bonus, or else the armour bonus
    string IBonusInfo.BonusName { get { return (FireBonus != null ? "Fire" : "Armour") + (IsPenalty ? " penalty" : " bonus") + ""; } }
    float? IBonusInfo.PointBonus { get { return FireBonus != null ? FireBonus.PointBonus : ArmourBonus.PointBonus; } }
    float? IBonusInfo.PercentageBonus { get { return FireBonus != null ? FireBonus.PercentageBonus : ArmourBonus.PercentageBonus; } }
    string IBonusInfo.ApplicabilityDesc { get { return Applicability.ApplicabilityDesc; } }
    
    // Register the respective bonuses with the bonus manager
    void Start()
    {
        BonusManager bm = BonusManager.Instance;
        if (FireBonus != null)
        {
            if (IsPenalty)
                FireBonusHandle = bm.RegisterFirePenalty(Applicability, FireBonus);
            else
                FireBonusHandle = bm.RegisterFireBonus(Applicability, FireBonus);
        }
        if (ArmourBonus != null)
        {
            if (IsPenalty)
                ArmourBonusHandle = bm.RegisterArmourPenalty(Applicability, ArmourBonus);
            else
                ArmourBonusHandle = bm.RegisterArmourBonus(Applicability, ArmourBonus);
        }
    }

    void IDeathListener.OnDeath()
    {
        BonusManager bm = BonusManager.Instance;
        // A handle below 0 means nothing of that kind was registered, so no unregister call is
        // made.
        if (FireBonusHandle >= 0)
            bm.UnregisterBonus(FireBonusHandle);
        if (ArmourBonusHandle >= 0)
            bm.UnregisterBonus(ArmourBonusHandle);
    }

}
