/*
 * Shows an armour bonus icon, or a fire bonus icon for any other bonus, with its scale easing
 * toward the last value set. A zero value hides the icon at once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HUDBonusIndicator : MonoBehaviour
{
    public BonusIndicator Bonus;

    public float NewValue;
    public float Value;

    public Image icon;
    public float SmoothTime = 0.2f;

    public void SetBonusValue(float value)
    {
        if (Bonus == BonusIndicator.Armour)
        {
            icon.sprite = IndicatorManager.Instance.ArmourBonusSprite;
        }
        else
        {
            icon.sprite = IndicatorManager.Instance.FireBonusSprite;
        }
        NewValue = value;
        this.gameObject.SetActive(!(value == 0f));
    }

    void UpdateValue()
    {
        // Steps at most deltaTime/SmoothTime per frame without overshooting. With SmoothTime 0.2
        // that is 5 units per second, so going from 0 to 1 takes 0.2 s.
        var change = Mathf.Min(Mathf.Abs(NewValue - Value), Time.deltaTime / SmoothTime);
        Value = Value + Mathf.Sign(NewValue - Value) * change;
        this.transform.localScale = new Vector3(Value, Value, Value);
    }

    // Update is called once per frame
    public void Update()
    {
        UpdateValue();
    }

    // Use this for initialization
    public void Awake()
    {
        this.transform.localScale = new Vector3(0f, 0f, 0f);

    }
}
