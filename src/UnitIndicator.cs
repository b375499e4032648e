using UnityEngine;

/// <summary>
/// The unit's HUD overlay: forwards its activities (repair, resupply, fuel, take-over), the bonuses
/// that apply to it and its health and armour to IndicatorManager, which shows them above the unit,
/// and hides the icons when the unit dies.
/// </summary>
public class UnitIndicator : MonoBehaviour, IUnitIndicator, IRepairListener, IAmmoListener, IFuelListener, IDeathListener
{
    public Vector3 _AnchorOffset = new Vector3(0, 3, 0);

    [ComponentReference(Optional = true)]
    private IDamageController DamageController;

    private float LastHitPoints = -1f;
    private float LastArmour = -1f;
    private float[] LastBonus = new float[] { 0f, 0f };
    private static readonly BonusIndicator[] Bonuses = new BonusIndicator[] { BonusIndicator.Fire, BonusIndicator.Armour };

    public Vector3 AnchorOffset { get { return _AnchorOffset; } }

    public void SetIndicator(ActivityIndicator activity, bool on)
    {
        IndicatorManager.Instance.SetActivity(gameObject, activity, on);
    }

    void IRepairListener.OnRepair(bool isRepairing)
    {
        SetIndicator(ActivityIndicator.Repair, isRepairing);
    }

    void IAmmoListener.OnAmmoSupply(bool value)
    {
        SetIndicator(ActivityIndicator.Resupply, value);
    }

    void IFuelListener.OnRefuel(bool isRefueling)
    {
        SetIndicator(ActivityIndicator.Fuel, isRefueling);
    }

    void IFuelListener.OnEmptyTank()
    {
    }

    void IDeathListener.OnDeath()
    {
        IndicatorManager.Instance.HideAllActivity(gameObject);
    }

    /// <summary>
    /// A bonus icon shows while the chance that the bonus applies is above 0, sized by it.
    /// </summary>
    private void UpdateBonuses()
    {
        for (int i = 0; i < Bonuses.Length; i++)
        {
            float chance = BonusManager.Instance.GetBonusChance(gameObject, Bonuses[i]);
            if (chance != LastBonus[i])
            {
                LastBonus[i] = chance;
                IndicatorManager.Instance.SetBonus(gameObject, Bonuses[i], chance);
            }
        }
    }

    /// <summary>
    /// The bars show what is left of the hit points and armour (0 to 1); they are sent when they
    /// change, so the first frame creates the overlay.
    /// </summary>
    void Update()
    {
        UpdateBonuses();
        if (DamageController == null)
            return;
        float hitPoints = DamageController.HitPoints > 0 ? DamageController.HitPointsLeft / DamageController.HitPoints : 0f;
        float armour = DamageController.Armour > 0 ? DamageController.ArmourLeft / DamageController.Armour : 0f;
        if (hitPoints != LastHitPoints || armour != LastArmour)
        {
            LastHitPoints = hitPoints;
            LastArmour = armour;
            IndicatorManager.Instance.SetHealthbars(gameObject, hitPoints, armour);
        }
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
