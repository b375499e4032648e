/*
 * Fills the attached Dropdown with GameManager's difficulty levels in their enumeration order and
 * selects the current one. SwitchDifficulty maps a chosen index back through that same order.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;

public class DifficultyDropdown : MonoBehaviour {
    /// <summary>
    /// Looks up the component again on every access.
    /// </summary>
    private Dropdown Dropdown { get { return gameObject.GetComponent<Dropdown>(); } }

    public void SwitchDifficulty(int index)
    {
        GameManager manager = GameManager.Instance;
        // The index is only valid if DifficultyLevels enumerates in the same order as when Start
        // built the options.
        DifficultyLevel level = manager.DifficultyLevels.ToArray()[index];
        manager.SwitchDifficultyLevel(level);
    }

    void Start()
    {
        GameManager manager = GameManager.Instance;
        var options = new List<Dropdown.OptionData>();
        int currentIndex = -1;
        int i = 0;
        foreach(DifficultyLevel level in manager.DifficultyLevels)
        {
            if (level == manager.CurrentDifficulty)
                currentIndex = i;
            options.Add(new Dropdown.OptionData(level.ToString()));
            i++;
        }
        Dropdown.options = options;
        // Stays -1 when the current difficulty is not in the list.
        Dropdown.value = currentIndex;
    }
}
