/*
 * Info bar input component that stores its input manager and view; it ignores pointer enter and
 * exit.
 */
using UnityEngine;

public class InfoBarInput : MonoBehaviour, InputInterface {

	private InputManager iM;
	private InfoBarView infoBarView;

	public void SetInputManager(InputManager iM_) {

		this.iM = iM_;

	}

	public void SetInfoBarView(InfoBarView iV) {

		this.infoBarView = iV;

	}

	public void OnPointerEnter(string item) {

	}

	public void OnPointerExit(string item) {

	}

}
