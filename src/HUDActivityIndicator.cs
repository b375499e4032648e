/*
 * Grows in or shrinks out one HUD activity icon. SetActivityValue takes the sprite from
 * IndicatorManager according to Activity, with anything besides repair, resupply or fuel getting
 * the take-over sprite. It then runs a half-second DOTween on the icon parent's size. The shrink
 * tween deactivates the object when it ends, and OnDisable then sets lastValue to null, so the
 * next call is treated as a fresh start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HUDActivityIndicator : MonoBehaviour
{
    public ActivityIndicator Activity;

    public Image icon;

    private Tween LastTween;
    private bool? lastValue = false;
    private RectTransform ParentTransform;

    private float IconSizeGetter()
    {
        return ParentTransform.localScale.x;
    }

    /// <summary>
    /// One size drives both scale and rect: for example, 0.4 gives scale 0.4 and a 1 by 1 rect.
    /// </summary>
    private void IconSizeSetter(float size)
    {
        ParentTransform.localScale = new Vector3(size, size, size);
        ParentTransform.sizeDelta = new Vector2(2.5f * size, 2.5f * size);
    }

    public void SetActivityValue(bool value)
    {
        var val = value == true;

        // Get parent
        if (ParentTransform == null)
        {
            ParentTransform = (RectTransform)icon.transform.parent;
        }

        // Set icon
        if (Activity == ActivityIndicator.Repair)
        {
            icon.sprite = IndicatorManager.Instance.RepairSprite;
        }
        else if (Activity == ActivityIndicator.Resupply)
        {
            icon.sprite = IndicatorManager.Instance.ResupplySprite;
        }
        else if (Activity == ActivityIndicator.Fuel)
        {
            icon.sprite = IndicatorManager.Instance.FuelSprite;
        }
        else
        {
            icon.sprite = IndicatorManager.Instance.TakeOverSprite;
        }

        // Do actual animations and activate/disable objects
        if (value == true)
        {
            // A grow starts only on a change or when the state is unknown, and from unknown the
            // icon first snaps to 0. Killing the running tween stops an earlier shrink from
            // deactivating the object mid-grow.
            if (lastValue != val || lastValue == null)
            {
                this.gameObject.SetActive(true);
                if (lastValue == null)
                {
                    IconSizeSetter(0f);
                }
                if (LastTween != null)
                {
                    LastTween.Kill();
                }
                var tween = DOTween.To(IconSizeGetter, IconSizeSetter, 1.0f, 0.5f);

                LastTween = tween;
            }
        }
        else
        {
            // Hiding starts only when the icon was shown or its state is unknown, so repeated
            // false calls do nothing.
            if (lastValue == null || lastValue == true)
            {
                if (LastTween != null)
                {
                    LastTween.Kill();
                }
                var tween = DOTween.To(IconSizeGetter, IconSizeSetter, 0.0f, 0.5f).OnComplete(new TweenCallback(OnAnimationEnd));

                LastTween = tween;
            }
        }

        lastValue = value;
    }

    void OnDisable()
    {
        lastValue = null;
    }

    // Use this for initialization
    void Start()
    {
        ParentTransform = (RectTransform)icon.transform.parent;
        IconSizeSetter(0);
    }

    void OnAnimationEnd()
    {
        this.gameObject.SetActive(false);
    }
}
