/*
 * Inspector hex input component that only stores its input manager and view; pointer enter and
 * exit do nothing.
 */
using UnityEngine;

public class InspectorHexInput : MonoBehaviour, InputInterface {
	private InputManager iM;
	private InspectorHexView inspectorView;
	public void SetInputManager(InputManager iM_){
		this.iM = iM_;
	}
	public void SetInspectorView(InspectorHexView iV){
		this.inspectorView = iV;
	}
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
}
