/*
 * Shows a result banner when gameplay ends. Start hides the banner, and OnGamePlayEnded, called
 * through ITrumpListener, picks text and colour from the winner. In campaign mode it also uses the
 * player's campaign team and level before showing the banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerOnWinning : MonoBehaviour, ITrumpListener {
    public GameObject Banner;
    public GameObject BannerText;

    void ITrumpListener.OnGamePlayEnded(GamePlayStats stats) {
        GameManager game = GameManager.Instance;

        Text text = BannerText.GetComponent<Text>();
        // A null Winner means neither side won, and this case is handled the same in every play
        // state.
        if (!stats.Winner.HasValue) {
            text.text = "Stalemate :(";
            text.color = Color.gray;
            Banner.SetActive(true);
        }
        else if (game.PlayState == PlayState.Sandbox) {
            // In sandbox the outcome is told neutrally: a red-team winner gets red text and any
            // other winner gets blue.
            if (stats.Winner.Value == GameTeam.TeamRed) {
                text.text = "Soviet victory!";
                text.color = Color.red;
            }
            else {
                text.text = "German victory!";
                text.color = Color.blue;
            }
        }
        else {
            // Campaign mode compares the winner with the player's nullable campaign team, so a
            // null team never counts as a win.
            if (stats.Winner.Value == game.CampaignState.Team) {
                int totalLevels = game.GetCampaignCountForTeam(game.CampaignState.Team.Value);
                // Winning the level whose number equals the team's campaign count is the last
                // level, e.g. level 5 of 5, and gets the yellow completion message; earlier wins
                // take the player's team colour.
                if (game.CampaignState.CurrentLevel == totalLevels) {
                    if (game.CampaignState.Team == GameTeam.TeamBlue) {
                        text.text = "Congrats! You completed German campaign!";
                    } else {
                        text.text = "Congrats! You completed Soviet campaign!";
                    }

                    text.color = Color.yellow;
                }
                else {
                    if (game.CampaignState.Team == GameTeam.TeamBlue) {
                        text.text = "Victory!";
                        text.color = Color.blue;
                    } else {
                        text.text = "Victory!";
                        text.color = Color.red;
                    }
                }
            }
            else {
                // On defeat the text takes the opposing side's colour: a blue player sees red and
                // a red player sees blue.
                if (game.CampaignState.Team == GameTeam.TeamBlue) {
                    text.text = "Defeat :(";
                    text.color = Color.red;
                } else {
                    text.text = "Defeat :(";
                    text.color = Color.blue;
                }
            }
        }

        Banner.SetActive(true);
    }

    private void Start() {
        // Hidden from the start until a game-end callback reveals it.
        Banner.SetActive(false);
    }
}
