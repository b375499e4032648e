/*
 * Lazily resolves a single settings object: InstanceObject returns its cached object, else finds a
 * scene object named GameControlsManager, else builds one, and Instance reads the component off
 * that object. Awake keeps the object across scene loads. Mouse sensitivity changes only through
 * SetMouseSensitivity and ResetSettings, and the gameplay flag flips only through OnGamePlayStart
 * and OnGamePlayEnd.
 */
using UnityEngine;

/// <summary>
/// Holds the control settings (mouse sensitivity, 0 to 1 with 0.5 as neutral) and whether battle
/// controls are on. Found by name or created on first use and kept across scene loads.
/// </summary>
public class GameControlsManager : MonoBehaviour
{
    private static GameObject _Instance;

    public float DefaultMouseSensitivity = 0.5f;
    public float _MouseSensitivity = 0.5f;
    private bool _InGamePlay = false;

    public static GameObject CreateGameControlsManager()
    {
        GameObject manager = new GameObject();
        manager.name = "GameControlsManager";
        manager.AddComponent<GameControlsManager>();
        return manager;
    }

    public static GameObject InstanceObject
    {
        get
        {
            // A destroyed Unity object compares equal to null, so the cache is resolved again
            // after its object is gone.
            if (_Instance == null)
            {
                // The lookup is by object name, so it depends on the name assigned in
                // CreateGameControlsManager; without a match a second manager is built.
                _Instance = GameObject.Find("GameControlsManager");
                if (_Instance == null)
                {
                    _Instance = CreateGameControlsManager();
                }
            }
            return _Instance;
        }
    }

    public static GameControlsManager Instance
    {
        get { return InstanceObject.GetComponent<GameControlsManager>(); }
    }

    public float MouseSensitivity
    {
        get { return _MouseSensitivity; }
        private set { _MouseSensitivity = value; }
    }

    public bool InGamePlay
    {
        get { return _InGamePlay; }
        private set { _InGamePlay = value; }
    }

    public void SetMouseSensitivity(float value)
    {
        MouseSensitivity = value;
    }

    public void OnGamePlayStart()
    {
        InGamePlay = true;
    }

    public void OnGamePlayEnd()
    {
        InGamePlay = false;
    }

    public void ResetSettings()
    {
        SetMouseSensitivity(DefaultMouseSensitivity);
    }

    void Awake()
    {
        // Without this, a scene load would destroy the object, and the next access would find or
        // create a fresh one with default settings.
        DontDestroyOnLoad(gameObject);
    }
}
