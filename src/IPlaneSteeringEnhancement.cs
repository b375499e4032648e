/// <summary>
/// Corrects a plane's steering: each correction is blended in by its weight.
/// </summary>
public interface IPlaneSteeringEnhancement
{
	float GetTurnCorrection();

	float GetTurnCorrectionWeight();

	float GetSpeedCorrection();

	float GetSpeedCorrectionWeight();

	float GetElevationCorrection();

	float GetElevationCorrectionWeight();
}
