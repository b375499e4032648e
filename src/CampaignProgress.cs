/// <summary>
/// Highest unlocked campaign level of one team (starts at 1); written in the .progress file.
/// </summary>
public class CampaignProgress
{
    public GameTeam Team;
    public int MaxLevel;

    public CampaignProgress() { }
}
