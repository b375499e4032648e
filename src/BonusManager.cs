using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the fire and armour bonuses and penalties in force during a battle. A registered bonus
/// applies to a unit with the chance its applicability gives for it; bonuses apply before
/// penalties. Found by name or created, per scene.
/// </summary>
public class BonusManager : MonoBehaviour
{
    private static GameObject _Instance;

    private class Bonus
    {
        public BonusApplicabilityBase Applicability;
        public FireBonusBase FireBonus;
        public ArmourBonusBase ArmourBonus;
        public bool IsPenalty;
    }

    /// <summary>
    /// Keyed by handle, in registration order.
    /// </summary>
    private SortedDictionary<int, Bonus> Bonuses = new SortedDictionary<int, Bonus>();
    private int NextHandle;

    static GameObject CreateBonusManager()
    {
        GameObject go = new GameObject();
        go.name = "BonusManager";
        go.AddComponent<BonusManager>();
        return go;
    }

    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("BonusManager");
                if (_Instance == null)
                {
                    _Instance = CreateBonusManager();
                }
            }
            return _Instance;
        }
    }

    public static BonusManager Instance
    {
        get { return InstanceObject.GetComponent<BonusManager>(); }
    }

    private int Register(Bonus bonus)
    {
        int handle = NextHandle++;
        Bonuses[handle] = bonus;
        return handle;
    }

    public int RegisterFireBonus(BonusApplicabilityBase applicability, FireBonusBase bonus)
    {
        return Register(new Bonus() { Applicability = applicability, FireBonus = bonus });
    }

    public int RegisterFirePenalty(BonusApplicabilityBase applicability, FireBonusBase bonus)
    {
        return Register(new Bonus() { Applicability = applicability, FireBonus = bonus, IsPenalty = true });
    }

    public int RegisterArmourBonus(BonusApplicabilityBase applicability, ArmourBonusBase bonus)
    {
        return Register(new Bonus() { Applicability = applicability, ArmourBonus = bonus });
    }

    public int RegisterArmourPenalty(BonusApplicabilityBase applicability, ArmourBonusBase bonus)
    {
        return Register(new Bonus() { Applicability = applicability, ArmourBonus = bonus, IsPenalty = true });
    }

    private IEnumerator DoUnregisterBonus(int handle, float delay)
    {
        yield return new WaitForSeconds(delay);
        Bonuses.Remove(handle);
    }

    /// <summary>
    /// Removes the bonus at once, or after delay seconds.
    /// </summary>
    public void UnregisterBonus(int handle, float delay = 0)
    {
        if (delay > 0)
            StartCoroutine(DoUnregisterBonus(handle, delay));
        else
            Bonuses.Remove(handle);
    }

    /// <summary>
    /// Whether a bonus applies to the unit this time: CheckBonus gives the chance, 1 always.
    /// </summary>
    private bool Applies(Bonus bonus, GameObject unit)
    {
        // A bonus whose source object was destroyed compares equal to null.
        if (bonus.Applicability == null)
            return false;
        float chance = bonus.Applicability.CheckBonus(unit);
        return chance > 0 && Random.value <= chance;
    }

    /// <summary>
    /// The best chance (0 to 1) with which a bonus of the kind, not a penalty, applies to the unit;
    /// the unit's indicator shows it.
    /// </summary>
    public float GetBonusChance(GameObject unit, BonusIndicator kind)
    {
        float chance = 0f;
        foreach (Bonus bonus in Bonuses.Values)
        {
            bool ofKind = kind == BonusIndicator.Armour ? bonus.ArmourBonus != null : bonus.FireBonus != null;
            if (ofKind && !bonus.IsPenalty && bonus.Applicability != null)
                chance = Mathf.Max(chance, bonus.Applicability.CheckBonus(unit));
        }
        return chance;
    }

    /// <summary>
    /// The shooter's damage after the fire bonuses, then the fire penalties, that apply to it.
    /// </summary>
    public float GetFireBonus(GameObject shooter, float damage)
    {
        foreach (bool penalty in new[] { false, true })
        {
            foreach (Bonus bonus in Bonuses.Values)
            {
                if (bonus.FireBonus != null && bonus.IsPenalty == penalty && Applies(bonus, shooter))
                    damage = bonus.FireBonus.GetFireBonus(damage);
            }
        }
        return damage;
    }
}
