/// <summary>
/// Holds a throttle value that SetThrottle writes and Throttle reads.
/// </summary>
public interface IThrottleController
{
    float Throttle { get; }

    void SetThrottle(float throttle);
}
