/*
 * Contract listing detected allies with a count, a validity test and a first-ally getter.
 */
using UnityEngine;

public interface IAllyDetectionState
{
    int AllyCount { get; }

    GameObject[] Allies { get; }

    bool IsValidAlly(GameObject g);

    GameObject GetFirstAlly();
}
