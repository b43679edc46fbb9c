/*
 * Lets a selected infantry unit try to repair one of its own malfunctioned support weapons with a
 * single die roll. Test checks the selection and stores the unit and the weapon in fields.
 * Command_RepairSW runs Test again and then uses those fields, so they always match the current
 * selection when the roll is made. Every attempt is appended as an (infantry id, SW id) pair to
 * the scenario's infantrySWRepairAttempts list, whatever its outcome, and later calls to Test read
 * that list to limit retries.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepairSWRule : AbstractPhaseRule {
	private Infantry repairingInfantry;
	private SupportWeapon repairedSupportWeapon;
	/// <summary>
	/// Counts the earlier attempts recorded for repairingInfantry across all of its weapons. It is
	/// recounted from zero on each Test.
	/// </summary>
	private int repairAttempts;

	public RepairSWRule(Phase phase_) : base(phase_) {
		priority = 180;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", new object[] { "Repair\nSupport Weapon" });
			tooltip = "Repair SW with dr <= Repair Number";

		} else {
			vM.Display("DisableButton", new object[] { "Repair\nSupport Weapon" });
		}

		return canDo;
	}

	public override bool Test(string actor) {
		this.canDo = base.Test(actor);

		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
			canDo = false;
		}

		// there needs to be a selected infantry unit with a SW
		if (canDo) {
			List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor, actor);
			repairingInfantry = null;
			repairedSupportWeapon = null;
			repairAttempts = 0;

			// Selected counters that are not infantry, such as the weapon itself, are skipped.
			// Only one selected infantry unit is accepted, and a second one fails the test.
			foreach (PlayerCounter pc in playerCounters) {
				if (pc.IsOffboard()) {
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				} else if (pc.Is(typeof(Infantry))) {
					if (repairingInfantry != null) {
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					} else {
						repairingInfantry = (Infantry)pc;
						if (repairingInfantry.supportWeapons.Count == 0) {
							tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
							canDo = false;
							break;
						}

						// The first selected weapon held by this unit decides the result: a
						// working weapon fails the test, and a malfunctioned one becomes the
						// weapon to repair.
						foreach (SupportWeapon sw in repairingInfantry.supportWeapons) {
							if (ww2t.selection.IsPlayerCounterSelected(actor, sw)) {
								if (!sw.isMalfunctioned) {
									tooltip = Tooltip.TOOLTIP_REPAIR_SW_SELECT_MALFUNCTIONED_SW;
									canDo = false;
									break;
								} else {
									repairedSupportWeapon = sw;
									break;
								}
							}
						}

						if (!canDo) {
							break;
						}

						if (repairedSupportWeapon == null) {
							tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
							canDo = false;
							break;
						}
					}
				}
			}
		}

		if (canDo) {
			if (repairingInfantry == null || repairedSupportWeapon == null) {
				tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
				canDo = false;
			}
		}

		// a unit can only try one time
		if (canDo) {
			// Every recorded pair for this unit adds one attempt, and a pair for this exact weapon
			// fails the test at once.
			foreach (KeyPair kp in ww2t.scenario.infantrySWRepairAttempts) {
				if (kp.x == repairingInfantry.id) {
					repairAttempts++;

					if (kp.y == repairedSupportWeapon.id) {
						tooltip = Tooltip.TOOLTIP_REPAIR_SW_ALREADY_TRIED;
						canDo = false;
						break;
					}
				}
			}
		}

		// a Squad can try twice, a HS or SMC one time
		if (canDo) {
			bool fail = false;
			// For example, a Squad with one earlier attempt on another weapon has repairAttempts 1
			// and may still try, but with 2 it fails. Infantry of none of these three types has no
			// limit here.
			if (repairingInfantry.Is(typeof(Squad)) ) {
				if (repairAttempts >= 2) { 
					fail = true;
				}
			} else if (repairingInfantry.Is(typeof(HalfSquad)) || repairingInfantry.Is(typeof(SMC))) {
				if (repairAttempts >= 1) {
					fail = true;
				}
			} 

			if (fail) {
				tooltip = Tooltip.TOOLTIP_REPAIR_SW_TOO_MANY_REPAIR_ATTEMPTS;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_RepairSW(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			ViewEvent viewEvent = new ViewEvent(repairedSupportWeapon.location);
			viewEvent.AddLine();
			viewEvent.AddValue("Repair SW", Color.black);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();

			DiceRoll diceRoll = ww2t.dice.Roll(1);
			int dr = diceRoll.sum;
			viewEvent.AddValue("SW #" + repairedSupportWeapon.id + "  dr " + dr, Color.black);

			// Test if repair succeeds
			if (dr <= repairedSupportWeapon.repairNumber) {
				repairedSupportWeapon.Repair();
				viewEvent.AddValue("Succeeded");
			} else if (dr == 6) {
				repairedSupportWeapon.Destroy();
				viewEvent.AddValue("Destroyed");
			} else {
				repairingInfantry.Report(new object[] { ReportEvent.SW_REPAIR_FAILED_ID, repairedSupportWeapon.id, dr });
				viewEvent.AddValue("Failed");
			}
			ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });

			// The attempt is recorded after any outcome, so this unit cannot retry this weapon,
			// and its attempt count rises by one.
			ww2t.scenario.infantrySWRepairAttempts.Add(new KeyPair(repairingInfantry.id, repairedSupportWeapon.id));
			phase.Test_UI(ww2t.guiActor);

		} else {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}

		return canDo;
	}


	/// <summary>
	/// Shows the tooltip left by the most recent Test and always returns true.
	/// </summary>
	public bool Command_AskCanRepairSW(string actor, string item) {
		ShowTooltip(actor, item);
		return true;
	}

}
