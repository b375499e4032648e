/*
 * Plays a looping shake sound while colliders from Layers overlap the trigger. A counter tracks
 * the overlaps, so the first entry takes over the shared audio and the last exit gives it away.
 */
using System;
using UnityEngine;

public class TreeShakeAudioController : BackgroundAudioControllerBase
{
    public LayerMask Layers;
    public AudioClip AudioClip;

    private int CollisionCounter;

    public override void OnAudioGivenAway()
    {
        AudioSource source = this.AudioSource;
        // Stops only if this clip is still loaded, so a clip set by another user of the source is
        // left alone.
        if (source.clip == this.AudioClip)
        {
            source.Stop();
            source.clip = null;
        }
    }

    public override void OnAudioTaken()
    {
        AudioSource source = this.AudioSource;
        source.clip = this.AudioClip;
        // A random pitch and start point make nearby trees sound different even when they start
        // together.
        source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        source.time = UnityEngine.Random.Range(0, this.AudioClip.length);
        source.loop = true;
        source.Play();
    }


    void OnTriggerEnter(Collider other)
    {
        if ((1 << other.gameObject.layer & Layers) != 0)
        {
            CollisionCounter++;
            if(CollisionCounter == 1)
                TakeOverAudio();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if ((1 << other.gameObject.layer & Layers) != 0)
        {
            CollisionCounter--;
            if(CollisionCounter == 0)
                GiveAwayAudio();
        }
    }
}
