/*
 * Each frame enables or disables the Selectable on this object according to whether GameManager
 * reports its Level unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
    public int Level;

    private Selectable Interactable { get { return gameObject.GetComponent<Selectable>(); } }

    private void UpdateInteractable() {
        bool unlocked = GameManager.Instance.LevelUnlocked(Level);
        Interactable.interactable = unlocked;
    }

    private void Update() {
        UpdateInteractable();
    }
}
