/*
 * Relays the close combat inspector's buttons: a chosen row becomes a SwitchCCAttackMode action
 * for the GUI actor, and the two inspect buttons show the scenario's attacker or defender in the
 * view given to SetView.
 */
using UnityEngine;
using UnityColor = UnityEngine.Color;
using GameAction = ActionsInterface;using System.Collections;using System.Collections.Generic;using System;using System.IO;using System.Xml.Serialization;using System.Text;using ExitGames.Client.Photon;

public class CloseCombatAttackInput : MonoBehaviour, InputInterface {

	private InputManager iM;
	private CloseCombatAttackView inspectorView;

	public void AttackButtonClicked(int row){
	    // The row index travels as a string, the action's only argument.
	    iM.ww2t.Do(iM.ww2t.guiActor, "SwitchCCAttackMode", new object[]{row.ToString()});
	}

	public void InspectAttacker(){
		this.inspectorView.InspectCloseCombat(iM.ww2t.guiActor, iM.ww2t.scenario.attacker);
	}

	public void InspectDefender(){
		this.inspectorView.InspectCloseCombat(iM.ww2t.guiActor, iM.ww2t.scenario.defender);
	}
	
	public void SetInputManager(InputManager iM_){
		this.iM = iM_;
	}
	
	public void SetView(CloseCombatAttackView aV){
		this.inspectorView = aV;
	}
	
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
}
