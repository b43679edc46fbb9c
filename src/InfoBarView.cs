/*
 * Builds and refreshes a bar of text labels, a spacer and a connection indicator as children of
 * this object's transform. Each Enable method first clears the previous children, then creates
 * labels from prefabs, stores them in the labels dictionary keyed by item string, fills in their
 * text and appends a spacer. Every scenario phase method calls SetScenarioLabels, which reads
 * match, turn, sides and players from vM.game.ww2t and also adds the online indicator.
 * ShowActivePlayerColor rebuilds those labels, tints the background and rings a bell when play
 * passes to this GUI's side. SetInfoBarInput must run before any of these, because it creates the
 * dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfoBarView : AbstractView {

	public const string TEXT_VERSION = "WW2T\nv0.1.65a";
	public const string TEXT_MODE = "Mode";
	public const string TEXT_MATCH = "Match";
	public const string TEXT_SCENARIO = "Scenario";
	public const string TEXT_TURN = "Turn";
	public const string TEXT_PHASE = "Phase";
	public const string TEXT_ATTACKER = "Attacker";
	public const string TEXT_DEFENDER = "Defender";
	public const string TEXT_VICTORY = "Attacker wins";
	
	/// <summary>
	/// Alpha 0.4 keeps the tint translucent: green means this GUI's side may act now, red means it
	/// must wait, and white is used outside scenario mode.
	/// </summary>
	private static Color COLOR_ACTIVE_PLAYER 	= new Color(Color.green.r, Color.green.g, Color.green.b, 0.4f);
	private static Color COLOR_INACTIVE_PLAYER 	= new Color(Color.red.r,   Color.red.g,   Color.red.b,   0.4f);
	private static Color COLOR_NON_SCENARIO 	= new Color(Color.white.r, Color.white.g, Color.white.b, 0.4f);

	public GameObject infoBarTextPrefab;
	public GameObject uiSpacerPrefab;
	public GameObject infoBarConnectionPrefab;

	private Image backgroundImage;
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each item key must be unique within one build
	/// of the bar.
	/// </summary>
	private Dictionary<string, Text> labels;
	private GameObject spacer;
	private GameObject onlineStatus;

	/// <summary>
	/// Labels are created and parented in array order, which sets their order among the children.
	/// </summary>
	private static string[] ITEMS_MAIN = { TEXT_VERSION, TEXT_MODE, TEXT_SCENARIO, TEXT_PHASE };
	private static string[] ITEMS_SCENARIO = { TEXT_VERSION, TEXT_MODE, TEXT_MATCH, TEXT_SCENARIO, TEXT_TURN, TEXT_PHASE, TEXT_ATTACKER, TEXT_DEFENDER, TEXT_VICTORY };

	private void Awake() {

		// Find returns null if this hierarchy path is missing, and GetComponent would then throw
		// here.
		backgroundImage = GameObject.Find("Canvas/Layout/Panel InfoBar").GetComponent<Image>();
		// Starting empty means the first online actor change counts as a change and can ring the
		// bell.
		lastActor = string.Empty;

	}

	public void SetInfoBarInput(InfoBarInput iI) {

		// Clear, AddLabel and SetLabel all read this dictionary, so calling them before it exists
		// throws NullReferenceException.
		this.labels = new Dictionary<string, Text>();

	}

	public void EnableMainMenu() {

		// Clearing first frees the keys so AddLabels can re-add them without a duplicate-key
		// exception.
		Clear();

		vM.HideFileExplorer();
		vM.webService.SetActive(false);
		vM.createMatch.SetActive(false);

		// VARIABLE COMPONENT
		AddLabels(ITEMS_MAIN);
		// SetLabel replaces the whole text, so the caption "Mode" is written again in front of the
		// value.
		SetLabel(TEXT_MODE, "Mode\nMenu", Color.white);
		SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
		SetLabel(TEXT_PHASE, string.Empty, Color.white);
		AddSpacer();

	}
	
	public void EnableScenarioPlayerMenu() {

		Clear();

		// GAME
		AddLabels(ITEMS_MAIN);
		SetLabel(TEXT_MODE, "Mode\nScenario Player", Color.white);
		SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
		SetLabel(TEXT_PHASE, string.Empty,  Color.white);
		AddSpacer();

	}

	public void EnableScenarioEditorMenu() {

		Clear();

		// SCENARIO EDITOR
		AddLabels(ITEMS_MAIN);
		SetLabel(TEXT_MODE, "Mode\nScenario Editor", Color.white);
		SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
		SetLabel(TEXT_PHASE, string.Empty, Color.white);
		AddSpacer();

	}

	public void EnableMapEditorMenu() {

		Clear();

		AddLabels(ITEMS_MAIN);
		SetLabel(TEXT_MODE, "Mode\nMap Editor", Color.white);
		SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
		SetLabel(TEXT_PHASE, string.Empty, Color.white);
		AddSpacer();

	}

	private void SetScenarioLabels() {

		Clear();

		// VARIABLE COMPONENT
		AddLabels(ITEMS_SCENARIO);
		SetLabel(TEXT_MODE, "Mode\nScenario", Color.white);
		SetLabel(TEXT_MATCH, "Match\n" + vM.game.ww2t.match.name, Color.white);
		SetLabel(TEXT_SCENARIO, "Scenario\n" + vM.game.ww2t.scenario.name, Color.white);
		// Turn is zero-based and shown plus one. For example, turn 0 with attacker acting,
		// maxTurns 6 and commandIndex 3 gives "Turn\n1/A of 6 (3)".
		SetLabel(TEXT_TURN, "Turn\n" + (vM.game.ww2t.scenario.turn + 1).ToString() + "/" + (vM.game.ww2t.scenario.attacker == Scenario.SCENARIO_ATTACKER ? "A" : "D") + " of " + vM.game.ww2t.scenario.maxTurns + " (" + vM.game.ww2t.scenario.commandIndex + ")", Color.white);
		SetLabel(TEXT_PHASE, "Phase\n" + vM.game.ww2t.scenario.phaseName, Color.white);
		// The SAN value is chosen by comparing the attacker field with SCENARIO_ATTACKER, and the
		// defender line does the same with SCENARIO_DEFENDER.
		SetLabel(TEXT_ATTACKER, "Attacker\n" + vM.game.ww2t.scenario.GetNationalityBySide(vM.game.ww2t.scenario.attacker) + " {SAN " + (vM.game.ww2t.scenario.attacker == Scenario.SCENARIO_ATTACKER ? vM.game.ww2t.scenario.sanAttacker : vM.game.ww2t.scenario.sanDefender) + "}"  , Color.white);
		SetLabel(TEXT_DEFENDER, "Defender\n" + vM.game.ww2t.scenario.GetNationalityBySide(vM.game.ww2t.scenario.defender) + " {SAN " + (vM.game.ww2t.scenario.defender == Scenario.SCENARIO_DEFENDER ? vM.game.ww2t.scenario.sanDefender : vM.game.ww2t.scenario.sanAttacker) + "}"  , Color.white);
		bool hasAttackerWon = vM.game.ww2t.scenario.victoryCondition.Test(vM.game.ww2t);
		SetLabel(TEXT_VICTORY, "Attacker wins\n" + (hasAttackerWon ? "Yes" : "No"), Color.white);
		// "You" for both sides covers hotseat play. LAN play renames the side not chosen locally,
		// and WAN play names both players with their Elo, ordered by the host's role.
		string byAttacker 	= "You";
		string byDefender	= "You";
		if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN) {
			if (vM.game.ww2t.scenarioPlayer.attackerOrDefenderChoice == Scenario.SCENARIO_ATTACKER) {
				byDefender 	= "Other player";
			} else {
				byAttacker 	= "Other player";
			}
		} else if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			if (vM.game.ww2t.webService.matchLoaded.hostRole == Scenario.SCENARIO_ATTACKER) {
				byAttacker 	= vM.game.ww2t.webService.matchLoaded.hostUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.hostElo + "]";
				byDefender 	= vM.game.ww2t.webService.matchLoaded.guestUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.guestElo + "]";
			} else {
				byAttacker 	= vM.game.ww2t.webService.matchLoaded.guestUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.guestElo + "]";
				byDefender 	= vM.game.ww2t.webService.matchLoaded.hostUserName + " [Elo " + vM.game.ww2t.webService.matchLoaded.hostElo + "]";
			}
		}
		// These labels are keyed by the scenario's side strings, which must differ from each other
		// and from the ITEMS_SCENARIO keys. Yellow marks the side this GUI plays.
		if (vM.game.ww2t.guiActor == Scenario.SCENARIO_ATTACKER) {
			AddLabel(vM.game.ww2t.scenario.scenarioAttacker, byAttacker, Color.yellow);
			AddLabel(vM.game.ww2t.scenario.scenarioDefender, byDefender, Color.white);
		} else {
			AddLabel(vM.game.ww2t.scenario.scenarioAttacker, byAttacker, Color.white);
			AddLabel(vM.game.ww2t.scenario.scenarioDefender, byDefender, Color.yellow);			
		}

		AddSpacer();
		AddOnlineStatus();

	}
	
		

	/// <summary>
	/// Every phase entry point renders the same bar; the phase shown comes from scenario.phaseName,
	/// not from which method was called.
	/// </summary>
	public void EnableScenarioSetupMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioRallyMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioPrepFireMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioMovementMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioDefensiveFireMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioAdvancingFireMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioRoutMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioAdvanceMenu(string actor) {

		SetScenarioLabels();

	}

	public void EnableScenarioCloseCombatMenu(string actor) {

		SetScenarioLabels();

	}

	private void AddSpacer() {

		this.spacer = GameObject.Instantiate(this.uiSpacerPrefab);
		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position.
		this.spacer.transform.SetParent(this.transform, false);

	}

	private void AddLabels(string[] items) {

		foreach (string item in items) {
			AddLabel(item);
		}

	}

	private void AddLabel(string item, string text, Color color) {

		AddLabel(item);
		// The stored text starts with the key, so item "X" with text "You" shows "X\nYou".
		SetLabel(item, item + "\n" + text, color);

	}

	private void AddLabel(string item) {

		GameObject labelObject = GameObject.Instantiate(this.infoBarTextPrefab);
		Text textComponent = labelObject.GetComponent<Text>();
		this.labels.Add(item, textComponent);

		labelObject.transform.SetParent(this.transform, false);
		// The key itself is shown until SetLabel overwrites it.
		labelObject.GetComponent<Text>().text = item;
	
	}

	private void SetLabel(string item, string text, Color color) {

		// Throws KeyNotFoundException if the item was not added since the last Clear.
		this.labels[item].text = text;
		this.labels[item].color = color;

	}

	private void AddOnlineStatus() {
		
		this.onlineStatus = GameObject.Instantiate(this.infoBarConnectionPrefab);
		Color statusColor = Color.grey;
		// Stays grey unless a non-hotseat scenario is running. Then it is green when online and
		// connected to the other player, yellow when online only, and red when offline.
		if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario && vM.game.ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
			statusColor = 	vM.game.net.isOnline ? 
							vM.game.net.isConnectedToOtherPlayer ? Color.green : Color.yellow :
							Color.red;
		}
		this.onlineStatus.GetComponentInChildren<Image>().color = statusColor;
		this.onlineStatus.transform.SetParent(this.transform, false);

	}

	private void Clear() {

		foreach (KeyValuePair<string, Text> label in this.labels) {
			// Unity destroys objects at the end of the frame, while the dictionary below is
			// emptied at once.
			Destroy(label.Value.gameObject);
		}
		this.labels.Clear();
		Destroy(this.spacer);
		Destroy(this.onlineStatus);

	}

	/// <summary>
	/// Holds the side that was acting at the last non-hotseat ShowActivePlayerColor call, so a
	/// hand-over can be detected.
	/// </summary>
	private string lastActor;

	public void ShowActivePlayerColor() {

		if (vM.game.ww2t.ww2tmode == WW2TMode.Scenario) {
			SetScenarioLabels();
			bool ended = false;
			// A side that has already ended its phase shows red even while scenario.actor still
			// equals it.
			if (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker && vM.game.ww2t.scenario.attackerHasEndedPhase) {
				ended = true;
			} else if (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender && vM.game.ww2t.scenario.defenderHasEndedPhase) {
				ended = true;
			}
			if (!ended && vM.game.ww2t.scenario.actor == vM.game.ww2t.guiActor) {
				this.backgroundImage.color = COLOR_ACTIVE_PLAYER;
			} else {
				this.backgroundImage.color = COLOR_INACTIVE_PLAYER;
			}
			if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
				// Ting!
				if (vM.game.ww2t.scenario.actor == vM.game.ww2t.guiActor && lastActor != vM.game.ww2t.scenario.actor) {
					vM.game.ww2t.PlaySound(Game.SOUND_BELL);
				}			
				// In hotseat play lastActor is never updated.
				if (lastActor != vM.game.ww2t.scenario.actor) {
					lastActor = vM.game.ww2t.scenario.actor;
				}
			}
		} else {
			this.backgroundImage.color = COLOR_NON_SCENARIO;
		}

	}

	/// <summary>
	/// Both Log overrides ignore their input, so nothing is logged through this view.
	/// </summary>
	public override void Log(string output) {

	}
	
	public override void Log(string output, int logType) {

	}

}
