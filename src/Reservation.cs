/*
 * Holds a target GameObject together with an Until value.
 */
using UnityEngine;

public struct Reservation
{
	public GameObject Target;
	public float Until;
	
	public Reservation(GameObject target, float until)
	{
		Target = target;
		Until = until;
	}
}
