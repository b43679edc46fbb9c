/*
 * Relays clicks on inspector counter buttons as SelectCounter commands.
 */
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
	/// <summary>
	/// item is the counter id as text. The command uses WW2T.SELECT_COMMAND_INDEX and is logged and
	/// sent over the network, but is not shown in the log.
	/// </summary>
	public void Clicked(string item){
		this.iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "SelectCounter", new object[] {item}, true, true, false);
	}
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
}
