/// <summary>
/// Extra marks a unit class may carry (IUnitClass.UnitTags); the code names none yet.
/// </summary>
public enum UnitTag
{
}
