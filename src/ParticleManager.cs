/*
 * Keeps a lazily created singleton registry of particle prefabs by tag and size, and spawns,
 * pauses, resumes, detaches and retires their instances. Registration fills a tag-by-size grid of
 * prefab lists, and FindParticle clamps the size and picks a random prefab from a cell.
 * InstantiateParticle wraps the result in a ParticleHandle, with a null object when nothing is
 * registered. DeleteParticle stops a system at once or queues it in PendingDelete, which Update
 * drains.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class ParticleManager : MonoBehaviour
{ 
    static GameObject _InstanceObject;
    static ParticleManager _Instance;

    /// <summary>
    /// Highest numeric value in ParticleTag; the grid has one row per value from 0 to this, so
    /// every tag value must fall in that range.
    /// </summary>
    public static readonly int MAX_PARTICLE_TAG = Enumerable.Max(System.Enum.GetValues(typeof(ParticleTag)).Cast<int>());
    public const int MAX_SIZE = 9;

    public static readonly ParticleTag[] ALL_PARTICLE_TAGS = Enumerable.Range(0, MAX_PARTICLE_TAG + 1).Select(x => (ParticleTag)x).ToArray();
    public static readonly MobilityType[] ALL_SIZES = Enumerable.Range(0, MAX_SIZE + 1).Select(x => (MobilityType)x).ToArray();

    /// <summary>
    /// Indexed [tag, size]; cells stay null until something registers there, and one cell may hold
    /// several prefabs.
    /// </summary>
    List<PrefabRef>[,] ParticlePrefabs;

    List<ParticleSystem> PendingDelete;
    public float MinParticleDuration = 1;

    static GameObject CreateParticleManager()
    {
        GameObject go = new GameObject();
        go.name = "ParticleManager";
        go.AddComponent<ParticleManager>();
        return go;
    }

    public static ParticleManager Instance
    {
        get
        {
            // Reuses a scene object named ParticleManager if one exists and creates it otherwise;
            // a destroyed cached instance compares equal to null, so it is looked up again.
            if (_Instance == null)
            {
                _InstanceObject = GameObject.Find("ParticleManager");
                if (_InstanceObject == null)
                {
                    _InstanceObject = CreateParticleManager();
                }
               
                _Instance = _InstanceObject.GetComponent<ParticleManager>();
            }
            return _Instance;
        }
    }

    public void RegisterParticle(ParticleTag[] tags, int minSize, int maxSize, GameObject prefab)
    {
        RegisterParticle(tags, minSize, maxSize, new PrefabRef(prefab));
    }

    /// <summary>
    /// Registers the same prefab under each tag for every size from minSize to maxSize inclusive;
    /// both bounds must lie in 0 to MAX_SIZE, as they index the grid directly.
    /// </summary>
    public void RegisterParticle(ParticleTag[] tags, int minSize, int maxSize, PrefabRef prefabRef)
    {
        foreach (ParticleTag tag in tags)
        {
            for (int size = minSize; size <= maxSize; ++size)
            {
                RegisterParticle(tag, size, prefabRef);
            }
        }
    }

    public void RegisterParticle(ParticleTag tag, int size, PrefabRef prefabRef)
    {
        EnsureParticles();
        if (ParticlePrefabs[(int)tag, size] == null)
        {
            ParticlePrefabs[(int)tag, size] = new List<PrefabRef>();
        }
        ParticlePrefabs[(int)tag, size].Add(prefabRef);
    }

    public ParticleTag? ResolveParticle(ParticleTag[] tags)
    {
        // Returns the first tag, in array order, that has a prefab at size 0; only size 0 is
        // checked, so a tag registered only at larger sizes counts as missing here.
        for (int tagIndex = 0; tagIndex < tags.Length; ++tagIndex)
        {
            ParticleTag tag = tags[tagIndex];
            if (ParticlePrefabs[(int)tag, 0] != null && ParticlePrefabs[(int)tag, 0].Count > 0)
            {
                return tag;
            }
        }
        string message = "Particle missing for particle tags: ";
        for (int tagIndex = 0; tagIndex < tags.Length; ++tagIndex)
        {
            if (tagIndex > 0)
            {
                message += ", ";
            }
            message += tags[tagIndex];
        }
        Debug.LogWarning(message);
        return null;
    }

    public GameObject FindParticle(ParticleTag tag, int size)
    {
        // Out-of-range sizes fall to the nearest end, e.g. 12 becomes 9 and -1 becomes 0.
        size = Mathf.Clamp(size, 0, ParticleManager.MAX_SIZE);
        List<PrefabRef> prefabs = ParticlePrefabs[(int)tag, size];
        if (prefabs == null || prefabs.Count == 0)
        {
            string message = "Particle missing for particle tag: " + tag + " and size: " + size;
            Debug.LogWarning(message);
            return null;
        }
        // Integer Range excludes the upper bound, so each prefab in the cell is equally likely.
        int index = UnityEngine.Random.Range(0, prefabs.Count);
        return prefabs[index].Prefab;
    }

    public ParticleHandle InstantiateParticle(ParticleTag tag, int size, Vector3 position, Quaternion rotation)
    {
        return InstantiateParticle(tag, size, position, rotation, 1);
    }

    public ParticleHandle InstantiateParticle(ParticleTag tag, int size, Vector3 position, Quaternion rotation, float scale)
    {
        // Like the parented overload, a missing prefab is checked here before Instantiate.
        GameObject prefab = FindParticle(tag, size);
        if (prefab == null)
        {
            return new ParticleHandle(null);
        }
        // The caller's rotation is applied on top of the prefab's own, so a prefab authored with a
        // tilt keeps it.
        GameObject go = Instantiate(prefab, position, rotation * prefab.transform.rotation);
        go.transform.localScale *= scale;
        return new ParticleHandle(go);
    }

    public ParticleHandle InstantiateParticle(ParticleTag tag, int size, Transform parent, Vector3 position, Quaternion rotation)
    {
        return InstantiateParticle(tag, size, parent, position, rotation, 1);
    }

    public ParticleHandle InstantiateParticle(ParticleTag tag, int size, Transform parent, Vector3 position, Quaternion rotation, float scale)
    {
        GameObject prefab = FindParticle(tag, size);
        if (prefab == null)
        {
            return new ParticleHandle(null);
        }
        GameObject go = Instantiate(prefab, position, rotation * prefab.transform.rotation);
        go.transform.localScale *= scale;
        // Assigning transform.parent keeps the world position, so position here is in world space,
        // not relative to parent.
        go.transform.parent = parent;
        return new ParticleHandle(go);
    }

    public void PauseParticle(ParticleHandle handle)
    {
        // A handle with no object, as returned when no prefab was found, makes pause, resume,
        // delete and detach do nothing.
        GameObject go = handle.GameObject;
        if (go == null)
        {
            return;
        }
        ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            particleSystem.Pause();
            return;
        }
    }

    public void ResumeParticle(ParticleHandle handle)
    {
        GameObject go = handle.GameObject;
        if (go == null)
        {
            return;
        }
        ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            particleSystem.Play();
            return;
        }
    }

    /// <summary>
    /// Non-looping systems younger than MinParticleDuration are queued and stopped later, so short
    /// effects still show; looping ones and immediate requests stop at once and are destroyed later.
    /// </summary>
    public void DeleteParticle(ParticleHandle handle, bool immediate = false)
    {
        GameObject go = handle.GameObject;
        if (go == null)
        {
            return;
        }

        ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            // With MinParticleDuration 1, a non-looping system 0.3 s old is queued, while one 1.2
            // s old, a looping one, or an immediate request stops now.
            if (!immediate && particleSystem.time < MinParticleDuration && !particleSystem.main.loop)
            {
                PendingDelete.Add(particleSystem);
            }
            else
            {
                particleSystem.Stop();
                // Twice the main duration leaves particles already emitted time to finish before
                // the object is destroyed.
                GameObject.Destroy(go, particleSystem.main.duration * 2);
            }
            return;
        }
        TrailRenderer trailRenderer = go.GetComponent<TrailRenderer>();
        if (trailRenderer != null)
        {
            // Unparented so the trail stays where it is instead of following a parent, then
            // destroyed after twice its trail time.
            trailRenderer.transform.parent = null;
            GameObject.Destroy(go, trailRenderer.time * 2);
            return;
        }
    }

    public void DetachParticle(ParticleHandle handle)
    {
        GameObject go = handle.GameObject;
        if (go == null)
        {
            return;
        }
        go.transform.parent = null;
    }

    void EnsureParticles()
    {
        if (ParticlePrefabs == null)
        {
            // Sized MAX_PARTICLE_TAG + 1 by MAX_SIZE + 1 so the highest tag and size are valid
            // indices.
            ParticlePrefabs = new List<PrefabRef>[ParticleManager.MAX_PARTICLE_TAG + 1, ParticleManager.MAX_SIZE + 1];
        }
    }

    void Update()
    {
        int index = 0;
        // Removal swaps the last entry into the current slot and leaves index unchanged, so the
        // moved entry is checked next; list order is not kept.
        while (index < PendingDelete.Count)
        {
            ParticleSystem particle = PendingDelete[index];
            if (particle == null)
            {
                PendingDelete[index] = PendingDelete[PendingDelete.Count - 1];
                PendingDelete.RemoveAt(PendingDelete.Count - 1);
            }
            else if (particle.time > MinParticleDuration || !particle.IsAlive())
            {
                particle.Stop();
                GameObject.Destroy(particle.gameObject, particle.main.duration * 2);
                PendingDelete[index] = PendingDelete[PendingDelete.Count - 1];
                PendingDelete.RemoveAt(PendingDelete.Count - 1);
            }
            else
            {
                ++index;
            }
        }
    }

    void Awake()
    {
        EnsureParticles();
        // Update reads PendingDelete every frame, so it must exist from Awake on.
        PendingDelete = new List<ParticleSystem>();
    }
}
