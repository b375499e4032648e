/*
 * Registers each part object of a new spawn's IUnitInfo with TargetManager, so every part becomes
 * a separate target.
 */
using UnityEngine;

public class SpawnRegisterTarget : MonoBehaviour, ISpawnExtension
{
    void ISpawnExtension.OnNewSpawn(GameObject spawn)
    {
        IUnitInfo unitInfo = spawn.GetComponent<IUnitInfo>();

        foreach (IUnitPartInfo unitPartInfo in unitInfo.Parts)
            TargetManager.Instance.RegisterTarget(unitPartInfo.PartObject);
    }
}
