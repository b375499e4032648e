/// <summary>
/// A callback that receives the GamePlayStats when gameplay has ended.
/// </summary>
public interface ITrumpListener
{
    void OnGamePlayEnded(GamePlayStats stats);
}
