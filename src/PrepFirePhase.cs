/*
 * Runs the attacker's prep fire phase. IsInitialized registers the prep fire, opportunity fire, DC
 * throw, mop-up and SW disassembly and reassembly rules with ww2t. Only the attacker can end the
 * phase, and only once. EndPhase then clears covered arcs, except on weapons held by pinned
 * infantry, empties the record of mopped-up buildings and moves to the next phase.
 */
using Newtonsoft.Json;

public class PrepFirePhase : AbstractPhase
{
    public PrepFirePhase() : base()
    {
        this.priority = 160;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        rules.Add(new PrepFireRule(this));
        rules.Add(new OpportunityFireRule(this));
        rules.Add(new ThrowDCRule(this));
        rules.Add(new MopUpRule(this));
        rules.Add(new DisassembleSWRule(this));
        rules.Add(new ReassembleSWRule(this));
        // Rules are registered with ww2t as well as kept in the list that Test_UI walks.
        foreach (Rule r in rules)
        {
            ww2t.Add(r);
        }
    }

    public override void StartPhase()
    {
        ww2t.scenario.actor = ww2t.scenario.attacker;
        ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
        vM.Log("Prep Fire Phase started");
    }

    public override void EndPhase()
    {
        foreach (Counter c in ww2t.scenario.counters)
        {
            if (c.Is(typeof(SupportWeapon)))
            {
                SupportWeapon sw = (SupportWeapon)c;
                // A covered arc stays only while the weapon is held by pinned infantry; unheld
                // weapons and weapons with an unpinned holder lose it.
                if (sw.HasCoveredArc())
                {
                    if (sw.isPossessed)
                    {
                        if (!sw.isPossessedByInfantry.isPinned)
                        {
                            sw.RemoveSWCoveredArc();
                        } 
                    }
                    else
                        sw.RemoveSWCoveredArc();
                }
            }
        }
        // Mopped-up buildings are recorded only for this phase, so the set is emptied before
        // moving on.
        ww2t.scenario.buildingsMoppedUp.Clear();
        vM.Display("ClearLineOfSights");
        vM.Log("Prep Fire Phase ended");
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
            // The defender cannot end prep fire, and the attacker can end it only once.
            if (actor == ww2t.scenario.defender)
            {
                tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
                canEndPhase = false;
            }
            else if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase)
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

            this.vM.Log("Phase ended for player " + actor);

            vM.Display("DisableButton", "End Phase");
            // The attacker's end alone closes the phase.
            if (ww2t.scenario.attackerHasEndedPhase)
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
        // Enables the prep fire menu for the GUI actor before the base refresh.
        this.vM.Display("EnableScenarioPrepFireMenu", ww2t.guiActor);
        base.Refresh();
    }
}
