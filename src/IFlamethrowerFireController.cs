/// <summary>
/// Declares no members, so implementing it only marks a component by type.
/// </summary>
public interface IFlamethrowerFireController
{
}
