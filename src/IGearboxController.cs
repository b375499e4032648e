/// <summary>
/// Gears and turn steps of a gearbox, read by the gear switch, the engine and the wheels. Clutch runs
/// from 0 (free) to 1 (engaged).
/// </summary>
public interface IGearboxController
{
    int CurrentGearIndex { get; }

    int CurrentTurnIndex { get; }

    int MinGearIndex { get; }

    int MaxGearIndex { get; }

    float Clutch { get; }

    bool IsClutchUp { get; }

    bool IsReverse { get; }

    bool IsInPlace { get; }

    float GetTransmissionForIndex(int gearIndex);

    float GetLeftTransmissionForIndex(int gearIndex, int turnIndex);

    float GetRightTransmissionForIndex(int gearIndex, int turnIndex);

    void SwitchGear(int gearIndex);
}
