/// <summary>
/// Reports whether a unit is immobilized and whether it can be, and immobilizes it.
/// </summary>
public interface IImmobilizable
{
    bool IsImmobilized { get; }

    bool IsUnitImmobilizable { get; }

    void Immobilize();
}
