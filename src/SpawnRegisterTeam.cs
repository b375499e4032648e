/*
 * Registers each new spawn with TrumpManager under a team. An ITeamAssignment on this point's
 * object overrides the Team field and is cached once found.
 */
using UnityEngine;

public class SpawnRegisterTeam : MonoBehaviour, ISpawnExtension
{
    public GameTeam Team;

    private ITeamAssignment TeamAssignment;

    void ISpawnExtension.OnNewSpawn(GameObject spawn)
    {
        GameTeam team = this.Team;

        if (TeamAssignment == null)
            TeamAssignment = gameObject.GetComponent<ITeamAssignment>();

        if (TeamAssignment != null)
            team = TeamAssignment.Team;

        TrumpManager.Instance.RegisterWithTeam(spawn, team);
    }
}
