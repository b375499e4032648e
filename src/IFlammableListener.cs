/// <summary>
/// Callback notified on ignition and on being extinguished.
/// </summary>
public interface IFlammableListener
{
    void OnIgnition();

    void OnExtinghished();
}
