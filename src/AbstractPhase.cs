/*
 * Base for game phases. It keeps the phase's rules registered with the engine and decides whether
 * the End Phase button is enabled, with a tooltip explaining any refusal. Refresh reruns the
 * scenario player's test and then the UI check for the GUI actor. The command handlers act only
 * while this object is the scenario player's current phase.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractPhase : AbstractFact, Phase {

	public static string TOOLTIP_PHASE_ALREADY_ENDED = "Phase ended already for that player";
	public static string TOOLTIP_CANNOT_END_PHASE = "You cannot end the phase now";

	/// <summary>
	/// Rules owned by this phase; AddRule and RemoveRule keep this list and the engine registry in
	/// step, and Remove unregisters every rule in it.
	/// </summary>
	protected List<Rule> rules = new List<Rule>();
	protected bool canEndPhase;
	protected string tooltipEndPhase = string.Empty;

	public override void Remove() {
		foreach (Rule rule in rules) {
			ww2t.Remove(rule);
		}
	}

	public void AddRule(Rule rule) {
		rules.Add(rule);
		ww2t.Add(rule);
	}

	public void RemoveRule(Rule rule) {
		rules.Remove(rule);
		ww2t.Remove(rule);
	}

	public virtual void StartPhase() {
	}

	public virtual void EndPhase() {
	}

	public virtual void EndPhaseCommand(string actor) {
	}

	public virtual void Refresh() {
		ww2t.scenarioPlayer.Test();
		Test_UI(ww2t.guiActor);
	}

	/// <summary>
	/// The button is updated only for the GUI actor and only while this phase is current, so other
	/// phases or actors cannot change it.
	/// </summary>
	public virtual void Test_UI(string actor) {
		ww2t.scenarioPlayer.CheckEventQueue();
		if (actor == ww2t.guiActor && IsCurrentPhase()) {
			vM.Display(TestCanEndPhase(actor) ? "EnableButton" : "DisableButton", "End Phase");
		}
	}

	/// <summary>
	/// Checks run in a fixed order: current phase, active actor, blocking event, then waiting for
	/// the other player. The first failure sets the tooltip. On success tooltipEndPhase keeps its
	/// previous text.
	/// </summary>
	public virtual bool TestCanEndPhase(string actor) {
		canEndPhase = true;
		if (!IsCurrentPhase()) {
			tooltipEndPhase = Tooltip.TOOLTIP_PHASE;
			canEndPhase = false;
		} else if (actor != ww2t.scenario.actor) {
			tooltipEndPhase = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			canEndPhase = false;
		} else if (ww2t.scenarioPlayer.GetBlockingEvent() != null) {
			tooltipEndPhase = Tooltip.TOOLTIP_END_PHASE_EVENT_BLOCKING;
			canEndPhase = false;
		} else if (ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady) {
			tooltipEndPhase = Tooltip.TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS;
			canEndPhase = false;
		}
		return canEndPhase;
	}

	public bool IsCurrentPhase() {
		return ww2t.scenarioPlayer.GetCurrentPhase() == this;
	}

	/// <summary>
	/// Returns false once the request has been handed to EndPhaseCommand, and true when this is not
	/// the current phase.
	/// </summary>
	public bool Command_EndPhase(string actor) {
		if (IsCurrentPhase()) {
			EndPhaseCommand(actor);
			return false;
		}
		return true;
	}

	public bool Command_AskCanEndPhase(string actor, string item) {
		if (IsCurrentPhase()) {
			TestCanEndPhase(actor);
			// Shows the tooltip set by the check just run, so it matches the actor asking.
			vM.Display("ShowToolBarTooltip", tooltipEndPhase, item);
		}
		return true;
	}
}
