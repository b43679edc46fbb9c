/*
 * Checks and launches a thrown demolition charge attack. Test runs a chain of checks, each only if
 * the earlier ones passed, so tooltip keeps the first failure. The phase decides which side may
 * throw, and the selection must be exactly one counter and one location. The counter must be a
 * possessed, on-board DC whose holder is in good order, unpinned, in the same or an adjacent hex,
 * not lower than the target, and has not already fired in this phase. A passing Test leaves the
 * fields filled for Command_ThrowDC, which runs Test again, copies the flags onto the DC and
 * queues the attack at the front.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThrowDCRule : AbstractPhaseRule
{
	private FireAttack fireAttack;
	private FireGroup fireGroup;
	DemolitionCharge dc;
	Location location;
	Infantry throwingInfantry;
	bool dcOwnerIsCX;
	bool dcOwnerIsElite;
	bool dcIsCaptured;
	/// <summary>
	/// phaseCase is recomputed on each Test from the current phase.
	/// </summary>
	int phaseCase;

	private float elevationDelta;
	private MovingStack movingStack;
	/// <summary>
	/// These static ints are used as constants for phaseCase.
	/// </summary>
	private static int PHASE_CASE_PREPFIRE = 0;
	private static int PHASE_CASE_ADVANCINGFIRE = 1;
	private static int PHASE_CASE_DEFENSIVEFIRE = 2;
	private static int PHASE_CASE_FIRSTFIRE = 3;

	public ThrowDCRule(Phase phase_, WW2TEvent ww2tEvent_ = null) : base (phase_) 
	{ 
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}

	public override void IsInitialized ()
	{
		base.IsInitialized ();
	}

	public override bool Test_UI(string actor) 
	{
		bool result = Test(actor);
		if (result)
		{
			vM.Display ("EnableButton", new object[] { "Throw\nDemolition Charge" });
			// fireAttack and fireGroup are the objects built by the Test that just passed.
			tooltip = fireAttack.GetFireAttackTooltip (fireGroup);
		} 
		else
		{
			vM.Display ("DisableButton", new object[] { "Throw\nDemolition Charge" });
		}
		return result;
	}

	public override bool Test(string actor) 
	{
		canDo = base.Test (actor);

		if (canDo){
			// Any phase other than advancing fire, defensive fire or infantry movement is treated
			// as prep fire, and infantry movement counts as first fire.
			phaseCase = PHASE_CASE_PREPFIRE;
			if (ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.advancingFirePhase)
			{
				phaseCase = PHASE_CASE_ADVANCINGFIRE;
			}
			else if (ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.defensiveFire)
			{
				phaseCase = PHASE_CASE_DEFENSIVEFIRE;
			}
			else if (ww2t.scenarioPlayer.GetCurrentPhase() == ww2t.scenarioPlayer.infantryMovement)
			{
				phaseCase = PHASE_CASE_FIRSTFIRE;
			}
		}

		if (canDo){

			// && binds tighter than ||, so there are two alternatives here: prep and advancing
			// fire require the attacker, while first and defensive fire require the defender.
			if ((phaseCase == PHASE_CASE_PREPFIRE || phaseCase == PHASE_CASE_ADVANCINGFIRE) && actor != ww2t.scenario.attacker
				|| (phaseCase == PHASE_CASE_FIRSTFIRE || phaseCase == PHASE_CASE_DEFENSIVEFIRE) && actor != ww2t.scenario.defender)
			{
				tooltip = Tooltip.TOOLTIP_THROW_DC_PHASE;
				canDo = false;
			}
		}

		if (canDo)
		{
			if (ww2t.selection.GetPlayerCounters (actor, actor).Count != 1 ||
				ww2t.selection.GetLocations (actor).Count != 1)
			{
				tooltip = Tooltip.TOOLTIP_THROW_DC_SELECT_HEX_AND_LOCATION;
				canDo = false;
			}
		}

		if (canDo){
			location = ww2t.selection.GetLocations (actor) [0];
		}

		// movingStack is reset on every Test. It stays null outside first fire and is passed that
		// way to SetupAttackedUnitsInDCLocation.
		movingStack = null;
		if (canDo && phaseCase == PHASE_CASE_FIRSTFIRE)
		{
			// In first fire the target is the last stack moving at the location. It must exist,
			// still be moving, have units left and be on board.
			movingStack = ww2t.scenario.GetLastMovingStackAtLocation (location);

			if (movingStack == null || movingStack.hasMoveEnded)
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_SELECT_LOC_2;
				canDo = false;
			}
			else if (movingStack.GetUnits().Count == 0)
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT;
				canDo = false;
			}

			if (canDo && movingStack.IsOffboard())
			{
				tooltip = Tooltip.TOOLTIP_FIRST_FIRE_OFFBOARD;
				canDo = false;
			}
		}

		if (canDo){
			dc = null;
			// canDo is cleared here and only the DemolitionCharge branch sets it back, so any
			// other selected counter fails.
			canDo = false;
			fireGroup = new FireGroup (ww2t, ww2t.scenario.phaseName);

			PlayerCounter pc = ww2t.selection.GetPlayerCounters (actor, actor) [0];

			if (pc.Is (typeof(DemolitionCharge))) {
				dc = (DemolitionCharge)pc;
				canDo = true;
				if (!dc.isPossessed)
				{
					tooltip = Tooltip.TOOLTIP_PLACE_DC_UNPOSSESSED;
					canDo = false;
				}
				else if (dc.IsOffboard())
				{
					tooltip = Tooltip.TOOLTIP_THROW_DC_OFFBOARD;
					canDo = false;
				}
			}
		}

		if (canDo)
		{
			throwingInfantry = dc.isPossessedByInfantry;
			
			if (!throwingInfantry.IsInGoodOrder()) 
			{
				tooltip = Tooltip.TOOLTIP_ATTACKING_UNIT_NOT_IN_GOOD_ORDER;
				canDo = false;
			} 
			else if (throwingInfantry.isPinned) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
				canDo = false;
			}
			else
			{
				// Only distance 0 (same hex) or 1 (adjacent) passes.
				float hexDistance = throwingInfantry.location.hex.DistanceFrom (location.hex);
				if (hexDistance > 1) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_ADJACENT;
					canDo = false;
				}
				else
				{
					// A positive delta means the thrower is higher. Example: a thrower on level 0
					// and a target on level 1 give -1, which is refused.
					elevationDelta = throwingInfantry.location.level - location.level;
					if (elevationDelta <= -1)
					{
						tooltip = Tooltip.TOOLTIP_THROW_DC_LEVEL;
						canDo = false;
					}
					else if (hexDistance == 0 && throwingInfantry.location.terrain.Is(typeof(Building)))
					{
						// Inside a building hex a throw must come from one level up with a
						// stairwell down, or from any higher level when the hex has an open ground
						// hexside. Example: level 2 onto level 0 needs the open ground hexside.
						if (elevationDelta == 1 && throwingInfantry.location.HasStairwellDown())
						{
							//Allow from a stairwell
						}
						else if (elevationDelta >= 1 && throwingInfantry.location.hex.HasOpenGroundHexSide())
						{
							//Allow if on the top floor
						}
						else
						{
							tooltip = Tooltip.TOOLTIP_THROW_DC_BUILDING;
							canDo = false;
						}
					}
				}
			}
		}

		if (canDo)
		{
			// These flags are computed on every Test but reach the DC only in Command_ThrowDC.
			dcOwnerIsCX = false;
			if (throwingInfantry.isExhausted) 
			{
				dcOwnerIsCX = true;
			}
			
			dcOwnerIsElite = false;
			if (throwingInfantry.Is (typeof(MMC))) {
				MMC mmc = (MMC)throwingInfantry;
				if (mmc.clazz == MMC.CLAZZ_ELITE) {
					dcOwnerIsElite = true;
				}
			}
			
			dcIsCaptured = false;
			if (throwingInfantry.nationality != dc.nationality)
			{
				dcIsCaptured = true;
			}
		}

		if (canDo) {
			// Each phase has its own already-fired check. Prep fire also rejects a thrower marked
			// as bounding fire.
			if (phaseCase == PHASE_CASE_PREPFIRE)
			{
				if (throwingInfantry.hasPrepFired)
				{
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					canDo = false;
				}
				else if (throwingInfantry.isBoundingFire)
				{
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING;
					canDo = false;
				}
			}
			else if (phaseCase == PHASE_CASE_ADVANCINGFIRE)
			{
				if (throwingInfantry.hasPrepFired)
				{
					tooltip = Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED;
					canDo = false;
				}
			}
			else if (phaseCase == PHASE_CASE_DEFENSIVEFIRE)
			{
				if (throwingInfantry.hasFinalFired)
				{
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
					canDo = false;
				}
			}
			else if (phaseCase == PHASE_CASE_FIRSTFIRE)
			{
				if (throwingInfantry.hasFirstFired)
				{
					tooltip = Tooltip.TOOLTIP_DEFENDER_UNIT_HAS_FIRST_FIRED;
					canDo = false;
				}
			}
		}
		
		if (canDo)
		{
			// A fresh attack is built each time. This step and each following step take canDo and
			// tooltip by ref and may clear them.
			fireAttack = new FireAttack (ww2t, FireAttackType.ThrownDC);

			fireAttack.SetupAttackedUnitsInDCLocation (actor, movingStack, location, ref canDo, ref tooltip);
		}
		
		if (canDo)
		{
			fireGroup.AddSupportWeapon (dc, ref canDo, ref tooltip, fireAttack);
		}
		
		if (canDo)
		{
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}
		
		if (canDo)
		{
			// TEM is determined only after the fire group passes TestValidity.
			fireAttack.DetermineTEM (fireGroup);
		}

		return canDo;
	}

	public bool Command_ThrowDC (string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			// The thrower is caught in its own attack unless it stands more than one level above
			// the target. A delta of exactly 1 still includes it, while a delta of 2 does not.
			fireAttack.isThrowingDCAttackerAttackedAsWell = true;
			if (elevationDelta > 1)
			{
				fireAttack.isThrowingDCAttackerAttackedAsWell = false;
			}

			dc.dcWasCaptured = dcIsCaptured;
			dc.ownerWasCX = dcOwnerIsCX;
			dc.ownerWasElite = dcOwnerIsElite;
			// QueueEventFirst places the non-blocking attack event ahead of the queued events.
			ww2t.scenario.QueueEventFirst(new WW2TFireAttackEvent(WW2TEvent.NON_BLOCKING, actor, fireAttack, fireGroup, ww2t.scenario.phaseName));
			phase.Test_UI (ww2t.guiActor);
		}
		else
		{
			Log ();
		}
		
		// This also reports true when the current phase is no longer this rule's phase, even if
		// Test failed.
		return result || phase != ww2t.scenarioPlayer.GetCurrentPhase();
	}

    public bool Command_AskCanThrowDC(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
