using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a base capturable: units of another team start a take-over, and a completed one moves the
/// base to the capturing team and tells the base's ITakeOverListeners.
/// </summary>
public class TakeOverController : MonoBehaviour, ITakeOverController
{
	[ComponentReference]
	IdentTeamAssignment TeamAssignment;

	readonly HashSet<GameObject> TakingOver = new HashSet<GameObject>();

	public bool CanTakeOver(GameObject unit, ITeamAssignment team)
	{
		return team.Team != TeamAssignment.Team;
	}

	public bool IsTakingOver(GameObject unit)
	{
		return TakingOver.Contains(unit);
	}

	public void StartTakeOver(GameObject unit, ITeamAssignment team)
	{
		if (CanTakeOver(unit, team))
			TakingOver.Add(unit);
	}

	public void TakeOver(GameObject unit, ITeamAssignment team)
	{
		if (!TakingOver.Contains(unit) || !CanTakeOver(unit, team))
			return;

		TakingOver.Clear();
		TeamAssignment.Team = team.Team;

		foreach (var listener in GetComponents<ITakeOverListener>())
			listener.OnTakeOver(unit, team, TakeOverStatus.Completed);
	}

	public void CancelTakeOver(GameObject unit)
	{
		TakingOver.Remove(unit);
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
