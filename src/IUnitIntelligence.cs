/// <summary>
/// Marks the component that is a unit's brain (removed from unit previews).
/// </summary>
public interface IUnitIntelligence
{
}
