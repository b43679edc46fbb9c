/*
 * Checks and carries out a move of the selected own units into one adjacent selected location
 * during the attacker's movement. Test runs its checks in order, sets a tooltip at the first
 * failure, and fills the fields that Command_Move reads. Command_Move runs Test again, then
 * follows one of these outcomes: moving offboard, a dummy stack entering an enemy location,
 * revealing a defending dummy stack, being forced back by real concealed units, or a plain move.
 * It spends movement factors, then queues residual firepower and MF expenditure events. The static
 * Show* methods build the event pop-ups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MovementRule : AbstractPhaseRule
{
    /// <summary>
    /// In Test this holds the cost for the last unit checked. In Command_Move it holds the largest
    /// cost any unit actually spent.
    /// </summary>
    public float mfCost;

    private Location location;
    private Location originLocation;

    /// <summary>
    /// Only Unit counters are added. Support weapons are checked but not added.
    /// </summary>
    private List<Unit> movingUnits;
    private List<Unit> defenderUnits;
    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// Set by Test: the target holds at least one concealed defender unit.
    /// </summary>
    private bool locationContainsConcealedUnit;
    /// <summary>
    /// Starts true and is cleared by any concealed unit that is not a Dummy. It stays true when
    /// there are no defenders, but then locationContainsConcealedUnit is false, so Command_Move
    /// does not act on it.
    /// </summary>
    private bool locationContainsDummyStack;

    public MovementRule(Phase phase_)
        : base(phase_)
    {
        priority = 150;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    /// <summary>
    /// Enables the Move button only when Test passes.
    /// </summary>
    public override bool Test_UI(string actor)
    {
        bool result = Test(actor);
        if (result)
        {
            vM.Display("EnableButton", new object[] { "Move" });
            tooltip = "Move Infantry";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Move" });
        }
        return result;
    }

    /// <summary>
    /// Later checks use fields set by earlier ones. originLocation is non-null at the adjacency
    /// check, because canDo can still be true there only if movingUnits is non-empty.
    /// </summary>
    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
            canDo = false;
        }
        // Needs at least one selected own counter and exactly one selected location.
        if (canDo && (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1))
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
            canDo = false;
        }
        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor)[0];
            movingUnits = new List<Unit>();
            originLocation = null;
            foreach (PlayerCounter counter in ww2t.selection.GetPlayerCounters(actor, actor))
            {
                // Offboard counters may move only during a setup turn.
                if (counter.IsOffboard() && !counter.IsSetupTurn())
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (originLocation == null)
                {
                    originLocation = counter.location;
                }
                else if (originLocation != counter.location)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }
                if (counter.Is(typeof(SupportWeapon)))
                {
                    if (!((SupportWeapon)counter).isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DESELECT_UNPOSSESSED_SUPPORT_WEAPON;
                        canDo = false;
                        break;
                    }
                }
                else if (counter.Is(typeof(Unit)))
                {
                    Unit unit = (Unit)counter;
                    if (unit.hasMoveEnded)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                        canDo = false;
                        break;
                    }
                    if (unit.isPinned)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                        canDo = false;
                        break;
                    }
                    if (unit.hasPrepFired)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                        canDo = false;
                        break;
                    }
                    if (unit.isBoundingFire)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                        canDo = false;
                        break;
                    }
                    if (unit.isBroken)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                        canDo = false;
                        break;
                    }
                    if (unit.isInMelee)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
                        canDo = false;
                        break;
                    }
                    if (unit.isTemporarilyImmobilized)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                        canDo = false;
                        break;
                    }
                    movingUnits.Add(unit);
                }
            }
            if (canDo && movingUnits.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
                canDo = false;
            }
        }
        if (canDo && !originLocation.IsADJACENT(location))
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
            canDo = false;
        }
        if (canDo)
        {
            // Any defender unit that is not concealed blocks the move.
            defenderUnits = location.GetUnits(ww2t.scenario.defender);
            locationContainsConcealedUnit = false;
            locationContainsDummyStack = true;
            foreach (Unit defenderUnit in defenderUnits)
            {
                if (defenderUnit.IsConcealed())
                {
                    locationContainsConcealedUnit = true;
                    if (!defenderUnit.Is(typeof(Dummy)))
                    {
                        locationContainsDummyStack = false;
                    }
                }
                else
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
                    canDo = false;
                    break;
                }
            }
        }
        if (canDo)
        {
            movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
            // Units that are already moving cannot join new ones unless hasSpentNonMovementMFOnly
            // is set.
            if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && !movingStackQuery.hasSpentNonMovementMFOnly)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                canDo = false;
            }
            else
            {
                // An unfinished bypass takes precedence over a dash. Only that same stack, with no
                // new units, may continue, into a hex allowed after the bypass or into the
                // recorded dash location.
                MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                if (bypassStack != null)
                {
                    if (movingStackQuery.containsNewUnit || bypassStack != movingStackQuery.movingStack)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                        canDo = false;
                    }
                    else if (!BypassRule.GetEnterableHexesFromBypass(ww2t, originLocation.hex, bypassStack.GetDirectionOfLastBypassedHexSide(), bypassStack.GetDirectionOfLastBypass()).Contains(location.hex))
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES;
                        canDo = false;
                    }
                }
                else if (dashStack != null)
                {
                    if (movingStackQuery.containsNewUnit || dashStack != movingStackQuery.movingStack)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                        canDo = false;
                    }
                    else if (dashStack.dashLocations[2] != location.id)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC;
                        canDo = false;
                    }
                }
            }
        }
        if (canDo)
        {
            foreach (Unit unit in movingUnits)
            {
                // Cost is the terrain MF plus any stacking penalty at the target. For example, a
                // terrain cost of 2 and a unit with 1.5 MF including bonuses fails with the
                // tooltip ending "MF: 2".
                mfCost = ww2t.terrainChart.GetMF(originLocation, location) + location.stackingLimit.SimulateAddCounter(unit);
                if (unit.GetMFWithWouldBeBonuses() < mfCost)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
                    canDo = false;
                    break;
                }
            }
        }
        return canDo;
    }

    public bool Command_Move(string actor)
    {
        // Test is run again so the cached fields match the current selection.
        bool result = Test(actor);
        if (result)
        {
            mfCost = 0;
            float hexMFCost = 0;
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            bool movingDummyStackIntoEnemy = false;
            bool moveIntoOccupiedByDummyUnitStack = false;
            bool discoverCurrentEnemyStack = false;
            bool movingOffboard = false;
            Location destination = location;

            // Moving offboard is checked before any concealment case.
            if (!originLocation.hex.IsOffboard() && destination.hex.IsOffboard())
            {
                movingOffboard = true;
            }
            else if (locationContainsConcealedUnit)
            {
                if (movingStack.IsDummyStack())
                {
                    movingDummyStackIntoEnemy = true;
                }
                else if (locationContainsDummyStack)
                {
                    moveIntoOccupiedByDummyUnitStack = true;
                }
                else
                {
                    discoverCurrentEnemyStack = true;
                    // Forced back: the units stay at their origin but still pay to try the entry.
                    destination = originLocation;
                }
            }

            foreach (Unit movingUnit in movingStack.GetUnits())
            {
                // The stacking penalty is still taken from the target location even when the
                // destination is the origin.
                hexMFCost = ww2t.terrainChart.GetMF(movingUnit.location, destination) + location.stackingLimit.SimulateAddCounter(movingUnit);
                if (discoverCurrentEnemyStack)
                {
                    hexMFCost += ww2t.terrainChart.GetMF(movingUnit.location, location);
                    // When forced back, the unit spends at least all its MF, including would-be
                    // bonuses.
                    hexMFCost = Mathf.Max(hexMFCost, movingUnit.GetMFWithWouldBeBonuses());
                }
                movingUnit.Move(hexMFCost, destination);
                if (movingOffboard)
                {
                    movingUnit.RemoveFromPlay();
                }
                else if (movingDummyStackIntoEnemy)
                {
                    movingUnit.Unconceal();
                }
                movingUnit.Refresh();
                // The stack's cost is the largest cost of any single unit.
                mfCost = Mathf.Max(hexMFCost, mfCost);
            }

            movingStack.Move(destination, mfCost);
            movingStack.SyncUnits(movingStack.GetUnits());

            if (movingOffboard)
            {
                ShowMovedOffboardEvent(ww2t, actor, originLocation, destination);
            }
            else if (movingDummyStackIntoEnemy)
            {
                ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, destination);
            }
            else
            {
                // Revealing a dummy stack also unconceals every defender unit, then goes on to the
                // usual concealment checks.
                if (moveIntoOccupiedByDummyUnitStack)
                {
                    foreach (Unit defenderUnit in defenderUnits)
                    {
                        defenderUnit.Unconceal();
                    }
                    ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
                }
                else if (discoverCurrentEnemyStack)
                {
                    ShowForcedBackEvent(ww2t, actor, destination, movingStack.GetUnits());
                }
                // The moving units may lose concealment, and a reveal is requested against the
                // other side.
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false);
                concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                movingStack.SyncUnits(movingStack.GetUnits());
                // The two residual firepower events are queued as non-blocking, then the blocking
                // MF expenditure event, in that order.
                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, destination));
                ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, destination));
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Move", originLocation, destination, mfCost));
            }

            // The GUI actor inspects its counters at the destination hex; otherwise the inspection
            // is only refreshed.
            if (actor == ww2t.guiActor)
            {
                ww2t.inspection.InspectPlayerCountersNew(destination.hex, actor);
            }
            else
            {
                ww2t.inspection.Refresh();
            }
            // Locations are deselected so the next move needs a new target, then the phase's UI
            // state is tested again.
            ww2t.selection.DeselectAllLocations(actor);
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
        return result;
    }

    /// <summary>
    /// Shows the tooltip for this item and always reports success.
    /// </summary>
    public bool Command_AskCanMove(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }

    public static void ShowDummyStackRemovedEvent(WW2T ww2t, string side, Location location)
    {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Dummy stack removed", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(side), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Loc #" + location.id, Color.black);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    public static void ShowEnteredEnemyOccupiedLocationEvent(WW2T ww2t, string actor, Location originLocation, Location targetLocation)
    {
        ViewEvent viewEvent = new ViewEvent(targetLocation);
        viewEvent.AddLine();
        viewEvent.AddValue("Entered enemy occupied Location", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("From Loc #" + originLocation.id + " to Loc #" + targetLocation.id, Color.black);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    public static void ShowForcedBackEvent(WW2T ww2t, string actor, Location location, List<Unit> units)
    {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Forced back", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Loc #" + location.id, Color.black);
        viewEvent.AddLine();
        viewEvent.AddValue("Units");
        foreach (Unit unit in units)
        {
            viewEvent.AddValue(" #" + unit.id);
        }
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }

    /// <summary>
    /// The event is anchored at the origin, because the destination is offboard.
    /// </summary>
    public static void ShowMovedOffboardEvent(WW2T ww2t, string actor, Location originLocation, Location targetLocation)
    {
        ViewEvent viewEvent = new ViewEvent(originLocation);
        viewEvent.AddLine();
        viewEvent.AddValue("Moved offboard", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("From Loc #" + originLocation.id + " to Loc #" + targetLocation.id, Color.black);
        ww2t.game.vM.Display("ShowEvent", viewEvent);
    }
}
