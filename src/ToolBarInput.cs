/*
 * Turns toolbar button events and a few keyboard shortcuts into named commands sent through the
 * game controller reached via the input manager. A toolbar view reports the button's label text:
 * hovering sends an "AskCan..." query for that label, leaving the button calls "HideTooltip", and
 * clicking sends the matching action command. Clicks then also hide the tooltip. Update polls the
 * keyboard every frame, but only in scenario mode. All handlers read the same injected
 * InputManager, so SetInputManager must run before any of them.
 */
using UnityEngine; using UnityEngine.EventSystems; using System.Collections.Generic;

///<summary>Class handles ToolBar-based Input.</summary>
public class ToolBarInput : MonoBehaviour, InputInterface
{
    /// <summary>
    /// Input manager set by SetInputManager; every handler reaches the game controller, view
    /// manager and current GUI actor through it, so a call before injection fails with a
    /// NullReferenceException.
    /// </summary>
    private InputManager iM;      private static System.Collections.Generic.Dictionary<string, int> pointerEnterSwitchMap;      private static System.Collections.Generic.Dictionary<string, int> clickedSwitchMap;

    public ToolBarInput() : base()
    {
    }

    /// <summary>
    /// Holds false and is passed as the fourth and sixth arguments of Do in every hover query and
    /// in the "Select Map" click, where other Do calls pass explicit true values.
    /// </summary>
    private static bool DONT_LOG = false;



    /// <summary>
    /// Stores the manager that all later handlers depend on; call it once after the component is
    /// created and before the first frame or toolbar event.
    /// </summary>
    public void SetInputManager(InputManager iM_)
    {
        this.iM = iM_;
    }

    public void SetToolBarView(ToolBarView toolBarView_)
    {
    }

    /// <summary>
    /// Unity calls this once per frame; each key is tested with GetKeyDown, so a held key fires
    /// only on the frame it goes down. The four key checks are independent ifs, so several
    /// shortcuts pressed in the same frame are all handled, in the order P, Space, Tab, Escape.
    /// </summary>
    void Update()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
        }

        // Keyboard shortcuts apply only while a scenario is running; in any other WW2TMode the
        // method does nothing.
        if (this.iM.ww2t.ww2tmode == WW2TMode.Scenario)
        {
            // P passes for the side the GUI currently controls.
            if (Input.GetKeyDown(KeyCode.P))
            {
                // In hotseat play the GUI actor can differ from scenario.actor, the side whose
                // turn it is. Then "PassOtherPlayer" is sent instead of "Pass". For example, if
                // the GUI is showing one side while scenario.actor holds the other, P sends
                // "PassOtherPlayer"; when both are the same actor, or the game is not hotseat,
                // plain "Pass" is sent.
                if (this.iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT && this.iM.ww2t.guiActor != this.iM.ww2t.scenario.actor)
                {
                    this.iM.ww2t.Do(this.iM.ww2t.guiActor, "PassOtherPlayer");
                }
                else
                {
                    this.iM.ww2t.Do(this.iM.ww2t.guiActor, "Pass");
                }
            }

            // [SPACE] = hide/remove a popup
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Sent to the view manager rather than through Do, so it only changes the display
                // and issues no game command.
                this.iM.ww2t.game.vM.Display("RemoveTopMostEvent");
            }

            // [TAB] = switch player
            // only in hotseat
            if (Input.GetKeyDown(KeyCode.Tab) && !this.iM.ww2t.game.gameInput.isTouchDown[0] && this.iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
            {
                // The touch check skips the switch while the first touch (index 0) is held down,
                // so Tab cannot change the active player in the middle of a touch. The call uses
                // DONT_INCREASE_COMMAND_INDEX with false, false, true for the flag arguments.
                this.iM.ww2t.Do(WW2T.DONT_INCREASE_COMMAND_INDEX, this.iM.ww2t.guiActor, "SwitchPlayer", default(object[]), false, false, true);
            }

            // [ESC] = deselect all
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Uses SELECT_COMMAND_INDEX with true, true, false, the same flag pattern the
                // setup clicks in Clicked use.
                this.iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, this.iM.ww2t.guiActor, "DeselectAll", default(object[]), true, true, false);// deselect all
            }
        }
    }

    /// <summary>
    /// Called by the toolbar when the pointer moves over a button. The label text selects an
    /// "AskCan..." command, which is sent for the GUI actor with Net.DONT_SEND_OVER_NETWORK. The
    /// label goes along as the only argument, so the command knows which button is being hovered.
    /// </summary>
    public void OnPointerEnter(string item)
    {
        // Labels must match the button text exactly, including embedded "\n" line breaks and
        // punctuation. A label that matches no case, such as the map-editor buttons or "Add Unit",
        // sends nothing on hover.
        switch (item)
        {
            case "Pass":
                // The same argument array shape, new object[] { item }, is used by every case, so
                // adding a button only needs a new case label and its command name.
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPass", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Capitulate":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCapitulate", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Pass other Player":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPassOtherPlayer", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            // The "\n" is part of the key because the button label spans two lines. Changing the
            // label text without updating this case stops the hover query.
            case "Setup Assign\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSetupAssignSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Setup Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSetupUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "(Un-)Conceal\nUnit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanConcealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Create\nDummy Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCreateDummyUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Remove\nDummy Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRemoveDummyUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "End Inspection":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanEndInspection", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Commit Setup":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCommitSetup", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Commit Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCommitSniperPlacement", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Place Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPlaceSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Forfeit & Place\nSniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanForfeitAndPlaceSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Target Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTargetSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Check Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCheckSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Skip Check":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDontCheckSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Move":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Minimum Move":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanMinimumMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Declare\nAssault Move":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAssaultMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Bypass":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanBypass", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Declare\nDouble Time":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDoubleTime", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Drop\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDropSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Recover\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRecoverSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Place\nDemolition Charge":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPlaceDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Repair\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRepairSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Search":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSearch", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Perform Search":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPerformSearch", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Mop Up\nBuilding":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanMopUp", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Self Rally":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSelfRally", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Deploy Squad":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDeploySquad", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Recombine\nHalf Squad":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRecombineHalfSquad", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Rally":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRally", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Rout":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRout", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Crawl":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanLowCrawl", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Break":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanVoluntaryBreak", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Defensive\nFirst Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanFirstFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Declare\nFire Lane":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanFirstFireWithFireLane", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Final Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanFinalFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Transfer\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTransferSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Prep Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPrepFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Opportunity Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanOpportunityFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Advance Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAdvanceFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Resolve Placed\nDemolition Charge":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanResolvePlacedDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Throw\nDemolition Charge":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanThrowDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Advance":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAdvance", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Commit\nClose Combat":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCloseCombat", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Lock Leader":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanLockCCSMC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Withdraw\nfrom Melee":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanWithdrawFromMelee", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Withdraw\nfrom Ambush":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanWithdrawFromAmbush", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Don't Withdraw\nfrom Ambush":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDontWithdrawFromAmbush", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Reveal Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRevealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Skip Reveal":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDontRevealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            // Both rotation buttons send the same "AskCanTurnCA" query. Only the item argument,
            // "Turn CA ->" or "Turn CA <-", tells them apart.
            case "Turn CA ->":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Turn CA <-":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Commit CA":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCommitCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Abandon\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAbandonSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Place Smoke":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPlaceSmoke", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Disassemble\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDisassembleSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Reassemble\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanReassembleSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Street Dash":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDash", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            // "End Phase" is the first case in Clicked but comes near the end here; case order has
            // no effect in a switch on strings.
            case "End Phase":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanEndPhase", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Accept Capitulation":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAcceptCapitulation", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Don't accept Capitulation":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDontAcceptCapitulation", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
        }
    }


    /// <summary>
    /// Hides the tooltip whatever the item is, so every button shares one hide path and the
    /// argument is not read.
    /// </summary>
    public void OnPointerExit(string item)
    {
        this.iM.ww2t.game.vM.Display("HideTooltip");
    }

    /// <summary>
    /// Called by the toolbar when a button is pressed, with the same label strings OnPointerEnter
    /// receives. Map-editor labels send to WW2T.ACTOR_ENGINE. Game labels send to the current GUI
    /// actor. "Capitulate" opens a confirmation dialog instead of sending a command at once.
    /// </summary>
    public void Clicked(string item)
    {
        // An unmatched label falls through the switch without a command, but the tooltip is still
        // hidden below.
        switch (item)
        {
            case "End Phase":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "EndPhase");
                break;
            case "Capitulate":
                // This goes through a confirmation step; the "Capitulate" command is only sent
                // from CapitulateConfirmed.
                Capitulate();
                break;
            case "Pass":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Pass");
                break;
            case "Pass other Player":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "PassOtherPlayer");
                break;
            // The map-editor buttons from here to "Remove Terrain" target the engine actor, not
            // the GUI actor, so they do not depend on whose turn it is.
            case "Exit Map Editor":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseMapEditor");
                break;
            case "Add Setup Area":
                // "Add Setup Area" and "Remove Setup Area" pass explicit true flags with
                // Net.DONT_SEND_OVER_NETWORK, so these editor edits stay local.
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddSetupArea", default(object[]), true, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case "Remove Setup Area":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveSetupArea", default(object[]), true, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case "Assign Setup Cond":
                // Passes two string arguments, "0" and "0", for the setup condition instead of
                // values picked by the user.
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AssignSetupCondition", new object[] { "0", "0" }, true, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case "Select Map":
                // This is the only click that passes DONT_LOG; together with
                // DONT_SEND_OVER_NETWORK it matches the flag pattern of the hover queries.
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SelectMap", default(object[]), DONT_LOG, Net.DONT_SEND_OVER_NETWORK, DONT_LOG);
                break;
            case "Close Map":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseMap");
                break;
            case "Save Map":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SaveMap");
                break;
            case "New Map":
                // The new map size is passed as the strings "5" and "5", so the receiving command
                // has to parse them.
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "NewMap", new object[] { "5", "5" });
                break;
            case "Add Road":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddRoad", new object[] { "dirtroad_0", "0" });
                break;
            case "Add Building":
                // Four string arguments are sent together; their order is fixed by the receiving
                // command, and the last two are decimal values written as text.
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddBuilding", new object[] { "woodenbuilding", "woodenbuilding_0", "0.5", "0.0" });
                break;
            case "Rotate":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RotateTerrainDefault");
                break;
            case "Remove Location":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveLocation");
                break;
            case "Remove Terrain":
                this.iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveTerrain");
                break;
            case "Setup Assign\nSupport Weapon":
                // The five setup buttons from here to "Remove\nDummy Unit" pass true, true, false,
                // like the Escape shortcut. The other game buttons use the short Do overload.
                this.iM.ww2t.Do(iM.ww2t.guiActor, "SetupAssignSW", default(object[]), true, true, false);
                break;
            case "Setup Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "SetupUnit", default(object[]), true, true, false);
                break;
            case "(Un-)Conceal\nUnit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "ConcealUnit", default(object[]), true, true, false);
                break;
            case "Create\nDummy Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "CreateDummyUnit", default(object[]), true, true, false);
                break;
            case "Remove\nDummy Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "RemoveDummyUnit", default(object[]), true, true, false);
                break;
            case "End Inspection":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "EndInspection");
                break;
            case "Commit Setup":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "CommitSetup");
                break;
            case "Commit Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "CommitSniperPlacement");
                break;
            case "Place Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "PlaceSniper");
                break;
            case "Forfeit & Place\nSniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "ForfeitAndPlaceSniper");
                break;
            case "Target Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "TargetSniper");
                break;
            case "Check Sniper":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "CheckSniper");
                break;
            case "Skip Check":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DontCheckSniper");
                break;
            case "Reveal Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "RevealUnit");
                break;
            case "Skip Reveal":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DontRevealUnit");
                break;
            case "Move":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Move");
                break;
            case "Minimum Move":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "MinimumMove");
                break;
            case "Declare\nAssault Move":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AssaultMove");
                break;
            case "Bypass":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Bypass");
                break;
            case "Declare\nDouble Time":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DoubleTime");
                break;
            case "Drop\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DropSW");
                break;
            case "Recover\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "RecoverSW");
                break;
            case "Place\nDemolition Charge":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "PlaceDC");
                break;
            case "Throw\nDemolition Charge":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "ThrowDC");
                break;
            case "Repair\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "RepairSW");
                break;
            case "Transfer\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "TransferSW");
                break;
            case "Search":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Search");
                break;
            case "Perform Search":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "PerformSearch");
                break;
            case "Mop Up\nBuilding":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "MopUp");
                break;
            case "Prep Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "PrepFire");
                break;
            case "Advance Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AdvanceFire");
                break;
            case "Resolve Placed\nDemolition Charge":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "ResolvePlacedDC");
                break;
            case "Opportunity Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "OpportunityFire");
                break;
            case "Defensive\nFirst Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "FirstFire");
                break;
            case "Declare\nFire Lane":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "FirstFireWithFireLane");
                break;
            case "Advance":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Advance");
                break;
            case "Final Fire":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "FinalFire");
                break;
            case "Self Rally":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "SelfRally");
                break;
            case "Rally":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Rally");
                break;
            case "Deploy Squad":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DeploySquad");
                break;
            case "Recombine\nHalf Squad":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "RecombineHalfSquad");
                break;
            case "Rout":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Rout");
                break;
            case "Crawl":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "LowCrawl");
                break;
            case "Break":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "VoluntaryBreak");
                break;
            case "Commit\nClose Combat":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "CloseCombat");
                break;
            case "Lock Leader":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "LockCCSMC");
                break;
            case "Withdraw\nfrom Melee":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "WithdrawFromMelee");
                break;
            case "Withdraw\nfrom Ambush":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "WithdrawFromAmbush");
                break;
            case "Don't Withdraw\nfrom Ambush":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DontWithdrawFromAmbush");
                break;
            // "Add Unit", "Remove Counter" and "Assign SW" exist only here, so hovering those
            // buttons sends no "AskCan..." query.
            case "Add Unit":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AddUnit");
                break;
            case "Remove Counter":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "RemoveCounter");
                break;
            case "Assign SW":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AssignSW");
                break;
            case "Turn CA ->":
                // Rotation direction is sent as the string "cw" for the "->" button.
                this.iM.ww2t.Do(iM.ww2t.guiActor, "TurnCA", new object[] { "cw" });
                break;
            case "Turn CA <-":
                // "ccw" for the "<-" button; both buttons share the "TurnCA" command.
                this.iM.ww2t.Do(iM.ww2t.guiActor, "TurnCA", new object[] { "ccw" });
                break;
            case "Commit CA":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "CommitCA");
                break;
            case "Abandon\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AbandonSW");
                break;
            case "Place Smoke":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "PlaceSmoke");
                break;
            case "Disassemble\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DisassembleSW");
                break;
            case "Reassemble\nSupport Weapon":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "ReassembleSW");
                break;
            case "Street Dash":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "Dash");
                break;
            case "Accept Capitulation":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "AcceptCapitulation");
                break;
            case "Don't accept Capitulation":
                this.iM.ww2t.Do(iM.ww2t.guiActor, "DontAcceptCapitulation");
                break;
        }

        // Runs after every click, matched or not, so a tooltip shown on hover does not stay on
        // screen once the button is used.
        this.iM.ww2t.game.vM.Display("HideTooltip");
    }


    /// <summary>
    /// Opens a two-button dialog. The label array and callback array are matched by index, so
    /// "Capitulate" triggers CapitulateConfirmed and "Cancel" calls the view manager's
    /// CancelDialog. Reordering one array without the other would swap the actions.
    /// </summary>
    private void Capitulate()
    {
        // The message text tells the player that the opponent must accept, matching the separate
        // "Accept Capitulation" and "Don't accept Capitulation" buttons.
        this.iM.ww2t.game.vM.ShowDialog("Capitulate", "Do you really want to capitulate and lose the match to your opponent? Your opponent has to accept your capitulation.", new string[] { "Capitulate", "Cancel" }, new ViewManager.DialogCallbackDelegate[] { this.CapitulateConfirmed, this.iM.ww2t.game.vM.CancelDialog });
    }

    /// <summary>
    /// Dialog callback for the confirm button. The int parameter is required by
    /// ViewManager.DialogCallbackDelegate.
    /// </summary>
    private void CapitulateConfirmed(int id)
    {
        // Closes the dialog through the same CancelDialog used by the "Cancel" button, passing 0,
        // before the command is sent.
        this.iM.ww2t.game.vM.CancelDialog(0);
        // Sent for the GUI actor with the short Do overload, like the other action clicks.
        this.iM.ww2t.Do(iM.ww2t.guiActor, "Capitulate");
    }
}
