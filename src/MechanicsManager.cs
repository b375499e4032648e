/*
 * Looks up a damage rule for each pairing of armour-piercing kind and armour kind, and passes
 * damage requests on to that rule. Rules are held in a two-level dictionary, keyed first by
 * piercing and then by armour. Any pair with no entry falls back to one shared
 * StandardDamageDescriptor. The component is reached through a scene object named
 * "MechanicsManager", which is found on first use and cached in a static field; if there is no
 * such object, the lookup throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the game mechanics such as calculating damage.
/// </summary>
public class MechanicsManager : MonoBehaviour
{
    /// <summary>
    /// Holds the found scene object after the first read of InstanceObject, so later reads skip the
    /// scene search.
    /// </summary>
    public static GameObject Instance_;
    private Dictionary<ArmourPiercingIdent, Dictionary<ArmourIdent, IDamageDescriptor>> DamageDescriptors;
    /// <summary>
    /// The same instance is returned for every pair that has no registered rule.
    /// </summary>
    private IDamageDescriptor DefaultDamageDescriptor = new StandardDamageDescriptor();

    public static GameObject CreateMechanicsManager()
    {
        // Only reached when GameObject.Find found nothing; no object is created, so every access
        // to Instance fails until the scene contains the object.
        throw new Exception("Mechanics manager missing");
    }

    public static GameObject InstanceObject
    {
        get
        {
            if (MechanicsManager.Instance_ == null)
            {
                // GameObject.Find only returns active objects, so an inactive manager counts as
                // missing.
                MechanicsManager.Instance_ = GameObject.Find("MechanicsManager");

                if (MechanicsManager.Instance_ == null)
                {
                    MechanicsManager.Instance_ = MechanicsManager.CreateMechanicsManager();
                }
            }

            return MechanicsManager.Instance_;
        }
    }

    public static MechanicsManager Instance
    {
        get
        {
            // GetComponent is called on every access, and the result is null if the found object
            // has no MechanicsManager component.
            return MechanicsManager.InstanceObject.GetComponent<MechanicsManager>();
        }
    }

    public IDamageDescriptor GetDamageDescriptor(ArmourIdent armour, ArmourPiercingIdent piercing)
    {
        IDamageDescriptor descriptor;

        Dictionary<ArmourIdent, IDamageDescriptor> piercingDescriptors;

        // Both levels fall back separately. For example, a piercing kind registered only against
        // some other armour still gets the default for this armour.
        if (!this.DamageDescriptors.TryGetValue(piercing, out piercingDescriptors))
        {
            descriptor = this.DefaultDamageDescriptor;
        }
        else if (!piercingDescriptors.TryGetValue(armour, out descriptor))
        {
            descriptor = this.DefaultDamageDescriptor;
        }

        return descriptor;
    }

    public void RegisterDamageDescriptor(ArmourIdent armour, ArmourPiercingIdent piercing, IDamageDescriptor descriptor)
    {
        // The inner dictionary is created on the first registration for a piercing kind.
        // Registering the same pair again overwrites the earlier rule.
        if (!this.DamageDescriptors.ContainsKey(piercing))
        {
            DamageDescriptors[piercing] = new Dictionary<ArmourIdent, IDamageDescriptor>();
        }

        DamageDescriptors[piercing][armour] = descriptor;
    }

    /// <summary>
    /// Calculates the damage that would be taken when the given armour has the given amount of armour inflicted by the given piercing
    /// </summary>
    public float AddDamage(float damage, ref float armour, ref float hitPoints, ArmourIdent armourIdent, ArmourPiercingIdent piercingIdent)
    {
        IDamageDescriptor descriptor = GetDamageDescriptor(armourIdent, piercingIdent);

        // armour and hitPoints are passed by ref so the chosen rule can reduce the caller's values
        // in place.
        return descriptor.AddDamage(damage, ref armour, ref hitPoints);
    }

    /// <summary>
    /// Checks whether the armour has armour left to take any damage, given the piercing of the weapon
    /// </summary>
    public bool HasDamage(float damage, ArmourIdent armourIdent, ArmourPiercingIdent piercingIdent)
    {
        IDamageDescriptor descriptor = GetDamageDescriptor(armourIdent, piercingIdent);

        return descriptor.HasDamage(damage);
    }

    void Awake()
    {
        ComponentReference.Init(this);
        // The dictionary is created here and not where it is declared, so registering or querying
        // before Awake meets a null dictionary.
        this.DamageDescriptors = new Dictionary<ArmourPiercingIdent, Dictionary<ArmourIdent, IDamageDescriptor>>();
    }
}
