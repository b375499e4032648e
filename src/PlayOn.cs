/*
 * One-shot sound components that each react to a different event: a bullet hit, an explosion,
 * firing, immobilization or tilting. All of them play through PlayOnBase.DoPlay. DoPlay plays
 * AudioClip once on AudioSource at a random pitch, and can throttle a clip across every instance
 * through a static queue of recent play times for each clip. That queue is created in Start, so a
 * throttled component must have started before its first event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region Base class

/// <summary>
/// Base class for independent executing play on components
/// </summary>
public abstract class PlayOnBase : MonoBehaviour
{
    public AudioSource AudioSource;                 // Source of character's audio
    public bool Mute;                               // Can be muted

    public AudioClip AudioClip;                     // Play on audio clip
    public float RandomPitchAmount = 0.2f;          // Can have random pitch
    public float AudioVolume = 1.0f;                // Play on audio volume 

    public int LimitFrequency = 0;                  // Whether we want to limit the frequency of this sound being played. Applies globally to all instances.
    public float MinLimitDistance = 15;             // Minimum distance from camera for limited tracks

    public float ClipLength = 1.0f;                 // Audio clip length



    // Set of recently played clips and their play times
    private static Dictionary<AudioClip, Queue<float>> PlayQueue;

    // Do the sound play
    protected void DoPlay()
    {
        if (Mute)
            return;

        // Check whether not playing too often
        if (LimitFrequency > 0)
        {
            // The queue is keyed by clip, so every component using the same AudioClip shares one
            // budget, whatever its subclass.
            Queue<float> q = PlayQueue[AudioClip];

            // Remove sounds from more than clip length ago
            while (q.Count > 0 && q.Peek() < Time.time - ClipLength)
                q.Dequeue();

            // Example with LimitFrequency 2 and ClipLength 1: plays at 0.0 and 0.3 are queued. A
            // request at 0.6 is dropped unless it is within MinLimitDistance of the main camera.
            // At 1.1 the 0.0 entry has expired, so the request plays.
            if (q.Count >= LimitFrequency)
            {
                // Check whether we're within range to bypass limiting
                if (Camera.main == null || Vector3.Distance(Camera.main.transform.position, this.transform.position) > MinLimitDistance)
                    return;
            }

            // Plays that get through because they are near the camera are still queued, so the
            // queue can grow past LimitFrequency. Dropped requests are never queued.
            q.Enqueue(Time.time);

        }

        AudioSource source = this.AudioSource;
        // The default RandomPitchAmount of 0.2 picks a pitch between 0.8 and 1.2, set on the
        // source before each one-shot.
        source.pitch = 1.0f * Random.Range(1.0f - RandomPitchAmount, 1.0f + RandomPitchAmount);
        source.PlayOneShot(AudioClip, AudioVolume);
    }

    // Set up the start play queue
    private void StartPlayQueue()
    {
        if (PlayQueue == null)
            PlayQueue = new Dictionary<AudioClip, Queue<float>>();

        // Several components with the same clip reach this line, and only the first one creates
        // the queue.
        if (!PlayQueue.ContainsKey(AudioClip))
            PlayQueue[AudioClip] = new Queue<float>();
    }

    #region Components lifetime
    void Start()
    {
        StartPlayQueue();
    }
    #endregion
}
#endregion

#region Specific Play on classes

/// <summary>
/// when a bullet hits target
/// </summary>
public class PlayOnBulletHit : PlayOnBase, IBulletCollisionListener
{
    void IBulletCollisionListener.OnBulletCollision(Collision collision)
    {
        DoPlay();
    }
}
/// <summary>
/// when something explodes
/// </summary>
public class PlayOnExplosion : PlayOnBase, IExplosionListener
{
    void IExplosionListener.OnExplosion(Vector3 position)
    {
        DoPlay();
    }
}
/// <summary>
/// Fire canon
/// </summary>
public class PlayOnFireCannon : PlayOnBase, IFireListener
{
    void IFireListener.OnFire(GameObject bullet)
    {
        DoPlay();
    }

    void IFireListener.OnCeaseFire()
    {    
    }
}
/// <summary>
/// Fire flamethrower
/// </summary>
public class PlayOnFireFlamethrower : PlayOnBase, IFireListener
{
    bool playing = false;

    void IFireListener.OnFire(GameObject bullet)
    {
        // One play per burst: later OnFire calls are ignored until OnCeaseFire clears the flag.
        if (playing)
            return;

        playing = true;

        DoPlay();
    }

    void IFireListener.OnCeaseFire()
    {
        playing = false;

        // Stopping the source ends the burst sound when firing stops.
        AudioSource.Stop();

    }
}
/// <summary>
/// Fire machine gun
/// </summary>
public class PlayOnFireMachineGun : PlayOnBase, IFireListener
{
    public float waitTime = 1f;
    bool canPlay = true;

    void IFireListener.OnFire(GameObject bullet)
    {
        // At most one play per waitTime seconds. The flag is cleared by the coroutine, not by
        // OnCeaseFire.
        if (!canPlay)
            return;
        canPlay = false;
        StartCoroutine(CeaseDelayer());

        DoPlay();
    }

    void IFireListener.OnCeaseFire()
    {
    }
    private IEnumerator CeaseDelayer()
    {
        yield return new WaitForSeconds(waitTime);
        canPlay = true;
    }
}

/// <summary>
/// When the tank is immobilized
/// </summary>
public class PlayOnImmobilized : PlayOnBase, IImmobilizeListener
{
    void IImmobilizeListener.OnImmobilized(bool value)
    {
        // Only a change to immobilized plays the sound; a false value is ignored.
        if (value)
            DoPlay();
    }
}
/// <summary>
/// When the gameobject tilts away from upright
/// </summary>
public class PlayOnTilt : PlayOnBase

{
    public bool AlreadyPlayed;

    public float MinAngle = 10.0f;      // Angle tilt

    // Update the tilt, if tilted enough
    private void UpdateTilt()
    {
        // The angle is in degrees between world up and the object's up. For example, 12 is over
        // the default MinAngle of 10 and triggers the sound.
        float angle = Vector3.Angle(Vector3.up, gameObject.transform.up);
        if (!AlreadyPlayed && angle > MinAngle)
        {
            AlreadyPlayed = true;

            // Don't update this anymore
            this.enabled = false;
            DoPlay();
        }
    }

    #region Unity components
    void Update()
    {
        UpdateTilt();
    }
    #endregion

}


#endregion
