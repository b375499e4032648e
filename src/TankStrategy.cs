/// <summary>
/// How a tank engages its target: ram it, follow it close or far, or wander around the enemy group.
/// </summary>
public enum TankStrategy
{
	Charge,
	Follow,
	FarFollow,
	RandomWander
}
