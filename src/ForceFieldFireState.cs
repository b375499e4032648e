/*
 * Fires whenever enemies are near and the fire controller is ready, counts each shot, and passes
 * the running count to ForceFieldFireController.
 */
using System;

[Serializable]
public class ForceFieldFireState : IntelligenceStateBase
{
    public IEnemyDetectionState EnemyDetectionState { set; get; }

    public int ReloadLevel;

    [ComponentReference]
    private IFireController FireController;

    [ComponentReference]
    private ForceFieldFireController ForceFieldFireController;

    protected override void OnUpdateState()
    {
        // EnemyDetectionState must be assigned before the first update; DieGlockeIntelligence sets
        // it during setup.
        if(EnemyDetectionState.NearEnemyCount > 0 && FireController.IsReady)
        {
            FireController.Fire();
            // One level a shot; ForceFieldFireController receives the running count.
            ReloadLevel++;
            ForceFieldFireController.SetReloadLevel(ReloadLevel);
        }
    }

    protected override void OnRegister()
    {
        // References are resolved when the state is registered, before any update.
        ComponentReference.Init(this);
    }
}
