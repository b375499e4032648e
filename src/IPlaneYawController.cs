/// <summary>
/// Sets a yaw amount and reads back the amount that is currently set.
/// </summary>
public interface IPlaneYawController
{
	void SetYaw(float amount);

	float YawAmount { get; }
}
