/// <summary>
/// Key of a campaign level: a team and its 1-based level number, equal by value.
/// </summary>
public struct CampaignLevel
{
    public GameTeam Team { get; private set; }
    public int Level { get; private set; }

    public CampaignLevel(GameTeam team, int level)
    {
        Team = team;
        Level = level;
    }

    public override bool Equals(object o)
    {
        if (!(o is CampaignLevel))
            return false;

        CampaignLevel so = (CampaignLevel)o;
        return Team == so.Team && Level == so.Level;
    }

    public override int GetHashCode()
    {
        return (int)Team * 397 + Level;
    }
}
