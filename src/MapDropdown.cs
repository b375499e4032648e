/*
 * Fills the dropdown with map labels and maps each label back to its map index. It preselects the
 * current sandbox map and switches maps when an option is picked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapDropdown : MonoBehaviour {
	private Dictionary<string, int> OptionToMapIndex;
	
	private Dropdown Dropdown {
		get {
			return gameObject.GetComponent<Dropdown>();
		}
	}

	public void SelectMapIndex(int index) {
		Dropdown.OptionData data = Dropdown.options[index];
		// The lookup goes by label, so two maps with the same label both resolve to the later
		// index.
		int mapIndex = OptionToMapIndex[data.text];

		GameManager.Instance.SwitchSandboxMapIndex(mapIndex);
	}

	public void StartOptions() {
		OptionToMapIndex = new Dictionary<string, int>();

		var options = new List<Dropdown.OptionData>();

		int mapIndex = 0;
		foreach(MapConfiguration config in GameManager.Instance.Maps) {
				options.Add(new Dropdown.OptionData(config.Label));

				OptionToMapIndex[config.Label] = mapIndex;

				mapIndex = mapIndex + 1;
		}

		Dropdown.options = options;
	}

	public void Start() {
		StartOptions();

		int index = 0;
		GameManager gameManager = GameManager.Instance;
		// If no option label matches the current map's label, the selection is left as it is.
		MapConfiguration currentConfig = gameManager.MapConfig[GameManager.Instance.SandboxMapIndex];
		foreach(Dropdown.OptionData data in Dropdown.options) {
			if(data.text == currentConfig.Label) {
				Dropdown.value = index;
				break;
			}

			index++;
		}
	}
}
