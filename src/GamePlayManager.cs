/*
 * Holds two terrain-destruction flags on one scene object, which is looked up by name or created
 * on first access and kept across scene loads once Start runs. Callers change the flags only
 * through the Set and Reset methods, and resetting makes the sandbox flag copy the main flag.
 */
using UnityEngine;

public class GamePlayManager : MonoBehaviour
{
	/// <summary>
	/// Cached object, which the getter fills on demand.
	/// </summary>
	public static GameObject _Instance = null;
	public bool _DestructibeTerrain;
    public bool _SandboxDestructibleTerrain;

	public static GameObject CreateGamePlayManager()
	{
		GameObject manager = new GameObject();
		manager.name = "GamePlayManager";
		manager.AddComponent<GamePlayManager>();
		return manager;
	}

	public static GameObject InstanceObject
	{
		get
		{
			// Unity's overloaded == treats a destroyed object as null, so a stale cache leads to a
			// fresh Find and, failing that, a new object.
			if (_Instance == null) {
				_Instance = GameObject.Find ("GamePlayManager");
				if (_Instance == null) {
					_Instance = CreateGamePlayManager ();
				}
			}
			return _Instance;
		}
	}

	public static GamePlayManager Instance {
		get{ return InstanceObject.GetComponent<GamePlayManager> (); }
	}

    public bool DestructibleTerrain
    {

        get { return _DestructibeTerrain; }

        private set { _DestructibeTerrain = value; }
    }

    public bool SandboxDestructibleTerrain
    {

        get { return _SandboxDestructibleTerrain; }

        private set { _SandboxDestructibleTerrain = value; }
    }

    public void SetDestructibleTerrain(bool value)
    {
        DestructibleTerrain = value;
    }

    public void SetSandboxDestructibleTerrain(bool value)
    {
        SandboxDestructibleTerrain = value;
    }

    public void ResetSettings()
    {
        SetDestructibleTerrain(false);
        // This runs after the main flag is cleared, so the sandbox flag copies false and both end
        // up off.
        SetSandboxDestructibleTerrain(DestructibleTerrain);
    }

    public void ResetSandboxSettings()
    {
        SetSandboxDestructibleTerrain(DestructibleTerrain);
    }

    void StartDontDestroy()
    {
        // Without this, the next scene load would destroy the manager and its flags, and the
        // getter would then build a new object with default values.
        DontDestroyOnLoad(gameObject);
    }

	void Start()
	{
		StartDontDestroy ();
	}
}
