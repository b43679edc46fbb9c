/*
 * Lets the side whose units are ambushed in a close combat move them out at once into an adjacent
 * location. Test checks the selection and, along the way, stores the units, their close combat
 * attack, the target location and its terrain cost in fields. Command_WithdrawFromAmbush reruns
 * Test and then relies on those fields to move each unit. Test_UI uses the same Test to enable or
 * disable the button. After the move the command updates the attack, may mark it resolved,
 * triggers the next withdraw event or the following close combat events, and frees its event.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class WithdrawFromAmbushRule : AbstractPhaseRule
{
    /// <summary>
    /// These fields are written by Test on each pass and read by Command_WithdrawFromAmbush, so
    /// they only hold usable values right after a Test call that returned true.
    /// </summary>
    Location targetLocation;
    List<Unit> units;
    CloseCombatAttack ccA;
    float terrainEntranceCost;


    public WithdrawFromAmbushRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        // Test later casts this event to WW2TWithdrawFromAmbushEvent, so it must be of that type;
        // its locationID decides which close combat location the units may leave.
        priority = 100;
        ww2tEvent = ww2tEvent_;
    } //end constructor

    public override void IsInitialized()
    { //called by constructor of Rules class
        base.IsInitialized();
    } //end IsInitialized


    public override bool Test_UI(string actor)
    {
        // On failure Test has already set the tooltip to the reason; on success the tooltip is
        // replaced below.
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", "Withdraw\nfrom Ambush");
            tooltip = "Withdraw immediately into ADJACENT location";
        }
        else
        {
            vM.Display("DisableButton", "Withdraw\nfrom Ambush");
        }
        return result;
    } //end Test_UI

    public override bool IsAnyEventBlocking()
    {
        // Returns false only when the scenario's current blocking event is this rule's own event,
        // so the event this rule answers does not block it; any other blocking event returns true.
        if (ww2t.scenarioPlayer.GetBlockingEvent() == ww2tEvent)
            return false;
        return true;
    }

    public override bool Test(string actor)
    { // called by Test_UI and Command_WithdrawFromAmbush

        // Each later check runs only while canDo is still true, so the tooltip keeps the reason of
        // the first check that failed.
        canDo = base.Test(actor);

        // returns true if units move
        if (canDo && (ww2t.selection.GetUnits(actor, actor).Count == 0))
        { //none selected 
            tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION;
            canDo = false;
        }


        if (canDo)
        { //check if each unit's location is in CC Attack Location
            ccA = null;
            units = new List<Unit>();
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            { // each unit from actor
                if (unit.isPinned)
                { //unit already pinned
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_PINNED;
                    canDo = false;
                    break;
                }
                Location loc = unit.location;
                if (!ww2t.scenario.IsCloseCombatAttackLocation(loc))
                { // no CC attack underway in this location 
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                    canDo = false;
                    break;
                }
                // get the CCA in Location
                ccA = ww2t.scenario.GetCloseCombatAttack(loc);
                // Each unit must stand in the location named by the event. Since ccA is taken from
                // the last unit checked, units that pass all share that location's attack.
                if (loc.id != ((WW2TWithdrawFromAmbushEvent)ww2tEvent).locationID)
                {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION_DEFENDER;
                    canDo = false;
                    break;
                }
                units.Add(unit);

            } //end foreach unit
        } //end if canDo


        if (canDo && (ww2t.selection.GetLocations(actor).Count == 0))
        { //none selected 
            tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT;
            canDo = false;
        }

        if (canDo)
        { //check if target-location is ADJACENT to CCA
            // The attack's own location is skipped. The first other selected location that is
            // adjacent ends the loop, but a non-adjacent one met before it has already set canDo
            // to false.
            targetLocation = null; //ignores the selection status of CCA
            foreach (Location loc in ww2t.selection.GetLocations(actor))
            { // each location selected by actor
                if (loc != ccA.location)
                {
                    targetLocation = loc;
                    if (ccA.location.IsADJACENT(targetLocation))
                        break;
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT;
                    canDo = false;
                }
            }
            if (targetLocation == null)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT;
                canDo = false;
            }
        }

        if (canDo)
        { // target location must not hold unknown enemy units
            // Other-side units in the target are allowed only if every one of them is a known
            // enemy. An empty target passes.
            foreach (Unit unit in targetLocation.GetUnits(ww2t.scenario.GetOtherSide(actor)))
            {
                if (!unit.IsKnownEnemy())
                {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ENEMY;
                    canDo = false;
                    break;
                }
            }
        }


        if (canDo)
        {
            // Stored for the command, which adds it to each unit's stacking cost.
            terrainEntranceCost = ww2t.terrainChart.GetMF(ccA.location, targetLocation);
            if (!ccA.location.IsADJACENT(targetLocation))
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT;
                canDo = false;
            }
        }

        return canDo;
    } //end test

    public bool Command_WithdrawFromAmbush(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            float maxMFCost = 0;
            float mfCost = 0;
            ViewEvent viewEvent = new ViewEvent();
            viewEvent.AddLocation(targetLocation);
            viewEvent.AddLine();
            viewEvent.AddValue("Withdraw from Ambush", Color.black);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            viewEvent.AddLine();
            viewEvent.AddValue("To Loc# " + targetLocation.id, Color.black);
            foreach (Unit unit in units)
            { // each unit allready tested, actor owns unit
                // For example, a terrain entrance cost of 2 plus a stacking cost of 2 gives 4.
                // That reaches the limit and exhausts the unit before it moves.
                mfCost = targetLocation.stackingLimit.SimulateAddCounter(unit);
                mfCost = terrainEntranceCost + mfCost;

                if (mfCost >= 4)
                    unit.Exhaust();

                // The melee flags are cleared before Move, and the unit is removed from the attack
                // after it, so the unit leaves the melee completely.
                unit.mustCC = false;
                unit.isInMelee = false;
                unit.Move(mfCost, targetLocation);

                maxMFCost = Mathf.Max(mfCost, maxMFCost);
                viewEvent.AddLine();
                viewEvent.AddValue("Unit #" + unit.id, Color.blue);
                ccA.RemoveUnit(unit);

            } //end foreach unit

            // The GUI player gets an inspection of the target hex, and other actors get a plain
            // refresh.
            if (actor == ww2t.guiActor)  // first refresh if gui
                ww2t.inspection.InspectPlayerCountersNew(targetLocation.hex, actor);
            else
                ww2t.inspection.Refresh();

            ww2t.selection.DeselectAllLocations(actor);
            vM.Display("ShowEvent", viewEvent);
            ccA.withdrawFromAmbushDeclared = true;

            // When none of the actor's units remain in the attack location, the enemy units are
            // released from the melee and the attack counts as resolved.
            if (ccA.location.GetUnits(actor).Count == 0)
            { // unpin the enemy
                foreach (Unit unit in ccA.GetUnits(ww2t.scenario.GetOtherSide(actor)))
                {
                    unit.mustCC = false;
                    unit.isInMelee = false;
                    unit.Refresh();
                }
                ccA.isResolved = true;
            }

        //check if more withdraw events needs to be triggered
        bool moreEvents = CloseCombatPhase.TriggerNextWithdrawFromAmbushEvent(ww2t);
            // The phase moves on to assigning SMC and declaring close combat attacks only when no
            // further withdraw event is pending. The event is freed in either case.
            if (moreEvents == false) { 
                CloseCombatPhase.TriggerAssignCCSMCEvents(ww2t); 
                CloseCombatPhase.TriggerNextDeclareCCAttacksEvent(ww2t);
            }

            ww2tEvent.Free();

        }//end if result
        else
            Log();
        return result;
    } //end Command_WithdrawFromAmbush

    /// <summary>
    /// Shows the tooltip left by the last Test without running it again, and always returns true.
    /// </summary>
    public bool Command_AskCanWithdrawFromAmbush(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    } //end Command_AskCanWithdrawFromAmbush
} //end class
