/*
 * Chooses engine clips from RPM and shapes their pitch while this component owns the shared audio
 * source. Each frame it switches between the take-off, flight and landing clips by RPM thresholds.
 * It sets pitch from RPM, speed and descent rate, and eases DiveFactor, which
 * PlaneDiveAudioController reads. Death fixes the dive target at 1, and an explosion gives the
 * source away.
 */
using UnityEngine;

public class PlaneEngineAudioController : BackgroundAudioControllerBase, IExplosionListener, IDeathListener
{
	public float RpmToFlight = 1000;

	public AudioClip TakeOffClip;
	public AudioClip FlightClip;
	public AudioClip LandClip;

	public float PitchAdjust = 1;

	public float DiveFactor;
	public float DiveSpeed = 20;

	public float Pitch;

	[ComponentReference]
	IEngineController EngineController;
	[ComponentReference]
	IVehicleController VehicleController;
	[ComponentReference]
	IExplosive Explosive;

	bool Falling;

	void IExplosionListener.OnExplosion(Vector3 position)
	{
		if (OwnsAudioSource)
		{
			GiveAwayAudio();
		}
	}

	void IDeathListener.OnDeath()
	{
		Falling = true;
	}

	void UpdateAudioPitch()
	{
		if (!this.OwnsAudioSource)
			return;

		// The landing clip plays only after the flight clip, once the engine is off and RPM has
		// fallen below RpmToFlight.
		if (
			EngineController.EngineRPM < RpmToFlight &&
			AudioSource.clip != LandClip &&
			!EngineController.IsEngineOn &&
			AudioSource.clip == FlightClip
			)
		{
			AudioSource.clip = LandClip;
			AudioSource.loop = false;
			AudioSource.Play();
		}

		if (
			EngineController.EngineRPM < RpmToFlight &&
			AudioSource.clip != TakeOffClip &&
			EngineController.IsEngineOn
			)
		{
			// Take-off starts only from silence or after landing. A flight clip dipping below the
			// threshold with the engine on is not replaced.
			if (AudioSource.clip == null || AudioSource.clip == LandClip)
			{
				AudioSource.clip = TakeOffClip;
				AudioSource.loop = true;
				AudioSource.Play();
			}
		}

		// The 1.1 factor leaves a gap between the thresholds. With defaults, take-off applies
		// below 1000 RPM and flight above 1100.
		if (EngineController.EngineRPM > RpmToFlight * 1.1f &&
			AudioSource.clip != FlightClip)
		{
			AudioSource.clip = FlightClip;
			AudioSource.loop = true;
			AudioSource.Play();
		}

		float speed = Mathf.Abs(VehicleController.Speed);
			

		// Pitch is a base of 0.4 plus up to 0.3 each from the RPM and speed ratios. For example,
		// 1300/2600 RPM at half speed gives 0.4 + 0.15 + 0.15 = 0.7.
		Pitch = 0.4f + Mathf.Max(EngineController.MinEngineRPM, EngineController.EngineRPM) / EngineController.MaxEngineRPM * 0.3f +
			speed / VehicleController.MaxSpeed * 0.3f;

		float diveAmount = Mathf.Max(0, -VehicleController.Velocity.y / DiveSpeed);
		// Sinking at DiveSpeed or faster raises pitch by up to 20%. Lerp clamps the amount, and
		// climbing adds nothing.
		Pitch *= Mathf.Lerp(1, 1.2f, diveAmount);

		float targetDiveFactor = 0;
		if (Falling)
		{
			targetDiveFactor = 1;
		}
		else
		{
			targetDiveFactor = Mathf.Max(0, -VehicleController.Velocity.y / DiveSpeed);

			targetDiveFactor *= Mathf.Min(1, EngineController.EngineRPM / EngineController.MaxEngineRPM);
			targetDiveFactor *= Mathf.Min(1, speed / VehicleController.MaxSpeed);

			// This remaps 0.3–1 onto 0–1. Products under 0.3 give a negative target, which pulls
			// DiveFactor below zero.
			targetDiveFactor = (targetDiveFactor - 0.3f) / 0.7f;
		}

		float lerpAmount = 0;

		// Above 0.8 the factor approaches its target at half rate, which slows the final swell of
		// the dive sound.
		if (targetDiveFactor > 0.8f)
		{
			lerpAmount = Time.deltaTime / 2.0f;
		}
		else
		{
			lerpAmount = Time.deltaTime;
		}

		DiveFactor = lerpAmount * targetDiveFactor + (1 - lerpAmount) * DiveFactor;

		AudioSource.pitch = Mathf.Max(0.8f, Pitch * PitchAdjust);
	}

	void Update()
	{
		UpdateAudioPitch();
	}

	public override void OnAudioTaken()
	{
		AudioSource.clip = null;
		AudioSource.loop = true;
		AudioSource.Stop();
	}
	public override void OnAudioGivenAway()
	{
		this.AudioSource.Stop();
		this.AudioSource.clip = null;
	}

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
