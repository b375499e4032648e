using UnityEngine;

/// <summary>
/// Holds the team a spawner gives a unit. The other object's team is read from it or its parents
/// (parts are children of their unit); an object with no team is no ally and counts as an enemy,
/// as the callers treat such targets.
/// </summary>
public class IdentTeamAssignment : MonoBehaviour, ITeamAssignment
{
    public GameTeam Team;

    GameTeam ITeamAssignment.Team
    {
        get { return Team; }
    }

    public bool IsAlly(GameObject other)
    {
        ITeamAssignment otherTeam = other.GetComponentInParent<ITeamAssignment>();
        return otherTeam != null && otherTeam.Team == Team;
    }

    public bool IsEnemy(GameObject other)
    {
        ITeamAssignment otherTeam = other.GetComponentInParent<ITeamAssignment>();
        return otherTeam == null || otherTeam.Team != Team;
    }
}
