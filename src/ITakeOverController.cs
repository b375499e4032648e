using UnityEngine;

/// <summary>
/// A base that units of another team can take over.
/// </summary>
public interface ITakeOverController
{
    bool CanTakeOver(GameObject unit, ITeamAssignment team);

    bool IsTakingOver(GameObject unit);

    void StartTakeOver(GameObject unit, ITeamAssignment team);

    void TakeOver(GameObject unit, ITeamAssignment team);

    void CancelTakeOver(GameObject unit);
}
