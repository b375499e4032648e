/*
 * Writes Value into this object's Scrollbar in LateUpdate, also in the editor: every frame, or
 * once per enable when StartOnly is set.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SetScrollbarValue : MonoBehaviour {

    bool AlreadyAssigned;
    public bool StartOnly;
    public float Value;

    void SetScrollbar()
    {
        var scrollbar = gameObject.GetComponent<Scrollbar>();
        scrollbar.value = Value;

    }

    void LateUpdate()
    {


        if (!AlreadyAssigned || !StartOnly)
        {
            AlreadyAssigned = true;
            SetScrollbar();

        }


    }

    void OnEnable()
    {
        // Clearing the flag makes a StartOnly component apply Value again after being re-enabled.
        AlreadyAssigned = false;
    }

    void OnDisable()
    {
        AlreadyAssigned = false;
    }

}
