/*
 * Lets a player attempt to rally one broken selected unit without a leader. This includes the
 * attacker's once-only field promotion attempt for a unit that cannot normally self rally. Test
 * picks the last selected unit and stores it, selfRallyDRM and the field promotion flag in fields.
 * Command_SelfRally re-runs Test, rolls two dice against the unit's broken morale and shows a
 * ViewEvent with the result. It then records the attempt in the scenario, so later attempts by the
 * same unit, and a second field promotion, are refused.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable, XmlType (TypeName = "SelfRallyRule")]
public class SelfRallyRule : AbstractPhaseRule
{
    /// <summary>
    /// Holds the last unit of the selection; Command_SelfRally may replace it with the result of
    /// casualty reduction.
    /// </summary>
    [NonSerialized]
    private Unit unitToSelfRally;
    /// <summary>
    /// Set when the unit lacks canSelfRally and the attacker is allowed to field promote.
    /// </summary>
    [NonSerialized]
    private bool isFieldPromotion;

    /// <summary>
    /// The Effective drm eq. of +1 or, de facto, the Unit is not Self Rallying.
    /// </summary>
    [NonSerialized]
    private int selfRallyDRM;

    public SelfRallyRule (Phase phase_) : base (phase_)
    {
        priority = 170;
    }

    public override void IsInitialized ()
    {
        base.IsInitialized ();
    }

    public override bool Test_UI (string actor)
    {
        bool canSelfRally = Test (actor);
        if (canSelfRally) {
            vM.Display("EnableButton", "Self Rally");
            tooltip = "Self Rally selected Unit with DRM " + selfRallyDRM;
        } else {
            vM.Display ("DisableButton", "Self Rally");
        }
        return canSelfRally;
    }

    public override bool Test (string actor)
    {
        canDo = base.Test (actor);

        // Reset on every call, even when the base test fails, so the DRM always starts from +1.
        unitToSelfRally = null;
        selfRallyDRM = 1;

        // at least one broken infantry must be selected
        if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
            tooltip = Tooltip.TOOLTIP_SELF_RALLY_SELECT_ONE;
            canDo = false;
        }

        // selected Unit
        if (canDo) {
            // Every selected unit is visited without a break, so any non-broken unit leaves canDo
            // false, but only the last unit and its DRM are used afterwards. Desperation morale
            // raises the DRM from 1 to 5.
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
                // use last selected Unit
                unitToSelfRally = unit;
                selfRallyDRM = 1;

                if (unitToSelfRally.isDesperationMorale) {
                    selfRallyDRM += 4;
                }

                // must be broken
                if (! unitToSelfRally.isBroken) {
                    tooltip = Tooltip.TOOLTIP_SELF_RALLY_NOT_BROKEN;
                    canDo = false;
                } 
            }
            // no good order leader must be present, unless the Unit itself is a leader
            if (canDo && unitToSelfRally != null) {
                // Any other counter of the same owner at the unit's location that is a good-order
                // Leader blocks a unit that is not itself a Leader.
                foreach (PlayerCounter playerCounter in unitToSelfRally.hex.GetPlayerCounters(unitToSelfRally.locationID, unitToSelfRally.owner)) {
                    if (playerCounter != unitToSelfRally && playerCounter.Is (typeof(Leader))) {
                       Leader leader = playerCounter as Leader;
                       if (! unitToSelfRally.Is (typeof(Leader)) && leader.IsInGoodOrder()) {
                           tooltip = Tooltip.TOOLTIP_SELF_RALLY_LEADER_PRESENT;
                           canDo = false;
                           break;
                       }
                    }
                }
            }

            // if not canSelfRally -> Field Promotion
            isFieldPromotion = false;
            // Field promotion is refused once attackerFieldPromotionMMC holds an id, and it is
            // always refused to the defender.
            if (canDo && ! unitToSelfRally.canSelfRally) {
                // no other Infantry must have attempted Field Promotion
                if (ww2t.scenario.attackerFieldPromotionMMC != Counter.NONE) {
                    tooltip = Tooltip.TOOLTIP_SELF_RALLY_ALREADY_FIELD_PROMOTION;
                    canDo = false;
                // only attacker may Field Promote
                } else if (actor != ww2t.scenario.attacker) {
                    tooltip = Tooltip.TOOLTIP_SELF_RALLY_FIELD_PROMOTION_ATTACKER;
                    canDo = false;
                } else {
                    isFieldPromotion = true;
                }
            }

            if (canDo) {
                // A unit already listed in infantriesAttemptedRally cannot try again. Otherwise
                // Building or Wood terrain lowers the DRM by 1, for example from 5 to 4 under
                // desperation morale.
                if (ww2t.scenario.infantriesAttemptedRally.Contains (unitToSelfRally.id)) {
                    tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONCE;
                    canDo = false;
                } else if (unitToSelfRally.location.terrain.Is(typeof(Building)) || unitToSelfRally.location.terrain.Is(typeof(Wood))) {
                    // - 1 DRM
                    selfRallyDRM--;
                }
            }
        }

        return canDo;
    }

    public bool Command_SelfRally (string actor)
    {
        bool selfRally = Test (actor);
        if (selfRally) {
            ViewEvent viewEvent = new ViewEvent ();
            viewEvent.AddLocation (unitToSelfRally.location);

            // Label
            int lineIndex = viewEvent.AddLine ();
            viewEvent.AddValue (lineIndex, "Self Rally", Color.black);
            viewEvent.AddValue (lineIndex, ww2t.scenario.GetNationalityBySide (actor), Color.blue);

            // Only one unit rolls, so exactly one of these counters ends at 1.
            int crCount = 0;
            int rallyCount = 0;
            int noRallyCount = 0;

            lineIndex = viewEvent.AddLine ();
            Unit rallyingUnit = unitToSelfRally;
            // Two dice are rolled, and finalDR adds selfRallyDRM to the raw sum.
            DiceRoll diceRoll = ww2t.dice.Roll (2);
            int rollDR = diceRoll.sum;
            int finalDR = rollDR + selfRallyDRM;
            // A raw 12 always causes casualty reduction, whatever the DRM. The returned unit
            // replaces unitToSelfRally, and later steps fall back to rallyingUnit when it is null.
            if (rollDR == 12) {
                vM.Log (
                    "Infantry: " + unitToSelfRally.id + " Self Rally attempt failed with original DR of 12 which results in Casualty Reduction");
                unitToSelfRally = unitToSelfRally.CasualtyReduction (false);
                crCount++;
            } else if (finalDR <= unitToSelfRally.brokenMorale) {
                if (isFieldPromotion) {
                    // The field promotion probe receives the raw roll and runs before Rally.
                    WW2TFieldPromotionEvent.Probe (ww2t, rollDR, unitToSelfRally);
                }
                unitToSelfRally.Rally ();
                rallyCount++;
                vM.Log ("Infantry: " + unitToSelfRally.id + " succeeded in Self Rally with original DR/final DR of " + rollDR + "/" + finalDR);
            } else {
                noRallyCount++;
                vM.Log ("Infantry: " + unitToSelfRally.id + " Self Rally attempt failed with original DR/final DR of " + rollDR + "/" + finalDR);
            }

            // labels again, this time with the Values
            Unit labelUnit = unitToSelfRally != null ? unitToSelfRally : rallyingUnit;
            // The DRM sign is printed separately, so 0 shows as +0 and -1 as -1.
            viewEvent.AddValue (lineIndex, 
                labelUnit.GetType().ToString() + " #" + labelUnit.id + "  Morale " + labelUnit.brokenMorale + 
                " DR " + rollDR + (selfRallyDRM < 0 ? " -" : " +") + Mathf.Abs(selfRallyDRM) + " DRM = ", 
                Color.black);
            viewEvent.AddValue (lineIndex, finalDR.ToString (), Color.black);

            // Outcome
            lineIndex = viewEvent.AddLine ();
            viewEvent.AddValue (lineIndex, 
                "Self Rallied " + rallyCount.ToString () + " Failed " + noRallyCount.ToString () + " CR " + crCount.ToString (),
                Color.red);
            vM.Display ("ShowEvent", viewEvent);

            // remember rally attempt
            if (unitToSelfRally != null) {
                ww2t.scenario.infantriesAttemptedRally.Add (unitToSelfRally.id);

                if (isFieldPromotion && unitToSelfRally.Is (typeof(MMC))) {
                    ww2t.scenario.attackerFieldPromotionMMC = unitToSelfRally.id;
                }
            }

            // update buttons
            phase.Test_UI (ww2t.guiActor);
        } else {
            Log ();
        }
        return selfRally;
    }

    public bool Command_AskCanSelfRally (string actor, string item)
    {
        ShowTooltip (actor, item);
        return true;
    }
}
