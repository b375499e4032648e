/// <summary>
/// Sets a roll amount and reads back the amount that is currently set.
/// </summary>
public interface IPlaneRollController
{
	void SetRoll(float amount);

	float RollAmount { get; }
}
