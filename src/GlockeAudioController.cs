/*
 * Plays a looping clip on the shared source and, each frame while it owns the source and the unit
 * is alive, sets the pitch from the force field's Reload value. Death gives the source away, and
 * the immobilize callback records the unit's state. The referenced controllers are set up through
 * ComponentReference.Init in Awake.
 */
using UnityEngine;

/// <summary>
/// Able to control an audio source, playing a specific clip, can be toggled on/off and pitch adjusted
/// </summary>
public class GlockeAudioController : BackgroundAudioControllerBase, IDeathListener, IImmobilizeListener
{
    public AudioClip AudioClip;                                 // Idle clip
    public float PitchAdjust = 3.0f;                            // Pitch Adjust of shield sound

    public bool Immobilized = false;                            // Unit immobilized status

    public float Pitch;                                         // Determined pitch, can display externally

    [ComponentReference]
    private IEngineController EngineController;                 // Need an engine controller
    [ComponentReference]
    private IVehicleController VehicleController;              // For vehicle speed
    [ComponentReference]
    private IDeathController DeathController;                   // For death status
    [ComponentReference]
    private ForceFieldFireController ForceFieldController;     // For charge status

    // Death listeners to stop audio playing when the vehicle is destroyed
    void IDeathListener.OnDeath()
    {
        GiveAwayAudio();
    }

    // Immobilize listener to stop engine sounds when immobilized
    void IImmobilizeListener.OnImmobilized(bool value)
    {
        Immobilized = value;
    }

    // Update the pitch 
    void UpdateAudioPitch()
    {
        if (!OwnsAudioSource)
            return;

        // Liveness is read from DeathController every frame, in addition to the source being given
        // away in OnDeath.
        if (DeathController.IsDead)
            return;

        // Adjust the pitch according to the shield reload status
        if (ForceFieldController.Reload < 0.05f)
            return;

        if (Immobilized)
        {
            Pitch = 0.13333334f;
        }
       

        // For example, Reload 0.5 with PitchAdjust 3 gives pitch 1.5. Since Reload is at least
        // 0.05 here, the 0.1 floor only takes effect when PitchAdjust is below 2.
        AudioSource.pitch = Mathf.Max(0.1f, ForceFieldController.Reload * PitchAdjust);
    }

    // Update audio pitch
    void Update()
    {
        UpdateAudioPitch();
    }

    #region Implementation of abstract methods

    public override void OnAudioTaken()
    {
        // Set clip, start playing with random time
        AudioSource.clip = AudioClip;
        AudioSource.loop = true;

        float t = Random.Range(0.0f, AudioSource.clip.length);
        AudioSource.time = t;
        AudioSource.Play();
    }

    public override void OnAudioGivenAway()
    {
        if (AudioSource.clip == this.AudioClip)
        {
            AudioSource.Stop();
            AudioSource.clip = null;
        }
    }

    #endregion

    #region Component lifetime
    void Awake()
    {
        ComponentReference.Init(this);
    }
    #endregion
}
