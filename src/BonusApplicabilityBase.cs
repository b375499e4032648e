using UnityEngine;

/// <summary>
/// Base class for bonus applicability
/// </summary>
public abstract class BonusApplicabilityBase : MonoBehaviour, IBonusApplicability
{
    // Check the bonus that should be applied (1.0f = 100% chance of applying, 0.0f = 0% chance of applying)
    public abstract float CheckBonus(GameObject g);
    // Who the bonus reaches, as IBonusInfo shows it
    public abstract string ApplicabilityDesc { get; }
}
