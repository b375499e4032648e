/*
 * Plays the fanfare clip when gameplay ends in campaign mode and the winning team is the
 * campaign's own team.
 */
using UnityEngine;
using UnityEngine.Networking;


public class FanfareOnWinning: MonoBehaviour, ITrumpListener
{
    public AudioClip Fanfare;

    void ITrumpListener.OnGamePlayEnded(GamePlayStats stats)
    {
        GameManager gameManager = GameManager.Instance;
        if (gameManager.PlayState == PlayState.Campaign)
        {
            if (stats.Winner != null)
            {
                var currentTeam = stats.Winner.Value;
                var campaignTeam = gameManager.CampaignState.Team;
                // Nothing plays on a result with no winner or when the campaign has no team set.
                if (currentTeam == campaignTeam && campaignTeam != null)
                {
                    AudioManager.Instance.PlayClip(Fanfare);
                }
            }
        }
    }
}
