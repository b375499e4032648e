/*
 * Plays a looping engine clip on the shared source and, each frame while it owns the source and
 * the unit is alive, sets the pitch from engine RPM and vehicle speed. Immobilization pins the
 * pitch to a fixed low value, and a missing engine controller gives a flat pitch of 1. Death gives
 * the source away. The references are set up through ComponentReference.Init in Awake.
 */
using UnityEngine;

/// <summary>
/// Able to control an audio source, playing a specific clip, can be toggled on/off and pitch adjusted
/// </summary>
public class GlockeEngineAudioController : BackgroundAudioControllerBase, IDeathListener, IImmobilizeListener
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

        // Unlike the plain engine controller, liveness comes from DeathController each frame
        // rather than from a flag set in OnDeath.
        if (DeathController.IsDead)
            return;

        // Adjust the engine RPM according to engine RPM, vehicle speed and immobiliized status
        if (Immobilized)
        {
            Pitch = 0.13333334f;
        }
        else
        {
            float speed = Mathf.Abs(VehicleController.Speed);
            // The engine controller may be absent on this unit, and this check keeps it from being
            // dereferenced.
            if (EngineController != null)
            {

                // For example, RPM 1000 with MinEngineRPM 1500 and MaxEngineRPM 3000 uses 1500,
                // which gives 0.5. At a standstill the speed term is 0.8, so Pitch is 0.4.
                Pitch = Mathf.Max(EngineController.MinEngineRPM, EngineController.EngineRPM) / EngineController.MaxEngineRPM *
                    (0.8f + Mathf.Sqrt(speed / VehicleController.MaxSpeed) * 1.0f);
            }
            else
            {
                // With the default PitchAdjust of 3, this sets the source pitch to 3.
                Pitch = 1f;
            }
        }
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
