/*
 * Keeps the current selection of map objects and counters separately for the two sides of a
 * scenario, each side in its own SelectionContainer. It also keeps the objects' own Select and
 * Deselect state in step with those containers. The public Command_ methods take their arguments
 * as strings and resolve them to hexes, hex sides, vertices, locations, setup areas or counters.
 * Each picks the container from the actor and ends with PhaseCallback so the current phase can
 * react. Selections cascade: choosing a location also selects its hex, dropping the last selected
 * location of a hex drops the hex with its sides and vertices, and units or support weapons can
 * pull their setup area in or out. The engine actor always shares the attacker's container, and
 * the getters hand out the containers' own lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Extends AbstractFact; the constructor only passes ww2t to the base, so both containers exist
/// only after IsInitialized has run.
/// </summary>
public class Selection : AbstractFact {
    /// <summary>
    /// Selection owned by the scenario's attacker and also by WW2T.ACTOR_ENGINE; every actor check
    /// in this class routes the engine here.
    /// </summary>
    private SelectionContainer attacker;
    /// <summary>
    /// Selection owned by the scenario's defender. Some deselect and getter methods send any actor
    /// that is neither engine nor attacker here as well, while the Command_ methods,
    /// DeselectAllLocations and DeselectAllSetupAreas ignore such actors.
    /// </summary>
    private SelectionContainer defender;

    public static string SELECT = "Select";
    public static string DESELECT = "Deselect";

    public Selection(WW2T ww2t) : base(ww2t) { }
    /// <summary>
    /// Sets priority to 10 and replaces both containers with empty ones, so anything selected
    /// before is dropped from tracking without Deselect calls on the objects.
    /// </summary>
    public override void IsInitialized() {
        base.IsInitialized();
        this.priority = 10;
        this.attacker = new SelectionContainer();
        this.defender = new SelectionContainer();
    }

    /// <summary>
    /// Empties both containers through SelectionContainer.Clear; unlike DeselectAll it makes no
    /// Deselect call on any counter, location or setup area here and triggers no inspection or
    /// phase callback.
    /// </summary>
    public void Clear() {
        this.attacker.Clear();
        this.defender.Clear();
    }

    /// <summary>
    /// Deselects counters, locations and setup areas for both scenario sides, one kind at a time.
    /// Hex sides and vertices go only where their hex is dropped along with its last selected
    /// location, and PhaseCallback is not called.
    /// </summary>
    public void DeselectAll() {
        this.DeselectAllPlayerCounters(ww2t.scenario.attacker);
        this.DeselectAllPlayerCounters(ww2t.scenario.defender);
        this.DeselectAllLocations(ww2t.scenario.attacker);
        this.DeselectAllLocations(ww2t.scenario.defender);
        this.DeselectAllSetupAreas(ww2t.scenario.attacker);
        this.DeselectAllSetupAreas(ww2t.scenario.defender);
    }

    public void Command_DeselectAll(string actor) {
        // In a LAN or WAN game with no connected opponent the command is ignored entirely, phase
        // callback included; every Command_ method starts with this same guard.
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        this.DeselectAllPlayerCounters(actor);
        this.DeselectAllLocations(actor);
        this.DeselectAllSetupAreas(actor);
        // Runs after the selection change so the phase logic sees the new state.
        this.PhaseCallback(actor);
    }

    public void Command_SelectHex(string actor, string x_, string y_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        // int.Parse throws on non-numeric text, so malformed coordinates abort the command before
        // any selection change and before PhaseCallback.
        int x = int.Parse(x_);
        int y = int.Parse(y_);

        // An unknown coordinate gives no hex; the selection is then left as is, but PhaseCallback
        // still runs.
        Hex h = ww2t.map.GetHex(x, y);

        if(h != null) {
            // Uses the location returned by the hex, and SelectLocation replaces every location
            // selected in that side's container with it.
            Location l = h.GetLocation();
            // Engine commands act on the attacker container; an actor matching neither side
            // changes nothing.
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectLocation(actor, this.attacker, l.id);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectLocation(actor, this.defender, l.id);
            }
        }

        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Same lookup as Command_SelectHex, but toggles the hex's location in or out of the existing
    /// selection instead of replacing it.
    /// </summary>
    public void Command_SelectHexAdd(string actor, string x_, string y_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int x = int.Parse(x_);
        int y = int.Parse(y_);

        Hex h = ww2t.map.GetHex(x, y);
        if(h != null) {
            Location l = h.GetLocation();
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectLocationAdd(actor, this.attacker, l.id);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectLocationAdd(actor, this.defender, l.id);
            }
        }
        this.PhaseCallback(actor);
    }

    public void Command_SelectHexSide(string actor, string x_, string y_, string direction_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int x = int.Parse(x_);
        int y = int.Parse(y_);
        Hex h = ww2t.map.GetHex(x, y);
        // The parsed number is cast straight to Direction and used to fetch one side of the hex.
        Direction d = (Direction)(int.Parse(direction_));
        // hS stays null when the hex is missing, so the check below skips the selection in either
        // case.
        HexSide hS = h != null ? h.GetHexSideByDirection(d) : null;

        if(h != null && hS != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                // Replaces all hex sides in the attacker container with this one; the hex itself
                // is not selected by this path.
                this.SelectHexSide(actor, this.attacker, hS);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectHexSide(actor, this.defender, hS);
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Toggle variant of Command_SelectHexSide: a side already in the container is removed,
    /// otherwise it is added next to the others.
    /// </summary>
    public void Command_SelectHexSideAdd(string actor, string x_, string y_, string direction_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int x = int.Parse(x_);
        int y = int.Parse(y_);
        Hex h = ww2t.map.GetHex(x, y);
        Direction d = (Direction)(int.Parse(direction_));
        HexSide hS = h != null ? h.GetHexSideByDirection(d) : null;
        if(h != null && hS != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectHexSideAdd(actor, this.attacker, hS);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectHexSideAdd(actor, this.defender, hS);
            }
        }
        this.PhaseCallback(actor);
    }

    public void Command_SelectHexVertex(string actor, string x_, string y_, string direction_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int x = int.Parse(x_);
        int y = int.Parse(y_);
        Hex h = ww2t.map.GetHex(x, y);
        VertexDirection d = (VertexDirection)(int.Parse(direction_));
        // The VertexDirection value is converted back to its integer to index the hex's vertices.
        HexVertex hV = h != null ? h.GetHexVertexByIndex((int)d) : null;

        if(h != null && hV != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectHexVertex(actor, this.attacker, hV);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectHexVertex(actor, this.defender, hV);
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Toggle variant of Command_SelectHexVertex, leaving the other selected vertices in place.
    /// </summary>
    public void Command_SelectHexVertexAdd(string actor, string x_, string y_, string direction_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int x = int.Parse(x_);
        int y = int.Parse(y_);
        Hex h = ww2t.map.GetHex(x, y);
        VertexDirection d = (VertexDirection)(int.Parse(direction_));
        HexVertex hV = h != null ? h.GetHexVertexByIndex((int)d) : null;
        if(h != null && hV != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectHexVertexAdd(actor, this.attacker, hV);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectHexVertexAdd(actor, this.defender, hV);
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Selects a location by id rather than by hex, replacing the side's current location
    /// selection; an unknown id leaves it unchanged.
    /// </summary>
    public void Command_SelectLocation(string actor, string locationID_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int locationID = int.Parse(locationID_);
        Location l = ww2t.map.GetLocationByID(locationID);
        if(l != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectLocation(actor, this.attacker, l.id);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectLocation(actor, this.defender, l.id);
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Looks the setup area up through the scenario's counter ids and toggles it as the single
    /// selected setup area of the side.
    /// </summary>
    public void Command_SelectSetupArea(string actor, string setupAreaID_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int setupAreaID = int.Parse(setupAreaID_);
        SetupArea sA = (SetupArea)ww2t.scenario.GetCounterByID(setupAreaID);
        if(sA != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectSetupArea(actor, this.attacker, sA);
            } else if(actor == ww2t.scenario.defender) {
                this.SelectSetupArea(actor, this.defender, sA);
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Toggles one location by id: a selected one is removed, along with its hex if no other
    /// location there stays selected, and an unselected one is added together with its hex.
    /// </summary>
    public void Command_SelectLocationAdd(string actor, string locationID_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int locationID = int.Parse(locationID_);
        Location l = ww2t.map.GetLocationByID(locationID);
        if(l != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                this.SelectLocationAdd(actor, this.attacker, locationID);
            }
            else if(actor == ww2t.scenario.defender) {
                this.SelectLocationAdd(actor, this.defender, locationID);
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Clicking a counter selects the whole stack of its owner on that hex, snipers excluded, and
    /// clicking the same stack again clears the selection. Example: with A and B of one owner on a
    /// hex and exactly {A, B} selected, clicking either deselects both; with only {A} selected, the
    /// click clears A and then selects A and B.
    /// </summary>
    public void Command_SelectPlayerCountersNew(string actor, string id_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int id = int.Parse(id_);
        PlayerCounter pC = (PlayerCounter)ww2t.scenario.GetCounterByID(id);
        // Counters without a hex are skipped, but PhaseCallback still runs.
        Hex hex = pC.hex;

        if(hex != null) {
            // The owner's non-sniper counters on the hex, used both for the comparison and as the
            // new selection.
            List<PlayerCounter> playerCounters = hex.GetPlayerCountersWithoutSniperOfOwner(pC.owner);

            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                // Only the GUI's own actor drives the inspection panel; engine or remote
                // selections change state without it.
                if(actor == ww2t.guiActor) {
                    ww2t.inspection.InspectPlayerCountersNew(hex, pC.owner);
                }

                // An empty stack never counts as identical, so a hex holding only snipers always
                // reaches the else branch.
                if(playerCounters.Count != 0 && this.CountersIdentical(this.attacker.playerCounters, playerCounters)) {
                    this.DeselectAllPlayerCounters(actor);
                }
                else {
                    // Clearing first in both branches also means SelectCounterInternal, which does
                    // no membership check, never adds a counter twice here.
                    this.DeselectAllPlayerCounters(actor);
                    // A sniper is selected on its own, since the stack list leaves snipers out.
                    if(pC.Is(typeof(Sniper))) {
                        this.SelectCounter(actor, pC, this.attacker);
                    } else {
                        this.SelectPlayerCountersNew(actor, playerCounters, this.attacker);
                    }
                }
            }
            else if(actor == ww2t.scenario.defender) {
                if(actor == ww2t.guiActor) {
                    ww2t.inspection.InspectPlayerCountersNew(hex, pC.owner);
                }

                if(playerCounters.Count != 0 && this.CountersIdentical(this.defender.playerCounters, playerCounters)) {
                    this.DeselectAllPlayerCounters(actor);
                }
                else {
                    this.DeselectAllPlayerCounters(actor);
                    if(pC.Is(typeof(Sniper))) {
                        this.SelectCounter(actor, pC, this.defender);
                    } else {
                        this.SelectPlayerCountersNew(actor, playerCounters, this.defender);
                    }
                }
            }
        }

        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Like Command_SelectPlayerCountersNew, but keeps the existing selection and toggles each
    /// non-sniper counter of the owner on the hex one by one; a sniper is toggled alone. Example:
    /// with A selected and A, B on the hex, A is deselected and B selected, leaving only B.
    /// </summary>
    public void Command_SelectPlayerCountersAdd(string actor, string id_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int id = int.Parse(id_);
        PlayerCounter pC = (PlayerCounter)ww2t.scenario.GetCounterByID(id);
        Hex hex = pC.hex;

        if(hex != null) {
            if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
                if(actor == ww2t.guiActor) {
                    ww2t.inspection.InspectPlayerCountersAdd(hex, pC.owner);
                }

                if(pC.Is(typeof(Sniper))) {
                    this.SelectCounter(actor, pC, this.attacker);
                } else {
                    this.SelectPlayerCountersAdd(actor, hex.GetPlayerCountersWithoutSniperOfOwner(pC.owner), this.attacker);
                }
            }
            else if(actor == ww2t.scenario.defender) {
                if(actor == ww2t.guiActor) {
                    ww2t.inspection.InspectPlayerCountersAdd(hex, pC.owner);
                }

                if(pC.Is(typeof(Sniper))) {
                    this.SelectCounter(actor, pC, this.defender);
                } else {
                    this.SelectPlayerCountersAdd(actor, hex.GetPlayerCountersWithoutSniperOfOwner(pC.owner), this.defender);
                }
            }
        }
        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Toggles a single counter of any type, with no stack handling and no hex check.
    /// </summary>
    public void Command_SelectCounter(string actor, string id_) {
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnectedToOtherPlayer) { return; }
        int id = int.Parse(id_);
        PlayerCounter pC = (PlayerCounter)ww2t.scenario.GetCounterByID(id);

        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            this.SelectCounter(actor, pC, this.attacker);
        }
        else if(actor == ww2t.scenario.defender) {
            this.SelectCounter(actor, pC, this.defender);
        }

        this.PhaseCallback(actor);
    }

    /// <summary>
    /// Iterates over a copy because DeselectCounterInternal removes from the same list, and
    /// removing from a List during foreach would throw. Any actor other than engine or attacker
    /// clears the defender container.
    /// </summary>
    public void DeselectAllPlayerCounters(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            foreach(PlayerCounter c in this.attacker.playerCounters.ToArray()) {
                this.DeselectCounterInternal(actor, c, this.attacker);
            }
        }
        else {
            foreach(PlayerCounter c in this.defender.playerCounters.ToArray()) {
                this.DeselectCounterInternal(actor, c, this.defender);
            }
        }
    }

    /// <summary>
    /// Only deselects when the counter is in the chosen container, since DeselectCounterInternal
    /// itself does not check membership.
    /// </summary>
    public void DeselectPlayerCounter(string actor, PlayerCounter pC) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            if(this.attacker.playerCounters.Contains(pC)) {
                this.DeselectCounterInternal(actor, pC, this.attacker);
            }
        }
        else {
            if(this.defender.playerCounters.Contains(pC)) {
                this.DeselectCounterInternal(actor, pC, this.defender);
            }
        }
    }

    /// <summary>
    /// Each location removal may also drop its hex together with that hex's selected sides and
    /// vertices; an actor matching neither side is ignored.
    /// </summary>
    public void DeselectAllLocations(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            foreach(Location l in this.attacker.locations.ToArray()) {
                this.DeselectLocationInternal(actor, l, this.attacker);
            }
        }
        else if(actor == ww2t.scenario.defender) {
            foreach(Location l in this.defender.locations.ToArray()) {
                this.DeselectLocationInternal(actor, l, this.defender);
            }
        }
    }

    /// <summary>
    /// Copies the list before iterating for the same reason as above; an actor matching neither
    /// side is ignored.
    /// </summary>
    public void DeselectAllSetupAreas(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            foreach(SetupArea sA in this.attacker.setupAreas.ToArray()) {
                this.DeselectSetupAreaInternal(actor, sA, this.attacker);
            }
        }
        else if(actor == ww2t.scenario.defender) {
            foreach(SetupArea sA in this.defender.setupAreas.ToArray()) {
                this.DeselectSetupAreaInternal(actor, sA, this.defender);
            }
        }
    }

    #region Internal Functions

    /// <summary>
    /// Adds without a membership check; SelectLocationInternal only calls it when the hex is not
    /// yet in the container.
    /// </summary>
    private void SelectHex(string actor, SelectionContainer container, Hex selectedHex) {
        container.hexes.Add(selectedHex);
        if(actor == ww2t.guiActor) {
            ww2t.inspection.InspectHex(selectedHex);
        }
        selectedHex.Select(actor);
    }

    /// <summary>
    /// A hex leaves the selection together with every side and vertex of that hex held in the same
    /// container, and these are deselected before the hex itself.
    /// </summary>
    private void DeselectHex(string actor, SelectionContainer container, Hex selectedHex) {
        if(container.hexes.Contains(selectedHex)) {
            if(actor == ww2t.guiActor) {
                ww2t.inspection.InspectHex(selectedHex);
            }
            this.DeselectHexSides(actor, container, selectedHex);
            this.DeselectHexVertices(actor, container, selectedHex);
            selectedHex.Deselect(actor);
            container.hexes.Remove(selectedHex);
        }
    }

    /// <summary>
    /// Walks the hex's own sides and drops those found in the container; sides belonging to other
    /// hexes stay selected.
    /// </summary>
    private void DeselectHexSides(string actor, SelectionContainer container, Hex h) {
        foreach(HexSide hS in h.hexSides) {
            if(container.hexSides.Contains(hS)) {
                this.DeselectHexSideInternal(actor, hS, container);
            }
        }
    }

    /// <summary>
    /// Same as DeselectHexSides, applied to the vertices of the hex.
    /// </summary>
    private void DeselectHexVertices(string actor, SelectionContainer container, Hex h) {
        foreach(HexVertex hV in h.GetHexVertices()) {
            if(container.hexVertices.Contains(hV)) {
                this.DeselectHexVertexInternal(actor, hV, container);
            }
        }
    }

    private void DeselectSetupAreas(string actor, SelectionContainer container) {
        foreach(SetupArea sA in container.setupAreas) {
            this.DeselectSetupAreaInternal(actor, sA, container);
        }
    }

    //Locations
    private void SelectLocation(string actor, SelectionContainer container, int locationID) {
        //Deselect first
        foreach(Location l in container.locations.ToArray()) {
            // A copy is iterated since each call removes from container.locations.
            this.DeselectLocationInternal(actor, l, container);
        }
        // If the id is unknown, the earlier selection is already gone and only an error is logged,
        // leaving the side with no location selected.
        Location lN = this.ww2t.map.GetLocationByID(locationID);
        if(lN != null) {
            this.SelectLocationInternal(actor, lN, container);
        }
        else {
            this.vM.Log("No Location found with #: " + locationID, Game.LOG_TYPE_ERROR);
        }
    }

    /// <summary>
    /// Toggle over a single selection: all setup areas are deselected first, then sA is selected
    /// only if it was not among them. Example: with S1 selected, choosing S2 leaves only S2;
    /// choosing S1 again leaves none.
    /// </summary>
    private void SelectSetupArea(string actor, SelectionContainer container, SetupArea sA) {
        bool alreadySelected = false;
        if(container.setupAreas.Contains(sA)) {
            alreadySelected = true;
        }
            foreach(SetupArea s in container.setupAreas.ToArray()) {
                this.DeselectSetupAreaInternal(actor, s, container);
            }
        if(!alreadySelected) {
            this.SelectSetupAreaInternal(actor, sA, container);
        }
    }

    /// <summary>
    /// Toggle for one location; other selected locations are kept.
    /// </summary>
    private void SelectLocationAdd(string actor, SelectionContainer container, int locationID) {
        Location lN = this.ww2t.map.GetLocationByID(locationID);
        if(lN != null) {
            if(container.locations.Contains(lN)) {
                this.DeselectLocationInternal(actor, lN, container);
            }
            else {
                this.SelectLocationInternal(actor, lN, container);
            }
        }
        else {
            this.vM.Log("No Location found with #: " + locationID, Game.LOG_TYPE_ERROR);
        }

    }

    /// <summary>
    /// Selecting a location also selects its hex, but only once per hex, so two locations on the
    /// same hex share one hex entry.
    /// </summary>
    private void SelectLocationInternal(string actor, Location l, SelectionContainer container) {
        if(container.locations.Contains(l)) {
            this.vM.Log("Location already selected", Game.LOG_TYPE_ERROR);
        }
        else {
            container.locations.Add(l);
            l.Select(actor);

            if(!container.hexes.Contains(l.hex)) {
                this.SelectHex(actor, container, l.hex);
            }
        }
    }

    private void SelectSetupAreaInternal(string actor, SetupArea sA, SelectionContainer container) {
        if(container.setupAreas.Contains(sA)) {
            this.vM.Log("SetupArea already selected", Game.LOG_TYPE_ERROR);
        }
        else {
            container.setupAreas.Add(sA);
            sA.Select(actor);
        }
    }

    /// <summary>
    /// After removal the hex is kept if any other of its locations is still in the container.
    /// Example: with L1 and L2 of one hex selected, removing L1 keeps the hex; removing L2
    /// afterwards also deselects the hex and its selected sides and vertices.
    /// </summary>
    private void DeselectLocationInternal(string actor, Location l, SelectionContainer container) {
        if(!container.locations.Contains(l)) {
            this.vM.Log("Location was not selected", Game.LOG_TYPE_ERROR);
        }
        else {
            l.Deselect(actor);
            container.locations.Remove(l);

            bool shouldDeselectHex = true;
            foreach(Location l1 in l.hex.locations) {
                if(container.locations.Contains(l1)) {
                    shouldDeselectHex = false;
                    break;
                }
            }

            if(shouldDeselectHex) {
                this.DeselectHex(actor, container, l.hex);
            }
        }
    }

    /// <summary>
    /// Quietly ignores setup areas that are not selected, unlike the location, hex side and vertex
    /// variants, which log an error.
    /// </summary>
    private void DeselectSetupAreaInternal(string actor, SetupArea sA, SelectionContainer container) {
        if(container.setupAreas.Contains(sA)) {
            sA.Deselect(actor);
            container.setupAreas.Remove(sA);
        }

    }

    //HexSides
    private void SelectHexSide(string actor, SelectionContainer container, HexSide hS) {
        // Replaces every selected hex side, whichever hex each belongs to.
        foreach(HexSide hexSide in container.hexSides.ToArray()) {
            this.DeselectHexSideInternal(actor, hexSide, container);
        }
        this.SelectHexSideInternal(actor, hS, container);
    }

    /// <summary>
    /// Toggle for one hex side; other selected sides are kept.
    /// </summary>
    private void SelectHexSideAdd(string actor, SelectionContainer container, HexSide hS) {
        if(container.hexSides.Contains(hS)) {
            this.DeselectHexSideInternal(actor, hS, container);
        }
        else {
            this.SelectHexSideInternal(actor, hS, container);
        }
    }

    private void SelectHexSideInternal(string actor, HexSide hS, SelectionContainer container) {
        if(container.hexSides.Contains(hS)) {
            this.vM.Log("HexSide already selected", Game.LOG_TYPE_ERROR);
        }
        else {
            container.hexSides.Add(hS);
            hS.Select(actor);
        }
    }

    /// <summary>
    /// Logs instead of throwing when the side is not selected, so a redundant deselect only
    /// produces a log entry.
    /// </summary>
    private void DeselectHexSideInternal(string actor, HexSide hS, SelectionContainer container) {
        if(!container.hexSides.Contains(hS)) {
            this.vM.Log("HexSide was not selected", Game.LOG_TYPE_ERROR);
        }
        else {
            hS.Deselect(actor);
            container.hexSides.Remove(hS);
        }
    }

    //HexVertex
    private void SelectHexVertex(string actor, SelectionContainer container, HexVertex hV) {
        // Single-vertex replacement, following the same pattern as SelectHexSide.
        foreach(HexVertex hexVertex in container.hexVertices.ToArray()) {
            this.DeselectHexVertexInternal(actor, hexVertex, container);
        }
        this.SelectHexVertexInternal(actor, hV, container);
    }

    private void SelectHexVertexAdd(string actor, SelectionContainer container, HexVertex hV) {
        if(container.hexVertices.Contains(hV)) {
            this.DeselectHexVertexInternal(actor, hV, container);
        }
        else {
            this.SelectHexVertexInternal(actor, hV, container);
        }
    }

    private void SelectHexVertexInternal(string actor, HexVertex hV, SelectionContainer container) {
        if(container.hexVertices.Contains(hV)) {
            this.vM.Log("HexVertex already selected", Game.LOG_TYPE_ERROR);
        }
        else {
            container.hexVertices.Add(hV);
            hV.Select(actor);
        }
    }

    private void DeselectHexVertexInternal(string actor, HexVertex hV, SelectionContainer container) {
        if(!container.hexVertices.Contains(hV)) {
            this.vM.Log("HexVertex was not selected", Game.LOG_TYPE_ERROR);
        }
        else {
            hV.Deselect(actor);
            container.hexVertices.Remove(hV);
        }
    }

    //PlayerCounters

    private void SelectPlayerCountersNew(string actor, List<PlayerCounter> playerCountersInHex, SelectionContainer container) {
        // Selects every counter in the list without checking membership, so the caller clears the
        // container first.
        foreach(PlayerCounter c in playerCountersInHex) {
            this.SelectCounterInternal(actor, c, container);
        }
    }

    /// <summary>
    /// Toggles each counter independently, so a stack with only some counters selected ends up with
    /// its selection inverted.
    /// </summary>
    private void SelectPlayerCountersAdd(string actor, List<PlayerCounter> playerCountersInHex, SelectionContainer container) {
        foreach(PlayerCounter c in playerCountersInHex) {
            if(container.playerCounters.Contains(c)) {
                this.DeselectCounterInternal(actor, c, container);
            }
            else {
                this.SelectCounterInternal(actor, c, container);
            }
        }
    }

    /// <summary>
    /// Single-counter toggle, used for snipers and by Command_SelectCounter.
    /// </summary>
    private void SelectCounter(string actor, PlayerCounter c, SelectionContainer container) {
        if(container.playerCounters.Contains(c)) {
            this.DeselectCounterInternal(actor, c, container);
        }
        else {
            this.SelectCounterInternal(actor, c, container);
        }
    }

    /// <summary>
    /// Removes a counter from whichever containers hold it, passing each scenario side's name as
    /// the actor; a counter held in both containers is removed from both.
    /// </summary>
    public void DeselectCounterOnRemove(PlayerCounter c) {
        if(this.attacker.playerCounters.Contains(c)) {
            this.DeselectCounterInternal(ww2t.scenario.attacker, c, this.attacker);
        }

        if(this.defender.playerCounters.Contains(c)) {
            this.DeselectCounterInternal(ww2t.scenario.defender, c, this.defender);
        }
    }

    /// <summary>
    /// Besides the flat list, the counter goes into its owner's list and, for a Unit or
    /// SupportWeapon, into the matching typed list, so the per-owner getters stay in step.
    /// </summary>
    private void SelectCounterInternal(string actor, PlayerCounter c, SelectionContainer container) {
        container.playerCounters.Add(c);
        c.Select(actor);

        container.playerCountersByOwner[c.owner].Add(c);

        if(c.Is(typeof(Unit))) {
            Unit u = (Unit)c;
            container.unitsByOwner[u.owner].Add(u);
        }
        else if(c.Is(typeof(SupportWeapon))) {
            SupportWeapon sw = (SupportWeapon)c;
            container.supportWeaponsByOwner[sw.owner].Add(sw);
        }

        if(c.Is(typeof(Unit)) || c.Is(typeof(SupportWeapon))) {
            // In scenario mode, during the setup phase or for offboard counters, selecting a unit
            // or support weapon also selects its setup area, and because SelectSetupArea clears
            // the others first, the side's setup area selection switches to this counter's area.
            if(this.ww2t.ww2tmode == WW2TMode.Scenario) {
                //Just select the whole SetupArea if PC is a Unit / SupportWeapon and we in DeploymentPhase or IsOffboard
                if(this.ww2t.scenarioPlayer.GetCurrentPhase() == this.vM.game.ww2t.scenarioPlayer.setupPhase || c.IsOffboard()) {
                    // The Contains check keeps SelectSetupArea's toggle from deselecting an area
                    // that is already selected.
                    if(!container.setupAreas.Contains(c.setupCondition.setupArea)) {
                        this.SelectSetupArea(actor, container, c.setupCondition.setupArea);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirror of SelectCounterInternal; it removes without checking membership, so callers either
    /// check first or iterate the container's own counters.
    /// </summary>
    private void DeselectCounterInternal(string actor, PlayerCounter c, SelectionContainer container) {
        container.playerCounters.Remove(c);
        c.Deselect(actor);

        container.playerCountersByOwner[c.owner].Remove(c);

        if(c.Is(typeof(Unit))) {
            Unit u = (Unit)c;
            container.unitsByOwner[c.owner].Remove(u);
        }
        else if(c.Is(typeof(SupportWeapon))) {
            SupportWeapon sw = (SupportWeapon)c;
            container.supportWeaponsByOwner[sw.owner].Remove(sw);
        }

        // The setup area stays selected while another remaining counter of the same owner shares
        // its setup area id. Example: with units U1 and U2 of one owner, both in area 3 and both
        // selected, deselecting U1 keeps area 3 because U2 remains; deselecting U2 afterwards
        // drops it.
        bool deselectSetupArea = true;
        foreach(PlayerCounter c1 in container.playerCountersByOwner[c.owner]) {
            if(!c1.Is(typeof(Sniper)) && !c.Is(typeof(Sniper)) && (c1.setupCondition.setupAreaID == c.setupCondition.setupAreaID)) {
                deselectSetupArea = false;
                break;
            }
        }

        // A sniper never deselects a setup area here.
        if(deselectSetupArea && !c.Is(typeof(Sniper)) ) {
            this.DeselectSetupAreaInternal(actor, c.setupCondition.setupArea, container);
        }
    }

    /// <summary>
    /// Order-insensitive comparison: the counts must match and every selected counter must be in
    /// the hex list. Example: {A, B} against {B, A} is true, and {A} against {A, B} is false.
    /// </summary>
    private bool CountersIdentical(List<PlayerCounter> selectedPlayerCounters, List<PlayerCounter> hexPlayerCounters) {
        bool identical = true;
        if(selectedPlayerCounters.Count == hexPlayerCounters.Count) {
            foreach(PlayerCounter c in selectedPlayerCounters) {
                if(!hexPlayerCounters.Contains(c)) {
                    identical = false;
                    break;
                }
            }
        }
        else {
            identical = false;
        }
        return identical;
    }
    #endregion

    #region Getters

    /// <summary>
    /// Returns the container's own list, so callers see later changes, and any change they make
    /// alters the selection without the Select or Deselect calls.
    /// </summary>
    public List<PlayerCounter> GetPlayerCounters(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.playerCounters;
        }
        else {
            return this.defender.playerCounters;
        }
    }

    /// <summary>
    /// Per-owner list, kept in step by SelectCounterInternal and DeselectCounterInternal.
    /// </summary>
    public List<PlayerCounter> GetPlayerCounters(string actor, string owner) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {

            return this.attacker.playerCountersByOwner[owner];
        }
        else {
            return this.defender.playerCountersByOwner[owner];
        }
    }

    public List<Unit> GetUnits(string actor, string owner) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.unitsByOwner[owner];
        }
        else {
            return this.defender.unitsByOwner[owner];
        }
    }

    public List<SupportWeapon> GetSupportWeapons(string actor, string owner) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.supportWeaponsByOwner[owner];
        }
        else {
            return this.defender.supportWeaponsByOwner[owner];
        }
    }

    /// <summary>
    /// Checks the attacker container only; engine selections land there too.
    /// </summary>
    public bool IsAttackerHexSelected() {
        return this.attacker.hexes != null && this.attacker.hexes.Count > 0;
    }

    public bool IsDefenderHexSelected() {
        return this.defender.hexes != null && this.defender.hexes.Count > 0;
    }

    /// <summary>
    /// Among these boolean helpers, the vertex and side checks exist only for the defender side.
    /// </summary>
    public bool IsDefenderHexVertexSelected() {
        return this.defender.hexVertices != null && this.defender.hexVertices.Count > 0;
    }

    public bool IsDefenderHexSideSelected() {
        return this.defender.hexSides != null && this.defender.hexSides.Count > 0;
    }

    public bool IsPlayerCounterSelected(string actor, PlayerCounter pC) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.playerCounters.Contains(pC);
        }
        else {
            return this.defender.playerCounters.Contains(pC);
        }
    }

    public List<Location> GetLocations(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.locations;
        }
        else {
            return this.defender.locations;
        }
    }

    public List<Hex> GetHexes(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.hexes;
        }
        else {
            return this.defender.hexes;
        }
    }

    public List<HexSide> GetHexSides(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.hexSides;
        }
        else {
            return this.defender.hexSides;
        }
    }

    public List<HexVertex> GetHexVertices(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.hexVertices;
        }
        else {
            return this.defender.hexVertices;
        }
    }

    public List<SetupArea> GetSetupAreas(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.attacker.setupAreas;
        }
        else {
            return this.defender.setupAreas;
        }
    }

    public bool IsAttackerHex(Hex h) {
        return this.attacker.hexes.Contains(h);
    }

    public bool IsDefenderHex(Hex h) {
        return this.defender.hexes.Contains(h);
    }

    public bool IsAttackerHexSide(HexSide hS) {
        return this.attacker.hexSides.Contains(hS);
    }

    public bool IsDefenderHexSide(HexSide hS) {
        return this.defender.hexSides.Contains(hS);
    }

    public bool IsAttackerHexVertex(HexVertex hV) {
        return this.attacker.hexVertices.Contains(hV);
    }

    public bool IsDefenderHexVertex(HexVertex hV) {
        return this.defender.hexVertices.Contains(hV);
    }

    public bool IsSetupAreaSelected(SetupArea sA, string actor) {
        bool selected = false;
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            selected = this.attacker.setupAreas.Contains(sA);
        }
        else {
            selected = this.defender.setupAreas.Contains(sA);
        }
        return selected;
    }

    /// <summary>
    /// Returns the first selected setup area or null; since SelectSetupArea keeps at most one
    /// selected, this is the side's current area.
    /// </summary>
    public SetupArea GetSetupArea(string actor) {
        SetupArea sA = null;
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            if(this.attacker.setupAreas.Count > 0) {
                sA = this.attacker.setupAreas[0];
            }
        }
        else {
            if(this.defender.setupAreas.Count > 0) {
                sA = this.defender.setupAreas[0];
            }
        }
        return sA;
    }

    public Hex GetHex(string actor) {
        if(actor == WW2T.ACTOR_ENGINE || actor == ww2t.scenario.attacker) {
            return this.GetAttackerHex();
        }
        else {
            return this.GetDefenderHex();
        }
    }

    /// <summary>
    /// Returns the first selected location or null when none is selected; after Add commands
    /// several may be selected, and only the earliest is returned.
    /// </summary>
    public Location GetAttackerLocation() {
        Location l = null;
        if(this.attacker.locations != null && this.attacker.locations.Count > 0) {
            l = this.attacker.locations[0];
        }
        return l;
    }

    public Location GetDefenderLocation() {
        Location l = null;
        if(this.defender.locations != null && this.defender.locations.Count > 0) {
            l = this.defender.locations[0];
        }
        return l;
    }

    /// <summary>
    /// First hex in selection order, or null when none is selected.
    /// </summary>
    public Hex GetAttackerHex() {
        Hex h = null;
        if(this.attacker.hexes != null && this.attacker.hexes.Count > 0) {
            h = this.attacker.hexes[0];
        }
        return h;
    }

    public Hex GetDefenderHex() {
        Hex h = null;
        if(this.defender.hexes != null && this.defender.hexes.Count > 0) {
            h = this.defender.hexes[0];
        }
        return h;
    }

    /// <summary>
    /// Defender-only accessors for the first selected hex side or vertex, returning null when none
    /// is selected.
    /// </summary>
    public HexSide GetDefenderHexSide() {
        HexSide hS = null;
        if(this.defender.hexSides != null && this.defender.hexSides.Count > 0) {
            hS = this.defender.hexSides[0];
        }
        return hS;
    }

    public HexVertex GetDefenderHexVertex() {
        HexVertex hV = null;
        if(this.defender.hexVertices != null && this.defender.hexVertices.Count > 0) {
            hV = this.defender.hexVertices[0];
        }
        return hV;
    }
    #endregion

    /// <summary>
    /// Runs after every Command_ change. In scenario mode, the movement and advance phases
    /// recompute the would-be MF bonuses for the actor, and only the GUI's own actor refreshes the
    /// current phase's UI test.
    /// </summary>
    private void PhaseCallback(string actor) {
        if(this.ww2t.ww2tmode == WW2TMode.Scenario) {
            if(this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_MOVEMENT || this.ww2t.scenario.phaseName == Scenario.PHASE_NAME_ADVANCE) {
                MovementPhase.GrantMFWouldBeBonuses(this.ww2t, actor);
            }
            if(actor == ww2t.guiActor) {
                this.ww2t.scenarioPlayer.GetCurrentPhase().Test_UI(actor);
            }
        }
    }
}
