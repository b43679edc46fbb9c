/*
 * Rolls for a field promotion that may create a junior leader from an existing unit. Probe queues
 * a non-blocking promotion event at the front of the queue when an original roll equals 2. On
 * Display, that event calls GenerateLeader with the unit and with whether the unit was broken when
 * the event was built. GenerateLeader can also be called directly with a close combat ratio
 * argument. It rolls one die, adds modifiers for nationality, morale, a broken state and a
 * negative ratio, and on a final roll under 7 adds a new leader at the unit's location.
 */
using UnityEngine;

public class WW2TFieldPromotionEvent : WW2TEvent {

	public int unitID;
	public bool wasBroken;
	Unit unit;

    public WW2TFieldPromotionEvent() : base() { }
	public WW2TFieldPromotionEvent(bool isBlocking_, Unit unit_, string previousActor_) : base(isBlocking_, previousActor_) {
		unitID = unit_.id;
		unit = unit_;
		// Recorded at construction, so the later roll uses the broken state the unit had when the
		// event was queued.
		if (unit.isBroken) { wasBroken = true; }
	}
	
	public override void IsInitialized() {
		base.IsInitialized();
		// Only the full constructor sets the unit reference. Otherwise the unit is looked up again
		// from unitID.
		if (unit == null) { unit = (Unit)ww2t.scenario.GetCounterByID(unitID); }
		hasBeenDisplayed = false;		
	}

	public override void Free() {
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
			
	public override void Display() {		
		// Passes 0 for the ratio, so no close combat ratio modifier is applied, because only
		// negative values add one.
		GenerateLeader(ww2t, unit, wasBroken, 0);
		hasBeenDisplayed = true;
	}

	public static Leader GenerateLeader(WW2T ww2t, Unit unit, bool wasBroken, int ccAttackRatioSmallerOne) {

		// May return the created Junior Leader
		Leader junior = null;

		DiceRoll diceRoll = ww2t.dice.Roll(1);
		int originalDR = diceRoll.sum;

		DRM drm = new DRM();
		if (unit.nationality == Scenario.NATIONALITY_AMERICAN || unit.nationality == Scenario.NATIONALITY_GERMAN || unit.nationality == Scenario.NATIONALITY_BRITISH) {
			drm.AddModifier(DRModifier.FIELD_PROMOTION_NATIONALITY_US_GE_UK());
		} else if (unit.nationality == Scenario.NATIONALITY_KMT || unit.nationality == Scenario.NATIONALITY_RUSSIAN || unit.nationality == Scenario.NATIONALITY_ITALIAN) {
			drm.AddModifier(DRModifier.FIELD_PROMOTION_NATIONALITY_KMT_RU_IT());
		}
		if (unit.GetMorale() >= 8) {
			drm.AddModifier(DRModifier.FIELD_PROMOTION_MORALE_GREATER_EQUAL_8());
		} else if (unit.GetMorale() <= 6) {
			drm.AddModifier(DRModifier.FIELD_PROMOTION_MORALE_LESS_EQUAL_6());
		}
		if (wasBroken) {
			drm.AddModifier(DRModifier.FIELD_PROMOTION_WAS_BROKEN());
		}

		// Only negative ratio values add a modifier, so callers pass 0 to skip it.
		if (ccAttackRatioSmallerOne < 0) {
			drm.AddModifier(DRModifier.FIELD_PROMOTION_CC_ATTACK_RATIO(ccAttackRatioSmallerOne));
		}

		ViewEvent viewEvent = new ViewEvent(unit.location);
		viewEvent.AddLine();
		viewEvent.AddValue("Field Promotion");
		viewEvent.AddValue("by " + unit.nationality, Color.blue);

		// The modifier total is cast to int. For example, a roll of 3 with a total modifier of -1
		// gives a final roll of 2, which yields morale 8 and combat 0.
		int finalDR = originalDR + (int)drm.result;

		viewEvent.AddLine();
		viewEvent.AddValue("Original dr + drm = Final dr " + originalDR + "+" + drm.result + " = " + finalDR, Color.magenta);
		if (finalDR < 7) {
			int morale = 0;
			int combat = 0;

			// Lower final rolls give better leaders: 6 gives 6/+1, 4–5 gives 7/0, 2–3 gives 8/0,
			// and 1 or less falls to the else branch and gives 8/-1.
			if (finalDR == 6) {
				morale = 6;
				combat = 1;
			} else if (finalDR == 4 || finalDR == 5) {
				morale = 7;
				combat = 0;
			} else if (finalDR == 2 || finalDR == 3) {
				morale = 8;
				combat = 0;
			} else {
				morale = 8;
				combat = -1;
			}

			// Builds a new SetupCondition from the unit's values instead of sharing the unit's
			// object.
			SetupCondition setupCondition = new SetupCondition(unit.setupCondition.turn, unit.setupCondition.phase, unit.setupCondition.setupAreaID);
			
			// The leader takes the unit's nationality, owner and location, and is added to the
			// scenario before its movement is reset.
			Leader leader = new Leader(unit.nationality, unit.owner, morale, combat, unit.locationID, setupCondition);
			ww2t.scenario.AddCounter(leader);
			leader.ResetMovement();
			junior = leader;
			viewEvent.AddLine();
			viewEvent.AddValue(morale + " " + combat + " Leader #" + leader.id + " created");
		} else {
			viewEvent.AddLine();
			viewEvent.AddValue("Final dr >=7 - No result");
		}

		ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });

		// Return the created Junior Leader
		return junior; 
	}

	public static void Probe(WW2T ww2t, int originalDR, Unit unit_) {
		// Only an original roll of exactly 2 triggers a promotion. The event goes first in the
		// queue and records the current actor to restore later.
		if (originalDR == 2) {
			ww2t.scenario.QueueEventFirst(new WW2TFieldPromotionEvent(WW2TEvent.NON_BLOCKING, unit_, ww2t.scenario.actor));
		}
	}
}
