/*
 * Forwards its own death event to every death listener on the target objects, collected once on
 * wake into one array per target.
 */
using UnityEngine;

public class MarshalOnDeathListener : MonoBehaviour, IDeathListener {
	public GameObject[] MarshalTargets;
	private IDeathListener[][] MarshalFireListeners;

	void IDeathListener.OnDeath() {
		for(int i = 0; i < MarshalFireListeners.Length; i++) {
			for(int j = 0; j < MarshalFireListeners[i].Length; j++) {
				IDeathListener listener = MarshalFireListeners[i][j];
				listener.OnDeath();
			}
		}
	}
		

	private void Awake() {
		if(MarshalTargets != null) {
			MarshalFireListeners = new IDeathListener[MarshalTargets.Length][];
			for(int i = 0; i < MarshalTargets.Length; i++) {
				// Includes every IDeathListener component on the target, in GetComponents order.
				MarshalFireListeners[i] = MarshalTargets[i].GetComponents<IDeathListener>();
			}
		}
	}
}
