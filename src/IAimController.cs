/*
 * Contract giving blind-spot and striking distances and visibility tests for a point or an object.
 */
using UnityEngine;

public interface IAimController
{
    float BlindSpotDistance { get; }

    float StrikingDistance { get; }

    bool IsTargetVisible(Vector3 target);

    bool IsTargetVisible(GameObject target);
}
