/*
 * Decides whether the attacker's selected infantry stack may bypass along the open-ground hexsides
 * of an adjacent building or woods hex, and carries that move out. Test runs a chain of checks
 * that each stop at the first failure with a tooltip. On success it leaves the target location,
 * moving units, ordered hexsides, turning sense, entrance cost and stack query in fields.
 * Command_Bypass re-runs Test, then spends MF from those fields, records the bypass on the moving
 * stack, runs concealment checks and queues residual-fire and MF-expenditure events. Test_UI wraps
 * Test to toggle the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BypassRule : AbstractPhaseRule {

    /// <summary>
    /// Shown in the button tooltip; Test sets it to the entrance cost of the last unit checked, and
    /// Command_Bypass sets it to the largest cost actually paid.
    /// </summary>
    private float mfCost = 0f;
    /// <summary>
    /// Smallest MF any moving unit would keep after paying the entrance cost; Test starts it at 100
    /// as a ceiling for the Mathf.Min fold.
    /// </summary>
    private float mfLeft = 0f;
    /// <summary>
    /// 1 MF for a bypass along one or two hexsides, 2 MF for three; set in Test.
    /// </summary>
    private float terrainEntranceCost = 0f;

    private Location originLocation;
    private Location targetLocation;

    private List<Unit> movingUnits;
    
    private Hex hex;
    /// <summary>
    /// +1 for clockwise and -1 for counter-clockwise around the bypassed hex, taken from where the
    /// first hexside sits relative to the starting point.
    /// </summary>
    private int bypassDirection;
    /// <summary>
    /// The selected hexside that touches the starting point; it becomes the first entry of
    /// hexSidesOrdered.
    /// </summary>
    private HexSide hexSideStartingAdjacent;
    /// <summary>
    /// Selected hexsides rearranged so that each is adjacent to the one before it, starting from
    /// hexSideStartingAdjacent.
    /// </summary>
    private List<HexSide> hexSidesOrdered;

    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// True when the stack continues a bypass left unfinished on its last move, which allows a
    /// target in the same hex and changes how the starting hexside is found.
    /// </summary>
    bool isAlreadyBypassing;

    public BypassRule(Phase phase_) : base(phase_) {
        priority = 150;
    }

    override public void IsInitialized() {
        base.IsInitialized();
    }

    override public bool Test_UI(string actor) {
        bool canDo = Test(actor);
        if (canDo) {
            vM.Display("EnableButton", new object[] { "Bypass" });
            // mfCost holds the value left by the Test call above.
            tooltip = "Move infantry for MF cost " + mfCost;
        } else {
            vM.Display("DisableButton", new object[] { "Bypass" });
        }
        return canDo;
    }

    /// <summary>
    /// Each check below runs only while canDo is still true, so the tooltip names the first rule
    /// broken; the fields filled here are read by the later checks and by Command_Bypass.
    /// </summary>
    override public bool Test(string actor) {
        // check for general prerequisites
        canDo = base.Test(actor);

        // Only the scenario's attacker may bypass, even when the base checks pass.
        if (canDo && actor != ww2t.scenario.attacker) {
            tooltip = Tooltip.TOOLTIP_BYPASS_PHASE;
            canDo = false;
        }

        // check for selections
        if (canDo) {
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 ||
                ww2t.selection.GetAttackerHex() == null) {
                tooltip = Tooltip.TOOLTIP_BYPASS_SELECT_STACK;
                canDo = false;
            }
        }

        if (canDo) {
            hex = ww2t.selection.GetAttackerHex();
            // The first selected counter fixes the origin; the unit loop below rejects a selection
            // spread over more than one location.
            originLocation = ww2t.selection.GetPlayerCounters(actor, actor)[0].location;

            // && binds tighter than ||, so this rejects a hex that is neither building nor woods,
            // and also any hex without an external location, whatever its terrain.
            if (!hex.IsBuilding() &&
                !hex.IsWood() || !hex.ContainsLocation(Location.TYPE_EXTERNAL)) {
                tooltip = Tooltip.TOOLTIP_BYPASS_TERRAIN;
                canDo = false;
            }
        }

        if (canDo) {
            // The base location of the hex is preferred, falling back to its external location.
            if (hex.ContainsLocation(Location.TYPE_BASE)) {
                targetLocation = hex.GetLocation(Location.TYPE_BASE);
            } else {
                targetLocation = hex.GetLocation(Location.TYPE_EXTERNAL);
            }
        }

        if (canDo) {
            // check for moving and usable units
            movingUnits = new List<Unit>();
            mfCost = 0f;
            // 100 acts as a ceiling so that the Mathf.Min in the MF check yields the lowest
            // remaining MF among the units.
            mfLeft = 100f;
            // Each unit must pass every movement restriction; the first failing unit ends the loop
            // and its reason becomes the tooltip.
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                if (unit.IsOffboard() && !unit.IsSetupTurn()) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }
                if (originLocation != unit.location) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }
                if (unit.hasMoveEnded) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                    canDo = false;
                    break;
                }
                if (unit.isPinned) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                    canDo = false;
                    break;
                }
                if (unit.hasPrepFired) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                    canDo = false;
                    break;
                }
                if (unit.isBoundingFire) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                    canDo = false;
                    break;
                }
                if (unit.isAssaulting) {
                    tooltip = Tooltip.TOOLTIP_BYPASS_NO_ASSAULT;
                    canDo = false;
                    break;
                }
                if (unit.isBroken) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                    canDo = false;
                    break;
                }
                if (unit.isInMelee) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MELEE;
                    canDo = false;
                    break;
                }
                if (unit.isTemporarilyImmobilized) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                    canDo = false;
                    break;
                }
                movingUnits.Add(unit);
            }
            // Catches a selection from which no unit was collected.
            if (canDo && movingUnits.Count == 0) {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
                canDo = false;
            }

            if (canDo) {
                isAlreadyBypassing = false;
                // The query reports whether the units are new, have already moved, or form a
                // sub-stack of an existing moving stack.
                movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
                // A stack may not mix units that have already moved with fresh ones.
                if (movingStackQuery.containsNewUnit &&
                    movingStackQuery.containsOldUnit) {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
                    canDo = false;
                } else {
                    // While some stack has an unfinished bypass, fresh units may not start moving,
                    // and a stack that bypassed on its last move may continue only if it stays
                    // whole or was split only by leaving out units incapable of movement.
                    MovingStack msUnfinishedBypass = ww2t.scenario.GetLastUnfinishedBypassStack();
                    if (msUnfinishedBypass != null) {
                        if (movingStackQuery.containsNewUnit) {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                            canDo = false;
                        } else if (movingStackQuery.movingStack.HasBypassedDuringLastMove()) {
                            if (movingStackQuery.isSubStack &&
                                !movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement) {
                                tooltip = Tooltip.TOOLTIP_BYPASS_STACK_SPLIT;
                                canDo = false;
                            } else {
                                isAlreadyBypassing = true;
                            }
                        }
                    } else {
                        // With no unfinished bypass, an unfinished dash still blocks any bypass.
                        MovingStack msUnfinishedDash = ww2t.scenario.GetLastUnfinishedDashStack();
                        if (msUnfinishedDash != null) {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                            canDo = false;
                        }
                    }
                }
            }

            if (canDo) {
                // check for adjacent hex or select same hex to continue bypass
                if (isAlreadyBypassing) {
                    if (!originLocation.IsADJACENT(targetLocation) &&
                        originLocation != targetLocation) {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT_OR_SAME;
                        canDo = false;
                    }
                } else {
                    if (!originLocation.IsADJACENT(targetLocation)) {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
                        canDo = false;
                    }
                }
            }

            if (canDo) {
                // check for selected hexsides
                List<HexSide> hexSidesSelected = ww2t.selection.GetHexSides(actor);
                List<HexSide> hexSidesOther = new List<HexSide>();
                if (hexSidesSelected.Count == 0) {
                    canDo = false;
                } else {
                    bool isAdjacentHexSideFound = false;
                    if (isAlreadyBypassing) {
                        // For a continuing bypass, the starting point is a vertex derived from the
                        // last bypassed hexside and the last bypass direction, and the first
                        // hexside must be adjacent to it.
                        Direction doMSLastHexSide = movingStackQuery.movingStack.GetDirectionOfLastBypassedHexSide();
                        HexVertex hexVertexLast = hex.GetHexVertexOfHexSideInDirection(doMSLastHexSide, movingStackQuery.movingStack.GetDirectionOfLastBypass());
                        VertexDirection vertexDir = HexVertex.GetVertexOpposite(hex, originLocation.hex, hexVertexLast.direction);
                        foreach (HexSide hexSide in hexSidesSelected) {
                            if (hexSide.hex != hex) {
                                canDo = false;
                                break;
                            }
                            if (!hexSide.terrain.Is(typeof(OpenGround))) {
                                canDo = false;
                                break;
                            }
                            if (!isAdjacentHexSideFound) {
                                if (hexSide.IsAdjacent(vertexDir)) {
                                    isAdjacentHexSideFound = true;
                                    hexSideStartingAdjacent = hexSide;
                                    // Example: a hexside whose direction value equals vertexDir
                                    // gives 0, so clockwise; any other difference gives
                                    // counter-clockwise.
                                    int dir = (int)hexSideStartingAdjacent.direction - (int)vertexDir;
                                    this.bypassDirection = dir == 0 ? +1 : -1; // +1 = clockwise, -1 = counter-clockwise
                                }
                            }
                            if (hexSidesOther.Count > 0) {
                                if (!hexSide.IsAdjacent(hexSidesOther[hexSidesOther.Count - 1])) {
                                    canDo = false;
                                    break;
                                }
                            }
                            hexSidesOther.Add(hexSide);
                        }
                    } else {
                        // For a new bypass, the hexside facing the origin hex is the entry point:
                        // it may not be selected itself, and the first hexside must lie next to
                        // it.
                        HexSide hexSideTowardOrigin = hex.GetHexSideTowardsAdjacentHex(originLocation.hex);
                        foreach (HexSide hexSide in hexSidesSelected) {
                            if (hexSide.hex != hex) {
                                canDo = false;
                                break;
                            }
                            if (!hexSide.terrain.Is(typeof(OpenGround))) {
                                canDo = false;
                                break;
                            }
                            if (hexSide.direction == hexSideTowardOrigin.direction) {
                                canDo = false;
                                break;
                            }
                            if (!isAdjacentHexSideFound) {
                                if (hexSide.IsAdjacent(hexSideTowardOrigin)) {
                                    isAdjacentHexSideFound = true;
                                    hexSideStartingAdjacent = hexSide;
                                    // Directions wrap around six values, so -1 and +5 both mean
                                    // one step the same way. Example: toward-origin direction 0
                                    // and starting hexside 5 give 5, so -1; starting hexside 1
                                    // gives 1, so +1.
                                    int dir = hexSideStartingAdjacent.direction - hexSideTowardOrigin.direction;
                                    this.bypassDirection = dir == -1 || dir == +5 ? -1 : +1; // +1 = clockwise, -1 = counter-clockwise
                                }
                            }
                            if (hexSidesOther.Count > 0) {
                                if (!hexSide.IsAdjacent(hexSidesOther[hexSidesOther.Count - 1])) {
                                    canDo = false;
                                    break;
                                }
                            }
                            hexSidesOther.Add(hexSide);
                        }
                    }

                    // Without a hexside touching the starting point, the chain is not connected to
                    // where the stack enters.
                    if (canDo && !isAdjacentHexSideFound) {
                        canDo = false;
                    }

                    // set terrain entrance cost
                    if (canDo) {
                        // Example: three hexsides cost 2 MF, one or two cost 1 MF, and four or
                        // more are rejected.
                        if (hexSidesOther.Count > 3) {
                            canDo = false;
                        } else {
                            terrainEntranceCost = hexSidesOther.Count <= 2 ? 1f : 2f;
                        }
                    }
                }

                if (canDo) {
                    hexSidesOrdered = new List<HexSide>();
                    hexSidesOrdered.Add(hexSideStartingAdjacent);
                    // The starting hexside is already in the ordered list, so the helper skips it
                    // and places the rest after it.
                    AddUnorderedHexSidesToOrderedList(hexSidesOrdered, hexSidesOther);
                } else {
                    // Every hexside failure above shares this tooltip, including an empty hexside
                    // selection.
                    tooltip = Tooltip.TOOLTIP_BYPASS_HEXSIDES;
                }
            }

            if (canDo) {
                // Each unit must afford the entrance cost from its MF including would-be bonuses;
                // mfLeft ends as the smallest remainder. Example: units with 4 and 6 MF and a 2 MF
                // cost leave mfLeft at 2.
                foreach (Unit unit in movingUnits) {
                    mfCost = terrainEntranceCost;
                    if (unit.GetMFWithWouldBeBonuses() < mfCost) {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
                        canDo = false;
                        break;
                    }
                    mfLeft = Mathf.Min(unit.GetMFWithWouldBeBonuses() - mfCost, mfLeft);
                }
            }

            if (canDo) {
                // After the bypass, the stack must still afford entering at least one hex
                // reachable from where the bypass ends: the cheapest entry cost from the target
                // location among those hexes must not exceed mfLeft.
                List<Hex> hexes = GetEnterableHexesFromBypass(ww2t, hex, hexSidesOrdered[hexSidesOrdered.Count - 1].direction, bypassDirection);
                float mfFixedCost = 100f;
                foreach( Hex h in hexes) {
                    mfFixedCost = Mathf.Min(mfFixedCost, ww2t.terrainChart.GetMF(targetLocation, h.GetLocation()));
                }                
                if (mfFixedCost > mfLeft) {
                    tooltip = Tooltip.TOOLTIP_BYPASS_MF_AFTER;
                    canDo = false;
                }
            }
        }

        return canDo;
    }

    /// <summary>
    /// Returns three hexes: the bypassed hex, the neighbour across the last bypassed hexside, and
    /// the neighbour found by turning that hexside's angle 60 degrees in the bypass direction.
    /// Example: last hexside direction 2 with bypassDirection +1 gives an angle of 180.
    /// </summary>
    public static List<Hex> GetEnterableHexesFromBypass(WW2T ww2t, Hex bypassHex, Direction directionOfLastHexSide, int bypassDirection) {
        List<Hex> hexes = new List<Hex>();
        hexes.Add(bypassHex);

        Hex hex = ww2t.map.GetHexInDirectionOfHex(bypassHex, directionOfLastHexSide);
        hexes.Add(hex);

        Hex hex2 = ww2t.map.GetHexInDirectionOfHex(bypassHex, Map.GetDirectionOfRotation( (int)directionOfLastHexSide * 60f + 60f * bypassDirection));
        hexes.Add(hex2);

        return hexes;
    }

    /// <summary>
    /// Test runs again so that the fields it fills match the current selection before anything is
    /// spent.
    /// </summary>
    public bool Command_Bypass(string actor) {
        bool result = Test(actor);
        if (result) {
            mfCost = 0f;
            float mfCostBypass = 0f;
            // The stack matching Test's query supplies the units that actually move.
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);

            foreach (Unit unit in movingStack.GetUnits()) {
                // Every unit pays the same entrance cost, so mfCost ends equal to
                // terrainEntranceCost when the stack has units and stays 0 when it has none.
                mfCostBypass = terrainEntranceCost;

                unit.Move(mfCostBypass, targetLocation);

                mfCost = Mathf.Max(mfCostBypass, mfCost);
            }

            // Records target, ordered hexsides, turning sense and cost on the stack; a later Test
            // reads the last bypassed hexside and direction back from it to allow continuing.
            movingStack.Bypass(targetLocation, hexSidesOrdered, bypassDirection, mfCost);

            // Only the GUI player's view re-inspects the hex; otherwise the inspection panel is
            // just refreshed.
            if (actor == ww2t.guiActor) {
                ww2t.inspection.InspectPlayerCountersNew(hex, actor);
            } else {
                ww2t.inspection.Refresh();
            }

            ww2t.selection.DeselectAllLocations(actor);
            vM.Log("Infantry Bypassed, MF: " + mfCostBypass);

            // check for things a moving stack can do
            //  must check here because of fire lane bypass reaveal
            ConcealmentCheck cc = new ConcealmentCheck(ww2t);
            cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, false);
            cc.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
            movingStack.SyncUnits(movingStack.GetUnits());

            // Both residual firepower events are non-blocking, while the MF expenditure event is
            // blocking; all are queued for the scenario attacker.
            ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, hex.GetLocation()));
            ww2t.scenario.QueueEvent(new WW2TFireLaneResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, hex.GetLocation()));
            ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING ,ww2t.scenario.attacker, "Bypass Move", originLocation, targetLocation, mfCost));
            // Refreshes the phase's button states for the GUI actor after the move.
            phase.Test_UI(ww2t.guiActor);
        } else {
            Log();
        }

        return result;
    }

    /// <summary>
    /// Always returns true after asking to show the tooltip for the item.
    /// </summary>
    public bool Command_AskCanBypass(string actor, string item) {
        ShowTooltip(actor, item);
        return true;
    }

    /// <summary>
    /// Builds the chain by passes: each pass appends every hexside adjacent to the current last
    /// ordered one, skips those already ordered, and hands the rest to a recursive call that stops
    /// on an empty list. Example: ordered [A], unordered [A,B,C] with chain A-B-C: A is skipped, B
    /// and C are appended, and the next call gets an empty list.
    /// </summary>
    private void AddUnorderedHexSidesToOrderedList(List<HexSide> hexSidesOrdered, List<HexSide> hexSidesUnordered) {
        if (hexSidesUnordered.Count > 0) {
            List<HexSide> hexSidesUnorderedLeft = new List<HexSide>();
            foreach (HexSide hexSide in hexSidesUnordered) {
                if (!hexSidesOrdered.Contains(hexSide)) {
                    if (hexSide.IsAdjacent(hexSidesOrdered[hexSidesOrdered.Count - 1])) {
                        hexSidesOrdered.Add(hexSide);
                    } else {
                        hexSidesUnorderedLeft.Add(hexSide);
                    }
                }
            }
            AddUnorderedHexSidesToOrderedList(hexSidesOrdered, hexSidesUnorderedLeft);
        }
    }

}
