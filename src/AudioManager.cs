using UnityEngine;

/// <summary>
/// Plays the music theme of each scene and one-shot effect clips through its own AudioSources.
/// The music and effects volumes are kept in the options save, read at start and written on
/// every change. Found by name or created on first use and kept across scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static GameObject _Instance;

    public AudioClip MainMenuTheme;
    public AudioClip BattleTheme;

    public AudioSource MusicSource;
    public AudioSource EffectsSource;

    public float DefaultMusicVolume = 1.0f;
    public float DefaultEffectsVolume = 1.0f;

    private float _MusicVolume;
    private float _EffectsVolume;

    public static GameObject CreateAudioManager()
    {
        GameObject manager = new GameObject();
        manager.name = "AudioManager";
        manager.AddComponent<AudioManager>();
        return manager;
    }

    public static GameObject InstanceObject
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.Find("AudioManager");
                if (_Instance == null)
                {
                    _Instance = CreateAudioManager();
                }
            }
            return _Instance;
        }
    }

    public static AudioManager Instance
    {
        get { return InstanceObject.GetComponent<AudioManager>(); }
    }

    /// <summary>
    /// The theme last asked for; NoMusic while silent.
    /// </summary>
    public MusicTheme MusicTheme { get; private set; }

    public float MusicVolume
    {
        get { return _MusicVolume; }
        private set { _MusicVolume = value; }
    }

    public float EffectsVolume
    {
        get { return _EffectsVolume; }
        private set { _EffectsVolume = value; }
    }

    public void SetMusicVolume(float value)
    {
        MusicVolume = value;
        ApplyVolumes();
        SaveSettings();
    }

    public void SetEffectsVolume(float value)
    {
        EffectsVolume = value;
        ApplyVolumes();
        SaveSettings();
    }

    public void ResetSettings()
    {
        MusicVolume = DefaultMusicVolume;
        EffectsVolume = DefaultEffectsVolume;
        ApplyVolumes();
        SaveSettings();
    }

    AudioClip GetThemeClip(MusicTheme theme)
    {
        if (theme == MusicTheme.MainMenu) return MainMenuTheme;
        if (theme == MusicTheme.Battle) return BattleTheme;
        return null;
    }

    /// <summary>
    /// A theme that is already playing goes on without restarting; a paused theme waits for
    /// ResumeMusic.
    /// </summary>
    public void PlayMusicTheme(MusicTheme theme, bool paused)
    {
        MusicTheme = theme;
        AudioClip clip = GetThemeClip(theme);
        if (clip == null)
        {
            MusicSource.Stop();
            MusicSource.clip = null;
            return;
        }

        if (MusicSource.clip != clip || !MusicSource.isPlaying)
        {
            MusicSource.clip = clip;
            MusicSource.Play();
        }
        if (paused)
        {
            MusicSource.Pause();
        }
    }

    public void PlayNoMusic()
    {
        PlayMusicTheme(MusicTheme.NoMusic, false);
    }

    public void ResumeMusic()
    {
        MusicSource.UnPause();
    }

    public void PlayClip(AudioClip clip)
    {
        EffectsSource.PlayOneShot(clip);
    }

    void ApplyVolumes()
    {
        MusicSource.volume = MusicVolume;
        EffectsSource.volume = EffectsVolume;
    }

    string OptionsSaveName
    {
        get { return SaveManager.Instance.Path + "/Options"; }
    }

    void SaveSettings()
    {
        SaveManager.Instance.SaveOptions(OptionsSaveName, new OptionsSave(MusicVolume, EffectsVolume));
    }

    /// <summary>
    /// Without an options save the default volumes are used.
    /// </summary>
    void LoadSettings()
    {
        OptionsSave options = SaveManager.Instance.LoadOptions(OptionsSaveName);
        if (options != null)
        {
            MusicVolume = options.MusicVolume;
            EffectsVolume = options.EffectsVolume;
        }
        else
        {
            MusicVolume = DefaultMusicVolume;
            EffectsVolume = DefaultEffectsVolume;
        }
        ApplyVolumes();
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (MusicSource == null) MusicSource = gameObject.AddComponent<AudioSource>();
        if (EffectsSource == null) EffectsSource = gameObject.AddComponent<AudioSource>();
        MusicSource.loop = true;
        MusicTheme = MusicTheme.NoMusic;
        LoadSettings();
    }
}
