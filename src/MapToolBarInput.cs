/*
 * Handles the map toolbar. Hotkeys H, V and F in Update and button clicks in Clicked both go to
 * the view manager's Display with the same action names and button labels, so either path toggles
 * counters, objectives or opponent watching in the same way. Hovering over a button shows its
 * tooltip through the toolbar view, and leaving or clicking it hides the tooltip. SetInputManager
 * and SetMapToolBarView supply the references these calls use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapToolBarInput : MonoBehaviour, InputInterface {

    private InputManager iM;
    private MapToolBarView mV;

    public void SetInputManager(InputManager iM_) {
	this.iM = iM_;
    }

    public void SetMapToolBarView(MapToolBarView mV_) {
	this.mV = mV_;
    }

    // Raytrace events
    private void Update()
    {	    
	// Hotkeys are ignored while the pointer is over a UI element or a dialog is open.
	if (!EventSystem.current.IsPointerOverGameObject() && this.iM.ww2t.ww2tmode != WW2TMode.Dialog)
        {   
            if (Input.GetKeyDown(KeyCode.H)) {
                this.iM.ww2t.game.vM.Display("ShowHideCounters", new object[] { "Show/Hide Counters [H]" });
            } else if (Input.GetKeyDown(KeyCode.V)) {
                this.iM.ww2t.game.vM.Display("ShowHideVictoryConditions", new object[] { "Show/Hide Objectives [V]" });
            } else if (Input.GetKeyDown(KeyCode.F)) {
                this.iM.ww2t.game.vM.Display("WatchOpponent", new object[] { "Watch opponent [F]" });
            }
        }
    }

    public void Clicked(string item)
    { 
        Command item_clicked_command = null;

        // Item strings must match the toolbar labels exactly; an unknown item falls through and
        // only hides the tooltip.
        switch(item) {
        case "Show/Hide Counters [H]":
            this.iM.ww2t.game.vM.Display("ShowHideCounters", new object[] { item });
            break;
        case "Show/Hide Objectives [V]":
            this.iM.ww2t.game.vM.Display("ShowHideVictoryConditions", new object[] { item });
            break;
        case "Watch opponent [F]":
            this.iM.ww2t.game.vM.Display("WatchOpponent", new object[] { item });
            break;
        case "Show Scenario Description":
            this.iM.ww2t.game.vM.CreateScenarioDescriptionDialog();
            break;
        }

        if (item_clicked_command != null) { this.iM.ExecuteCommand(item_clicked_command); }

        this.iM.ww2t.game.vM.Display("HideTooltip", null);
    }

    public void OnPointerEnter(string item) {
	this.mV.ShowMapToolBarTooltip(item);
    }

    public void OnPointerExit(string item) {
	this.iM.ww2t.game.vM.Display("HideTooltip", null);
    }
}
