/*
 * Passes event panel clicks to its view: dismissing removes the event at the given index and
 * showing locates it; the input manager isn't kept.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityColor = UnityEngine.Color;
using GameAction = ActionsInterface;using System.Collections;using System.Collections.Generic;using System.Text.RegularExpressions;using System;using System.IO;using System.Xml.Serialization;using System.Text; using System.Net;using System.Runtime.InteropServices;using System.Security.Cryptography;

public class EventPanelInput : MonoBehaviour, InputInterface {
	private EventPanelView eventPanelView;
	public void SetInputManager(InputManager iM_){}
	public void OnPointerEnter(string item){}
	public void OnPointerExit(string item){}
	/// <summary>
	/// Must be set before Dismissed or Showed is called.
	/// </summary>
	public void SetEventPanelView(EventPanelView eventPanelView_){
		this.eventPanelView = eventPanelView_;
	}
	public void Dismissed(int ix){
		// The index goes to the view unchanged.
		this.eventPanelView.RemoveEvent(ix);
	}
	public void Showed(int ix){
		this.eventPanelView.LocateEvent(ix);
	}
}
