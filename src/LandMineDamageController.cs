/*
 * Lets a land mine take part in the damage system. Any damage or ignition, whatever its amount or
 * piercing, sets off the attached IExplosive. The health figures are fixed at zero and the damage
 * state is read from the explosive, so the mine counts as damaged only after it has exploded.
 */
using UnityEngine;

// -------------------------------------------------------------------
// Damage controller for land mine
// Need IExplosive component
// -------------------------------------------------------------------

public class LandMineDamageController : MonoBehaviour, IDamageable, IFlammable
{
    // interface component
    [ComponentReference] private IExplosive Explosive;

    // --------------------------------------------------------

    // ==========================================================
    // IDamageable
    // ==========================================================

    public IDamageable ParentDamageable { get { return null; } }

    // damage
    public float DamageLevel { get { return Explosive.IsExploded ? 1.0f : 0.0f; } }
    public bool IsDamaged { get { return Explosive.IsExploded; } }
    public float HitPoints { get { return 0.0f; } }
    public float HitPointsLeft { get { return 0.0f; } }
    public float Armour { get { return 0.0f; } }
    public float ArmourLeft { get { return 0.0f; } }
    public float? LastDamageAmount { get { return null; } }
    public bool IsBurning { get { return false; } }


    /// <summary>
    /// The amount is ignored, so a hit of any size detonates the mine.
    /// </summary>
    public void AddDamage(float amount, ArmourPiercingIdent piercing)
    {
        Explosive.Explode();
    }
    
    
    void Awake()
    {
        ComponentReference.Init(this);
    }
    
    // ===============================================================
    public void Ignite(GameObject source, float amount, ArmourPiercingIdent ident)
    {
        // Ignition is handled the same way as damage, so the mine never burns and IsBurning stays
        // false.
        Explosive.Explode();
    }
}
