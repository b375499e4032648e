/*
 * Moves the object by a fixed local offset every frame.
 */
using UnityEngine;

public class DemoCamera : MonoBehaviour {
	public Vector3 move = Vector3.zero;
	private void Update () {
		transform.Translate(move);
	}
}
