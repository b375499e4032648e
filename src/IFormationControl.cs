/// <summary>
/// Required by the officer car's brain; it has no members.
/// </summary>
public interface IFormationControl
{
}
