using System.Collections.Generic;
using System;

[Serializable]
public class UnitSet
	{
	//List,, which units types are valid for using with preference
		public UnitType[] IncludeUnitTypes;
		public MobilityType[] IncludeMobilityTypes;

        //List,, which units types are not valid for using with preference
		public UnitType[] ExcludeUnitTypes;
		public MobilityType[] ExcludeMobilityTypes;

        /// <summary>Construct manually empty sets so they don't have to be null checked all the time.</summary>
		public UnitSet() {
			// Empty arrays, so callers can call Length and Contains without checking for null.
			IncludeUnitTypes = new UnitType[0];
			IncludeMobilityTypes = new MobilityType[0];
			ExcludeUnitTypes = new UnitType[0];
			ExcludeMobilityTypes = new MobilityType[0];
		}
	}
