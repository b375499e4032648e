using System.Collections.Generic;

/// <summary>
/// Result of one battle: the winner (null for a draw) and per team the counts of each unit kind.
/// </summary>
public class GamePlayStats
{
    public GameTeam? Winner;
    public Dictionary<GameTeam, GamePlayTeamStats> TeamStats = new Dictionary<GameTeam, GamePlayTeamStats>();
}

public class GamePlayTeamStats
{
    public Dictionary<UnitIdent, GamePlayUnitStats> UnitStats = new Dictionary<UnitIdent, GamePlayUnitStats>();
}

public class GamePlayUnitStats
{
    public int UnitsUsed;
    public int UnitsOkay;
    public int UnitsImmobilized;
    public int UnitsTakenOver;
    public int UnitsKilled;
    public bool IsExplosive;
    public bool CanTakeOver;
    public bool CanImmobilize;
}
