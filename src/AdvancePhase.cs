/// <summary>
/// Advance phase, in which the attacker is the acting side and only the attacker may end it, once.
/// Initialization creates the advance rule and registers every rule with the engine. Ending clears
/// moving stacks, logs, and tells the scenario player to move to the next phase.
/// </summary>
public class AdvancePhase : AbstractPhase
{
    public AdvancePhase() : base()
    {
        // Value returned by GetPriority: 110 here, against 130 for the advancing fire phase.
        this.priority = 110;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
        rules.Add(new AdvanceRule(this));
        // Registers with the engine directly instead of through AddRule, because the rule is
        // already in the list; AddRule would add it to the list a second time.
        foreach (Rule r in rules)
        {
            ww2t.Add(r);
        }
    }

    public override void StartPhase()
    {
        // The attacker becomes the acting side, which the base TestCanEndPhase compares against.
        ww2t.scenario.actor = ww2t.scenario.attacker;
        ww2t.scenario.phaseStep = Scenario.PHASE_STEP_DURING;
        vM.Log("Advance Phase started");
    }

    public override void EndPhase()
    {
        ww2t.scenario.ResetMovingStacks();
        vM.Log("Advance Phase ended");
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

    /// <summary>
    /// Adds two checks after the base checks pass. The defender is always refused, and so is an
    /// attacker who has already ended this phase.
    /// </summary>
    public override bool TestCanEndPhase(string actor)
    {
        canEndPhase = base.TestCanEndPhase(actor);
        if (canEndPhase)
        {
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
        if (this.TestCanEndPhase(actor))
        {
            // Set before EndPhase runs, so a repeated request is refused by TestCanEndPhase with
            // the already-ended tooltip.
            ww2t.scenario.attackerHasEndedPhase = true;
            this.vM.Log("Phase ended for player " + actor);
            vM.Display("DisableButton", "End Phase");
            this.EndPhase();
        }
        else
        {
            // On refusal, the tooltip from the failed check is logged as an error.
            this.vM.Log(this.tooltipEndPhase, Game.LOG_TYPE_ERROR);
        }
    }

    public override void Refresh()
    {
        // Shows the advance menu for the GUI actor before the base refresh tests the scenario and
        // updates the End Phase button.
        this.vM.Display("EnableScenarioAdvanceMenu", ww2t.guiActor);
        base.Refresh();
    }
}
