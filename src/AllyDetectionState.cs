/*
 * Finds the nearest allies of the owning object among TargetManager's valid targets and keeps them
 * in an array ordered by distance. OnEnter allocates that array and staggers the first scan,
 * OnUpdateState rescans every DetectionFrequency seconds, and GetFirstAlly returns the nearest
 * entry that still passes IsValidAlly, which subclasses define.
 */
using UnityEngine;
using System.Linq;
using System;

public abstract class AllyDetectionStateBase : IntelligenceStateBase, IAllyDetectionState
{
    /// <summary>
    /// Static, so every instance of every subclass reuses the same scratch storage for each scan
    /// instead of allocating.
    /// </summary>
    private static float[] KeyBuffer = new float[BUFFER_SIZE];
    private static GameObject[] Buffer = new GameObject[BUFFER_SIZE];
    private const int BUFFER_SIZE = 1000;

    public int AllyCount { get; private set; }
    [UnityEngine.Serialization.FormerlySerializedAs("AllyCount")]
    public int MaxAllyCount = 20;
    public float AwarenessDistance = 1000f;

    /// <summary>
    /// Sized to MaxAllyCount in OnEnter; only the first AllyCount slots are current, and later
    /// slots may hold objects from older scans.
    /// </summary>
    public GameObject[] _Allies;
    public GameObject[] Allies
    {
        get { return _Allies; }
        private set { _Allies = value; }
    }

    public abstract bool IsValidAlly(GameObject g);

    

    public float LastDetection = -1f;
    public float DetectionFrequency = 0.5f;
    private void DetectAllies()
    {
        TargetManager instance = TargetManager.Instance;
        GameObject[] buffer = Buffer;
        float[] keyBuffer = KeyBuffer;
        int currentIndex = 0;
        for (int i = 0; i < instance.ValidTargets.Count; i++)
        {
            GameObject g = instance.ValidTargets[i];
            float distance = Vector3.Distance(g.transform.position, GameObject.transform.position);
            if (IsValidAlly(g) &&
                distance <= AwarenessDistance)
            {
                keyBuffer[currentIndex] = distance;
                buffer[currentIndex] = g;
                currentIndex++;
                if (currentIndex >= KeyBuffer.Length)
                    break;
            }
        }
        // Sorts the distances ascending and moves the objects with them, so the nearest comes
        // first. Example: distances 30, 10, 20 become 10, 20, 30, and with MaxAllyCount 2 only the
        // objects at 10 and 20 are copied.
        Array.Sort(keyBuffer, buffer, 0, currentIndex);
        AllyCount = Mathf.Min(currentIndex, MaxAllyCount);
        for (int i = 0; i < AllyCount; i++)
        {
            Allies[i] = buffer[i];
        }
    }

    protected override void OnUpdateState()
    {
        if (Time.time - LastDetection > DetectionFrequency)
        {
            LastDetection = Time.time;
            DetectAllies();
        }
    }

    protected override void OnEnter()
    {
        // Backdating by a random part of the interval spreads many units' first scans over time,
        // and each unit still scans within one DetectionFrequency.
        LastDetection = Time.time - UnityEngine.Random.Range(0f, DetectionFrequency);
        Allies = new GameObject[MaxAllyCount];
    }

    public GameObject GetFirstAlly()
    {
        if (AllyCount == 0)
            return null;
        // A stale first entry is replaced by the first valid later one, which is the nearest still
        // valid because the array is sorted; its slot takes the last entry and the count drops by
        // one, or falls to 0 if none is valid.
        if (!IsValidAlly(Allies[0]))
        {
            bool found = false;
            for (int i = 1; i < AllyCount; i++)
            {
                GameObject g = Allies[i];
                if (IsValidAlly(g))
                {
                    Allies[0] = g;
                    Allies[i] = Allies[AllyCount - 1];
                    found = true;
                    break;
                }
            }
            AllyCount = found ? AllyCount - 1 : 0;
        }
        return AllyCount > 0 ? Allies[0] : null;
    }
}


[System.Serializable]
public class AllyDetectionState : AllyDetectionStateBase
{
    public UnitSet ValidUnitSet;
    private FastUnitSet FastValidUnitSet;

    public override bool IsValidAlly(GameObject g)
    {
        if (g == null || g == GameObject)
            return false;
        ITeamAssignment teamAssignment = g.GetComponent<ITeamAssignment>();
        IDeathController deathController = g.GetComponent<IDeathController>();
        IUnitClass unitClass = g.GetComponent<IUnitClass>();
        // An ally with no IDeathController counts as alive.
        return teamAssignment != null && teamAssignment.IsAlly(GameObject)
            && (deathController == null || !deathController.IsDead)
            && unitClass != null
            && FastValidUnitSet.Contains(unitClass.UnitType, unitClass.MobilityType, true);
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        // IsValidAlly reads this set, so allies can only be checked after the state has been
        // entered.
        FastValidUnitSet = new FastUnitSet(ValidUnitSet);
    }
}
