using System.Collections.Generic;

/// <summary>
/// Campaign progress of the player, at most one entry per team; written in the .progress file.
/// </summary>
public class GameProgress
{
    public List<CampaignProgress> CampaignProgress;

    public GameProgress() { }
}
