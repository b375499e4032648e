/*
 * For Delay seconds after start, sets an angular drag of 1 on every rigidbody under this object,
 * saving each original value once. Afterwards it restores those values and removes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class LimitVelocity : MonoBehaviour {

	public float Delay = 2.0f;
	public float MaxVelocity = 3.0f;
	public bool DestroyAfterDelay = true;

	private Dictionary<Rigidbody, float> OriginalAngularDrag;
	private Rigidbody[] Rigidbodies;
	private float StartTime = -1.0f;

	private void UpdateLimitVelocity() {
		for(int i = 0; i < Rigidbodies.Length; i++) {
			Rigidbody rigidbody = Rigidbodies[i];
			if(rigidbody == null)
				continue;

			// Only the first value is stored, so later frames don't overwrite the original with 1.
			if(!OriginalAngularDrag.ContainsKey(rigidbody))
				OriginalAngularDrag[rigidbody] = rigidbody.angularDrag;

			rigidbody.angularDrag = 1.0f;
		}
	}

	private void UpdateUnlimitVelocity() {
		for(int i = 0; i < Rigidbodies.Length; i++) {
			Rigidbody rigidbody = Rigidbodies[i];
			// Rigidbodies destroyed in the meantime compare equal to null and are skipped.
			if(rigidbody != null)
				rigidbody.angularDrag = OriginalAngularDrag[rigidbody];
		}
	}

	private void FixedUpdate() {
		if(Time.time - StartTime > Delay) {
			UpdateUnlimitVelocity();

			Destroy(this);
		}
		else {
			UpdateLimitVelocity();
		}
	}

	private void Start() {
		StartTime = Time.time;
	}

	private void Awake() {
		OriginalAngularDrag = new Dictionary<Rigidbody, float>();

		Rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
	}
}
