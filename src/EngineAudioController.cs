/*
 * Plays a looping engine clip on the shared source and, each frame while it owns the source, sets
 * the pitch from engine RPM and vehicle speed. Immobilization pins the pitch to a fixed low value.
 * Death gives the source away and stops all later pitch updates. The engine and vehicle
 * controllers are the [ComponentReference] fields, and ComponentReference.Init is called on them
 * in Awake.
 */
using UnityEngine;

/// <summary>
/// Able to control an audio source, playing a specific clip, can be toggled on/off and pitch adjusted based on
/// the engine RPM
/// </summary>
public class EngineAudioController : BackgroundAudioControllerBase, IDeathListener, IImmobilizeListener
{
    public AudioClip AudioClip;                                 // Idle clip
    public float PitchAdjust = 3.0f;                            // Pitch Adjust of sound

    public bool Immobilized = false;                            // Unit immobilized status
    public bool EngineDead = false;                             // Engine destroyed

    public float Pitch;                                         // Determined pitch, can display externally

    [ComponentReference]
    private IEngineController EngineController;                // Need an engine
    [ComponentReference]
    private IVehicleController VehicleController;              // For the move limit

    // Death listeners to stop engine audio when the engine is destroyed
    void IDeathListener.OnDeath()
    {
        EngineDead = true;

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

        // After death no pitch is written, even if this controller owns the source again.
        if (EngineDead)
            return;

        // Adjust the engine RPM according to engine RPM, vehicle speed and immobiliized status
        if (Immobilized)
        {
            Pitch = 0.13333334f;
        }
        else
        {
            float speed = Mathf.Abs(VehicleController.Speed);
            
            // RPM below MinEngineRPM is raised to it and divided by MaxEngineRPM, then scaled by
            // 0.8 plus the square root of the speed fraction. For example, RPM 2000 of 4000 at
            // speed 9 of 36 gives 0.5 * (0.8 + 0.5) = 0.65.
            Pitch = Mathf.Max(EngineController.MinEngineRPM, EngineController.EngineRPM) / EngineController.MaxEngineRPM *
                (0.8f + Mathf.Sqrt(speed / VehicleController.MaxSpeed) * 1.0f);
            
        }

        // The pitch is floored at 0.1. With PitchAdjust 3, a Pitch of 0.65 becomes 1.95 and the
        // immobilized 0.13333334 becomes about 0.4.
        AudioSource.pitch = Mathf.Max(0.1f, Pitch * PitchAdjust);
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
