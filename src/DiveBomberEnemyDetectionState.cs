/*
 * Enemy detection for the dive bomber, with two extra tunable values.
 */
using System;

[Serializable]
public class DiveBomberEnemyDetectionState : EnemyDetectionState
{
    public float ProtectionDistance = 100;
    public float AntiAirEnemyPrecision = 100;
}
