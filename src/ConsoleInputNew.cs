/*
 * Drives the in-game console text field. Update lets the arrow keys step through the command
 * history kept on the WW2T object, and CaptureInput turns a submitted line into a Command for the
 * input manager. Each line gets a command index and the GUI actor in front before it is split on
 * spaces, and chat lines are reshaped into one send-message command. SetInputManager must run
 * before Update or CaptureInput, since both read the manager.
 */
using UnityEngine;
using UnityColor = UnityEngine.Color;
using GameAction = ActionsInterface;using System.Collections;using System.Collections.Generic;using System;using System.IO;using System.Xml.Serialization;using System.Text;using ExitGames.Client.Photon;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ConsoleInputNew : MonoBehaviour, InputInterface {
	public static char[] DELIMITERS = new char[]{' '};
	private InputManager iM;
	public InputField inputField;
	private Text textOfInput;
	void Awake () {
		this.inputField = GameObject.Find("Console Input").GetComponent<InputField>();
		this.textOfInput = GameObject.Find("Console Input/Text of Input").GetComponent<Text>();
	}
	public void SetInputManager(InputManager iM_){
		this.iM = iM_;
		// Registers itself on the manager so other code can reach the console through it.
		this.iM.consoleInput = this;
	}
	public void SetConsoleView(ConsoleViewNew cV){
	}
	private void Update(){
		// History keys work only while the console field holds the focus.
		if(EventSystem.current.currentSelectedGameObject == this.inputField.gameObject){
			if (Input.GetKeyDown(KeyCode.UpArrow)) {
				if(this.iM.ww2t.commandLineCachePosition > 0){
					this.iM.ww2t.commandLineCachePosition--;
					SetFieldToCacheLine();
				}
			}
			else if (Input.GetKeyDown(KeyCode.DownArrow)) {
				// Stops at the last cached line; with three cached lines the position goes no
				// higher than 2.
				if(this.iM.ww2t.commandLineCachePosition < this.iM.ww2t.commandLineCache.Count - 1){
					this.iM.ww2t.commandLineCachePosition++;
					SetFieldToCacheLine();
				}
			}
		}//end if stmt
	}
	private void SetFieldToCacheLine(){
		this.inputField.text = this.iM.ww2t.GetCommandLineFromCache();
		this.inputField.ActivateInputField();
		// Passing false puts the caret at the end without selecting the text.
		this.inputField.MoveTextEnd(false);
	}
	public void CaptureInput(){
		// Blank or whitespace-only submissions are ignored and leave the field as it is.
		if(this.inputField.text.Trim() != string.Empty){
			this.ParseInput(this.inputField.text.Trim());
			this.inputField.ActivateInputField();
			this.inputField.text = string.Empty;
			this.textOfInput.text = string.Empty;
		}
	}
	public void Deactivate(){
		this.inputField.DeactivateInputField();
		this.inputField.text = string.Empty;
		this.textOfInput.text = string.Empty;
	}
	private void ParseInput(string input){
		if(input.StartsWith(SendMessageRule.SEND_MESSAGE) || input.StartsWith(SendMessageRule.SEND_MESSAGE_M)){
			input = input.Trim();
			// Spaces in the message become underscores so the whole text stays a single token
			// after the split below.
			input = WW2T.SEND_MESSAGE_COMMAND_INDEX + " " + this.iM.ww2t.guiActor + " " + SendMessageRule.SEND_MESSAGE + "False True False " + input.Substring(input.IndexOf(" ")).Trim().Replace(' ', '_');
		}
		else{
			input = WW2T.INCREASE_COMMAND_INDEX + " " + this.iM.ww2t.guiActor + " " + input;
		}
		string[] tokens = input.Split(DELIMITERS);
		Command c = new Command(tokens);
		if(c != null && !c.hasParsingError){
			this.iM.ExecuteCommand(c);
		}
		else {
			Debug.Log("Command failed: " + input);
		}
	}
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
}
