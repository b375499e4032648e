using UnityEngine;
using System.Text;

/// <summary>
/// Shows a smoothed frame rate, only to admin users.
/// </summary>
public class BasicInfoController : MonoBehaviour {
    public float FPS;
    private string GetDisplayText() {
        if (!GameManager.Instance.IsAdmin) return string.Empty;
        StringBuilder text = new StringBuilder();

        text.Append("FPS: ");
        text.Append(Mathf.RoundToInt(FPS));

        return text.ToString();
    }

    private void UpdateStats() {
        float newFPS = 1 / Time.unscaledDeltaTime;

        // Blend weight grows with frame time, about a 0.33 s time constant: at 60 FPS each frame
        // moves the average by about 5%; a frame longer than 0.33 s sets the weight to 1.
        float FPSmod = Mathf.Min(Time.unscaledDeltaTime / 0.33f, 1f);
        FPS = (FPS * (1 - FPSmod)) + (newFPS * FPSmod);
    }

    private void Update() {
        UpdateStats();
        GetComponent<UnityEngine.UI.Text>().text = GetDisplayText();
    }
}
