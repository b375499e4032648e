/// <summary>
/// The campaign being played: the player's team (null until a faction is chosen) and the
/// 1-based level, 0 when no level is open.
/// </summary>
public class CampaignState
{
    public GameTeam? Team;
    public int CurrentLevel;
}
