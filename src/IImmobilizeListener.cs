/// <summary>
/// A callback that takes the unit's immobilized flag as a bool.
/// </summary>
public interface IImmobilizeListener
{
    void OnImmobilized(bool value);
}
