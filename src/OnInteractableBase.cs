/*
 * Base class that watches a Selectable's interactable flag, on this object or on
 * _InteractableObject when set. It calls OnInteractableChanged once in Awake with the current
 * value and then whenever the flag flips.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class OnInteractableBase : MonoBehaviour {
    public GameObject _InteractableObject;
    protected GameObject InteractableObject { get { return _InteractableObject == null ? gameObject : _InteractableObject; } }
    protected Selectable Interactable { get { return InteractableObject.GetComponent<Selectable>(); } }
    private bool LastInteractable;
    protected abstract void OnInteractableChanged(bool value);
    /// <summary>
    /// Polls each frame against the last seen value, so subclasses get one call per change rather
    /// than one per frame.
    /// </summary>
    private void Update() {
        Selectable interactable = Interactable;
        if (LastInteractable != interactable.interactable) {
            LastInteractable = interactable.interactable;
            OnInteractableChanged(interactable.interactable);
        }
    }

    private void Awake() {
        Selectable interactable = Interactable;
        LastInteractable = interactable.interactable;
        OnInteractableChanged(interactable.interactable);
    }
}
