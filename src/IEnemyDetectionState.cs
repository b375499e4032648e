/*
 * Contract for detected enemies in immediate, near and far tiers, each with an array, a count and
 * a first-entry getter, plus a general validity test and separate Is and Keep tests for the
 * immediate and near tiers.
 */
using UnityEngine;

public interface IEnemyDetectionState
{
    GameObject[] NearEnemies { get; }

    GameObject[] FarEnemies { get; }

    GameObject[] ImmediateEnemies { get; }

    int NearEnemyCount { get; }

    int FarEnemyCount { get; }

    int ImmediateEnemyCount { get; }

    GameObject GetFirstNearEnemy();

    GameObject GetFirstFarEnemy();

    GameObject GetFirstImmediateEnemy();

    bool IsValidTarget(GameObject g);

    bool IsImmediateTarget(GameObject g);
    bool KeepImmediateTarget(GameObject g);

    bool IsNearTarget(GameObject g);
    bool KeepNearTarget(GameObject g);
}
