/*
 * Relays fire and cease-fire events to every fire listener on the target objects, gathered once on
 * wake, and passes the same bullet object to each.
 */
using UnityEngine;

public class MarshalOnFireListener : MonoBehaviour, IFireListener {
	/// <summary>
	/// The attribute makes Unity load data serialized under the name CopyTo into this field.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAsAttribute("CopyTo")]
	public GameObject[] MarshalTargets;
	private IFireListener[][] MarshalFireListeners;

	void IFireListener.OnCeaseFire() {
		for(int i = 0; i < MarshalFireListeners.Length; i++) {
			for(int j = 0; j < MarshalFireListeners[i].Length; j++) {
				IFireListener listener = MarshalFireListeners[i][j];
				listener.OnCeaseFire();
			}
		}
	}

	void IFireListener.OnFire(GameObject bullet) {
		for(int i = 0; i < MarshalFireListeners.Length; i++) {
			for(int j = 0; j < MarshalFireListeners[i].Length; j++) {
				IFireListener listener = MarshalFireListeners[i][j];
				listener.OnFire(bullet);
			}
		}
	}

	private void Awake() {
		// Listeners are fixed at wake, so components added to targets later are not reached.
		if(MarshalTargets != null) {
			MarshalFireListeners = new IFireListener[MarshalTargets.Length][];
			for(int i = 0; i < MarshalTargets.Length; i++) {
				MarshalFireListeners[i] = MarshalTargets[i].GetComponents<IFireListener>();
			}
		}
	}
}
