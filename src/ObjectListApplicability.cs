/*
 * Gives full applicability (1) to objects listed in Objects and none (0) to all others, with no
 * partial values.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bonus whose applicability is defined by a list of objects
/// </summary>
public class ObjectListApplicability : BonusApplicabilityBase, IBonusApplicability
{
    public GameObject[] Objects;                        // A fixed length array of objects

    public HashSet<GameObject> ObjectSet;               // A hash set of objects for quick lookup

    // Check object applicability
    public override float CheckBonus(GameObject g)
    {
        // Create the hash set if we are checking for the first time
        if (ObjectSet == null && Objects != null)
            ObjectSet = new HashSet<GameObject>(Objects);

        // ObjectSet is kept after it is first built, so changing Objects afterwards has no effect
        // on this lookup.
        return ObjectSet.Contains(g) ? 1.0f : 0.0f;
    }

    public override string ApplicabilityDesc { get { return "listed units"; } }
}
