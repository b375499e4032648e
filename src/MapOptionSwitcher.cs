/*
 * Converts the dropdown's "Map N" option labels to scene names and back, and passes the selected
 * scene name to a GameManagerAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

public class MapOptionSwitcher : MonoBehaviour {
    public GameManagerAction Action;

    private Dropdown Dropdown { get { return gameObject.GetComponent<Dropdown>(); } }
    /// <summary>
    /// "Map 1" becomes "MainGame"; any other suffix is appended, so "Map 3" becomes "MainGame3".
    /// </summary>
    private string MapOptionToSceneName(string mapOption) {
        Match m = Regex.Match(mapOption, @"Map ([0-9A-Za-z]+)");

        if (m.Groups[1].Value == "1") {
            return "MainGame";

        } else {
            return "MainGame" + m.Groups[1].Value;
        }
    }
    /// <summary>
    /// Reverses MapOptionToSceneName: the bare "MainGame" gives "Map 1" and "MainGame2" gives "Map
    /// 2".
    /// </summary>
    private string SceneNameToMapOption(string sceneName) {
        Match m = Regex.Match(sceneName, @"MainGame([0-9A-Za-z]*)");

        if (m.Groups[1].Value == string.Empty) {
            return "Map 1";
        } else {
            return "Map " + m.Groups[1].Value;
        }
    }


    public string SceneName {
        get {
            return MapOptionToSceneName(Dropdown.options[Dropdown.value].text);

        }
        set {
            string mapOption = SceneNameToMapOption(value);
            // Selects the option whose label equals the mapped text; FindIndex yields -1 when no
            // label matches.
            Dropdown.value = Dropdown.options.FindIndex(o => o.text == mapOption);
        }
    }

    public void ActionSceneName() {
        Action.ActionStr(SceneName);
    }
}
