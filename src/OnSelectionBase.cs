/*
 * Base class that forwards selection changes of a SelectableControl, found on this object or on
 * _SelectableObject when set, to OnSelectionChanged.
 */
using UnityEngine;

public abstract class OnSelectionBase : MonoBehaviour {
    public GameObject _SelectableObject;
    private GameObject SelectableObject { get { return _SelectableObject == null ? gameObject : _SelectableObject; } }
    private SelectableControl Selectable { get { return SelectableObject.GetComponent<SelectableControl>(); } }

    protected abstract void OnSelectionChanged(bool value);
    /// <summary>
    /// Subscribes only while enabled, so changes made while this component is disabled are not
    /// seen.
    /// </summary>
    private void OnEnable() {
        Selectable.OnSelectionChanged += OnSelectionChanged;
    }
    private void OnDisable() {
        Selectable.OnSelectionChanged -= OnSelectionChanged;
    }
}
