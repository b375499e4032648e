/// <summary>
/// Contract describing a bonus by name, optional point and percentage amounts, and applicability
/// text.
/// </summary>
public interface IBonusInfo
{
    string BonusName { get; }

    float? PointBonus { get; }

    float? PercentageBonus { get; }

    string ApplicabilityDesc { get; }
}
