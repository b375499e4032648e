/*
 * Lets several controllers on one GameObject share a single AudioSource, with at most one of them
 * counted as its owner at a time. TakeOverAudio asks every other controller on the same GameObject
 * that owns the same source to give it away, then marks itself as owner and calls OnAudioTaken.
 * GiveAwayAudio clears the flag and calls OnAudioGivenAway. Subclasses supply those two callbacks
 * to start or stop their clip, and Start can claim the source at once when OwnOnStart is set.
 */
using UnityEngine;

/// <summary>
/// Base class for mono behaviours that lop in and out of having control over a shared audio source. If the audio source
/// is moved say from a radio to an engine that can simple uses two instances of the same behaviour, one in the engine
/// one in the radio so that setting the audio source for one overrides it for the other.
/// </summary>
public abstract class BackgroundAudioControllerBase : MonoBehaviour
{
    public bool OwnOnStart = false;                                         // Own the audio source when starting

    /// <summary>
    /// Audio source to take over
    /// </summary>
    public AudioSource _AudioSource;                                        // Source of audio

    /// <summary>
    /// Ownership lives only in each controller; the AudioSource keeps no record of who owns it.
    /// </summary>
    private bool _OwnsAudioSource = false;                                  // Whether we own the audio source

    #region Take/Give away and callback

    public abstract void OnAudioTaken();                                    // Callback when audio is taken
    public abstract void OnAudioGivenAway();                                // Callback when audio is lost

    public AudioSource AudioSource { get { return _AudioSource; } }

    public bool OwnsAudioSource { get { return _OwnsAudioSource; } private set { _OwnsAudioSource = value; } }


    // Take over audio from other audio controllers that have same source
    public void TakeOverAudio()
    {
        // Returning early keeps OnAudioTaken from restarting the clip when the current owner asks
        // again.
        if (OwnsAudioSource)
            return;

        // Give away from previous owner
        BackgroundAudioControllerBase[] acb = gameObject.GetComponents<BackgroundAudioControllerBase>();
        // Only controllers on this same GameObject are searched, so a controller elsewhere that
        // points at the same source is not told to give it away.
        foreach (var c in acb)
        {
            if (c.AudioSource == this.AudioSource && c.OwnsAudioSource)
                c.GiveAwayAudio();
        }

        // The flag is set only after the previous owner has given the source away, so its stop
        // runs before this controller's OnAudioTaken starts a clip.
        OwnsAudioSource = true;

        OnAudioTaken();
    }

    public void GiveAwayAudio()
    {
        // Because of this early return, OnAudioGivenAway runs only for a controller that really
        // owned the source.
        if (!OwnsAudioSource)
            return;
        OwnsAudioSource = false;

        OnAudioGivenAway();
    }

    #endregion


    #region Unity components

    void Start()
    {
        if (OwnOnStart)
            TakeOverAudio();
    }

    #endregion
}
