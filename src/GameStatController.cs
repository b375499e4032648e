/*
 * Builds a side-by-side stats table for one game, with one column group per entry of Teams,
 * writing into the Headers, Okay, Immobilized and Killed Text arrays at that team's index.
 * StartGameStat clears every column and then walks the UnitType enum in declaration order. For
 * each type it appends one row per unit ident that a team actually used, then pads shorter teams
 * with dash rows so each row lines up across teams. Row names come from the spawnable registry
 * when a custom name exists, otherwise from a fixed label per type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameStatController : MonoBehaviour
{
    /// <summary>
    /// Team i writes into entry i of each Text array, so each of those arrays needs at least
    /// Teams.Length entries.
    /// </summary>
    public GameTeam[] Teams;
    public Text[] Headers;
    public Text[] Okay;
    public Text[] Immobilized;
    public Text[] Killed;

    public GamePlayStats PlayStats;

    /// <summary>
    /// Sums UnitsUsed over every team and ident in the stats, including teams not listed in Teams;
    /// a zero total switches the display to the empty message.
    /// </summary>
    private int GetTotalUnitCount(GamePlayStats stats)
    {
        int ret = 0;
        foreach (var ts in stats.TeamStats)
        {
            foreach (var us in ts.Value.UnitStats)
            {
                ret += us.Value.UnitsUsed;
            }
        }

        return ret;
    }

    /// <summary>
    /// Collects the distinct idents used by any team, so every team is checked against the same
    /// set; the HashSet drops idents that appear under several teams.
    /// </summary>
    private IEnumerable<UnitIdent> GetAllUnitIdents(GamePlayStats stats)
    {
        HashSet<UnitIdent> idents = new HashSet<UnitIdent>();

        foreach (var ts in stats.TeamStats)
        {
            var tstats = ts.Value;
            foreach (var us in tstats.UnitStats)
            {
                var ident = us.Key;

                if (!idents.Contains(ident))
                {
                    idents.Add(ident);
                }
            }
        }

        return idents;
    }

    /// <summary>
    /// Appends a base label when the ident marks a base, using "base" if BaseIdent is empty; a
    /// LightTank base with an empty BaseIdent and no custom name gives "Light tank base".
    /// </summary>
    private string GetHeaderText(UnitIdent ident)
    {
        string baseIdent = GetHeaderText(ident.SpawnableUnit);
        if (ident.Base)
        {
            baseIdent += " " + (ident.BaseIdent.Length > 0 ? ident.BaseIdent : "base");
        }
        return baseIdent;
    }

    private string GetHeaderText(SpawnableUnitIdent ident)
    {
        // A registered spawnable with a non-empty custom name overrides the type label below.
        var spawnable = SpawnableUnitRegistry.Instance.FindSpawnable(ident);
        if (spawnable != null)
        {
            // check if its custom
            if (spawnable.UnitIdent.UnitIdent.Length > 0)
                return spawnable.UnitIdent.UnitIdent;
        }

        switch (ident.UnitType)
        {
            case UnitType.LandMine:
                return "Landmine";

            case UnitType.LightTank:
                return "Light tank";

            case UnitType.MediumTank:
                return "Medium tank";

            case UnitType.HeavyTank:
                return "Heavy tank";

            case UnitType.Artillery:
                return "Artillery";

            case UnitType.AntiTank:
                return "Anti-tank";

            case UnitType.HeavyArtillery:
                return "Heavy artillery";

            case UnitType.SuperHeavyTank:
                return "Super heavy tank";

            case UnitType.HeavyLandMine:
                return "Heavy landmine";

            case UnitType.TrackedMine:
                return "Tracked mine";

            case UnitType.ArtilleryTruck:
                return "Rocket launcher truck";

            case UnitType.MilitaryBase:
                return "Military base";

            case UnitType.OfficerCar:
                return "Officer car";

            case UnitType.DiveBomber:
                return "Dive bomber";

            case UnitType.AntiAirGun:
                return "Anti-air gun";

            case UnitType.AntiAirTruck:
                return "Mobile anti-air";

            case UnitType.MilitaryBunker:
                return "Bunker";

            case UnitType.TankDestroyer:
                return "Tank destroyer";

            case UnitType.SpecialWeapon:
                return "Secret project";

            case UnitType.UltraHeavyTank:
                return "Ultra heavy tank";

            case UnitType.FighterPlane:
                return "Fighter plane";

            case UnitType.AirportBase:
                return "Airport base";

            case UnitType.ArtilleryTank:
                return "Rocket tank";

            case UnitType.HeavyTankDestroyer:
                return "Heavy tank destroyer";

            case UnitType.LightFireTank:
                return "Light fire tank";
        }
        // Types not listed above give null, which string concatenation treats as empty, so that
        // row header is blank.
        return null;
    }

    private void StartGameStat()
    {
        int count = GetTotalUnitCount(PlayStats);

        // Columns are cleared first because every row below is appended with +=.
        for (int i = 0; i < Teams.Length; i++)
        {
            Headers[i].text = string.Empty;
            Okay[i].text = string.Empty;
            Immobilized[i].text = string.Empty;
            Killed[i].text = string.Empty;
        }

        if (count == 0)
        {
            // Only the first team's header column shows the message; all other columns stay empty.
            Headers[0].text = "No units :(";
        }
        else
        {
            var idents = GetAllUnitIdents(PlayStats);
            // Enum order sets the row order, so all teams list unit types in the same sequence.
            UnitType[] unitTypes = (UnitType[])Enum.GetValues(typeof(UnitType));

            // stores how many units all teams are using before us
            int[] countSincePrevious = new int[Headers.Length];

            foreach (var type in unitTypes)
            {
                int[] countPerTeam = new int[Teams.Length];
                Array.Copy(countSincePrevious, countPerTeam, countSincePrevious.Length);

                for (int i = 0; i < Teams.Length; i++)
                {
                    var team = Teams[i];
                    // The lookup expects every entry of Teams to be present in TeamStats.
                    var ts = PlayStats.TeamStats[team];
                    
                    foreach (var ident in idents)
                    {
                        if (ident.UnitType != type)
                            continue;

                        if (!ts.UnitStats.ContainsKey(ident))
                            continue;

                        // Idents this team did not use, or used zero times, produce no row, which
                        // is why other teams may need padding.
                        if (ts.UnitStats[ident].UnitsUsed == 0)
                            continue;

                        countPerTeam[i]++;

                        string header = GetHeaderText(ident);
                        int oknum = 0;
                        int immnum = 0;
                        int lostnum = 0;
                        int num_killed = 0;

                        if (ts.UnitStats.ContainsKey(ident))
                        {
                            oknum = ts.UnitStats[ident].UnitsOkay;
                            immnum = ts.UnitStats[ident].UnitsImmobilized;
                            lostnum = ts.UnitStats[ident].UnitsTakenOver;
                            num_killed = ts.UnitStats[ident].UnitsKilled;
                        }

                        // Exactly one branch below adds a line to each stat column, keeping it
                        // level with the header; IsExplosive is checked first, then CanTakeOver,
                        // then CanImmobilize. Explosive units show the killed count as exploded in
                        // the Okay column and the okay count as not exploded in the Immobilized
                        // column.
                        Headers[i].text += header + "\n";

                        // append it
                        if (ts.UnitStats[ident].IsExplosive)
                        {
                            Okay[i].text += num_killed + " expl.\n";
                            Immobilized[i].text += oknum + " n. expl.\n";
                            Killed[i].text += "\n";
                        }
                        else if (ts.UnitStats[ident].CanTakeOver)
                        {
                            Okay[i].text += oknum + " okay\n";
                            // Take-over units show UnitsTakenOver in the middle column in place of
                            // immobilized units.
                            Immobilized[i].text += lostnum + " t.o.\n";
                            Killed[i].text += num_killed + " killed\n";
                        }
                        else if (ts.UnitStats[ident].CanImmobilize)
                        {
                            Okay[i].text += oknum + " okay\n";
                            Immobilized[i].text += immnum + " imm\n";
                            Killed[i].text += num_killed + " killed\n";
                        }
                        else
                        {
                            Okay[i].text += oknum + " okay\n";
                            Immobilized[i].text += "\n";
                            Killed[i].text += num_killed + " killed\n";
                        }
                    }
                }

                // For example, if Red used two light-tank idents and Blue used one, counts go from
                // [0,0] to [2,1], max is 2, Blue gets one dash row, and the next type starts from
                // [2,2].
                int max = Mathf.Max(countPerTeam);

                // fill up for standardized line count
                for (int i = 0; i < Teams.Length; i++)
                {
                    // we have to fill up to number max
                    while (countPerTeam[i] < max)
                    {
                        Headers[i].text += "-\n";
                        Okay[i].text += "-\n";
                        Immobilized[i].text += "-\n";
                        Killed[i].text += "-\n";

                        countPerTeam[i]++;
                    }
                }

                countSincePrevious = countPerTeam;
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole table from PlayStats, which must be set first; it can be called again
    /// because all columns are cleared before rows are added.
    /// </summary>
    public void RefreshStats()
    {
        StartGameStat();
    }
}
