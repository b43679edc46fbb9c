using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Unlike the ambush rule, Command_WithdrawFromMelee only marks units and records their target
/// location; it does not move them.
/// </summary>
public class WithdrawFromMeleeRule : AbstractPhaseRule
{
    Location targetLocation;
    List<Unit> units;
    CloseCombatAttack ccA;

    public WithdrawFromMeleeRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 100;
        ww2tEvent = ww2tEvent_; 
    } //end constructor

    public override void IsInitialized()
    { //called by constructor of Rules class
        base.IsInitialized();
    } //end IsInitialized


    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", "Withdraw\nfrom Melee");
            tooltip = "Mark Unit to withdraw from Melee after all attacks have been resolved";
        }
        else
        {
            vM.Display("DisableButton", "Withdraw\nfrom Melee");
        }
        return result;
    } //end Test_UI

    public override bool Test(string actor)
    { // called by Test_UI and Command_WithdrawFromMelee

        canDo = base.Test(actor);

        if (canDo && (ww2t.selection.GetUnits(actor, actor).Count == 0))
        { //none selected 
            tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SELECTION;
            canDo = false;
        }

        if (canDo)
        { //check if each unit is in melee in a CC Attack Location

            // ccA and units are reset on each call, and Command_WithdrawFromMelee reads them
            // afterwards.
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


                // A unit can be marked for withdrawal only once.
                if (unit.isWithdrawingFromMelee)
                { //unit already marked for withdrawing
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_ALREADY;
                    canDo = false;
                    break;
                }

                if (!unit.isInMelee)
                { //unit not in melee
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_NOT_IN_MELEE;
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
                // All selected units must belong to the same close-combat attack.
                if (ccA != null && ccA != ww2t.scenario.GetCloseCombatAttack(loc))
                { // selected units belong to different CC attacks
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                    canDo = false;
                    break;
                }
                // get the CCA in Location
                ccA = ww2t.scenario.GetCloseCombatAttack(loc);
                // The cast assumes a WW2TDeclareCCAttacksEvent. When the event holds
                // NO_LOCATION_SET, any attack location passes; otherwise the units must be in the
                // event's location.
                if (((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID != WW2TDeclareCCAttacksEvent.NO_LOCATION_SET
                    && loc.id != ((WW2TDeclareCCAttacksEvent)ww2tEvent).locationID)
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
            // The attack's own location may stay selected; it is skipped, not rejected.
            targetLocation = null; //ignores the selection status of CCA
            foreach (Location loc in ww2t.selection.GetLocations(actor))
            { // each location selected by actor
                
                if(loc != ccA.location) { 
                    targetLocation = loc;
                    if (ccA.location.IsADJACENT(targetLocation))
                        break;
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT;
                    canDo = false;
                }
            }//end foreach
            if (targetLocation == null)
            {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_LOCATION_ADJACENT;
                canDo = false;
            }
        }


        if (canDo)
        { //check if units assigned to CCA - ALL units assigned to the same CCA must withdraw 
            foreach(Unit unit in units)
            {
                List<Unit> assignedTo = ccA.GetUnitsIsAssignedTo(unit);
                if (assignedTo.Count > 0){

                    foreach (Unit unit_  in assignedTo)
                    {
                        if (!units.Contains(unit_))
                        { // SMC not seleted for withdrawing 
                            Debug.Log("assigned id " + unit_.id);
                            tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_WITHDRAWEL_SMC_ASSIGNED;
                            canDo = false;
                        }
                    }
                }
            }
        }


        return canDo;
    } //end test

    public bool Command_WithdrawFromMelee(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            ViewEvent viewEvent = new ViewEvent();
            viewEvent.AddLocation(targetLocation);
            viewEvent.AddLine();
            viewEvent.AddValue("Withdraw from Melee", Color.black);
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
            viewEvent.AddLine();
            viewEvent.AddValue("To Loc# " + targetLocation.id, Color.black);
            foreach (Unit unit in units)
            { // each unit allready tested, actor owns unit

                unit.isWithdrawingFromMelee = true;
                // The target is kept as a location id, not as a reference.
                unit.withdrawToLocation = targetLocation.id;

                // Broken units are also put on the attack's withdrawing list.
                if (unit.isBroken) { 
                    ccA.AddBrokenUnitsToWithdrawingList(unit);
                }

                unit.Refresh();
                viewEvent.AddLine();
                viewEvent.AddValue("Unit #" + unit.id, Color.blue);

            } //end foreach unit

            vM.Display("ShowEvent", viewEvent);
            vM.Log("Units marked for withdrawel");
            // Odds are recalculated once the units are marked. Then the close-combat view and the
            // phase's buttons for the GUI actor are refreshed.
            ccA.CalculateOdds();
            vM.Display("RefreshCCView", ccA.location);
            phase.Test_UI(ww2t.guiActor);

        }
        else
            Log();
        return result;
    } //end Command_WithdrawFromMelee

    public bool Command_AskCanWithdrawFromMelee(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    } //end Command_AskCanWithdrawFromMelee

} //end class
