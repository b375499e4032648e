/*
 * Spawns units for whichever team currently owns this spawner. A completed takeover overwrites
 * Team, SpawnPrefab picks the prefab listed for that team, and DoSpawnUnit places it at the anchor
 * and stamps it with the same team. Team therefore decides both the prefab and the allegiance of
 * every later spawn.
 */
using UnityEngine;

public class TeamUnitSpawner : UnitSpawnerBase, ITakeOverListener {
    public TeamPrefab[] TeamPrefabs;
    public GameTeam Team;
    public Vector3 SpawnAnchor;




    public Vector3 SpawnPosition {
        get {
            // SpawnAnchor is in local space, so (0,0,2) lies along the spawner's forward axis,
            // scaled and rotated by its transform.
            return gameObject.transform.TransformPoint(SpawnAnchor);
        }
    }

    public Vector3 SpawnDirection {
        get {
            return transform.forward;
        }
    }

    void OnDrawGizmosSelected() {
        DebugExtension.DrawCylinder(SpawnPosition, SpawnPosition + new Vector3(0, 3f, 0), 1.5f);
    }

    public override GameObject SpawnPrefab {
        get {

            foreach (var tp in TeamPrefabs) {
                if (tp.Team == Team) {
                    return tp.UnitPrefab;
                }
            }

            return null;
        }
    }





    protected override GameObject DoSpawnUnit() {
        {
            var spawned = Instantiate(SpawnPrefab, SpawnPosition, transform.rotation);

            var ta = spawned.GetComponent<IdentTeamAssignment>();
            if (ta == null) {
                ta = spawned.AddComponent<IdentTeamAssignment>();
            }
            ta.Team = Team;

            return spawned;
        }


    }

    void ITakeOverListener.OnTakeOver(GameObject other, ITeamAssignment team, TakeOverStatus status) {
        if (status == TakeOverStatus.Completed) {
            Team = team.Team;
        }
    }
}
