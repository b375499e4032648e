/// <summary>
/// Reports a top speed as a nullable float, so the value may be absent.
/// </summary>
public interface IVehicleInfo
{
    float? TopSpeed { get; }
}
