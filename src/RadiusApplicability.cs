/*
 * Scores how strongly a bonus applies to an object from its distance to a center. The score is 1
 * inside Radius and falls linearly to 0 across Falloff beyond it. With UseTeam set, non-allies
 * score 0 when a team assignment component is present. With SnapshotAfterDeath set, OnDeath
 * records the scores of all valid targets once, and from then on CheckBonus answers from that
 * record instead of from live positions.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bonus whose applicability is defined by a radius around the bonus source
/// </summary>
public class RadiusApplicability : BonusApplicabilityBase, IBonusApplicability, IDeathListener
{
    public bool UseTeam = true;                                                     // Whether to use team checking for the applicability
    public bool IsLocal = true;                                                     // Whether the bonus center is local or absolute

    public Vector3 Center;                                                          // Bonus center
    public float Radius;                                                            // Bonus radius
    public float Falloff;                                                           // Amount by which bonus falls off by

    public bool SnapshotAfterDeath = false;                                         // Whether to snapshot the bonus on death        
    /// <summary>
    /// Null until death; once filled, it replaces the live distance checks.
    /// </summary>
    private Dictionary<GameObject, float> DeathList;                                // A snapshot after death

    [ComponentReference]
    public IDeathController DeathController;                                        // People may want to use a specific death controller rather than the first one

    // Actually check the bonus without checking for snapshoting (used to create snapshot)
    public float DoCheckBonus(GameObject g)
    {
        // Sanity check to make sure we are working on the same team, if we should be
        if (UseTeam && TeamAssignment != null && !TeamAssignment.IsAlly(g))
            return 0.0f;

        // A local center is an offset added to the object's position; the object's rotation does
        // not turn it.
        Vector3 center;
        
        // Check whether we are in the radius
        if (IsLocal)
            center = gameObject.transform.position + Center;
        else
            center = Center;
        
        float d = Vector3.Distance(g.transform.position, center);
        // Example with Radius 10 and Falloff 5: d 8 gives 1, d 12 gives 1 - 2/5 = 0.6, and d 16
        // gives 0. With Falloff 0 the second test can never pass after the first fails, so there
        // is no division by zero.
        if (d <= Radius)
            return 1.0f;
        else if (d <= Radius + Falloff)
            return 1.0f - (d - Radius) / Falloff;

        return 0.0f;
    }

    // Check bonus
    public override float CheckBonus(GameObject g)
    {
        if (SnapshotAfterDeath && DeathList != null)
        {
            float r = 0.0f;
            // Targets missing from the snapshot score 0, because TryGetValue leaves r at its
            // default.
            DeathList.TryGetValue(g, out r);
            return r;
        }   
        
        return DoCheckBonus(g);
    }

    public override string ApplicabilityDesc { get { return (UseTeam ? "allies" : "units") + " within " + Mathf.RoundToInt(Radius) + " m"; } }


    #region Implementation

    // Get the team assignment component
    private ITeamAssignment TeamAssignment { get { return gameObject.GetComponent<ITeamAssignment>(); } }

    void Awake()
    {
        ComponentReference.Init(this);
    }

    #endregion

    // Should the bonus be snapshotted when the source dies?
    void IDeathListener.OnDeath()
    {
        if (SnapshotAfterDeath)
        {
            DeathList = new Dictionary<GameObject, float>();
            foreach (GameObject t in TargetManager.Instance.ValidTargets)
            {
                float d = DoCheckBonus(t);
                // Scores below 0.2 are left out of the snapshot, so those targets get 0 after
                // death.
                if (d >= 0.2f)
                    DeathList.Add(t, d);
            }
        }
    }
}
