using UnityEngine;

/// <summary>
/// The side a unit fights on; IsAlly and IsEnemy take a unit root or one of its part objects.
/// </summary>
public interface ITeamAssignment
{
    GameTeam Team { get; }

    bool IsAlly(GameObject other);

    bool IsEnemy(GameObject other);
}
