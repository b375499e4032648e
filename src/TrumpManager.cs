using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the battle's units with the team they were spawned for and ends the battle once at most
/// one team has something left to fight with: that team wins, or it is a draw when none has. It
/// then builds the GamePlayStats, tells every ITrumpListener in the scene and, EndDelay seconds
/// later, hands the stats to GameManager.GamePlayEnded. Found by name or created, per scene.
/// </summary>
public class TrumpManager : MonoBehaviour
{
    private static GameObject _Instance;

    /// <summary>
    /// Seconds between the decision (banner) and GameManager.GamePlayEnded.
    /// </summary>
    public float EndDelay = 3.0f;

    private class Registration
    {
        public GameObject Unit;
        public GameTeam Team;
        public UnitIdent Ident;
        public bool IsExplosive;
        public bool CanTakeOver;
        public bool CanImmobilize;
        public bool IsLandMine;
        public IDeathController DeathController;
        public IImmobilizable Immobilizable;
        public IRepairable Repairable;
        public IExplosive Explosive;
        public ITeamAssignment TeamAssignment;
    }

    private List<Registration> Units = new List<Registration>();

    /// <summary>
    /// Null until the battle is decided.
    /// </summary>
    public GamePlayStats Stats { get; private set; }

    static GameObject CreateTrumpManager()
    {
        GameObject go = new GameObject();
        go.name = "TrumpManager";
        go.AddComponent<TrumpManager>();
        return go;
    }

    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("TrumpManager");
                if (_Instance == null)
                {
                    _Instance = CreateTrumpManager();
                }
            }
            return _Instance;
        }
    }

    public static TrumpManager Instance
    {
        get { return InstanceObject.GetComponent<TrumpManager>(); }
    }

    public void RegisterWithTeam(GameObject spawn, GameTeam team)
    {
        IUnitClass unitClass = spawn.GetComponent<IUnitClass>();
        UnitType type = unitClass.UnitType;
        IImmobilizable immobilizable = spawn.GetComponent<IImmobilizable>();

        Units.Add(new Registration()
        {
            Unit = spawn,
            Team = team,
            Ident = unitClass.UnitIdent,
            IsExplosive = type == UnitType.LandMine || type == UnitType.HeavyLandMine || type == UnitType.TrackedMine,
            CanTakeOver = spawn.GetComponent<ITakeOverController>() != null,
            CanImmobilize = immobilizable != null && immobilizable.IsUnitImmobilizable,
            IsLandMine = type == UnitType.LandMine || type == UnitType.HeavyLandMine,
            DeathController = spawn.GetComponent<IDeathController>(),
            Immobilizable = immobilizable,
            Repairable = spawn.GetComponent<IRepairable>(),
            Explosive = spawn.GetComponent<IExplosive>(),
            TeamAssignment = spawn.GetComponent<ITeamAssignment>()
        });
    }

    private bool IsKilled(Registration unit)
    {
        // A destroyed object compares equal to null.
        if (unit.Unit == null)
            return true;
        if (unit.DeathController != null && unit.DeathController.IsDead)
            return true;
        return unit.IsExplosive && unit.Explosive != null && unit.Explosive.IsExploded;
    }

    private bool IsTakenOver(Registration unit)
    {
        return unit.TeamAssignment != null && unit.TeamAssignment.Team != unit.Team;
    }

    private bool IsImmobilized(Registration unit)
    {
        return unit.Immobilizable != null && unit.Immobilizable.IsImmobilized;
    }

    /// <summary>
    /// Something to fight with: a living unit, mobile or being repaired, that is neither a land
    /// mine nor a base to take over (bases change side rather than fight).
    /// </summary>
    private bool CanFight(Registration unit)
    {
        if (unit.IsLandMine || unit.CanTakeOver || IsKilled(unit))
            return false;
        return !IsImmobilized(unit) || (unit.Repairable != null && unit.Repairable.IsRepairing);
    }

    private GamePlayStats BuildStats(GameTeam? winner)
    {
        GamePlayStats stats = new GamePlayStats();
        stats.Winner = winner;

        foreach (GameTeam team in Enum.GetValues(typeof(GameTeam)))
            stats.TeamStats[team] = new GamePlayTeamStats();

        foreach (Registration unit in Units)
        {
            GamePlayTeamStats teamStats = stats.TeamStats[unit.Team];
            GamePlayUnitStats unitStats;
            if (!teamStats.UnitStats.TryGetValue(unit.Ident, out unitStats))
            {
                unitStats = new GamePlayUnitStats();
                unitStats.IsExplosive = unit.IsExplosive;
                unitStats.CanTakeOver = unit.CanTakeOver;
                unitStats.CanImmobilize = unit.CanImmobilize;
                teamStats.UnitStats[unit.Ident] = unitStats;
            }

            unitStats.UnitsUsed++;
            if (IsKilled(unit))
                unitStats.UnitsKilled++;
            else if (IsTakenOver(unit))
                unitStats.UnitsTakenOver++;
            else if (IsImmobilized(unit))
                unitStats.UnitsImmobilized++;
            else
                unitStats.UnitsOkay++;
        }

        return stats;
    }

    /// <summary>
    /// The winner rule: the only team that can still fight wins; when no team can, it is a draw.
    /// Returns false while two or more teams can fight.
    /// </summary>
    private bool TryGetWinner(out GameTeam? winner)
    {
        List<GameTeam> fighting = Units.Where(CanFight).Select(u => u.Team).Distinct().ToList();
        winner = null;
        if (fighting.Count > 1)
            return false;
        if (fighting.Count == 1)
            winner = fighting[0];
        return true;
    }

    private IEnumerator EndGamePlay()
    {
        yield return new WaitForSeconds(EndDelay);
        GameManager.Instance.GamePlayEnded(Stats);
    }

    /// <summary>
    /// Judged after every Update, so units spawned this frame are already registered.
    /// </summary>
    void LateUpdate()
    {
        if (Stats != null || LoadingManager.Instance.IsLoading)
            return;

        GameTeam? winner;
        if (!TryGetWinner(out winner))
            return;

        Stats = BuildStats(winner);

        foreach (ITrumpListener listener in FindObjectsOfType<MonoBehaviour>().OfType<ITrumpListener>())
            listener.OnGamePlayEnded(Stats);

        StartCoroutine(EndGamePlay());
    }
}
