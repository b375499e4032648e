/// <summary>
/// Budget of a campaign level at one difficulty; a limit of 0 or less means no limit.
/// </summary>
public class DifficultyConfiguration
{
    public int MoneyLimit { get; private set; }
    public int UnitLimit { get; private set; }

    public DifficultyConfiguration(int moneyLimit, int unitLimit)
    {
        MoneyLimit = moneyLimit;
        UnitLimit = unitLimit;
    }
}
