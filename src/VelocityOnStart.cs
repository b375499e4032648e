/*
 * Gives the Rigidbody a one-off launch at Start: Speed along VelocityDirection in world space,
 * divided by 3.6 to turn km/h into m/s, so 200 gives about 55.6 m/s, applied as a velocity change
 * regardless of mass. Awake initializes the Rigidbody reference before Start uses it.
 */
using UnityEngine;

public class VelocityOnStart : MonoBehaviour 
{
	[ComponentReferenceAttribute]
	Rigidbody Rigidbody;
	
	public float Speed = 200.0F;
	public Vector3 VelocityDirection = Vector3.forward;
	
	void StartVelocity()
	{
		Vector3 forward = gameObject.transform.TransformDirection(VelocityDirection);
		
		Vector3 velocity = (Speed * forward) / 3.6F;
		
		Rigidbody.AddForce(velocity, ForceMode.VelocityChange);
	}

	// Use this for initialization
	void Start () 
	{
		StartVelocity();
	}
	
	void Awake()
	{
		ComponentReference.Init(this);
	}
}
