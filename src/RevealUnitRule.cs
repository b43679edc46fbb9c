/*
 * Resolves one pending reveal event. The revealing player selects one of the event's revealable
 * units. Command_RevealUnit then unconceals the event's unitToUnconceal, shows a summary of the
 * selected unit and its weapons, and frees the event. The rule is bound to the single event passed
 * to its constructor, and Test recomputes unitToReveal on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class RevealUnitRule : AbstractPhaseRule {
	private WW2TRevealUnitEvent revealUnitEvent;
	private DRM drm;
	private List<Infantry> infantries;
	private Unit unitToReveal;

	public RevealUnitRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		priority = 160;
		// The cast throws if the event is not a WW2TRevealUnitEvent.
		revealUnitEvent = (WW2TRevealUnitEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", new object[] { "Reveal Unit" });
			tooltip = "Reveal one of the highlighted Units temporarily to unconceal Enemy units(s)";
		} else {
			vM.Display("DisableButton", new object[] { "Reveal Unit" });
		}

		return canDo;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);

		if (canDo && actor != revealUnitEvent.revealingActor) {
			tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			canDo = false;
		}

		// Exactly one unit must be selected, so the loop below looks at a single unit.
		if (canDo && ww2t.selection.GetUnits(actor, actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION;
			canDo = false;
		}

		unitToReveal = null;
		if (canDo) {
			foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
				if (!revealUnitEvent.revealableUnits.Contains(unit)) {
					tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_SELECTION;
					canDo = false;
					break;
				} else if (unit.Is(typeof(Dummy))) {
					tooltip = Tooltip.TOOLTIP_REVEAL_UNIT_DUMMY;
					canDo = false;
					break;

				} else {
					unitToReveal = unit;
				}
			}
		}

		return canDo;
	}

	public override bool IsAnyEventBlocking() {
		// Returns false only when the scenario's blocking event is this rule's own event. Any
		// other blocking event, or none, gives true.
		if (ww2t.scenarioPlayer.GetBlockingEvent() == revealUnitEvent) {
			return false;
		}

		return true;
	}

	public bool Command_RevealUnit(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			// The unit that gets unconcealed is the event's target, while the panel below
			// describes the selected unitToReveal.
			revealUnitEvent.unitToUnconceal.Unconceal();
			revealUnitEvent.unitToUnconceal.Refresh();

			ViewEvent viewEvent = new ViewEvent(unitToReveal.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Unit revealed temp.");
			viewEvent.AddValue("by " + ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			viewEvent.AddValue("Location #" + unitToReveal.location.id);

			viewEvent.AddLine();
			string value = string.Empty;
			// A Leader shows its id, morale and leadership DRM. An MMC shows its id, class and
			// fp-range-morale. Any other unit type leaves this line empty.
			if (unitToReveal.Is(typeof(Leader))) {
				Leader leader = (Leader)unitToReveal;
				value = value + "Leader #" + leader.id + " " + leader.morale + " " + leader.GetLeadershipDRM();
			} else if (unitToReveal.Is(typeof(MMC))) {
				MMC mmc = (MMC)unitToReveal;
				value = value + "MMC #" + mmc.id + " Class " + mmc.clazz + " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
			}
			viewEvent.AddValue(value);

			if (unitToReveal.Is(typeof(Infantry))) { 
				Infantry infantry = (Infantry)unitToReveal;
				if (infantry.supportWeapons.Count > 0) {
					foreach (SupportWeapon sw in infantry.supportWeapons) {
						viewEvent.AddLine();
						// Each carried weapon gets its own line with its type and its FP-range.
						viewEvent.AddValue("SW #" + sw.id + " " + sw.GetType() + " " + sw.GetFP() + "-" + sw.GetRange());
					}
				}
			}
			vM.Display("ShowEvent", new object[] { viewEvent });

			revealUnitEvent.Free();
		} else {
			Log();
		}

		return canDo;
	}

	public bool Command_AskCanRevealUnit(string actor, string item) {
		ShowTooltip(actor, item);
		return true;
	}

}
