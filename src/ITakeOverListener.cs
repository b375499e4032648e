/*
 * A callback that takes the other object, a team assignment and a TakeOverStatus.
 */
using UnityEngine;

public interface ITakeOverListener
{
    void OnTakeOver(GameObject other, ITeamAssignment team, TakeOverStatus status);
}
