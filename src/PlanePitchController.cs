/*
 * Turns PitchAmount into torque on each fixed step. The torque is scaled by the square of speed
 * over base speed and by how closely the velocity follows the aero forward axis. Input is refused
 * while dead or immobilized, and both events reset it to 0.
 */
using UnityEngine;

public class PlanePitchController : MonoBehaviour, IPlanePitchController, IDeathListener, IImmobilizeListener
{
	public float MaxPitchTorque = 1000;

	public float _PitchAmount;

	[ComponentReference]
	IDeathController DeathController;
	[ComponentReference]
	IImmobilizable Immobilizable;
	[ComponentReference]
	IPlaneController PlaneController;
	[ComponentReference]
	IAeroController AeroController;
	[ComponentReference]
	Rigidbody Rigidbody;

	public float PitchAmount { get { return _PitchAmount; } private set { _PitchAmount = value; } }

	public void SetPitch(float amount)
	{
		if (DeathController.IsDead || Immobilizable.IsImmobilized)
			return;

		PitchAmount = amount;
	}

	void UpdatePitch()
	{
		IAeroController ac = this.AeroController;
		IPlaneController pc = this.PlaneController;
		float speedRatio = pc.Speed / pc.BaseSpeed;

		// At 160 km/h with a base of 80 the ratio is 2, so torque is four times MaxPitchTorque ×
		// PitchAmount. Moving backwards flips the sign, and sideways motion or standing still
		// gives about zero.
		float direction = PitchAmount * speedRatio * speedRatio * MaxPitchTorque * Vector3.Dot(pc.Velocity.normalized, ac.ForwardDirection);
		Vector3 pitch = direction * ac.PitchDirection;
		Rigidbody.AddTorque(pitch);
	}

	void FixedUpdate()
	{
		UpdatePitch();
	}

	#region IDeathListener implementation

	void IDeathListener.OnDeath()
	{
		PitchAmount = 0;
	}

	#endregion

	#region IImmobilizeListener implementation

	void IImmobilizeListener.OnImmobilized(bool value)
	{
		if (value)
		{
			PitchAmount = 0;
		}
	}

	#endregion

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
