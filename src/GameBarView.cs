/*
 * Builds a bar of UI buttons from fixed label lists, one list per menu or game phase, and routes
 * their clicks to a GameBarInput. SetGameBarInput has to run before any Enable method, because it
 * creates the label-to-button dictionary that AddButtons and RemoveButtons use. Each Enable method
 * calls AddButtons, which destroys the buttons already shown and then creates one button per label
 * in array order, keyed and captioned by that label. The phase menus then pass every label of
 * their list to vM.Display with "DisableButton". One tooltip, found in Awake, is shared by all
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameBarView : AbstractView {

  /// <summary>
  /// Receiver for every button's clicks and event handler; the click lambdas read this field only
  /// when clicked, so a later SetGameBarInput redirects clicks from buttons already on the bar,
  /// while their ButtonEventHandlers keep the value they were given.
  /// </summary>
  GameBarInput gameBarInput;

  /// <summary>
  /// Each label is at once the caption shown on the button, the dictionary key used by
  /// DisableButton, EnableButton and ShowToolBarTooltip, and the string handed to
  /// GameBarInput.Clicked, so changing the text here changes the value callers must match.
  /// </summary>
  public const string BUTTON_SWITCH_PLAYER = "Switch Player";
  public const string BUTTON_EXIT_PLAY = "Exit Play";
  public const string BUTTON_READ_LOG = "Read Log...";
  public const string BUTTON_WRITE_LOG = "Write Log...";
  public const string BUTTON_STOP_LOG = "Stop Log";
  public const string BUTTON_SAVE_MATCH = "Save Match";
  public const string BUTTON_SAVE_MATCH_AS = "Save Match As...";
  public const string BUTTON_RECONNECT = "Reconnect";

  public const string BUTTON_EXIT_GAME = "Exit Game";
  public const string BUTTON_PLAY_GAME = "Play Match";
  public const string BUTTON_ABOUT = "About";
  public const string BUTTON_PLAY_HOTSEAT = "Hotseat";
  public const string BUTTON_PLAY_LAN_MASTER = "LAN (Host)";
  public const string BUTTON_PLAY_LAN_CLIENT = "LAN (Client)";
  public const string BUTTON_PLAY_LAN_CLIENT_SYNC_WITH_MASTER = "LAN (Client sync w/Master)";
  public const string BUTTON_PLAY_ONLINE = "Online";
  public const string BUTTON_EDIT_MAP = "Edit Map";
  public const string BUTTON_EDIT_SCENARIO = "Edit Scenario";
  public const string BUTTON_EXIT_SCENARIO_EDITOR = "Exit Scenario Editor";
  public const string BUTTON_CLOSE_SCENARIO = "Close Scenario";
  public const string BUTTON_SELECT_SCENARIO = "Select Scenario";
  public const string BUTTON_SAVE_SCENARIO = "Save Scenario";
  /// <summary>
  /// A "\n" in a label splits the caption over two lines; the key and the clicked string keep the
  /// newline, so callers must match it exactly, e.g. "Register\nNew User".
  /// </summary>
  public const string BUTTON_REGISTER_NEW_USER = "Register\nNew User";
  public const string BUTTON_REMIND_PASSWORD = "Send me\nnew password";
  public const string BUTTON_RESEND_VERIFICATION = "Resend\nverification link";
  public const string BUTTON_CHANGE_PASSWORD = "Change password";
  public const string BUTTON_LOGOUT = "Logout";
  public const string BUTTON_CREATE_MATCH = "Create new Match";
  public const string BUTTON_LIST_MY_APPLICATIONS = "Show\nmy Applications";
  public const string BUTTON_LIST_NEW_MATCHES = "Show\nall Matches";
  public const string BUTTON_LIST_MY_MATCHES = "Show\nmy Matches";

  /// <summary>
  /// Labels inside one list must be distinct, because AddButtons puts each label into a Dictionary
  /// and a repeated key makes Dictionary.Add throw ArgumentException, stopping the build partway.
  /// Array order is the on-screen order of the buttons.
  /// </summary>
  static string[] ITEMS_MAIN = new string[] {
    BUTTON_EXIT_GAME,
    BUTTON_PLAY_GAME,
    BUTTON_EDIT_MAP,
    BUTTON_EDIT_SCENARIO,
    BUTTON_ABOUT
  };

  /// <summary>
  /// The two LAN client entries share a source line but are separate elements, so this menu has six
  /// buttons.
  /// </summary>
  static string[] ITEMS_SCENARIO_PLAYER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_PLAY_HOTSEAT,
    BUTTON_PLAY_LAN_MASTER,
    BUTTON_PLAY_LAN_CLIENT, BUTTON_PLAY_LAN_CLIENT_SYNC_WITH_MASTER,
    BUTTON_PLAY_ONLINE
  };

  static string[] ITEMS_SCENARIO_EDITOR = new string[] {
    BUTTON_EXIT_SCENARIO_EDITOR,
    BUTTON_SELECT_SCENARIO
  };

  static string[] ITEMS_SCENARIO_EDITOR_LOADED = new string[] {
    BUTTON_CLOSE_SCENARIO,
    BUTTON_SAVE_SCENARIO
  };

  /// <summary>
  /// Differs from ITEMS_SCENARIO_EDITOR_LOADED only in its first button, exiting the editor instead
  /// of closing the scenario; both keep Save Scenario.
  /// </summary>
  static string[] ITEMS_SCENARIO_EDITOR_SELECTION = new string[] {
    BUTTON_EXIT_SCENARIO_EDITOR,
    BUTTON_SAVE_SCENARIO
  };

  static string[] ITEMS_WEB_SERVICE_LOGIN = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_REGISTER_NEW_USER,
    BUTTON_REMIND_PASSWORD,
    BUTTON_RESEND_VERIFICATION,
  };

  static string[] ITEMS_WEB_SERVICE_LOGGED_IN = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_LOGOUT,
    BUTTON_CHANGE_PASSWORD,
    BUTTON_CREATE_MATCH,
    BUTTON_LIST_MY_MATCHES,
    BUTTON_LIST_NEW_MATCHES,
    BUTTON_LIST_MY_APPLICATIONS,
  };

  public GameObject uiSpacerPrefab;
  /// <summary>
  /// Shown and hidden through the Image's enabled flag, so the tooltip GameObject itself stays
  /// active.
  /// </summary>
  UnityEngine.UI.Image tooltip;
  UnityEngine.UI.Text tooltipText;
  UnityEngine.UI.Image backgroundImage;
  GameObject spacer;
  /// <summary>
  /// Maps each label to the Button currently on the bar; it is null until SetGameBarInput and is
  /// emptied by every AddButtons through RemoveButtons.
  /// </summary>
  Dictionary<string, Button> buttons;

  /// <summary>
  /// The eighteen phase arrays, attacker and defender for each of nine phases from setup to close
  /// combat, all hold the same eight labels in the same order, so the array chosen changes which
  /// field is read but not which buttons appear.
  /// </summary>
  static string[] BUTTONS_PHASE_SETUP_ATTACKER = new string[]{
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_SETUP_DEFENDER = new string[]{
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  static string[] BUTTONS_PHASE_RALLY_ATTACKER = new string[]{
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_RALLY_DEFENDER = new string[]{
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  static string[] BUTTONS_PHASE_PREP_FIRE_ATTACKER = new string[]{ 
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_PREP_FIRE_DEFENDER = new string[]{ 
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
    };

  static string[] BUTTONS_PHASE_MOVEMENT_ATTACKER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
    };
  static string[] BUTTONS_PHASE_MOVEMENT_DEFENDER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  static string[] BUTTONS_PHASE_DEFENSIVE_FIRE_ATTACKER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_DEFENSIVE_FIRE_DEFENDER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
    };

  static string[] BUTTONS_PHASE_ADVANCING_FIRE_ATTACKER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_ADVANCING_FIRE_DEFENDER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  static string[] BUTTONS_PHASE_ROUT_ATTACKER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_ROUT_DEFENDER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  static string[] BUTTONS_PHASE_ADVANCE_ATTACKER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_ADVANCE_DEFENDER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  static string[] BUTTONS_PHASE_CLOSE_COMBAT_ATTACKER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };
  static string[] BUTTONS_PHASE_CLOSE_COMBAT_DEFENDER = new string[] {
    BUTTON_EXIT_PLAY,
    BUTTON_SAVE_MATCH,BUTTON_SAVE_MATCH_AS,
    BUTTON_READ_LOG,BUTTON_WRITE_LOG,BUTTON_STOP_LOG,
    BUTTON_SWITCH_PLAYER,
    BUTTON_RECONNECT,
  };

  void Awake() {
    // GameObject.Find only returns an active object at this exact hierarchy path; if
    // Canvas/Tooltip is missing or inactive at Awake it returns null and GetComponent throws
    // NullReferenceException, so the tooltip must be active when this view wakes.
    tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
    // GetComponentInChildren checks the tooltip object itself before its children and takes the
    // first Text it finds.
    tooltipText = tooltip.gameObject.GetComponentInChildren<UnityEngine.UI.Text>();
  }

  /// <summary>
  /// Must precede the first Enable call, since RemoveButtons throws on a null dictionary. Calling
  /// it again replaces the dictionary, so buttons still on screen are no longer tracked and a later
  /// AddButtons will not destroy them.
  /// </summary>
  public void SetGameBarInput(GameBarInput gI) {
    this.gameBarInput = gI;
    buttons = new Dictionary<string, Button>();
  }

  /// <summary>
  /// Like every Enable method, this replaces whatever bar is shown rather than adding to it.
  /// </summary>
  public void EnableMainMenu() {
    AddButtons(ITEMS_MAIN);
  }

  public void EnableScenarioPlayerMenu() {
    AddButtons(ITEMS_SCENARIO_PLAYER);
  }

  public void EnableWebServiceLoginMenu(string confirmation) {
    AddButtons(ITEMS_WEB_SERVICE_LOGIN);
  }

  public void EnableWebServiceLoggedInMenu(string confirmation) {
    AddButtons(ITEMS_WEB_SERVICE_LOGGED_IN);
  }

  public void EnableScenarioEditorMenu() {
    AddButtons(ITEMS_SCENARIO_EDITOR);
  }

  public void EnableScenarioEditorLoadedMenu() {
    AddButtons(ITEMS_SCENARIO_EDITOR_LOADED);
  }

  /// <summary>
  /// The actor string is compared by value with the scenario's attacker; any other value, including
  /// null when the attacker is not null, takes the defender branch.
  /// </summary>
  public void EnableScenarioSetupMenu(string actor) { 
    if (actor == vM.game.ww2t.scenario.attacker) {
      AddButtons(BUTTONS_PHASE_SETUP_ATTACKER);
      // Once the eight buttons exist, each of the eight labels is passed to vM.Display with
      // "DisableButton", one call per label; the call order differs from the array order but
      // covers the same set.
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
      AddButtons(BUTTONS_PHASE_SETUP_DEFENDER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Same shape as the setup menu: pick the attacker or defender array for this phase, build it,
  /// then pass all eight labels to vM.Display with "DisableButton".
  /// </summary>
  public void EnableScenarioRallyMenu(string actor) { 
    if (actor == vM.game.ww2t.scenario.attacker) {
        AddButtons(BUTTONS_PHASE_RALLY_ATTACKER);
        vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
        vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
        vM.Display("DisableButton" , BUTTON_READ_LOG);
        vM.Display("DisableButton" , BUTTON_WRITE_LOG);
        vM.Display("DisableButton" , BUTTON_STOP_LOG);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
        vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
        AddButtons(BUTTONS_PHASE_RALLY_DEFENDER);
        vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
        vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
        vM.Display("DisableButton" , BUTTON_READ_LOG);
        vM.Display("DisableButton" , BUTTON_WRITE_LOG);
        vM.Display("DisableButton" , BUTTON_STOP_LOG);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
        vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Prep fire phase; both branches make identical Display calls, so only the array chosen depends
  /// on the actor.
  /// </summary>
  public void EnableScenarioPrepFireMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
        AddButtons(BUTTONS_PHASE_PREP_FIRE_ATTACKER);
        vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
        vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
        vM.Display("DisableButton" , BUTTON_READ_LOG);
        vM.Display("DisableButton" , BUTTON_WRITE_LOG);
        vM.Display("DisableButton" , BUTTON_STOP_LOG);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
        vM.Display("DisableButton" , BUTTON_RECONNECT);
   } else {
        AddButtons(BUTTONS_PHASE_PREP_FIRE_DEFENDER);
        vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
        vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
        vM.Display("DisableButton" , BUTTON_READ_LOG);
        vM.Display("DisableButton" , BUTTON_WRITE_LOG);
        vM.Display("DisableButton" , BUTTON_STOP_LOG);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
        vM.Display("DisableButton" , BUTTON_RECONNECT);
   }
  }

  /// <summary>
  /// Movement phase; AddButtons runs first here as in every phase method, so the bar already holds
  /// the eight new buttons when the Display calls are made.
  /// </summary>
  public void EnableScenarioMovementMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
        AddButtons(BUTTONS_PHASE_MOVEMENT_ATTACKER);
        vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
        vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
        vM.Display("DisableButton" , BUTTON_READ_LOG);
        vM.Display("DisableButton" , BUTTON_WRITE_LOG);
        vM.Display("DisableButton" , BUTTON_STOP_LOG);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
        vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
        AddButtons(BUTTONS_PHASE_MOVEMENT_DEFENDER);
        vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
        vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
        vM.Display("DisableButton" , BUTTON_READ_LOG);
        vM.Display("DisableButton" , BUTTON_WRITE_LOG);
        vM.Display("DisableButton" , BUTTON_STOP_LOG);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
        vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
        vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Defensive fire phase; a null actor leads to the defender array unless the scenario's attacker
  /// is also null.
  /// </summary>
  public void EnableScenarioDefensiveFireMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
      AddButtons(BUTTONS_PHASE_DEFENSIVE_FIRE_ATTACKER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
      AddButtons(BUTTONS_PHASE_DEFENSIVE_FIRE_DEFENDER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Advancing fire phase; vM.game.ww2t.scenario must be reachable, or the comparison throws before
  /// any button is built and the previous bar stays.
  /// </summary>
  public void EnableScenarioAdvancingFireMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
      AddButtons(BUTTONS_PHASE_ADVANCING_FIRE_ATTACKER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
      AddButtons(BUTTONS_PHASE_ADVANCING_FIRE_DEFENDER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }
  /// <summary>
  /// Rout phase; even when the same menu is already showing, AddButtons destroys and recreates all
  /// eight buttons.
  /// </summary>
  public void EnableScenarioRoutMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
      AddButtons(BUTTONS_PHASE_ROUT_ATTACKER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
      AddButtons(BUTTONS_PHASE_ROUT_DEFENDER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Advance phase, built the same way; the labels passed afterwards are the constants themselves,
  /// so they match the dictionary keys exactly.
  /// </summary>
  public void EnableScenarioAdvanceMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
      AddButtons(BUTTONS_PHASE_ADVANCE_ATTACKER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
      AddButtons(BUTTONS_PHASE_ADVANCE_DEFENDER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Close combat phase, the last of the nine phase menus, following the same attacker-or-defender
  /// pattern.
  /// </summary>
  public void EnableScenarioCloseCombatMenu(string actor) {
    if (actor == vM.game.ww2t.scenario.attacker) {
      AddButtons(BUTTONS_PHASE_CLOSE_COMBAT_ATTACKER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    } else {
      AddButtons(BUTTONS_PHASE_CLOSE_COMBAT_DEFENDER);
      vM.Display("DisableButton" , BUTTON_SWITCH_PLAYER);
      vM.Display("DisableButton" , BUTTON_EXIT_PLAY);
      vM.Display("DisableButton" , BUTTON_READ_LOG);
      vM.Display("DisableButton" , BUTTON_WRITE_LOG);
      vM.Display("DisableButton" , BUTTON_STOP_LOG);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH);
      vM.Display("DisableButton" , BUTTON_SAVE_MATCH_AS);
      vM.Display("DisableButton" , BUTTON_RECONNECT);
    }
  }

  /// <summary>
  /// Shows Exit Scenario Editor and Save Scenario, replacing any bar currently shown.
  /// </summary>
  public void EnableScenarioEditorSelectionMenu() {
    AddButtons(ITEMS_SCENARIO_EDITOR_SELECTION);
  }

  /// <summary>
  /// Each object from vM.game.CreateButton must carry a Button, a Text on itself or a child, and a
  /// ButtonEventHandler, since GetComponent returns null for a missing component and its next use
  /// throws NullReferenceException. Example: ITEMS_MAIN yields five children in the order Exit
  /// Game, Play Match, Edit Map, Edit Scenario, About.
  /// </summary>
  void AddButtons(string[] items) {
    // Clearing first keeps the bar from mixing two menus and keeps dictionary keys unique across
    // calls.
    RemoveButtons();
    foreach (string item in items) {
      GameObject button = vM.game.CreateButton();
      Button b = button.GetComponent<Button>();
      // A duplicate label throws here, after the object was created but before it is parented or
      // captioned.
      buttons.Add(item, b);
      // Passing false keeps the created object's local position, rotation and scale instead of
      // preserving its world placement.
      button.transform.SetParent(this.transform, false);
      button.GetComponentInChildren<UnityEngine.UI.Text>().text = item;

      var item2 = item; // capture loop variable before passing it to UnityAction
      // The lambda reads gameBarInput at click time, not when the listener is added.
      b.onClick.AddListener(() => gameBarInput.Clicked(item2));

      var eventHandler = button.GetComponent<ButtonEventHandler>();
      // The handler receives the same GameBarInput and label as the click listener above.
      eventHandler.Initialize(gameBarInput, item2);
    }
  }

  /// <summary>
  /// Object.Destroy defers removal to the end of the current frame, so old buttons remain in the
  /// hierarchy until then; the dictionary is cleared at once, so DisableButton and the other
  /// lookups see only the next set.
  /// </summary>
  void RemoveButtons() {
    foreach (KeyValuePair<string,Button> pair in buttons) {
      Object.Destroy((Object)pair.Value.gameObject);
    }
    buttons.Clear();
  }

  /// <summary>
  /// A label not on the current bar is ignored, e.g. DisableButton(BUTTON_SAVE_MATCH) while the
  /// main menu is shown does nothing.
  /// </summary>
  public void DisableButton(string item) {
    if (buttons.ContainsKey(item)) {
      buttons[item].interactable = false ;
    }
  }

  /// <summary>
  /// Mirror of DisableButton, with the same silent skip for labels not on the bar.
  /// </summary>
  public void EnableButton(string item) {
    if (buttons.ContainsKey(item)) {
      buttons[item].interactable = true ;
    }
  }

  /// <summary>
  /// GetWorldCorners fills the four corners clockwise from bottom-left, so corners[2] is the
  /// button's top-right corner in world space, and the tooltip's position is moved there. For a
  /// label not on the bar nothing changes, so a tooltip already visible stays where it was.
  /// </summary>
  public void ShowToolBarTooltip(string text, string item) {
    if (buttons.ContainsKey(item)) {
      var corners = new Vector3[4];
      buttons[item].GetComponent<RectTransform>().GetWorldCorners(corners); 
      tooltip.GetComponent<RectTransform>().position = corners[2];
      tooltip.enabled = true;
      tooltipText.text = text;
    }
  }

  /// <summary>
  /// Disabling the Image does not disable the Text component, so emptying the string is what
  /// removes the visible text.
  /// </summary>
  public void HideTooltip() {
    tooltip.enabled = false;
    tooltipText.text = string.Empty;
  }

  /// <summary>
  /// This overload does nothing unless started with StartCoroutine on an active MonoBehaviour; it
  /// then waits waitTime seconds of scaled time and hides the tooltip, even if another tooltip was
  /// shown during the wait.
  /// </summary>
  IEnumerator HideTooltip(float waitTime) {
    yield return new WaitForSeconds(waitTime);
    tooltip.enabled = false;
    tooltipText.text = string.Empty;
  }

  void AddSpacer() {
  }

  public override void Log(string output) {
  }
  public override void Log(string output, int logType) {
  }
}
