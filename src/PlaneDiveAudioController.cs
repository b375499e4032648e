/*
 * Loops a dive clip and crossfades it against the engine sound using the engine audio's
 * DiveFactor, and stops it on explosion.
 */
using UnityEngine;

public class PlaneDiveAudioController : MonoBehaviour, IExplosionListener
{
	public AudioSource AudioSource;
	public AudioClip DiveClip;

	[ComponentReference]
	IVehicleController VehicleController;
	[ComponentReference]
	PlaneEngineAudioController PlaneEngineAudioController;

	void Update()
	{
		float diveFactor = PlaneEngineAudioController.DiveFactor;

		// Pitch runs from 2 at no dive to 3 at a full dive.
		AudioSource.pitch = Mathf.Lerp(2, 3, diveFactor);

		// Lerp clamps, so the dive clip reaches full volume at DiveFactor 0.5. The engine source
		// gets the remainder; at 0.25 each plays at 0.5.
		float newVolume = Mathf.Lerp(0, 1, diveFactor * 2);
		AudioSource.volume = newVolume;
		PlaneEngineAudioController.AudioSource.volume = 1 - newVolume;
	}

	void Start()
	{
		AudioSource.clip = DiveClip;
		AudioSource.loop = true;
		AudioSource.volume = 0;
		AudioSource.Play();
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}

	void IExplosionListener.OnExplosion(Vector3 position)
	{
		AudioSource.Stop();
	}
}
