/// <summary>
/// Marks a component that updates a unit's pathfinding (removed from unit previews).
/// </summary>
public interface IPathfinderUpdate
{
}
