/*
 * Shows the loading panel across scene loads. It marks loading on wake and switches to a "Press
 * any key" prompt once the scene finishes; a key press then clears loading, unpauses, and destroys
 * the root before music resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingPanelController : MonoBehaviour {
	public Text TipText;
	public Text Text;

	private Animator Animator;

	public bool DismissOnAnyKey = true;
	public string AnimationFlag = "PressAnyKey";

	void Awake() {
		GameObject rootObject = transform.root.gameObject;
		DontDestroyOnLoad(rootObject);

		LoadingManager.Instance.SetLoading(true);

		Animator = gameObject.GetComponent<Animator>();
	}

	public void Dismiss() {
		LoadingManager.Instance.SetLoading(false);
		GameSpeedManager.Instance.SetPause(false);

		StartCoroutine(DestroyAfterDelay());
	}

	private IEnumerator DestroyAfterDelay() {

		// The realtime wait still elapses when the time scale is zero.
		yield return new WaitForSecondsRealtime(0.1f);

		GameObject rootObject = transform.root.gameObject;
		Destroy(rootObject);

		AudioManager.Instance.ResumeMusic();
	}

	void Update() {
		bool sceneLoading = GameManager.Instance.SceneLoading;
		bool isTouch = Input.anyKeyDown;
		if(!sceneLoading && !Animator.GetBool(AnimationFlag)) {
			if(Text != null)
				Text.text = "Press any key";
			Animator.SetBool(AnimationFlag, true);
		}
		if(DismissOnAnyKey && isTouch && !sceneLoading)
			Dismiss();
	}
}
