/*
 * Base for spawning points. On Start and on each Update while not loading, it takes the subclass's
 * new spawns and passes each one to every ISpawnExtension on the point. It then destroys the
 * point's GameObject if DestroyAfterSpawn is set. Subclasses that spawn only once must return an
 * empty batch on later calls themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SpawningPointBase : MonoBehaviour
{
    public Boolean DestroyAfterSpawn = true;

    [ComponentReferenceList]
    private ISpawnExtension[] SpawnExtensions;

    protected abstract IEnumerable<GameObject> GetNewSpawns();

    private void UpdateSpawning()
    {
        IEnumerable<GameObject> newSpawns = GetNewSpawns();

        foreach (GameObject spawn in newSpawns)
            foreach (ISpawnExtension spawnExtension in this.SpawnExtensions)
                spawnExtension.OnNewSpawn(spawn);
    }

    private void UpdateDestroy()
    {
        if (DestroyAfterSpawn)
            GameObject.Destroy(gameObject);
    }

    void Update()
    {
        // While loading, both spawning and destruction wait for a later frame.
        if (LoadingManager.Instance.IsLoading)
            return;

        this.UpdateSpawning();
        this.UpdateDestroy();
    }

    protected virtual void StartSpawning()
    {
        if (LoadingManager.Instance.IsLoading)
            return;

        this.UpdateSpawning();
        this.UpdateDestroy();
    }

    void Start()
    {
        StartSpawning();
    }
}
