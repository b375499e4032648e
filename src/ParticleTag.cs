/// <summary>
/// Names a kind of particle effect; ParticleManager indexes its table by the numeric value, so values
/// stay small and non-negative. Further members are chosen in the inspector.
/// </summary>
public enum ParticleTag
{
    BuildingSmoke,
    StumpExplosion,
    TreeExplosion
}
