using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the attacker resolve a fire attack from an operably placed DC against the units in the DC's
/// location.
/// </summary>
public class ResolvePlacedDCRule : AbstractPhaseRule {
	private FireAttack fireAttack;
	private FireGroup fireGroup;

	private DemolitionCharge dc;


	public ResolvePlacedDCRule(Phase phase_) : base(phase_) {
		priority = 130;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", new object[] { "Resolve Placed\nDemolition Charge" });
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		} else {
			vM.Display("DisableButton", new object[] { "Resolve Placed\nDemolition Charge" });
		}

		return canDo;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);

		// 11.4.3 A Fire Attacks is considered an Adverse Action, so only the attacker may do this
		if (actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_PLAYER;
			canDo = false;
		}

		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_SELECT;
			canDo = false;
		}

		// prepare the fire attack
		if (canDo) {
			dc = null;
			fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);

			List<SupportWeapon> SWs = ww2t.selection.GetSupportWeapons(actor, actor);
			// canDo becomes true again only if an operably placed DC is found. dc may still hold a
			// non-placed DC, but then the test has already failed.
			canDo = false;

			foreach (SupportWeapon sw in SWs) {
				if (sw.Is(typeof(DemolitionCharge))) {
					// The first operably placed DC in the selection wins, and any others are
					// ignored.
					dc = (DemolitionCharge)sw;
					if (dc.isOperablyPlaced) {
						canDo = true;
						break;
					}
				}
			}

			if (!canDo) {
				tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED;
				canDo = false;
			}
		}

		// setup the attacked units (automatically selects the target location of the placed DC)
		if (canDo) {
			fireAttack = new FireAttack(ww2t, FireAttackType.PlacedDC);
			// The callee can veto the attack through canDo and set its own tooltip.
			fireAttack.SetupAttackedUnitsInDCLocation(actor, null, dc.location, ref canDo, ref tooltip);
			
		}

		// verify if selected unit / SW is eligible to participate
		if (canDo) {
			fireGroup.AddSupportWeapon(dc, ref canDo, ref tooltip, fireAttack);
		}

		// check if there is at least one unit / SW to do the fire attack
		if (canDo) {
			if (fireGroup.sws.Count == 0) {
				tooltip = Tooltip.TOOLTIP_ADV_FIRE_DC_SELECT;
				canDo = false;
			}
		}

		// check fire group 12.5
		if (canDo) {
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}

		// determine the TEM
		if (canDo) {
			// The TEM is worked out here so that fireAttack and fireGroup are complete when
			// Command_ResolvePlacedDC queues them.
			fireAttack.DetermineTEM(fireGroup);
		}

		return canDo;
	}

	public bool Command_ResolvePlacedDC(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			// The attack is queued ahead of any events already waiting, using the objects built by
			// the Test just run.
			ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}

		return canDo;
	}

	public bool Command_AskCanResolvePlacedDC(string actor, string item) {
		ShowTooltip(actor, item);
		return true;
	}

}
