using System.Collections.Generic;
using System.Linq;
using System;

/// <summary> Incremental Struct variant of UnitSet, precalculating linq </summary>
public struct FastUnitSet {
        /// <summary>
        /// Sets are built once from a UnitSet; later edits to that UnitSet are not seen.
        /// </summary>
        HashSet<UnitType> ExcludeUnitTypeSet;
        HashSet<UnitType> IncludeUnitTypeSet;
        HashSet<MobilityType> ExcludeMobilityTypeSet;
        HashSet<MobilityType> IncludeMobilityTypeSet;

        /// <summary> 
        /// Fast Constructor of the struct <br />
        /// Warning: Should not be used outside of UnitSet to construct UnitSet <br />
        /// </summary>
        public FastUnitSet(UnitSet unitSet) {
            IncludeUnitTypeSet = new HashSet<UnitType>(unitSet.IncludeUnitTypes);
            ExcludeUnitTypeSet = new HashSet<UnitType>(unitSet.ExcludeUnitTypes);
            IncludeMobilityTypeSet = new HashSet<MobilityType>(unitSet.IncludeMobilityTypes);
            ExcludeMobilityTypeSet = new HashSet<MobilityType>(unitSet.ExcludeMobilityTypes);
        }

        /// <summary> 
        /// Contains check " A is valid unit and is unit/mobility type for this unit set" <br />
        /// </summary>
        /// <param name="unitType"> Unit type to check </param>
        /// <param name="mobilityType"> Mobility type to check </param>
        /// <param name="noEmpty"> Target is counted as true, if no includes are made </param>
        /// <returns> True, if unit is contained in this unit set</returns>
        public bool Contains(UnitType unitType, MobilityType mobilityType, bool noEmpty = true) {
            
            // With noEmpty set and no includes, everything counts as included and only the exclude
            // lists apply.
            if (noEmpty && IncludeUnitTypeSet.Count == 0 && IncludeMobilityTypeSet.Count == 0) {
                return !ExcludeUnitTypeSet.Contains(unitType) && !ExcludeMobilityTypeSet.Contains(mobilityType);
            }
            // Excludes override includes. An enemy matches when either its unit type or its
            // mobility type is included.
            return
                // The target has to be present in the include list
                (
                    IncludeUnitTypeSet.Contains(unitType) || IncludeMobilityTypeSet.Contains(mobilityType)
                ) &&
                // Target can't be present in the exclude list
                (
                    !ExcludeUnitTypeSet.Contains(unitType) && !ExcludeMobilityTypeSet.Contains(mobilityType)
                );
        }
}
