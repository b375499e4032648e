/// <summary>
/// Sets a pitch amount and reads back the amount that is currently set.
/// </summary>
public interface IPlanePitchController
{
	void SetPitch(float amount);

	float PitchAmount { get; }
}
