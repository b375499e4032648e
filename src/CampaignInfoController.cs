/*
 * Rewrites a Text every frame with the campaign team and current level, e.g. a blue team at level
 * 3 gives the German label followed by ": Level 3".
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignInfoController : MonoBehaviour {
    private Text Text { get { return gameObject.GetComponent<Text>(); } }
    private void UpdateInfo() {
        GameManager game = GameManager.Instance;

        string newText = string.Empty;
        // Any team other than blue, including none, gets the Soviet label.
        newText = (game.CampaignState.Team == GameTeam.TeamBlue) ? "German campaign" : "Soviet campaign";

        newText += ": Level " + game.CampaignState.CurrentLevel;

        Text.text = newText;
    }
    private void Update() {
        UpdateInfo();
    }
}
