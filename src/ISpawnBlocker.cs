/// <summary>
/// CanSpawn answers whether spawning is allowed at this moment.
/// </summary>
public interface ISpawnBlocker
{
	bool CanSpawn();
}
