/*
 * Periodically scans the target manager's valid targets, scores and sorts them, and fills three
 * capped lists of immediate, near and far enemies for target selection to read. OnRegister must
 * size the result arrays before OnUpdateState runs DetectEnemies, which happens once per
 * DetectionFrequency seconds. Subclasses supply the validity, preference, nearness and immediacy
 * tests, and the base combines them into a sort key and into entry and keep thresholds. The
 * GetFirst accessors recheck validity between scans and shrink their lists as targets become
 * invalid.
 */
using Pathfinding;
using UnityEngine;
using System;
using UnityEngine.Serialization;

///<summary> Support detection of nearby enemies </summary>
public abstract class EnemyDetectionStateBase : IntelligenceStateBase, IEnemyDetectionState {
    /// <summary> Seconds between each detection attempt </summary>
	public float DetectionFrequency = 0.5f;
	/// <summary>
	/// Time.time of the last scan; OnEnter sets it to a random point up to one interval back, which
	/// spreads the first scan across that interval.
	/// </summary>
	public float LastDetection = -1.0f;
    public GameObject[] NearEnemies { get; private set; }
    public GameObject[] FarEnemies { get; private set; }
    public GameObject[] ImmediateEnemies { get; private set; }
    public int ImmediateEnemyCount { get; private set; }
    public int NearEnemyCount { get; private set; }
    public int FarEnemyCount { get; private set; }

    [FormerlySerializedAs("ImmediateEnemyCount")]
    public int MaxImmediateEnemyCount = 6;

    [FormerlySerializedAs("NearEnemyCount")]
    public int MaxNearEnemyCount = 6;

    [FormerlySerializedAs("FarEnemyCount")]
    public int MaxFarEnemyCount = 6;

    /// <summary>
    /// Randomness of ordering between enemies. Can be used to create natural variation of enemies. <br />
    /// Example: 20% randomness two similar enemies "two entities with same unit type, mobility type and preference", the order may move up and down 20%
    /// </summary>
    public float OrderRandomness = 0.2f;

    /// <summary>
    /// These buffers are static, so every instance shares them; DetectEnemies fills and sorts them
    /// within a single call, and one scan never holds more than 1000 entries.
    /// </summary>
    private static float[] KeyBuffer = new float[1000];
    private static GameObject[] Buffer = new GameObject[1000];

    private const int BUFFER_SIZE = 1000;

    
    public abstract bool IsValidTarget(GameObject g);
    public abstract float GetImmediateTarget(GameObject g);

    /// <summary> Check if target is within immediate radius </summary>
    /// <returns> true if a target is immediate </returns>
    public virtual bool IsImmediateTarget(GameObject g) {
        // Paired with the 0.01 threshold in KeepImmediateTarget, a target becomes immediate only
        // at a factor near 1 but is dropped only near 0, giving hysteresis.
        return GetImmediateTarget(g) >= 0.99f;
    }

    public abstract bool IsNearTarget(GameObject g);
    public abstract bool KeepNearTarget(GameObject g);
    public virtual bool KeepImmediateTarget(GameObject g) {
        return GetImmediateTarget(g) > 0.01f;
    }
    public abstract int GetPreference(GameObject g);

    protected override void OnEnter() {
        LastDetection = Time.time - UnityEngine.Random.Range(0f, DetectionFrequency);
    }

    private float GetImmediateOrder(GameObject g) {
        // Array.Sort is ascending, so each preference step lowers the key by 10000 and outweighs
        // the distance term. Example: preference 1, factor 1, distance 50 and random 1.1 give
        // -10000 + 55 = -9945, which sorts ahead of a preference-0 target. A target whose
        // immediate factor is 0 gets only the preference term.
        float priority = GetPreference(g) * -10000f;
        priority += GetImmediateTarget(g) * Vector3.Distance(g.transform.position, GameObject.transform.position) * UnityEngine.Random.Range(1f - OrderRandomness, 1f + OrderRandomness);
        return priority;
    }

    protected virtual void DetectEnemies() {
        TargetManager tm = TargetManager.Instance;
        float[] keys = KeyBuffer;
        GameObject[] entities = Buffer;
        int bufferCount = 0;
        // Keys and targets share slot indices so that the keyed sort reorders both arrays
        // together.
        for (int i = 0; i < tm.ValidTargets.Count; i++) {
            GameObject g = tm.ValidTargets[i];
            if (IsValidTarget(g)) {
                keys[bufferCount] = GetImmediateOrder(g);
                entities[bufferCount] = g;
                bufferCount++;
                if (bufferCount >= KeyBuffer.Length) break;
            }
        }

        // Sort all entities by a key, with no memory overhead
        Array.Sort(keys, entities, 0, bufferCount);

        NearEnemyCount = 0;
        FarEnemyCount = 0;
        ImmediateEnemyCount = 0;

        // Fills each category from the sorted order up to its cap; a target can be both immediate
        // and near or far, while near and far never overlap.
        for (int i = 0; i < bufferCount; i++) {
            GameObject g = Buffer[i];

            int capUsage = 0;

            if (ImmediateEnemyCount < MaxImmediateEnemyCount) {
                if (IsImmediateTarget(g)) {
                    ImmediateEnemies[ImmediateEnemyCount] = g;
                    ImmediateEnemyCount++;
                }
            } else capUsage++;

            if (NearEnemyCount < MaxNearEnemyCount) {
                if (IsNearTarget(g)) {
                    NearEnemies[NearEnemyCount] = g;
                    NearEnemyCount++;
                }
            } else capUsage++;

            if (FarEnemyCount < MaxFarEnemyCount) {
                if (!IsNearTarget(g)) {
                    FarEnemies[FarEnemyCount] = g;
                    FarEnemyCount++;
                }
            } else capUsage++;

            // All three caps are full, so no later entry could be added.
            if (capUsage == 3) break;
        }
    }

    protected override void OnUpdateState() {
        if (Time.time - LastDetection > DetectionFrequency) {
            DetectEnemies();
            LastDetection = Time.time;
        }
    }

    protected override void OnRegister() {
        // DetectEnemies writes up to the Max counts into these arrays, so they must exist before
        // the first scan; changing a Max after registration does not resize them.
        ImmediateEnemies = new GameObject[MaxImmediateEnemyCount];
        NearEnemies = new GameObject[MaxNearEnemyCount];
        FarEnemies = new GameObject[MaxFarEnemyCount];
    }

    public GameObject GetFirstNearEnemy() {
        if (NearEnemyCount == 0) return null;
        // When the head is invalid, the first valid later entry moves to the head, the last entry
        // fills its old slot, and the count drops by one. Example: [A invalid, B, C] becomes [B,
        // C] with a count of 2.
        if (!IsValidTarget(NearEnemies[0])) {
            NearEnemies[0] = null;
            for (int i = 1; i < NearEnemyCount; i++) {
                GameObject g = NearEnemies[i];
                if (IsValidTarget(g)) {
                    NearEnemies[0] = g;
                    NearEnemies[i] = NearEnemies[NearEnemyCount - 1];
                    break;
                }
            }

            NearEnemyCount--;
        }

        return NearEnemyCount > 0 ? NearEnemies[0] : null;
    }

    public GameObject GetFirstImmediateEnemy() {
        if (ImmediateEnemyCount == 0) return null;
        
        // Same head compaction as GetFirstNearEnemy, applied to the immediate list.
        if (!IsValidTarget(ImmediateEnemies[0])) {
            ImmediateEnemies[0] = null;
            for (int i = 1; i < ImmediateEnemyCount; i++) {
                GameObject g = ImmediateEnemies[i];
                if (IsValidTarget(g)) {
                    ImmediateEnemies[0] = g;
                    ImmediateEnemies[i] = ImmediateEnemies[ImmediateEnemyCount - 1];
                    break;
                }
            }
            ImmediateEnemyCount--;
        }

        return ImmediateEnemyCount > 0 ? ImmediateEnemies[0] : null;
    }

    public GameObject GetFirstFarEnemy() {
        if (FarEnemyCount == 0) return null;

        // Same head compaction, applied to the far list.
        if (!IsValidTarget(FarEnemies[0])) {
            FarEnemies[0] = null;
            for (int i = 1; i < FarEnemyCount; i++) {
                GameObject g = FarEnemies[i];
                if (IsValidTarget(g)) {
                    FarEnemies[0] = g;
                    FarEnemies[i] = FarEnemies[FarEnemyCount - 1];
                    break;
                }
            }
            FarEnemyCount--;
        }

        return FarEnemyCount > 0 ? FarEnemies[0] : null;
    }
}
