/*
 * Each frame, enables or disables the sibling Selectable depending on whether the game manager
 * reports the assigned unit as unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUnitButton : MonoBehaviour {
	public SpawnMapBrush Unit;
	
	private Selectable Interactable {
		get {
			return gameObject.GetComponent<Selectable>();
		}
	}

	private void UpdateInteractable() {
		bool unlocked = GameManager.Instance.UnitUnlocked(Unit.UnitIdent);
		Interactable.interactable = unlocked;
	}

	void Update () {
		UpdateInteractable();
	}
}
