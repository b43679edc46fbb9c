/*
 * Decides whether the active player may abandon support weapons held by the Infantry named in an
 * abandon event, and carries it out. Test rebuilds the sws list on every call, and
 * Command_AbandonSW reruns Test before it drops the weapons in that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbandonSWRule : AbstractPhaseRule {

	private WW2TAbandonSWEvent abandonSWEvent;
	private List<SupportWeapon> sws;

	public AbandonSWRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		this.priority = 160;
		this.abandonSWEvent = (WW2TAbandonSWEvent)ww2tEvent_;
	}

	//- UI States Management
	public override Boolean Test_UI(String actor) {
		Boolean canDo = Test(actor);

		if (canDo) {
			this.vM.Display("EnableButton", "Abandon\nSupport Weapon");
			this.tooltip = "Abandon SW";
		}
		else {
			this.vM.Display("DisableButton", "Abandon\nSupport Weapon");
		}

		return canDo;
	}

	public override Boolean Test(String actor) {
		this.canDo = base.Test(actor);

		Single sum = 0;

		if (this.canDo) {
			this.sws = new List<SupportWeapon>();
			foreach (SupportWeapon sw in this.ww2t.selection.GetSupportWeapons(actor, actor)	) {
				// Every selected SW must be held, and held by the event's Infantry; one stray SW
				// refuses the whole selection.
				if (!sw.isPossessed || sw.isPossessedByInfantry != this.abandonSWEvent.infantry) {
					this.tooltip = Tooltip.TOOLTIP_ABANDON_SW_SELECT;
					this.canDo = false;
					break;
				}

				this.sws.Add(sw);
				sum += sw.GetPP();
			}

			if (this.sws.Count == 0) {
				this.tooltip = Tooltip.TOOLTIP_ABANDON_SW_SELECT;
				this.canDo = false;
			}
		}

		// The dropped weapons' PP must reach the Infantry's MF malus: a malus of 2 with SWs of PP
		// 1 and 1.5 (sum 2.5) passes, while a single PP 1 SW is refused.
		if (this.canDo && this.abandonSWEvent.infantry.GetPPMFMalus() > sum) {
			this.tooltip = Tooltip.TOOLTIP_ABANDON_SW_PP;
			this.canDo = false;
		}

		return this.canDo;
	}

	public override Boolean IsAnyEventBlocking() {
		// Returns false only when the pending blocking event is this rule's own event, so with no
		// blocking event at all the rule stays blocked.
		if (this.ww2t.scenarioPlayer.GetBlockingEvent() == this.abandonSWEvent) {
			return false;
		}

		return true;
	}

	public Boolean Command_AbandonSW(String actor) {
		Boolean canDo = this.Test(actor);

		if (canDo == true) {
			ViewEvent viewEvent = new ViewEvent(this.sws[0].location);
			viewEvent.AddLine();
			viewEvent.AddValue("SW(s) abandoned in Loc#" + this.sws[0].location.id);
			viewEvent.AddValue(this.ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			foreach (SupportWeapon sw in this.sws) {
				sw.DropFromInfantry();

				viewEvent.AddValue("# " + sw.id + " ");
			}

			this.ww2t.game.vM.Display("ShowEvent", viewEvent);

			this.abandonSWEvent.Free();
		}
		else {
			this.Log();
		}

		return canDo;
	}

	public Boolean Command_AskCanAbandonSW(String actor, String item) {
		this.ShowTooltip(actor, item);
		return true;
	}
}
