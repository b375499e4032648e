/*
 * Keeps a scene-wide list of living targets, reached through a singleton object that is found or
 * created on first use. Targets join through RegisterTarget, and reading ValidTargets drops null
 * or dead entries at most once per frame before returning the shared list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TargetManager : MonoBehaviour
{
    List<GameObject> _ValidTargets;

    static GameObject CreateTargetManager()
    {
        var gameObject = new GameObject();
        gameObject.AddComponent<TargetManager>();
        return gameObject;
    }
    
    public static GameObject _Instance;
    
    static GameObject GetOrCreateTargetManager()
    {
        // Reuses an object named TargetManager in the scene, else creates a fresh one.
        var gameObject = GameObject.Find("TargetManager");
        if (gameObject == null)
        {
            gameObject = CreateTargetManager();
        }
        return gameObject;
    }
    
    public static GameObject InstanceObject
    {
        get
        {
            // Unity's null check is also true once the object is destroyed, so a replacement is
            // found or made then.
            if (_Instance == null)
            {
                _Instance = GetOrCreateTargetManager();
            }
            return _Instance;
        }
    }
    
    public static TargetManager Instance
    {
        get
        {
            var obj = InstanceObject;
            return obj.GetComponent<TargetManager>();
        }
    }

    bool IsGeneralValidTarget(GameObject target)
    {
        if (target == null)
        {
            return false;
        }
        // Objects without a death controller always count as valid.
        var deathController = target.GetComponent<IDeathController>();
        if (deathController != null)
        {
            if (deathController.IsDead)
            {
                return false;
            }
        }
        return true;
    }

    float LastTargetUpdate = -1;

    void DoUpdateTargets()
    {
        _ValidTargets = _ValidTargets.Where(g => IsGeneralValidTarget(g)).ToList();
        LastTargetUpdate = Time.frameCount;
    }

    void EnsureValidTargets()
    {
        // Holds the frame number of the last filtering, starting at -1 so the first read filters;
        // e.g. after filtering in frame 10, later reads in frame 10 skip it and frame 11 filters
        // again.
        if (LastTargetUpdate >= Time.frameCount)
        {
            return;
        }
        DoUpdateTargets();
    }

    public List<GameObject> ValidTargets
    {
        get
        {
            EnsureValidTargets();
            return _ValidTargets;
        }
    }

    public void RegisterTarget(GameObject newTarget)
    {
        if (IsGeneralValidTarget(newTarget))
        {
            // Goes through ValidTargets, so the list is filtered for this frame before the new
            // target is added; duplicates are not checked.
            ValidTargets.Add(newTarget);
        }
    }

    void Awake()
    {
        // Created here, so ValidTargets and RegisterTarget must not run before Awake.
        _ValidTargets = new List<GameObject>();
    }
}
