/*
 * Tracks selection for one control and keeps it exclusive within an optional SelectGroup:
 * selecting makes the group notify every member, and each member other than the new selection
 * unselects. Select and Unselect update Selected and inform the group. They then raise
 * OnSelectionChanged for listeners such as OnSelectionBase subclasses, and finally invoke the
 * Inspector events.
 */
using UnityEngine;
using UnityEngine.Events;

public class SelectableControl : MonoBehaviour {
    public delegate void SelectionChangedAction(bool value);
    public UnityEvent SelectEvent;
    public UnityEvent UnselectEvent;
    public SelectionChangedAction OnSelectionChanged;
    public GameObject SelectGroupObject;
    public UnityEngine.Object SelectedValue;
    public bool Selected = false;
    /// <summary>
    /// Set while this control empties the group, so the notification coming back to itself does not
    /// trigger a nested Unselect.
    /// </summary>
    private bool clearingGroup = false;

    private SelectGroup SelectGroup {
        get {
            if (SelectGroupObject == null) return null;
            return SelectGroupObject.GetComponent<SelectGroup>();
        }
    }

    private void OnEnable() {
        if (SelectGroup != null)
            SelectGroup.OnSelectionChanged += OnSelectGroupSelectionChanged;
    }
    private void OnDisable() {
        if (SelectGroup != null)
            SelectGroup.OnSelectionChanged -= OnSelectGroupSelectionChanged;
    }

    /// <summary>
    /// Called on every group change; any value other than this control, null included, unselects
    /// it.
    /// </summary>
    private void OnSelectGroupSelectionChanged(SelectableControl value) {
        if (value != this && !clearingGroup) {
            Unselect();
        }
    }

    /// <summary>
    /// Returns early when the state is unchanged unless initial is set, which Start uses to push a
    /// selection preset in the Inspector into the group.
    /// </summary>
    private void DoSelect(bool value, bool initial=false) {
        if (Selected == value && !initial) return;

        Selected = value;
        if (SelectGroup != null) {
            if (value) {
                SelectGroup.ChangeSelection(this);
            } else if (SelectGroup.CurrentSelection == this) {
                clearingGroup = true;
                SelectGroup.ChangeSelection(null);
                clearingGroup = false;
            }
        }

        if (OnSelectionChanged != null) {
            OnSelectionChanged(value);
        }
    }

    public void Select() {
        DoSelect(true);
        if (SelectEvent != null) SelectEvent.Invoke();
    }
    public void Unselect() {
        DoSelect(false);
        if (UnselectEvent != null) UnselectEvent.Invoke();
    }
    private void Start() {
        if (Selected && SelectGroup != null) {
            // Start runs after the OnEnable of every object loaded with the scene, so all members
            // are subscribed when the preset selection is announced.
            DoSelect(Selected, true);
        }
    }

}
