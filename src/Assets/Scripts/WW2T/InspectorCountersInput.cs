using UnityEngine;

public class InspectorCountersInput : MonoBehaviour, InputInterface {
	private InputManager iM;
	private InspectorCountersView inspectorView;
	public void SetInputManager(InputManager iM_){
		this.iM = iM_;
	}
	public void SetInspectorView(InspectorCountersView iV){
		this.inspectorView = iV;
	}
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
}
