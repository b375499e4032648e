using System.Collections.Generic;

/// <summary>
/// One campaign level: the full path of its layout save, the map it is played on, the budget of
/// each difficulty and the units the player may not use.
/// </summary>
public class LevelConfiguration
{
    public string SaveName { get; private set; }
    public string MapIdent { get; private set; }
    public Dictionary<DifficultyLevel, DifficultyConfiguration> Difficulty { get; private set; }
    public List<SpawnableUnitIdent> ExcludedUnits { get; private set; }

    public LevelConfiguration(string saveName, string mapIdent,
        Dictionary<DifficultyLevel, DifficultyConfiguration> difficulty, List<SpawnableUnitIdent> excludedUnits)
    {
        SaveName = saveName;
        MapIdent = mapIdent;
        Difficulty = difficulty;
        ExcludedUnits = excludedUnits;
    }
}
