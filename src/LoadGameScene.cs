/*
 * Waits two seconds of game time after the object wakes, checking once per frame, then loads the
 * scene with build index 1.
 */
using System.Collections;

using UnityEngine;

public class LoadGameScene : MonoBehaviour {

	public LoadGameScene() {
	}
	
	private void Awake() {
		StartCoroutine(LoadNextScene(2f));
	}

	private IEnumerator LoadNextScene(float afterTime) {
		float currentTime = Time.time;
		while(Time.time < currentTime + afterTime) {
			yield return null;
		}
		Application.LoadLevel(1);
	}
}
