/// <summary>
/// Bends ground steering: a turn correction (-1..1) and a speed correction (an absolute speed), each
/// with the weight it takes from the plain command.
/// </summary>
public interface ISteeringEnhancement
{
    float GetTurnCorrection();

    float GetTurnCorrectionWeight();

    float GetSpeedCorrection();

    float GetSpeedCorrectionWeight();
}
