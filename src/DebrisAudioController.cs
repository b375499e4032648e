/*
 * Plays a looping clip on the shared audio source once an explosion is reported. The clip starts
 * from a random point. When the source is given away, the clip is stopped only if the source still
 * holds this controller's clip.
 */
using UnityEngine;

/// <summary>
/// Able to control an audio source, playing a specific clip, can be toggled on/off
/// </summary>
public class DebrisAudioController : BackgroundAudioControllerBase, IExplosionListener
{
    public AudioClip AudioClip;                                 // Idle clip

    // Should play once another explosion has occurred
    void IExplosionListener.OnExplosion(Vector3 position)
    {
        TakeOverAudio();
    }

    #region Implementation of abstract methods

    public override void OnAudioTaken()
    {
        // Set clip, start playing with random time
        AudioSource.clip = AudioClip;
        AudioSource.pitch = 1.0f;
        AudioSource.loop = true;

        // A random start offset means units that start this clip together are not all at the
        // beginning of it.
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
