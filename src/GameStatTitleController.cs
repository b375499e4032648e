/*
 * Shows "GAME n" once RefreshTitle is called after GameNumber is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStatTitleController : MonoBehaviour
{
    public int GameNumber;
    public Text TitleText;

    public void RefreshTitle()
    {
        TitleText.text = "GAME " + GameNumber;
    }
}
