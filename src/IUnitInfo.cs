using System.Collections.Generic;

/// <summary>
/// What the preview panel and the target registration read about a whole unit: its parts and bonuses.
/// </summary>
public interface IUnitInfo
{
    IEnumerable<IUnitPartInfo> Parts { get; }

    IEnumerable<IBonusInfo> Bonuses { get; }
}
