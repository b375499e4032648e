/*
 * At Start, registers one damage descriptor with the MechanicsManager for each armour,
 * armour-piercing kind and heaviness listed in Matrix.
 */
using UnityEngine;

public class RegisterStandardDamage : MonoBehaviour {

    public StandardDamageDescriptorMatrix Matrix;

    [ComponentReference]
    MechanicsManager MechanicsManager;

    void Start() {
        foreach (var entry1 in Matrix.Entries) {
            foreach (var entry2 in entry1.Entries) {
                // The same descriptor object, carrying the entry's Multiplier, is passed for every
                // heaviness of this entry.
                var descriptor = new StandardDamageDescriptor();
                descriptor.Multiplier = entry2.Multiplier;
                // Steps through the enum's underlying values from MinHeaviness to MaxHeaviness
                // inclusive.
                for (UnitHeaviness h = entry2.MinHeaviness; h <= entry2.MaxHeaviness; h++) {
                    var ap = new ArmourPiercingIdent() { ArmourPiercingKind= entry2.ArmourPiercingKind, Heaviness= h };
                    this.MechanicsManager.RegisterDamageDescriptor(entry1.Armour, ap, descriptor);
                }
            }
        }
    }

    void Awake() {
        ComponentReference.Init(this);
    }
}
