/*
 * Builds a display-only copy of a unit under this transform: LoadPreview replaces any current copy
 * and UnloadPreview destroys it. Loaded and CurrentUnitIdent let callers skip reloading the same
 * unit.
 */
using UnityEngine;

public class UnitPreviewLoader : MonoBehaviour
{
    public GameObject CurrentPreview;
    public bool Loaded = false;
    public SpawnableUnitIdent CurrentUnitIdent;

    /// <summary>
    /// When the registry prefab is an IUnitSpawner, the prefab it spawns is used instead, so the
    /// copy is the unit itself. Destroy takes effect at the end of the frame, so the old and new
    /// copies briefly coexist.
    /// </summary>
    public GameObject LoadPreview(SpawnableUnitIdent unitIdent)
    {
        if (CurrentPreview != null)
        {
            Destroy(CurrentPreview);
        }

        CurrentUnitIdent = unitIdent;

        var spawnable = SpawnableUnitRegistry.Instance.FindSpawnable(unitIdent);
        var prefab = SpawnableUnitRegistry.Instance.GetSpawnablePrefab(spawnable);

        var spawn = prefab.GetComponent<IUnitSpawner>();
        if (spawn != null)
        {
            prefab = spawn.SpawnPrefab;
        }

        // The copy starts at the local origin with identity rotation, then RotatePreview turns it
        // 20 degrees per second about Vector3.up.
        CurrentPreview = Instantiate<GameObject>(prefab, this.transform);

        CurrentPreview.transform.localPosition = new Vector3(0f, 0f, 0f);
        CurrentPreview.transform.localRotation = Quaternion.identity;

        var rotate = CurrentPreview.AddComponent<RotatePreview>();
        rotate.Axis = Vector3.up;
        rotate.Speed = 20f;

        // Strips behaviour so the copy only sits and spins. Animators, AI, camera perspectives,
        // the indicator and the pathfinder are removed, rigidbodies are made kinematic so physics
        // cannot move it, and audio is muted. The AI, indicator, pathfinder and audio lookups
        // cover only the root object.
        var animators = CurrentPreview.GetComponentsInChildren<Animator>();
        foreach (var anim in animators)
        {
            Destroy(anim);
        }

        var rigids = CurrentPreview.GetComponentsInChildren<Rigidbody>();
        foreach (var r in rigids)
        {
            r.isKinematic = true;
        }

        var unitIntel = CurrentPreview.GetComponent<IUnitIntelligence>() as MonoBehaviour;

        if (unitIntel != null)
        {
            Destroy(unitIntel);
        }

        var cameraPersp = CurrentPreview.GetComponentsInChildren<ICameraPerspective>();
        foreach (var persp in cameraPersp)
        {
            Destroy(persp as MonoBehaviour);
        }

        var unitIndicator = CurrentPreview.GetComponent<UnitIndicator>();
        if (unitIndicator != null)
        {
            Destroy(unitIndicator);
        }

        var pathfinder = CurrentPreview.GetComponent<IPathfinderUpdate>() as MonoBehaviour;
        if (pathfinder != null)
        {
            Destroy(pathfinder);
        }

        var sources = CurrentPreview.GetComponents<AudioSource>();
        foreach (var s in sources)
        {
            s.mute = true;
        }

        Loaded = true;

        return CurrentPreview;
    }

    public void UnloadPreview()
    {
        if (CurrentPreview != null)
        {
            Destroy(CurrentPreview);
            CurrentPreview = null;
        }

        Loaded = false;
    }
}
