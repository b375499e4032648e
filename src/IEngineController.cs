/*
 * Throttle contract adding engine on state with a setter, and current, minimum and maximum RPM.
 */
using UnityEngine;

public interface IEngineController : IThrottleController
{
    bool IsEngineOn { get; }

    float EngineRPM { get; }

    float MaxEngineRPM { get; }

    float MinEngineRPM { get; }

    void SetEngineOn(bool value);
}
