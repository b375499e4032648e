/// <summary>
/// Adds no members to IBrakeController, so it only separates this brake kind by type.
/// </summary>
public interface IGroundBrakeController : IBrakeController
{
}
