/*
 * Turns RollAmount into torque about the aero roll axis on each fixed step. It uses the same
 * speed-squared and forward-alignment scaling as pitch. Input is refused while dead or
 * immobilized, and both events reset it to 0.
 */
using UnityEngine;

public class PlaneRollController : MonoBehaviour, IPlaneRollController, IDeathListener, IImmobilizeListener
{
	public float MaxRollTorque = 30;

	public float _RollAmount;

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

	public float RollAmount { get { return _RollAmount; } private set { _RollAmount = value; } }

	public void SetRoll(float amount)
	{
		if (DeathController.IsDead || Immobilizable.IsImmobilized)
			return;

		RollAmount = amount;
	}

	void UpdateRoll()
	{
		IAeroController ac = this.AeroController;
		IPlaneController pc = this.PlaneController;

		float speedRatio = pc.Speed / pc.BaseSpeed;

		// The speed ratio is squared, so halving speed quarters the roll torque. A dot product of
		// −1 when moving backwards reverses the roll direction.
		float direction = RollAmount * speedRatio * speedRatio * MaxRollTorque * Vector3.Dot(pc.Velocity.normalized, ac.ForwardDirection);
		Vector3 roll = direction * ac.RollDirection;
		Rigidbody.AddTorque(roll);
	}

	void FixedUpdate()
	{
		UpdateRoll();
	}

	#region IDeathListener implementation

	void IDeathListener.OnDeath()
	{
		RollAmount = 0;
	}

	#endregion

	#region IImmobilizeListener implementation

	void IImmobilizeListener.OnImmobilized(bool value)
	{
		if (value)
		{
			RollAmount = 0;
		}
	}

	#endregion

	void Awake()
	{
		ComponentReference.Init(this);
	}
}
