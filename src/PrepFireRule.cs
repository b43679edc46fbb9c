/*
 * Builds and launches the attacker's prep fire attack from the current selection. Test creates a
 * FireAttack for the selected enemy units and locations. It then builds a FireGroup from the
 * selected support weapons followed by the selected units, validates the group and computes TEM.
 * The attack and group stay in fields that Test_UI uses for its tooltip and that Command_PrepFire
 * queues as a fire attack event. The command also sets a covered arc for machine guns in woods or
 * buildings that lack one.
 */
using System.Collections.Generic;

public class PrepFireRule : AbstractPhaseRule {
	private FireAttack fireAttack;
	private FireGroup fireGroup;
	public PrepFireRule (Phase phase_) : base(phase_) {
		priority = 160;
	}
	public override void IsInitialized(){
		base.IsInitialized ();
	}
	public override bool Test_UI(string actor) {
		bool ok = Test (actor);
		if (ok) {
			vM.Display ("EnableButton", "Prep Fire");
			// fireAttack and fireGroup were just set by the successful Test call.
			tooltip = fireAttack.GetFireAttackTooltip (fireGroup);
		} else {
			vM.Display ("DisableButton", "Prep Fire");
		}
		return ok;
	}
	public override bool Test (string actor) {
		canDo = base.Test (actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_PREP_FIRE_PLAYER;
			canDo = false;
		}
		if (canDo && ww2t.selection.GetPlayerCounters (actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
			canDo = false;
		}
		// setup fire attack
		if (canDo) {
			fireAttack = new FireAttack (ww2t, FireAttackType.PrepFire);
			// This call and the FireGroup methods below report failure through the ref canDo and
			// tooltip arguments rather than through a return value.
			fireAttack.SetupAttackedUnitsAndLocations (actor, ww2t.selection.GetUnits (actor, ww2t.scenario.defender), 
				ww2t.selection.GetLocations (actor), ref canDo, ref tooltip);
		}
		// setup fire group
		if (canDo) {
			fireGroup = new FireGroup (ww2t, ww2t.scenario.phaseName);
			// test and apply sw to fire group
			List<SupportWeapon> sws = ww2t.selection.GetSupportWeapons (actor, actor);
			foreach (SupportWeapon sw in sws) {
				if (!sw.isPossessed) {
					tooltip = Tooltip.TOOLTIP_SW_UNPOSSESSED;
					canDo = false;
					break;
				}
				if (sw.hasPrepFired) {
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					canDo = false;
					break;
				}
				if (sw.isMalfunctioned) {
					tooltip = Tooltip.TOOLTIP_SW_MALFUNCTIONED;
					canDo = false;
					break;
				}
				// check if infantry is capable of firing SW
				if (!InfantryIsCapableOfFiringSW (sw.isPossessedByInfantry, ref tooltip)) {
					canDo = false;
					break;
				}
				if (sw.Is (typeof(DemolitionCharge))) {
					tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
					canDo = false;
					break;
				}
				fireGroup.AddSupportWeapon (sw, ref canDo, ref tooltip, fireAttack);
				if (!canDo) {
					break;
				}
			}
			// test and apply units to fire group
			if (canDo) {
				List<Unit> units = ww2t.selection.GetUnits (actor, actor);
				foreach (Unit unit in units) {
					// Only infantry get the capability check; other units go straight to AddUnit.
					if (unit.Is (typeof (Infantry))) {
						Infantry infantry = (Infantry)unit;
						if (!InfantryIsCapableOfFiring (infantry, ref tooltip)) {
							canDo = false;
							break;
						}
					} 
					fireGroup.AddUnit (unit, ref canDo, ref tooltip, fireAttack);
					if (!canDo) {
						break;
					}
				}
			}
			// prepare selection cannot be empty
			if(canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0) {
				tooltip = Tooltip.TOOLTIP_SELECT_ATTACKING_UNITS;
				canDo = false;
			}
		}
		// is fire group valid
		if (canDo) {
			fireGroup.TestValidity (ref canDo, ref tooltip, fireAttack);
		}
		// determine tem
		if (canDo) {
			fireAttack.DetermineTEM(fireGroup);
		}
		return canDo;
	}
	private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip) {
		bool test = true;
		// A leader that has already prep fired passes this check; any other infantry that has prep
		// fired fails it.
		if (infantry.hasPrepFired && !infantry.Is(typeof(Leader))) {
			tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
			test = false;
		} else if (infantry.isBoundingFire) {
			tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
			test = false;
		} else if (!infantry.IsInGoodOrder ()) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			test = false;
		} else if (infantry.IsOffboard ()) {
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			test = false;
		} else if (infantry.isTemporarilyImmobilized) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			test = false;
		}
		return test;
	}

	/// <summary>
	/// Possessors skip the prep-fired and bounding-fire tests here; the weapon's own hasPrepFired
	/// is checked by the caller.
	/// </summary>
	private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip) {
		bool test = true;
		if (!infantry.IsInGoodOrder ()) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			test = false;
		} else if (infantry.IsOffboard ()) {
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			test = false;
		} else if (infantry.isTemporarilyImmobilized) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			test = false;
		}
		return test;
	}

	public bool Command_PrepFire(string actor) {
		bool ok = Test (actor);
		if (ok) {
			ww2t.scenario.QueueEventFirst (new WW2TFireAttackEvent (WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
			// Only medium or heavy machine guns in woods or buildings without a covered arc get
			// one, set from the attack's target locations; a blocking event is also queued unless
			// the resulting direction is Up or Down.
			foreach (SupportWeapon sw in fireGroup.sws) {
				if (!sw.HasCoveredArc ()) {
					if (sw.location.terrain.Is (typeof(Wood)) || sw.location.terrain.Is (typeof(Building))) {
						if (sw.Is(typeof(MediumMachineGun)) || sw.Is(typeof(HeavyMachineGun))) {
							sw.SetSWCoveredArc (fireAttack.fireAttackTarget.fireAttackTargetLocations);
							if (sw.coveredArc.direction != CADirection.Up && sw.coveredArc.direction != CADirection.Down) {
								ww2t.scenario.QueueEventFirst (new WW2TSetSWCoveredArcEvent (WW2TEvent.BLOCKING, ww2t.scenario.actor, ww2t.scenario.attacker, 
									sw, fireAttack.fireAttackTarget.fireAttackTargetLocations));
							}
						}
					}
				}
			}
			phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
		return ok;
	}
	/// <summary>
	/// Always returns true; it only shows the tooltip left by the last test.
	/// </summary>
	public bool Command_AskCanPrepFire (string actor, string item) {
		ShowTooltip (actor, item);
		return true;
	}
}
