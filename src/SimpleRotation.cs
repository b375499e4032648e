/*
 * Spins the object around its local z axis at speed degrees per second.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour {
	public float speed;

	// Update is called once per frame
	void Update () {
		// The angle comes from total game time and is not added up frame by frame. With speed 90,
		// the angle is 180 degrees at 2 seconds.
		transform.localRotation = Quaternion.Euler (0, 0, speed*Time.time);
	}
}
