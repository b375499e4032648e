/*
 * Makes this object the base unit of each new spawn that carries an IRespawnBase.
 */
using UnityEngine;

public class RegisterRespawnBase : MonoBehaviour, ISpawnExtension
{
    public void OnNewSpawn(GameObject spawn)
    {
        var respawnBase = spawn.GetComponent<IRespawnBase>();

        if (respawnBase != null)
        {
            respawnBase.SetBaseUnit(gameObject);
        }
    }
}
