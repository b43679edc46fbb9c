/*
 * Base for rules tied to one Phase: Test runs a fixed chain of checks shared by phase rules, and
 * each failed check leaves its reason in tooltip, which ShowTooltip and Log later display.
 * Subclasses call base.Test first and add their own checks on top.
 */
using System;

public abstract class AbstractPhaseRule : AbstractRule, Rule {

	protected Phase phase;

	protected WW2TEvent ww2tEvent;

	public AbstractPhaseRule(Phase phase_ ) : base() {
		this.phase = phase_;
	}

	//- Tests
	public override Boolean Test(String actor) {
		Boolean canDo = true;

		//- if Phase was closed...
		if (actor == this.ww2t.scenario.attacker && this.ww2t.scenario.attackerHasEndedPhase && this.ww2t.scenarioPlayer.GetBlockingEvent() == null) {
			canDo = false;
			this.tooltip = Tooltip.TOOLTIP_PHASE_ENDED;
		}
		else if (actor == this.ww2t.scenario.defender && this.ww2t.scenario.defenderHasEndedPhase && this.ww2t.scenarioPlayer.GetBlockingEvent() == null) {
			canDo = false;
			this.tooltip = Tooltip.TOOLTIP_PHASE_ENDED;
		}

		//- do not do anything from another Phase
		if (canDo && this.ww2t.scenarioPlayer.GetCurrentPhase() != this.phase) {
			this.tooltip = Tooltip.TOOLTIP_PHASE;
			canDo = false;
		}

		//- do nothing if not actor
		if (canDo == true && actor != this.ww2t.scenario.actor) {
			canDo = false;
			this.tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
		}

		//- on hold till the other player is ready
		if (canDo && this.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady) {
			canDo = false;
			this.tooltip = Tooltip.TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS;
		}

		//- can continue only if connection is established
		if (canDo) {
			// Only LAN and WAN games need a live link; other choices skip this check.
			if (this.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || this.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {

				if (!this.ww2t.game.net.isConnectedToOtherPlayer) {
					canDo = false;
					this.tooltip = Tooltip.TOOLTIP_CONNECTION_TO_OTHER_PLAYER_LOST;
				}
			}
		}

		//- event blocking
		if (canDo && this.IsAnyEventBlocking()) {
			this.tooltip = Tooltip.TOOLTIP_EVENT_BLOCKING;
			canDo = false;
		}

		return canDo;
	}

	public virtual Boolean IsAnyEventBlocking() {
		// A blocking event stops this rule unless it is the rule's own ww2tEvent; with ww2tEvent
		// null, any blocking event blocks.
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() != null && this.ww2t.scenarioPlayer.GetBlockingEvent() != this.ww2tEvent) {
			return true;
		}

		return false;
	}
	//- Tests

	//- Show Tooltip
	public virtual void ShowTooltip(String actor, String item) {
		// Shows the tooltip left by the latest Test, and only while this rule's Phase is current;
		// Log does the same for errors.
		if (this.ww2t.scenarioPlayer.GetCurrentPhase() == this.phase) {
			this.vM.Display("ShowToolBarTooltip", this.tooltip, item);
		}
	}
	//- Show Tooltip

	//- Log Error
	public void Log() {
		if (this.phase == this.ww2t.scenarioPlayer.GetCurrentPhase()) {
			this.vM.Log(this.tooltip, Game.LOG_TYPE_ERROR);
		}
	}
	//- Log Error
}
