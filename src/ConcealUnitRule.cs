/*
 * Toggles concealment of the actor's selected units during setup, charging one concealment point
 * for each location that gains concealed units. Test builds the unit and location lists and checks
 * terrain, a single setup area, no dummies and enough points. Command_ConcealUnit then toggles
 * every unit, debits the points for newly used locations, and refunds a point for each location
 * left with no concealed units. Command relies on the lists from the Test call it makes first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConcealUnitRule : AbstractPhaseRule
{

    private WW2TSetupUnitsEvent setupUnitsEvent;
    /// <summary>
    /// Locations whose selected unconcealed units will become concealed and that are not yet
    /// recorded in the setup area. Each one costs one point.
    /// </summary>
    private List<Location> locationsAddConcealment;
    /// <summary>
    /// Locations of selected units that are already concealed. These are candidates for a refund
    /// once the units are unconcealed.
    /// </summary>
    private List<Location> locationsRemoveConcealment;
    private List<Unit> units;
    /// <summary>
    /// The setup area shared by all selected units. It is set by the first unit Test checks.
    /// </summary>
    private SetupArea setupArea;

    public static string CONCEAL_UNIT = "ConcealUnit";

    public ConcealUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_)
    {
        priority = 160;
        setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
    }

    public override bool Test_UI(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            vM.Display("EnableButton", "(Un-)Conceal\nUnit");
            tooltip = "(Un-)Conceal selected Unit(s) for 1 Concealment Point per Location";
        }
        else
        {
            vM.Display("DisableButton", "(Un-)Conceal\nUnit");
        }
        return tested;
    }
    
    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Only units of the actor that the actor has selected are considered.
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0)
        {
            tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SELECT_UNITS;
            canDo = false;
        }

        if (canDo)
        {
            // Fresh lists for every Test call. On failure they may be partly filled, and Command
            // does not use them then.
            locationsAddConcealment = new List<Location>();
            locationsRemoveConcealment = new List<Location>();
            setupArea = null;
            units = new List<Unit>();
            foreach (Unit u in ww2t.selection.GetUnits(actor, actor))
            {
                if (!ww2t.terrainChart.IsConcealment(u.location))
                {
                    tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_TERRAIN;
                    canDo = false;
                    break;
                }
                else
                {
                    // All selected units must share one setup area, because points are charged to
                    // a single area.
                    if (setupArea == null)
                    {
                        setupArea = u.setupCondition.setupArea;
                    }
                    else if (setupArea != u.setupCondition.setupArea)
                    {
                        tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_SETUP_AREA;
                        canDo = false;
                        break;
                    }
                }
                if (u.Is(typeof(Dummy)))
                {
                    tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_NO_DUMMY;
                    canDo = false;
                    break;
                }
                else
                {
                    units.Add(u);
                    if (!u.IsConcealed()) // concealing units, must be a new spot, not on the no concealment list and not on the concealment list ... if it is a new setpup unit
                    {
                        // Two unconcealed units in one location cost one point. A location already
                        // in locationsWithConcealedUnits costs nothing, since its point was
                        // charged before.
                        if (!setupArea.locationsWithConcealedUnits.Contains(u.location.id) && !locationsAddConcealment.Contains(u.location))
                        {
                            locationsAddConcealment.Add(u.location);
                        }
                    }
                    else // do not concealing units (should be a old setup unit)
                    {
                        if (!locationsRemoveConcealment.Contains(u.location))
                        {
                            locationsRemoveConcealment.Add(u.location);
                        }
                    }
                }
            }
        }
        // For example, 2 points and 3 new locations fail. Locations due a refund are not counted
        // against the cost.
        if (canDo && locationsAddConcealment.Count > setupArea.concealmentPoints)
        {
            tooltip = Tooltip.TOOLTIP_SETUP_CONCEAL_POINTS;
            canDo = false;
        }

        return canDo;
    }

    public override bool IsAnyEventBlocking()
    {
        if (ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) return false;
        return true;
    }

    public bool Command_ConcealUnit(string actor)
    {
        bool tested = Test(actor);
        if (tested)
        {
            // Each unit flips state, so a mixed selection conceals some units and unconceals
            // others in one command.
            foreach (Unit u in units)
            {
                if (u.IsConcealed())
                {
                    u.Unconceal();
                }
                else
                {
                    u.Conceal();
                }
                u.Refresh();
            }

            setupArea.concealmentPoints -= locationsAddConcealment.Count;
            foreach (Location l in locationsAddConcealment)
            {
                setupArea.locationsWithConcealedUnits.Add(l.id); // record the consumed concealment point spot
            }
            
            // The refund check runs after the toggles. A location keeps its point if any unit of
            // the actor there is still or newly concealed.
            foreach (Location l in locationsRemoveConcealment)
            {
                bool stillConcealedUnitsLeft = false;
                foreach (Unit u in l.GetUnits(actor))
                {
                    if (u.IsConcealed())
                    {
                        stillConcealedUnitsLeft = true;
                        break;
                    }
                }
                if (!stillConcealedUnitsLeft)
                {
                    setupArea.concealmentPoints++;
                    setupArea.locationsWithConcealedUnits.Remove(l.id); // not anymore using this location to conceal ... unconcealing units
                }
            }
            
            setupArea.Refresh();
            // Re-tests the phase so button states reflect the new point total, but only when the
            // actor is the one shown in the GUI.
            if (actor == ww2t.guiActor) phase.Test_UI(ww2t.guiActor);
        } else {
            Log();
        }
        return tested;
    }

    /// <summary>
    /// Always returns true. Only the tooltip is shown.
    /// </summary>
    public bool Command_AskCanConcealUnit(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
