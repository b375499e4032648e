using UnityEngine;

/// <summary>
/// A unit's HUD overlay: activity icons (resupply, repair, fuel, take-over) and where the overlay
/// sits above the unit.
/// </summary>
public interface IUnitIndicator
{
    void SetIndicator(ActivityIndicator activity, bool on);

    Vector3 AnchorOffset { get; }
}
