/*
 * Builds and tears down the game's toolbar. Each menu method picks a fixed list of label strings
 * for the current phase, event or editor state and hands it to AddButtons. AddButtons destroys
 * whatever buttons are showing and creates one button per label. The label text is also the
 * button's key in the buttons dictionary and the value reported to the ToolBarInput on a click, so
 * DisableButton, EnableButton and ShowToolBarTooltip all find buttons by label. SetToolBarInput
 * must run before any menu method, because it creates that dictionary; Awake locates the shared
 * tooltip objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToolBarView : AbstractView {
    /// <summary>
    /// Each constant is the text printed on a button, the key that button is stored under, and the
    /// string passed to ToolBarInput.Clicked. A "\n" inside a label breaks the button text onto two
    /// lines. Changing a label's wording therefore also changes the identifier that click handling
    /// receives.
    /// </summary>
    public const string BUTTON_PASS = "Pass";
    public const string BUTTON_PASS_OTHER_PLAYER = "Pass other Player";
    public const string BUTTON_END_PHASE = "End Phase";
    public const string BUTTON_CAPITULATE = "Capitulate";
    public const string BUTTON_SETUP_UNIT = "Setup Unit";
    public const string BUTTON_SETUP_ASSIGN_SW = "Setup Assign\nSupport Weapon";
    public const string BUTTON_CONCEAL_UNIT = "(Un-)Conceal\nUnit";
    public const string BUTTON_CREATE_DUMMY_UNIT = "Create\nDummy Unit";
    public const string BUTTON_REMOVE_DUMMY_UNIT = "Remove\nDummy Unit";
    public const string BUTTON_COMMIT_SETUP = "Commit Setup";
    public const string BUTTON_END_INSPECTION = "End Inspection";
    public const string BUTTON_PLACE_SNIPER = "Place Sniper";
    public const string BUTTON_COMMIT_SNIPER_PLACEMENT = "Commit Sniper";
    public const string BUTTON_MOVE = "Move";
    public const string BUTTON_MINIMUM_MOVE = "Minimum Move";
    public const string BUTTON_ASSAULT_MOVE = "Declare\nAssault Move";
    public const string BUTTON_BYPASS = "Bypass";
    public const string BUTTON_DOUBLE_TIME = "Declare\nDouble Time";
    public const string BUTTON_DROP_SW = "Drop\nSupport Weapon";
    public const string BUTTON_PLACE_DC = "Place\nDemolition Charge";
    public const string BUTTON_THROW_DC = "Throw\nDemolition Charge";
    public const string BUTTON_RECOVER_SW = "Recover\nSupport Weapon";
    public const string BUTTON_TRANSFER_SW = "Transfer\nSupport Weapon";
    public const string BUTTON_REPAIR_SW = "Repair\nSupport Weapon";
    public const string BUTTON_SEARCH = "Search";
    public const string BUTTON_PERFORM_SEARCH = "Perform Search";
    public const string BUTTON_MOP_UP = "Mop Up\nBuilding";
    public const string BUTTON_SELF_RALLY = "Self Rally";
    public const string BUTTON_DEPLOY_SQUAD = "Deploy Squad";
    public const string BUTTON_RECOMBINE_HALF_SQUAD = "Recombine\nHalf Squad";
    public const string BUTTON_RALLY = "Rally";
    public const string BUTTON_PREP_FIRE = "Prep Fire";
    public const string BUTTON_ROUT = "Rout";
    public const string BUTTON_LOW_CRAWL = "Crawl";
    public const string BUTTON_VOLUNTARY_BREAK = "Break";
    public const string BUTTON_ADVANCE_FIRE = "Advance Fire";
    public const string BUTTON_RESOLVE_PLACED_DC = "Resolve Placed\nDemolition Charge";
    public const string BUTTON_OPPORTUNITY_FIRE = "Opportunity Fire";
    public const string BUTTON_DEFENSIVE_FIRST_FIRE = "Defensive\nFirst Fire";
    public const string BUTTON_DEFENSIVE_FIRST_FIRE_WITH_FIRE_LANE = "Declare\nFire Lane";
    public const string BUTTON_FINAL_FIRE = "Final Fire";
    public const string BUTTON_ADVANCE = "Advance";
    public const string BUTTON_CLOSE_COMBAT = "Commit\nClose Combat";
    public const string BUTTON_LOCK_SMC = "Lock Leader";
    public const string BUTTON_WITHDRAW_FROM_MELEE = "Withdraw\nfrom Melee";
    public const string BUTTON_WITHDRAW_FROM_AMBUSH = "Withdraw\nfrom Ambush";
    public const string BUTTON_DONT_WITHDRAW_FROM_AMBUSH = "Don't Withdraw\nfrom Ambush";
    public const string BUTTON_REVEAL_UNIT = "Reveal Unit";
    public const string BUTTON_DONT_REVEAL_UNIT = "Skip Reveal";
    public const string BUTTON_TURN_CA_CW = "Turn CA ->";
    public const string BUTTON_TURN_CA_CCW = "Turn CA <-";
    public const string BUTTON_COMMIT_CA = "Commit CA";
    public const string BUTTON_ABANDON_SW = "Abandon\nSupport Weapon";
    public const string BUTTON_PLACE_SMOKE = "Place Smoke";
    public const string BUTTON_DISASSEMBLE_SW = "Disassemble\nSupport Weapon";
    public const string BUTTON_REASSEMBLE_SW = "Reassemble\nSupport Weapon";
    public const string BUTTON_FORFEIT_SNIPER = "Forfeit & Place\nSniper";
    public const string BUTTON_TARGET_SNIPER = "Target Sniper";
    public const string BUTTON_CHECK_SNIPER = "Check Sniper";
    public const string BUTTON_DONT_CHECK_SNIPER = "Skip Check";
    public const string BUTTON_DASH = "Street Dash";
    public const string BUTTON_ACCEPT_CAPITULATION = "Accept Capitulation";
    public const string BUTTON_DONT_ACCEPT_CAPITULATION = "Don't accept Capitulation";
    public const string BUTTON_REMOVE_COUNTER = "Remove Counter";
    public const string BUTTON_ADD_UNIT = "Add Unit";
    public const string BUTTON_ASSIGN_SW = "Assign SW";
    public const string BUTTON_EXIT_MAP_EDITOR = "Exit Map Editor";
    public const string BUTTON_SELECT_MAP = "Select Map";
    public const string BUTTON_CLOSE_MAP = "Close Map";
    public const string BUTTON_SAVE_MAP = "Save Map";
    public const string BUTTON_NEW_MAP = "New Map";
    public const string BUTTON_SET_TERRAIN = "Set Terrain";
    public const string BUTTON_ADD_BUILDING = "Add Building";
    public const string BUTTON_ADD_ROAD = "Add Road";
    public const string BUTTON_ADD_WOOD = "Add Wood";
    public const string BUTTON_ROTATE_TERRAIN = "Rotate";
    public const string BUTTON_REMOVE_LOCATION = "Remove Location";
    public const string BUTTON_REMOVE_TERRAIN = "Remove Terrain";
    public const string BUTTON_ADD_SETUP_AREA = "Add Setup Area";
    public const string BUTTON_REMOVE_SETUP_AREA = "Remove Setup Area";
    public const string BUTTON_ASSIGN_SETUP_CONDITION = "Assign Setup Cond";

    /// <summary>
    /// Receives the label of every clicked button; the same object is also handed to each button's
    /// ButtonEventHandler.
    /// </summary>
    private ToolBarInput toolBarInput;

    /// <summary>
    /// One tooltip image is shared by all toolbar buttons. It is found by scene path in Awake and
    /// moved next to whichever button asks for it.
    /// </summary>
    private Image tooltip;
    private Text tooltipText;

    /// <summary>
    /// Maps each label now on the toolbar to its Button. It holds only the buttons from the latest
    /// AddButtons call, is empty after RemoveButtons, and stays null until SetToolBarInput runs.
    /// </summary>
    private Dictionary<string, Button> buttons;

    private InputManager inputManager;

    #region mapping

    /// <summary>
    /// Each array lists the labels for one menu in display order: AddButtons appends every new
    /// button as the last child, so array order becomes child order. Labels must be unique within
    /// an array, because Dictionary.Add throws on a repeated key. Phase menus come in
    /// ATTACKER/DEFENDER pairs, chosen by comparing the actor with the scenario's attacker.
    /// </summary>
    private static string[] ITEMS_SCENARIO_SETUP_PHASE_ATTACKER = { BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_SETUP_PHASE_DEFENDER = { BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_RALLY_PHASE_ATTACKER = { BUTTON_RECOVER_SW, BUTTON_TRANSFER_SW, BUTTON_REPAIR_SW, BUTTON_SELF_RALLY, BUTTON_RALLY, BUTTON_DEPLOY_SQUAD, BUTTON_RECOMBINE_HALF_SQUAD, BUTTON_SETUP_UNIT, BUTTON_SETUP_ASSIGN_SW, BUTTON_CAPITULATE, BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_RALLY_PHASE_DEFENDER = { BUTTON_RECOVER_SW, BUTTON_TRANSFER_SW, BUTTON_REPAIR_SW, BUTTON_SELF_RALLY, BUTTON_RALLY, BUTTON_RECOMBINE_HALF_SQUAD, BUTTON_CAPITULATE, BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_PREPFIRE_PHASE_ATTACKER = { BUTTON_PREP_FIRE, BUTTON_OPPORTUNITY_FIRE, BUTTON_THROW_DC, BUTTON_MOP_UP, BUTTON_DISASSEMBLE_SW, BUTTON_REASSEMBLE_SW, BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_PREPFIRE_PHASE_DEFENDER = { BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_MOVEMENT_PHASE_ATTACKER = { BUTTON_MOVE, BUTTON_ASSAULT_MOVE, BUTTON_BYPASS, BUTTON_MINIMUM_MOVE, BUTTON_DASH, BUTTON_DOUBLE_TIME, BUTTON_DROP_SW, BUTTON_RECOVER_SW, BUTTON_PLACE_DC, BUTTON_SEARCH, BUTTON_PLACE_SMOKE, BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_MOVEMENT_PHASE_DEFENDER = { BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_ATTACKER = { BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_DEFENDER = { BUTTON_FINAL_FIRE, BUTTON_THROW_DC, BUTTON_DISASSEMBLE_SW, BUTTON_REASSEMBLE_SW, BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_ATTACKER = { BUTTON_ADVANCE_FIRE, BUTTON_RESOLVE_PLACED_DC, BUTTON_THROW_DC, BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_DEFENDER = { BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_ROUT_PHASE_ATTACKER = { BUTTON_ROUT, BUTTON_LOW_CRAWL, BUTTON_VOLUNTARY_BREAK, BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_ROUT_PHASE_DEFENDER = { BUTTON_ROUT, BUTTON_LOW_CRAWL, BUTTON_VOLUNTARY_BREAK, BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_ADVANCE_PHASE_ATTACKER = { BUTTON_ADVANCE, BUTTON_TRANSFER_SW, BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_ADVANCE_PHASE_DEFENDER = { BUTTON_END_PHASE };

    private static string[] ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_ATTACKER = { BUTTON_END_PHASE };
    private static string[] ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_DEFENDER = { BUTTON_END_PHASE };



    /// <summary>
    /// Editor menus have no side split. Each Enable call replaces the whole bar, so the loaded-map
    /// and selection lists are shown instead of the base editor list, not alongside it.
    /// </summary>
    private static string[] ITEMS_MAP_EDITOR = { BUTTON_EXIT_MAP_EDITOR, BUTTON_SELECT_MAP, BUTTON_NEW_MAP };
    private static string[] ITEMS_MAP_EDITOR_LOADED = { BUTTON_CLOSE_MAP, BUTTON_SAVE_MAP };
    private static string[] ITEMS_MAP_EDITOR_SELECTION_HEX = { BUTTON_SET_TERRAIN, BUTTON_ADD_BUILDING, BUTTON_ADD_ROAD, BUTTON_ADD_WOOD, BUTTON_ROTATE_TERRAIN, BUTTON_REMOVE_TERRAIN };
    private static string[] ITEMS_SCENARIO_EDITOR_SELECTION = { BUTTON_ADD_SETUP_AREA, BUTTON_REMOVE_SETUP_AREA, BUTTON_REMOVE_COUNTER, BUTTON_ASSIGN_SW, BUTTON_ASSIGN_SETUP_CONDITION };

    /// <summary>
    /// Event menus come in pairs: one for the side that must act and one for the other side. An
    /// empty array, used for most non-acting sides, still clears the bar and leaves it blank.
    /// </summary>
    private static string[] ITEMS_EVENT_SNIPER_OWNER = { BUTTON_FORFEIT_SNIPER, BUTTON_TARGET_SNIPER };
    private static string[] ITEMS_EVENT_SNIPER_ENEMY = { };
    private static string[] ITEMS_EVENT_SNIPER_CHECK_OWNER = { BUTTON_DONT_CHECK_SNIPER, BUTTON_CHECK_SNIPER };
    private static string[] ITEMS_EVENT_SNIPER_CHECK_ENEMY = { };

    private static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_ACTOR = { BUTTON_PASS, BUTTON_DEFENSIVE_FIRST_FIRE, BUTTON_DEFENSIVE_FIRST_FIRE_WITH_FIRE_LANE, BUTTON_THROW_DC };
    private static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_HOTSEAT = { BUTTON_PASS_OTHER_PLAYER };
    private static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_LANWAN = { };

    private static string[] ITEMS_EVENT_SETUP_UNITS = { BUTTON_SETUP_UNIT, BUTTON_SETUP_ASSIGN_SW, BUTTON_CONCEAL_UNIT, BUTTON_CREATE_DUMMY_UNIT, BUTTON_REMOVE_DUMMY_UNIT, BUTTON_DISASSEMBLE_SW, BUTTON_REASSEMBLE_SW, BUTTON_COMMIT_SETUP };
    private static string[] ITEMS_EVENT_SETUP_UNITS_ENEMY = { };

    private static string[] ITEMS_EVENT_INSPECT_SCENARIO = { BUTTON_END_INSPECTION };
    private static string[] ITEMS_EVENT_INSPECT_SCENARIO_ENEMY = { };

    private static string[] ITEMS_EVENT_SETUP_SNIPER = { BUTTON_PLACE_SNIPER, BUTTON_COMMIT_SNIPER_PLACEMENT };
    private static string[] ITEMS_EVENT_SETUP_SNIPER_ENEMY = { };

    private static string[] ITEMS_EVENT_SEARCH = { BUTTON_PERFORM_SEARCH };
    private static string[] ITEMS_EVENT_SEARCH_ENEMY = { };

    private static string[] ITEMS_EVENT_REVEAL_UNIT = { BUTTON_DONT_REVEAL_UNIT, BUTTON_REVEAL_UNIT };
    private static string[] ITEMS_EVENT_REVEAL_UNIT_ENEMY = { };

    private static string[] ITEMS_EVENT_SET_SW_CA = { BUTTON_TURN_CA_CW, BUTTON_TURN_CA_CCW, BUTTON_COMMIT_CA };
    private static string[] ITEMS_EVENT_SET_SW_CA_ENEMY = { };

    private static string[] ITEMS_EVENT_ABANDON_SW = { BUTTON_ABANDON_SW };
    private static string[] ITEMS_EVENT_ABANDON_SW_ENEMY = { };

    private static string[] ITEMS_EVENT_WITHDRAW_FROM_AMBUSH = { BUTTON_DONT_WITHDRAW_FROM_AMBUSH, BUTTON_WITHDRAW_FROM_AMBUSH };
    private static string[] ITEMS_EVENT_WITHDRAW_FROM_AMBUSH_ENEMY = { };

    private static string[] ITEMS_EVENT_DECLARE_CC_ATTACKS = { BUTTON_WITHDRAW_FROM_MELEE, BUTTON_CLOSE_COMBAT };
    /// <summary>
    /// Unlike most event pairs, this pair and the SMC pair below give both sides the same labels.
    /// </summary>
    private static string[] ITEMS_EVENT_DECLARE_CC_ATTACKS_ENEMY = { BUTTON_WITHDRAW_FROM_MELEE, BUTTON_CLOSE_COMBAT };

    private static string[] ITEMS_EVENT_ASSIGN_CC_SMC = { BUTTON_LOCK_SMC };
    private static string[] ITEMS_EVENT_ASSIGN_CC_SMC_ENEMY = { BUTTON_LOCK_SMC };
    private static string[] ITEMS_EVENT_CONFIRM_CAPITULATION = { BUTTON_DONT_ACCEPT_CAPITULATION, BUTTON_ACCEPT_CAPITULATION };
    private static string[] ITEMS_EVENT_CONFIRM_CAPITULATION_ENEMY = { };
    #endregion

    /// <summary>
    /// The scene must hold an active object at Canvas/Tooltip with an Image; otherwise
    /// GameObject.Find returns null and GetComponent throws. GetComponentInChildren checks the
    /// tooltip object itself first, then its children, for the Text that carries the message.
    /// </summary>
    void Awake() {
        tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();

        tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Stores the click receiver and starts a fresh, empty dictionary. This must happen before any
    /// Enable method, since AddButtons and RemoveButtons both go through the dictionary.
    /// </summary>
    public void SetToolBarInput(ToolBarInput tI) {
        toolBarInput = tI;
        buttons = new Dictionary<string, Button>();
    }

    #region show toolbar
    /// <summary>
    /// The actor is matched against the scenario's attacker by string equality; any other value,
    /// null included, selects the defender list. After AddButtons, labels are sent by name as
    /// "DisableButton" requests through vM.Display.
    /// </summary>
    public void EnableScenarioSetupMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_SETUP_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_SETUP_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// The attacker's rally list has three labels the defender's lacks: Deploy Squad, Setup Unit
    /// and Setup Assign SW. In both branches every added label except Capitulate is then named in a
    /// disable request.
    /// </summary>
    public void EnableScenarioRallyMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_RALLY_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
            vM.Display("DisableButton", BUTTON_SELF_RALLY);
            vM.Display("DisableButton", BUTTON_RALLY);
            vM.Display("DisableButton", BUTTON_RECOVER_SW);
            vM.Display("DisableButton", BUTTON_REPAIR_SW);
            vM.Display("DisableButton", BUTTON_DEPLOY_SQUAD);
            vM.Display("DisableButton", BUTTON_RECOMBINE_HALF_SQUAD);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_RALLY_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
            vM.Display("DisableButton", BUTTON_SELF_RALLY);
            vM.Display("DisableButton", BUTTON_RALLY);
            vM.Display("DisableButton", BUTTON_RECOVER_SW);
            vM.Display("DisableButton", BUTTON_REPAIR_SW);
            vM.Display("DisableButton", BUTTON_RECOMBINE_HALF_SQUAD);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Only the attacker gets fire and support-weapon actions in this phase; the defender's list is
    /// End Phase alone. All seven attacker labels are named in disable requests.
    /// </summary>
    public void EnableScenarioPrepFireMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_PREPFIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_PREP_FIRE);
            vM.Display("DisableButton", BUTTON_OPPORTUNITY_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_MOP_UP);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_PREPFIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Each of the twelve attacker labels is named in a disable request; the defender again gets
    /// End Phase only.
    /// </summary>
    public void EnableScenarioMovementMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_MOVEMENT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_MOVE);
            vM.Display("DisableButton", BUTTON_MINIMUM_MOVE);
            vM.Display("DisableButton", BUTTON_ASSAULT_MOVE);
            vM.Display("DisableButton", BUTTON_BYPASS);
            vM.Display("DisableButton", BUTTON_DASH);
            vM.Display("DisableButton", BUTTON_DOUBLE_TIME);
            vM.Display("DisableButton", BUTTON_DROP_SW);
            vM.Display("DisableButton", BUTTON_RECOVER_SW);
            vM.Display("DisableButton", BUTTON_PLACE_DC);
            vM.Display("DisableButton", BUTTON_SEARCH);
            vM.Display("DisableButton", BUTTON_PLACE_SMOKE);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_MOVEMENT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Here the roles reverse: the defender receives the fire and support-weapon actions, while the
    /// attacker's bar holds End Phase alone. All five defender labels are named in disable
    /// requests.
    /// </summary>
    public void EnableScenarioDefensiveFireMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_FINAL_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// The attacker's four labels are all named in disable requests; the defender's bar is End
    /// Phase only.
    /// </summary>
    public void EnableScenarioAdvancingFireMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ADVANCE_FIRE);
            vM.Display("DisableButton", BUTTON_RESOLVE_PLACED_DC);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Both sides use identical rout lists, and the two branches issue the same four disable
    /// requests.
    /// </summary>
    public void EnableScenarioRoutMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_ROUT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ROUT);
            vM.Display("DisableButton", BUTTON_LOW_CRAWL);
            vM.Display("DisableButton", BUTTON_VOLUNTARY_BREAK);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_ROUT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_ROUT);
            vM.Display("DisableButton", BUTTON_LOW_CRAWL);
            vM.Display("DisableButton", BUTTON_VOLUNTARY_BREAK);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Only the attacker gets Advance and Transfer SW.
    /// </summary>
    public void EnableScenarioAdvanceMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_ADVANCE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ADVANCE);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_ADVANCE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// Both branches produce a bar with End Phase alone.
    /// </summary>
    public void EnableScenarioCloseCombatMenu(string actor) {
        if (actor == vM.game.ww2t.scenario.attacker) {
            AddButtons(ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        } else {
            AddButtons(ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
        }
    }

    /// <summary>
    /// isSniper selects the owner's forfeit and target choices; otherwise the empty enemy list
    /// clears the bar.
    /// </summary>
    public void EnableEventSniperMenu(bool isSniper) {
        if (isSniper) {
            AddButtons(ITEMS_EVENT_SNIPER_OWNER);
            vM.Display("DisableButton", BUTTON_FORFEIT_SNIPER);
            vM.Display("DisableButton", BUTTON_TARGET_SNIPER);
        } else {
            AddButtons(ITEMS_EVENT_SNIPER_ENEMY);
            vM.Display("DisableButton", BUTTON_PASS);
        }
    }

    /// <summary>
    /// The owner gets Skip Check before Check Sniper, both named in disable requests; the other
    /// side sees an empty bar.
    /// </summary>
    public void EnableEventSniperCheckMenu(bool isSniper) {
        if (isSniper) {
            AddButtons(ITEMS_EVENT_SNIPER_CHECK_OWNER);
            vM.Display("DisableButton", BUTTON_DONT_CHECK_SNIPER);
            vM.Display("DisableButton", BUTTON_CHECK_SNIPER);
        } else {
            AddButtons(ITEMS_EVENT_SNIPER_CHECK_ENEMY);
        }
    }

    /// <summary>
    /// The non-acting side's bar depends on the multiplayer mode. In hotseat play it holds Pass
    /// other Player; for any other value of multiPlayerChoice the empty LAN/WAN list clears the
    /// bar.
    /// </summary>
    public void EnableEventMFExpenditureInMovementPhaseMenu(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_ACTOR);
            vM.Display("DisableButton", BUTTON_PASS);
            vM.Display("DisableButton", BUTTON_DEFENSIVE_FIRST_FIRE);
            vM.Display("DisableButton", BUTTON_DEFENSIVE_FIRST_FIRE_WITH_FIRE_LANE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
        } else {
            if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
                AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_HOTSEAT);
                vM.Display("DisableButton", BUTTON_PASS_OTHER_PLAYER);
            } else {
                AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_LANWAN);
            }
        }
    }

    /// <summary>
    /// The acting side gets End Inspection only; the other side's bar is emptied.
    /// </summary>
    public void EnableEventInspectScenarioOBMenu(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_INSPECT_SCENARIO);
            vM.Display("DisableButton", BUTTON_END_INSPECTION);
        } else {
            AddButtons(ITEMS_EVENT_INSPECT_SCENARIO_ENEMY);
        }
    }

    /// <summary>
    /// All eight setup labels are named in disable requests, Commit Setup last among them.
    /// </summary>
    public void EnableEventSetupUnitsMenu(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_SETUP_UNITS);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_CONCEAL_UNIT);
            vM.Display("DisableButton", BUTTON_CREATE_DUMMY_UNIT);
            vM.Display("DisableButton", BUTTON_REMOVE_DUMMY_UNIT);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_COMMIT_SETUP);
        } else {
            AddButtons(ITEMS_EVENT_SETUP_UNITS_ENEMY);
        }
    }

    public void EnableEventSetupSniperMenu(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_SETUP_SNIPER);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
            vM.Display("DisableButton", BUTTON_COMMIT_SNIPER_PLACEMENT);
        } else {
            AddButtons(ITEMS_EVENT_SETUP_SNIPER_ENEMY);
        }
    }

    public void EnableEventSearchMenu(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_SEARCH);
            vM.Display("DisableButton", BUTTON_PERFORM_SEARCH);
        } else {
            AddButtons(ITEMS_EVENT_SEARCH_ENEMY);
        }
    }

    /// <summary>
    /// The declining choice is listed first, so Skip Reveal is created before Reveal Unit; the
    /// ambush and capitulation lists below keep the same order.
    /// </summary>
    public void EnableEventRevealUnit(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_REVEAL_UNIT);
            vM.Display("DisableButton", BUTTON_DONT_REVEAL_UNIT);
            vM.Display("DisableButton", BUTTON_REVEAL_UNIT);
        } else {
            AddButtons(ITEMS_EVENT_REVEAL_UNIT_ENEMY);
        }
    }

    /// <summary>
    /// Clockwise and counter-clockwise turns come before Commit CA, and all three are named in
    /// disable requests.
    /// </summary>
    public void EnableEventSetSWCoveredArc(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_SET_SW_CA);
            vM.Display("DisableButton", BUTTON_TURN_CA_CW);
            vM.Display("DisableButton", BUTTON_TURN_CA_CCW);
            vM.Display("DisableButton", BUTTON_COMMIT_CA);
        } else {
            AddButtons(ITEMS_EVENT_SET_SW_CA_ENEMY);
        }
    }

    public void EnableEventAbandonSW(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_ABANDON_SW);
            vM.Display("DisableButton", BUTTON_ABANDON_SW);
        } else {
            AddButtons(ITEMS_EVENT_ABANDON_SW_ENEMY);
        }
    }

    public void EnableEventWithdrawFromAmbush(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_WITHDRAW_FROM_AMBUSH);
            vM.Display("DisableButton", BUTTON_DONT_WITHDRAW_FROM_AMBUSH);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_AMBUSH);
        } else {
            AddButtons(ITEMS_EVENT_WITHDRAW_FROM_AMBUSH_ENEMY);
        }
    }

    /// <summary>
    /// The enemy list is identical here, so both sides see Withdraw from Melee and Commit Close
    /// Combat. Only the actor's branch issues disable requests.
    /// </summary>
    public void EnableEventDeclareCCAttacks(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_DECLARE_CC_ATTACKS);
            vM.Display("DisableButton", BUTTON_CLOSE_COMBAT);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_MELEE);
        } else {
            AddButtons(ITEMS_EVENT_DECLARE_CC_ATTACKS_ENEMY);
        }
    }

    public void EnableEventAssignCCSMC(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_ASSIGN_CC_SMC);
            vM.Display("DisableButton", BUTTON_CLOSE_COMBAT);
        } else {
            AddButtons(ITEMS_EVENT_ASSIGN_CC_SMC_ENEMY);
        }
    }

    public void EnableEventConfirmCapitulation(bool isActor) {
        if (isActor) {
            AddButtons(ITEMS_EVENT_CONFIRM_CAPITULATION);
            vM.Display("DisableButton", BUTTON_DONT_ACCEPT_CAPITULATION);
            vM.Display("DisableButton", BUTTON_ACCEPT_CAPITULATION);
        } else {
            AddButtons(ITEMS_EVENT_CONFIRM_CAPITULATION_ENEMY);
        }
    }

    /// <summary>
    /// The editor menus make no disable requests; they only swap the bar's contents.
    /// </summary>
    public void EnableScenarioEditorSelectionMenu() {
        AddButtons(ITEMS_SCENARIO_EDITOR_SELECTION);
    }

    /// <summary>
    /// The main menu has no toolbar items, so this only destroys the buttons currently shown.
    /// </summary>
    public void EnableMainMenu() {
        RemoveButtons();
    }

    public void EnableMapEditorMenu() {
        AddButtons(ITEMS_MAP_EDITOR);
    }

    public void EnableMapEditorLoadedMenu() {
        AddButtons(ITEMS_MAP_EDITOR_LOADED);
    }

    public void EnableMapEditorSelectionHexMenu() {
        AddButtons(ITEMS_MAP_EDITOR_SELECTION_HEX);
    }
    #endregion

    /// <summary>
    /// Replaces the whole toolbar: RemoveButtons runs first, so consecutive menu calls never stack
    /// buttons. The created object must carry a Button, a Text in itself or a child, and a
    /// ButtonEventHandler. If one is missing, GetComponent returns null and the call after it
    /// throws.
    /// </summary>
    private void AddButtons(string[] items) {
        RemoveButtons();
        foreach (string s in items) {
            GameObject instance = vM.game.CreateButton();
            Button button = instance.GetComponent<Button>();
            // A label repeated in items throws ArgumentException here, after earlier buttons of
            // the same call have already been created and registered.
            buttons.Add(s, button);
            // Passing false keeps the instance's local position, rotation and scale rather than
            // its world placement, so it sits under the toolbar's own layout.
            instance.transform.SetParent(this.transform, false);
            instance.GetComponentInChildren<Text>().text = s;
            // Copies the label into a loop-local variable so each lambda captures its own value. A
            // click then reports, for example, "Prep Fire" for that button, not the last label in
            // the array.
            string item = s;
            // The listener stays on the button and is destroyed with it in RemoveButtons.
            button.onClick.AddListener(() => toolBarInput.Clicked(item));
            // The handler receives the same input object and label as the click listener.
            instance.GetComponent<ButtonEventHandler>().Initialize(toolBarInput, item);
        }
    }

    /// <summary>
    /// Clears the dictionary only after the loop, since changing it during enumeration would throw.
    /// Unity defers Destroy to the end of the current frame, so the objects remain in the hierarchy
    /// briefly. Clearing the dictionary at once makes every lookup by label miss them immediately.
    /// </summary>
    private void RemoveButtons() {
        foreach (KeyValuePair<string, Button> pair in buttons) {
            UnityEngine.Object.Destroy(pair.Value.gameObject);
        }
        buttons.Clear();
    }

    /// <summary>
    /// Does nothing if the label is not on the current bar. GetWorldCorners fills bottom-left,
    /// top-left, top-right, bottom-right, so index 2 puts the tooltip's pivot on the button's
    /// top-right corner before the image is enabled and its text set.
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
    /// Does nothing for a label not on the current bar, so it can be called with any label.
    /// </summary>
    public void DisableButton(string item) {
        if (buttons.ContainsKey(item)) {
            buttons[item].interactable = false;
        }
    }

    /// <summary>
    /// Same lookup rule as DisableButton. A button's interactable state lasts only until the next
    /// AddButtons or RemoveButtons, because those replace or remove the button itself.
    /// </summary>
    public void EnableButton(string item) {
        if (buttons.ContainsKey(item)) {
            buttons[item].interactable = true;
        }
    }

    /// <summary>
    /// Both Log overloads have empty bodies, so output logged through this view is discarded.
    /// </summary>
    public override void Log(string output) {
    }

    public override void Log(string output, int logType) {
    }
}
