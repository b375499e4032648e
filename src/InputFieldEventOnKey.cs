/*
 * Lets the base key event fire only while the sibling InputField was focused within the last 0.1
 * seconds; focus is sampled each frame before the base update runs, so that frame's check sees it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldEventOnKey : EventOnKey {
	private float LastFocus = -1.0f;

	private InputField InputField {
		get {
			return gameObject.GetComponent<InputField>();
		}
	}

	protected override bool IsKeyPressed() {
		return base.IsKeyPressed() && LastFocus >= Time.time - 0.1f;
	}

	private void UpdateFocused() {
		if(InputField.isFocused) {
			LastFocus = Time.time;
		}
	}

	protected override void Update () {
		UpdateFocused();

		base.Update();
	}
}
