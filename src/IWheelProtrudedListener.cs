/// <summary>
/// A callback that takes a bool telling whether the wheels are now protruded.
/// </summary>
public interface IWheelProtrudedListener
{
    void OnWheelProtruded(bool protruded);
}
