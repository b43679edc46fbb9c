/*
 * Runs the defensive fire phase, in which the defender is the actor. IsInitialized adds the final
 * fire, DC throw and SW disassembly and reassembly rules and registers each one with ww2t. The
 * defender alone ends the phase. EndPhase then clears first-fire and final-fire flags on units and
 * support weapons, removes every covered arc and moves to the next phase.
 */
using Newtonsoft.Json;

public class DefensiveFirePhase : AbstractPhase
{
    public DefensiveFirePhase()
        : base()
    {
        this.priority = 140;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        // Rules are added to the phase's list and also registered with ww2t. Test_UI later walks
        // the same list.
        rules.Add(new FinalFireRule(this));
        rules.Add(new ThrowDCRule(this));
        rules.Add(new DisassembleSWRule(this));
        rules.Add(new ReassembleSWRule(this));
        foreach (Rule r in rules)
        {
            ww2t.Add(r);
        }
    }

    public override void StartPhase()
    {
        // The defender acts in this phase, unlike the other phases in these files.
        ww2t.scenario.actor = ww2t.scenario.defender;
        ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
        vM.Log("Defensive Fire Phase started");
    }

    public override void EndPhase()
    {
        // Walks every counter to clear fire flags. Units and support weapons are refreshed only
        // when a flag was set.
        foreach (Counter c in ww2t.scenario.counters)
        {
            if (c.Is(typeof(Unit)))
            {
                bool hasChanged = false;
                Unit u = (Unit)c;
                if (u.hasFirstFired || u.hasFinalFired)
                {
                    u.hasFirstFired = false;
                    u.hasFinalFired = false;
                    hasChanged = true;
                }
                if (hasChanged)
                    u.Refresh();
            }
            else if (c.Is(typeof(SupportWeapon))) 
            {
                SupportWeapon sw = (SupportWeapon)c;
                if (sw.hasFirstFired || sw.hasFinalFired)
                {
                    sw.hasFirstFired = false;
                    sw.hasFinalFired = false;
                    sw.Refresh();
                }
                // Covered arcs are removed from every support weapon here, whether or not someone
                // holds it or that holder is pinned.
                if (sw.HasCoveredArc())
                    sw.RemoveSWCoveredArc();
            }
        }
        // Line-of-sight overlays are cleared before the next phase starts.
        vM.Display("ClearLineOfSights");
        vM.Log("Defensive Fire Phase ended");
        ww2t.scenarioPlayer.NextPhase();
    }

    public override void Test_UI(string actor)
    {
        base.Test_UI(actor);
        if (actor == ww2t.guiActor)
        {
            foreach (Rule r in rules)
            {
                r.Test_UI(actor);
            }
        }
    }

    public override bool TestCanEndPhase(string actor)
    {
        canEndPhase = base.TestCanEndPhase(actor);
        if (canEndPhase)
        {
            // The attacker can never end this phase; only the defender can, and only once.
            if (actor == ww2t.scenario.attacker)
            {
                tooltipEndPhase = AbstractPhase.TOOLTIP_CANNOT_END_PHASE;
                canEndPhase = false;
            }
            else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase)
            {
                tooltipEndPhase = AbstractPhase.TOOLTIP_PHASE_ALREADY_ENDED;
                canEndPhase = false;
            }
        }
        return canEndPhase;
    }

    public override void EndPhaseCommand(string actor)
    {
        // A failed check logs the tooltip set by TestCanEndPhase as an error.
        if (this.TestCanEndPhase(actor))
        {
            if (actor == ww2t.scenario.attacker)
                ww2t.scenario.attackerHasEndedPhase = true;
            else
                ww2t.scenario.defenderHasEndedPhase = true;

            vM.Log("Phase ended for player " + actor);

            vM.Display("DisableButton", "End Phase");
            // The defender's end alone closes the phase, because the attacker can never pass
            // TestCanEndPhase here.
            if (ww2t.scenario.defenderHasEndedPhase)
            {
                this.EndPhase();
            }
            else
            {
                Test_UI(actor);
            }
        }
        else
        {
            this.vM.Log(this.tooltipEndPhase, Game.LOG_TYPE_ERROR);
        }
    }

    public override void Refresh()
    {
        // Enables the defensive fire menu for the GUI actor before the base refresh.
        this.vM.Display("EnableScenarioDefensiveFireMenu", ww2t.guiActor);
        base.Refresh();
    }
}
