/*
 * Shows a tooltip while the pointer is over this button and the button is not interactable.
 * Entering instantiates the prefab under the root transform and moves it onto the button. Exiting
 * destroys it, so each hover creates a fresh instance. Awake must find a Button on the same
 * object.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TooltipOnDisabled : UnityEngine.MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public UnityEngine.GameObject TooltipPrefab;

    UnityEngine.GameObject CurrentTooltip;

    Button Button;

    void ShowTooltip() {
        if (CurrentTooltip == null) {
            CurrentTooltip = UnityEngine.GameObject.Instantiate(TooltipPrefab, transform.root);
        }
        CurrentTooltip.SetActive(true);

    }

    void MoveTooltip() {
        CurrentTooltip.transform.position = transform.position;
        CurrentTooltip.transform.localScale = UnityEngine.Vector3.one;
    }

    void HideTooltip() {
        if (CurrentTooltip != null) {
            UnityEngine.GameObject.Destroy(CurrentTooltip);
            CurrentTooltip = null;
        }
    }

    void Awake() {
        Button = gameObject.GetComponent<Button>();
    }


    public void OnPointerEnter(PointerEventData eventData) {
        UnityEngine.Debug.Log("Mouse enter");
        // Enabled buttons never get a tooltip, while exit always hides any tooltip that exists.
        if (!Button.interactable) {
            ShowTooltip();
            MoveTooltip();
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        UnityEngine.Debug.Log("Mouse exit");
        HideTooltip();
    }
}
