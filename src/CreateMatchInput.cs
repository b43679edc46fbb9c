/*
 * Handles the offline create-match panel. SetInputFields looks up its fields and role buttons by
 * scene name and hooks the buttons to the role methods, and Clicked reacts to the panel's named
 * buttons. The chosen role is kept in createMatchRole and shown by disabling the button of the
 * selected side. Creating a match hands name, scenario and role to the engine actor as a
 * CreateMatch action that is not sent over the network.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityColor = UnityEngine.Color;
using GameAction = ActionsInterface;using System.Collections;using System.Collections.Generic;using System.Text.RegularExpressions;using System;using System.IO;using System.Xml.Serialization;using System.Text; using System.Net;using System.Runtime.InteropServices;using System.Security.Cryptography;

public class CreateMatchInput : MonoBehaviour, InputInterface {
	private InputManager iM;
	public InputField inputFieldCreateMatchScenario;
	public InputField inputFieldName;
	private CreateMatchView createMatchView;
	private string createMatchRole;
	private Button buttonCreateMatchRoleAttacker;
	private Button buttonCreateMatchRoleDefender;
	public void SetInputManager(InputManager iM_){
		this.iM = iM_;
	}
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
	/// <summary>
	/// Each call adds another listener to both buttons, so it is meant to run once.
	/// </summary>
	public void SetInputFields(){
		this.inputFieldName = GameObject.Find("Create Match Offline Name").GetComponent<InputField>();
		this.inputFieldCreateMatchScenario = GameObject.Find("Create Match Offline Scenario").GetComponent<InputField>();
		this.buttonCreateMatchRoleAttacker = GameObject.Find("Create Match Offline Role Attacker").GetComponent<Button>();
		this.buttonCreateMatchRoleDefender = GameObject.Find("Create Match Offline Role Defender").GetComponent<Button>();
		this.buttonCreateMatchRoleAttacker.onClick.AddListener(() => this.CreateMatchSelectAttacker());
		this.buttonCreateMatchRoleDefender.onClick.AddListener(() => this.CreateMatchSelectDefender());
	}
	public void SetCreateMatchView(CreateMatchView createMatchView_){
		this.createMatchView = createMatchView_;
	}
	public void Clicked(string item){
		Command c = null;
		switch (item) {
			case "Select Scenario":
				this.createMatchView.gameObject.SetActive(false);
				this.iM.ww2t.game.vM.ShowFileExplorer();
				// The scenario browser opens on the scenarios directory from Game.CONFIG, which
				// ReadConfigFile must already have filled.
				this.iM.ww2t.game.vM.Display("EnableScenarioSelectMenuOffline", new object[] {Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]});
				break;
			case "Create Match":
				// Both trimmed fields must be non-empty; otherwise the panel stays open and an
				// error is logged.
				if(this.inputFieldName.text.Trim() != string.Empty && this.inputFieldCreateMatchScenario.text.Trim() != string.Empty){
					this.createMatchView.gameObject.SetActive(false);
					// createMatchRole must already be set, for example by ResetCreateMatchInput,
					// or Trim fails on null.
					this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CreateMatch", new object[] {this.inputFieldName.text.Trim(), this.inputFieldCreateMatchScenario.text.Trim(), this.createMatchRole.Trim()}, false, Net.DONT_SEND_OVER_NETWORK, true);
				}
				else{
					this.iM.ww2t.game.vM.Log("Select a scenario and give the match a name", Game.LOG_TYPE_ERROR);
				}
				break;
			case "Cancel":
				this.createMatchView.gameObject.SetActive(false);
				break;
		}
		if(c != null){
			this.iM.ExecuteCommand(c);
		}
	}
	/// <summary>
	/// Attacker is the role chosen after a reset.
	/// </summary>
	public void ResetCreateMatchInput(){
		this.CreateMatchSelectAttacker();
	}
	public void CreateMatchSelectAttacker(){
		this.createMatchRole = Scenario.SCENARIO_ATTACKER;
		// The disabled button marks the current choice, so the same side can't be picked twice.
		this.buttonCreateMatchRoleAttacker.interactable = false;
		this.buttonCreateMatchRoleDefender.interactable = true;
	}
	public void CreateMatchSelectDefender(){
		this.createMatchRole = Scenario.SCENARIO_DEFENDER;
		this.buttonCreateMatchRoleAttacker.interactable = true;
		this.buttonCreateMatchRoleDefender.interactable = false;
	}
}
