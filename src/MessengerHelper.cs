/*
 * Survives scene loads and clears every Messenger registration when disabled.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void OnDisable() {
		Messenger.Cleanup();
	}
}
