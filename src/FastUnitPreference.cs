using System.Collections.Generic;
using System.Linq;
using System;

/// <summary> 
/// Optimized version of Unit Preference <br />
/// Adding a flattened array of Unit Type and Mobility Type for quick lookup
/// This data structure will only benefit if it is being used a lot
/// </summary>
public class FastUnitPreference {

    private struct RandomValue {
        public float Probability;
        public float Weight;
        public int Value;
    }


    /// <summary>
    /// Lookup arrays are sized by the largest enum value and assume the values are non-negative and
    /// dense from 0.
    /// </summary>
    public static readonly int MAX_UNIT_TYPE = Enumerable.Cast<int>(Enum.GetValues(typeof(UnitType))).Max();
    public static readonly int MAX_MOBILITY_TYPE = Enumerable.Cast<int>(Enum.GetValues(typeof(MobilityType))).Max();

    public static readonly UnitType[] ALL_UNIT_TYPES = Enumerable.Range(0, MAX_UNIT_TYPE + 1).Select(x => (UnitType)x).ToArray();
    public static readonly MobilityType[] ALL_MOBILITY_TYPES = Enumerable.Range(0, MAX_MOBILITY_TYPE + 1).Select(x => (MobilityType)x).ToArray();
    private RandomValue[,][] PreferenceLookup;
    /// <summary>
    /// Returned when no weighted entry is picked. It sorts such units after any real preference.
    /// </summary>
    int NO_PREFERENCE = -65536;

    private List<UnitPreference> Queue;

    public FastUnitPreference() {
        Queue = new List<UnitPreference>();
        PreferenceLookup = new RandomValue[MAX_UNIT_TYPE + 1, MAX_MOBILITY_TYPE + 1][];

        //Init Arrays, so a reference is even existant (not null)
        // This way no null checks have to be made during fast mode usage
        for (int u = 0; u < ALL_UNIT_TYPES.Length; u++) {
            UnitType unitType = ALL_UNIT_TYPES[u];
            for (int m = 0; m < ALL_MOBILITY_TYPES.Length; m++) {
                MobilityType mobilityType = ALL_MOBILITY_TYPES[m];
                // Every cell starts as an empty array, so GetValue never has to check for null.
                if (PreferenceLookup[(int)unitType, (int)mobilityType] == null) PreferenceLookup[(int)unitType, (int)mobilityType] = new RandomValue[0];
            }
        }
    }

    /// <summary>
    /// Picks one preference at random in proportion to its normalized weight. Example: weights 0.75
    /// and 0.25 with rand 0.8 skip the first entry (0.8 becomes 0.05) and then return the second.
    /// </summary>
    public int GetValue(UnitType unitType, MobilityType mobilityType) {
        EnsureInitLookup();
        float rand = UnityEngine.Random.Range(0, 1f);

        foreach (RandomValue v in PreferenceLookup[(int)unitType, (int)mobilityType]) {
            if (rand < v.Probability) return v.Value;
            rand -= v.Probability;
        }

        return NO_PREFERENCE;
    }


    void EnsureInitLookup() {
        // Preferences queued through Add are folded in on the first lookup that follows.
        if (Queue.Count > 0) InitLookup();
    }

    void InitLookup() {
        // Add each item into the preference lookup
        for (int i = 0; i < Queue.Count; i++) {
            UnitPreference preference = Queue[i];
            LookupAdd(preference);
        }

        // Re-Normalize probabilities, and put things back onto it's own array
        for (int u = 0; u < ALL_UNIT_TYPES.Length; u++) {
            UnitType unitType = ALL_UNIT_TYPES[u];
            for (int m = 0; m < ALL_MOBILITY_TYPES.Length; m++) {
                MobilityType mobilityType = ALL_MOBILITY_TYPES[m];
                RandomValue[] randomValues = PreferenceLookup[(int)unitType, (int)mobilityType];

                float sum = 0;
                for (int r = 0; r < randomValues.Length; r++) {
                    RandomValue v = randomValues[r];
                    sum += v.Weight;
                }

                for (int r = 0; r < randomValues.Length; r++) {
                    // A cell whose weights sum to about zero gives its entries equal chances
                    // instead of dividing by zero.
                    if (sum > 0.001f) randomValues[r].Probability = randomValues[r].Weight / sum;
                    else randomValues[r].Probability = 1f / randomValues.Length;
                }
            }
        }

        // Clearing the queue stops the next lookup from adding the same preferences twice.
        Queue.Clear();
    }

    public void Add(UnitPreference preference) {
        Queue.Add(preference);
    }

    private void LookupAdd(UnitPreference preference) {
        UnitType[] unitTypes = preference.UnitSet.IncludeUnitTypes;
        MobilityType[] mobilityTypes = preference.UnitSet.IncludeMobilityTypes;

        // A preference with no includes applies to every unit and mobility combination, minus the
        // excludes.
        if (preference.UnitSet.IncludeUnitTypes.Length == 0 && preference.UnitSet.IncludeMobilityTypes.Length == 0) {
            unitTypes = FastUnitPreference.ALL_UNIT_TYPES;
            mobilityTypes = FastUnitPreference.ALL_MOBILITY_TYPES;
        }

        // Add all UnitTypes, which are only via the UnitType present
        for (int u = 0; u < unitTypes.Length; u++) {
            UnitType unitType = unitTypes[u];
            for (int m = 0; m < FastUnitPreference.ALL_MOBILITY_TYPES.Length; m++) {
                MobilityType mobilityType = FastUnitPreference.ALL_MOBILITY_TYPES[m];

                // Skip anything specified inside of the exclude list
                if (preference.UnitSet.ExcludeUnitTypes.Contains(unitType) || preference.UnitSet.ExcludeMobilityTypes.Contains(mobilityType)) continue;

                RandomValue[] temp = PreferenceLookup[(int)unitType, (int)mobilityType];
                RandomValue[] n = new RandomValue[temp.Length + 1];
                temp.CopyTo(n, 0);
                n[n.Length - 1].Weight = preference.Weight;
                n[n.Length - 1].Value = preference.Preference;

                PreferenceLookup[(int)unitType, (int)mobilityType] = n;
            }
        }

        // Then for each UnitType and MobilityType add all entries
        // which aren't already added
        for (int u = 0; u < FastUnitPreference.ALL_UNIT_TYPES.Length; u++) {
            UnitType unitType = FastUnitPreference.ALL_UNIT_TYPES[u];
            for (int m = 0; m < mobilityTypes.Length; m++) {
                MobilityType mobilityType = mobilityTypes[m];

                // Skip anything specified inside of the exclude list
                if (preference.UnitSet.ExcludeUnitTypes.Contains(unitType) || preference.UnitSet.ExcludeMobilityTypes.Contains(mobilityType)) continue;
                // Skip all entries of unitTypes, because it has already been added
                if (unitTypes.Contains(unitType)) continue;

                RandomValue[] temp = PreferenceLookup[(int)unitType, (int)mobilityType];
                RandomValue[] n = new RandomValue[temp.Length + 1];
                temp.CopyTo(n, 0);
                n[n.Length - 1].Weight = preference.Weight;
                n[n.Length - 1].Value = preference.Preference;

                PreferenceLookup[(int)unitType, (int)mobilityType] = n;
            }
        }
    }
}
