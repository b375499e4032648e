using System;

/// <summary>
/// A preference value for the units of a set; where several apply to a unit, one is picked at
/// random in proportion to its Weight (FastUnitPreference).
/// </summary>
[Serializable]
public class UnitPreference
{
	public UnitSet UnitSet = new UnitSet();
	public float Weight = 1.0f;
	public int Preference;
}
