/*
 * Holds the group's current selection and notifies subscribers, which SelectableControl uses to
 * unselect every other member.
 */
using UnityEngine;

public class SelectGroup : MonoBehaviour {
    public delegate void SelectionChangedAction(SelectableControl value);
    public SelectionChangedAction OnSelectionChanged;
    public SelectableControl CurrentSelection;

    public void ChangeSelection(SelectableControl value) {
        CurrentSelection = value;
        if (OnSelectionChanged != null) {
            OnSelectionChanged(value);
        }
    }

    /// <summary>
    /// Passes null, which every subscribed member that is not currently clearing treats as a reason
    /// to unselect.
    /// </summary>
    public void ClearSelection() {
        ChangeSelection(null);
    }
}
