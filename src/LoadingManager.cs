/*
 * Lazily finds or creates a persistent object named LoadingManager and exposes its loading flag,
 * which others change through SetLoading.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour {
	private static GameObject _Instance;
	public bool _IsLoading;

	public static GameObject InstanceObject {
		get {
			// It searches by name first, so an instance already in the scene is reused before a
			// new one is built; after destruction, Unity's null comparison triggers a fresh
			// lookup.
			if(_Instance == null) {
				_Instance = GameObject.Find("LoadingManager");

				if(_Instance == null) {
					_Instance = CreateLoadingManager();
				}
			}

			return _Instance;
		}
	}

	public static LoadingManager Instance {
		get {
			return LoadingManager.InstanceObject.GetComponent<LoadingManager>();
		}
	}

	public bool IsLoading {
		get {
			return _IsLoading;
		}
		private set {
			_IsLoading = value;
		}
	}

	public void SetLoading(bool value) {
		IsLoading = value;
	}

	private static GameObject CreateLoadingManager() {
		GameObject instance = new GameObject();
		instance.AddComponent<LoadingManager>();
		instance.name = "LoadingManager";

		return instance;
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
}
