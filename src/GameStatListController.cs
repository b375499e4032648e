/*
 * Fills this object with a numbered title and a stats panel for each game recorded in GameManager,
 * in list order, or with a single placeholder when no games are recorded. It runs once, on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStatListController : MonoBehaviour
{

    public GameObject TitlePrefab;
    public GameObject GameStatPrefab;
    public GameObject NoGamesPrefab;

    private void StartGameList()
    {
        GameManager manager = GameManager.Instance;

        // clear
        foreach (Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, so the old children exist briefly
            // alongside the new ones.
            Destroy(child.gameObject);
        }

        if (manager.CurrentGamePlayStats.Count == 0)
        {
            Instantiate(NoGamesPrefab, transform);
        }
        else
        {
            for (int i = 0; i < manager.CurrentGamePlayStats.Count; i++)
            {
                // Game titles are numbered from 1.
                int gameIndex = i + 1;

                GamePlayStats stats = manager.CurrentGamePlayStats[i];
                GameObject title = Instantiate(TitlePrefab, transform) as GameObject;

                var titleControl = title.GetComponent<GameStatTitleController>();
                titleControl.GameNumber = gameIndex;
                titleControl.RefreshTitle();

                GameObject statsObject = Instantiate(GameStatPrefab, transform) as GameObject;
                GameStatController gameStats = statsObject.GetComponent<GameStatController>();
                // Stats must be assigned before RefreshStats builds the table.
                gameStats.PlayStats = stats;

                gameStats.RefreshStats();
            }
        }
    }

	void Start ()
	{
        StartGameList();
	}
}
