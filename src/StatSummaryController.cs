/*
 * Each frame, counts the recorded games that ended in a tie or were won by Team, and shows that
 * count after a faction label.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatSummaryController : MonoBehaviour
{
    public bool Tie;
    public GameTeam Team;

    private Text Text
    {
        get
        {
            return gameObject.GetComponent<Text>();
        }
    }
    
	void Update ()
    {
        var manager = GameManager.Instance;

        string text = string.Empty;
        // Tie takes precedence over Team; a team other than red or blue gets no label.
        if (Tie)
        {
            text = "Tie: ";
        }
        else if (Team == GameTeam.TeamRed)
        {
            text = "Soviets: ";
        }
        else if (Team == GameTeam.TeamBlue)
        {
            text = "Germans: ";
        }

        int count = 0;
        foreach (var gamePlay in manager.CurrentGamePlayStats)
        {
            // A null Winner marks a tied game.
            if (Tie && gamePlay.Winner == null)
            {
                count++;
                continue;
            }

            // Games with a winner count only toward the matching team, and ties never count for a
            // team.
            if (!Tie && gamePlay.Winner != null)
            {
                if (gamePlay.Winner.Value == Team)
                {
                    count++;
                }
                    continue;
            }
        }

        text += count;

        Text.text = text;
    }
}
