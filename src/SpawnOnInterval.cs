/*
 * Spawns units through the unit spawner while its own object is alive, tracks them, and can
 * replace dead ones. SpawnCount is the number of live tracked spawns, refreshed by
 * UpdateDeadSpawn, while RespawnCount only grows until a takeover resets it. A negative SpawnLimit
 * lifts both caps. On death it can kill its live spawns, and a completed takeover re-adopts the
 * spawns now allied to the new team.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(IDeathController))]
[RequireComponent(typeof(IUnitSpawner))]
public class SpawnOnInterval : MonoBehaviour, IDeathListener, ITakeOverListener
{
    bool UseFixedUpdate => GameSpeedManager.Instance.SuperSpeed;
    [FormerlySerializedAs("RepawnDead")]
    public bool RespawnDead = true;
    public bool KillSpawnsOnDeath = true;

    public int SpawnLimit;
    public float SpawnInterval = 10f;
    public float RespawnInterval = 20f;
    public float MinSpawnRadius = 5f;

    [ComponentReference]
    IDeathController DeathController;

    public float LastSpawn = 0;

    public List<GameObject> Spawns;
    public List<GameObject> AllSpawns;

    public int SpawnCount;
    public int RespawnCount;

    [ComponentReference]
    IUnitSpawner UnitSpawner;

    /// <summary>
    /// CanSpawn caps interval spawning by the total spawned, and CanRespawn caps the slower
    /// RespawnInterval path by the live count.
    /// </summary>
    bool CanSpawn => RespawnCount < SpawnLimit || SpawnLimit < 0;
    bool CanRespawn => SpawnCount < SpawnLimit || SpawnLimit < 0;

    void UpdateSpawn()
    {
        // While the live count sits at the limit, the timer keeps restarting. With limit 3,
        // SpawnInterval 10 and RespawnInterval 20, spawns come at once (Start backdates), then
        // after 10 s and 20 s, and a replacement comes 20 s after pruning notices a free slot.
        // With limit 0 it never spawns.
        if (SpawnCount == SpawnLimit && SpawnLimit >= 0)
        {
            LastSpawn = Time.time;
        }

        if ((Time.time - LastSpawn >= SpawnInterval && CanSpawn)
            || (Time.time - LastSpawn >= RespawnInterval && CanRespawn))
        {
            LastSpawn = Time.time;
            var spawned = UnitSpawner.SpawnUnit();
            
            // A null result from the spawner still restarts the timer but changes no counts.
            if (spawned != null)
            {
                Spawns.Add(spawned);
                AllSpawns.Add(spawned);
                SpawnCount++;
                RespawnCount++;
            }
        }
    }

    bool IsValidSpawn(GameObject g)
    {
        if (g == null) return false;

        var death = g.GetComponent<IDeathController>();

        return death == null || !death.IsDead;
    }

    float LastDeadSpawnUpdate;
    public float DeadSpawnUpdateInterval = 1f;

    void UpdateDeadSpawn()
    {
        if (!RespawnDead) return;

        // Pruning runs only with a positive limit and at most once per DeadSpawnUpdateInterval. It
        // drops destroyed and dead entries.
        if (SpawnLimit > 0 && Time.time - LastDeadSpawnUpdate > DeadSpawnUpdateInterval)
        {
            LastDeadSpawnUpdate = Time.time;
            Spawns = Spawns.Where(g => IsValidSpawn(g)).ToList();
            SpawnCount = Spawns.Count;
        }
    }

    void IDeathListener.OnDeath()
    {
        // Only spawns still in Spawns are killed, so units already pruned are unaffected.
        if (KillSpawnsOnDeath)
        {
            foreach (var spawn in Spawns)
            {
                if (spawn == null) continue;
                var death = spawn.GetComponent<IDeathController>();

                if (death != null && !death.IsDead)
                {
                    death.Die();
                }
            }
        }
    }

    void DoUpdate()
    {
        if (DeathController.IsDead) return;

        UpdateDeadSpawn();
        UpdateSpawn();
    }

    void Update()
    {
        if (!UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void FixedUpdate()
    {
        if (UseFixedUpdate)
        {
            DoUpdate();
        }
    }

    void Start()
    {
        LastSpawn = Time.time - SpawnInterval;
    }

    void Awake()
    {
        ComponentReference.Init(this);

        if (Spawns == null)
        {
            Spawns = new List<GameObject>();
        }
    }

    public void OnTakeOver(GameObject other, ITeamAssignment team, TakeOverStatus status)
    {
        if (status == TakeOverStatus.Completed)
        {
            // AllSpawns keeps every unit ever spawned, so units now allied to the new team are
            // re-adopted. Both counters restart from that count, and the timer restarts.
            Spawns = AllSpawns.Where(s => team.IsAlly(s)).ToList();
            SpawnCount = Spawns.Count;
            RespawnCount = SpawnCount;
            LastSpawn = Time.time;
        }
    }
}
