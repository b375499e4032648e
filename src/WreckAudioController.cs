/*
 * Plays a looping wreck clip on the shared source when the unit dies or becomes immobilized. It
 * can give the source away again when an explosion is reported. The clip starts at a random point,
 * and when the source is given away it stops only if this clip is still loaded.
 */
using UnityEngine;

/// <summary>
/// Able to control an audio source, playing a specific clip, can be toggled on/off
/// </summary>
public class WreckAudioController : BackgroundAudioControllerBase, IImmobilizeListener, IDeathListener, IExplosionListener
{
    public AudioClip AudioClip;                                 // Idle clip
    public bool GiveAwayOnExplosion = false;

    // Death and immobilize listeners so that freshly wrecked or immobilized vehicles can start smoking
    void IDeathListener.OnDeath()
    {
        TakeOverAudio();
    }

    void IImmobilizeListener.OnImmobilized(bool value)
    {
        if (value == true)
            TakeOverAudio();
    }

    // Wreckage from other objects (if wanted) will give away its audio when an explosion occurs
    void IExplosionListener.OnExplosion(Vector3 position)
    {
        if (GiveAwayOnExplosion)
            GiveAwayAudio();
    }

    #region Implementation of abstract methods

    public override void OnAudioTaken()
    {
        // Set clip, start playing with random time
        AudioSource.clip = AudioClip;
        // Pitch is reset because other controllers sharing the source write their own pitch each
        // frame.
        AudioSource.pitch = 1.0f;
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
}
