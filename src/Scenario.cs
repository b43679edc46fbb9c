/*
 * Holds the whole state of one scenario as public fields that XmlSerializer writes and reads, plus
 * private lookup tables that are rebuilt from those fields at run time. After a scenario is
 * deserialized, IsInitialized must run: it loads the map and registers counters, moving stacks,
 * close combat attacks and events with ww2t in a fixed order. It also rebuilds the ID, owner,
 * control and rout tables and computes the line of sight table. During play, the add, remove and
 * reset methods keep each serialized list and its matching private table in step, and register or
 * unregister the object with ww2t. The static XML methods turn a scenario into text with "\n" line
 * ends and report an MD5 hash of those bytes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;

public class Scenario : AbstractFact {
	public static string NATIONALITY_GERMAN = "German";
	public static string NATIONALITY_RUSSIAN = "Russian";
	public static string NATIONALITY_AMERICAN = "American";
	public static string NATIONALITY_BRITISH = "British";
	public static string NATIONALITY_KMT = "Kuomintang";
	public static string NATIONALITY_ITALIAN = "Italian";

	public static string SCENARIO_ATTACKER = "scenarioAttacker";
	public static string SCENARIO_DEFENDER = "scenarioDefender";
	public static string[] SCENARIO_SIDES = { SCENARIO_ATTACKER, SCENARIO_DEFENDER };

	public static string PHASE_NAME_SETUP = "Setup";
	public static string PHASE_NAME_RALLY = "Rally";
	public static string PHASE_NAME_PREP_FIRE = "Prep Fire";
	public static string PHASE_NAME_MOVEMENT = "Movement";
	public static string PHASE_NAME_DEFENSIVE_FIRE = "Defensive Fire";
	public static string PHASE_NAME_ADVANCING_FIRE = "Advancing Fire";
	public static string PHASE_NAME_ROUT = "Rout";
	public static string PHASE_NAME_ADVANCE = "Advance";
	public static string PHASE_NAME_CLOSE_COMBAT = "Close Combat";
	/// <summary>
	/// Must stay in step with PHASE_NAMES: each name maps to its position in that array, from Setup
	/// 0 to Close Combat 8.
	/// </summary>
	public static Dictionary<string, int> PHASES_INDICES = new Dictionary<string, int> () { { PHASE_NAME_SETUP, 0 }, { PHASE_NAME_RALLY, 1 }, { PHASE_NAME_PREP_FIRE, 2 }, { PHASE_NAME_MOVEMENT, 3 }, { PHASE_NAME_DEFENSIVE_FIRE, 4 }, { PHASE_NAME_ADVANCING_FIRE, 5 }, { PHASE_NAME_ROUT, 6 }, { PHASE_NAME_ADVANCE, 7 }, { PHASE_NAME_CLOSE_COMBAT, 8 } };
	public static string[] PHASE_NAMES = new string[] { PHASE_NAME_SETUP, PHASE_NAME_RALLY, PHASE_NAME_PREP_FIRE, PHASE_NAME_MOVEMENT, PHASE_NAME_DEFENSIVE_FIRE, PHASE_NAME_ADVANCING_FIRE, PHASE_NAME_ROUT, PHASE_NAME_ADVANCE, PHASE_NAME_CLOSE_COMBAT };
	public static string PHASE_STEP_START = "start";
	public static string PHASE_STEP_DURING = "during";
	public static string PHASE_STEP_END = "end";

	public static string MULTIPLAYER_TYPE_HOTSEAT = "hotseat";
	public static string MULTIPLAYER_TYPE_LAN = "lan";
	public static string MULTIPLAYER_TYPE_WAN = "wan";

	public string name;
	public string description;
	public string descriptionVictoryConditions;
	/// <summary>
	/// Next ID that AddCounter hands out. It is serialized, so IDs keep rising across save and load
	/// instead of restarting at 0.
	/// </summary>
	public int nextCounterID;
	public int commandIndex;
	public string mapName;
	public int turn;
	public int maxTurns;
	public bool attackerWon;
	/// <summary>
	/// The next two flags record, one per side, whether that side has ended the current phase.
	/// </summary>
	public bool attackerHasEndedPhase;
	public bool defenderHasEndedPhase;
	public string scenarioAttacker;
	public string scenarioDefender;
	public string setupFirst;
	public string moveFirst;
	public string actor;
	public string attacker;
	public string defender;
	public string phaseName;
	public string phaseNumber;
	public string phaseStep;
	public int attackerFieldPromotionMMC;
	public int sanAttacker;
	public int sanDefender;
	public List<string> players;
	/// <summary>
	/// The attempt lists hold IDs of infantry counters. The KeyPair lists below hold pairs of IDs.
	/// </summary>
	public List<int> infantriesAttemptedRally;
	public List<int> infantriesAttemptedDeploy;
	public List<int> infantriesAttemptedRecombine;
	public List<KeyPair> infantryRecoveryAttempts;
	public List<KeyPair> infantrySWRepairAttempts;
	/// <summary>
	/// ID form of knownEnemyUnitsDuringRout: x is the unit and y is the enemy it knows of. Only
	/// this list is saved, and the object map is rebuilt from it.
	/// </summary>
	public List<KeyPair> knownEnemyUnitIDsDuringRout;
	public List<MovingStack> movingStacks;
	public List<FireGroup> fireGroups;
	public List<CloseCombatAttack> closeCombatAttacks;
	public AVictoryConditionBool victoryCondition;
	public List<Counter> counters;
	public List<Unit> unitsKIA;
	public List<SupportWeapon> supportWeaponsDestroyed;
	public List<LocControl> locationControl;
	public List<WW2TEvent> eventQueue;
	public List<int> buildingsMoppedUp;

	// field not to be serialized
	private Dictionary<string, string> nationalityBySide;
	/// <summary>
	/// Each private table below indexes a serialized list by ID, owner or location. They are filled
	/// in IsInitialized and kept current by the add and remove methods.
	/// </summary>
	private Dictionary<int, Unit> unitsKIAByID;
	private Dictionary<int, Counter> countersByID;
	private Dictionary<string, List<Unit>> unitsByOwner;
	private Dictionary<int, CloseCombatAttack> closeCombatAttacksByLocation;
	private Dictionary<int, LocControl> locationControlByLocationID;
	private Dictionary<string, Sniper> sniperByOwner;

	/// <summary>
	/// Symmetric LOS table. Each onboard unit maps to the enemy units it can see, with a flag for
	/// hindrance on that line.
	/// </summary>
	private Dictionary<Unit, List<LOSUnit>> losBetweenUnits;
	private Dictionary<Unit, List<Unit>> knownEnemyUnitsDuringRout;
	/// <summary>
	/// While false, UpdateLOSUnit does nothing. This lets IsInitialized register every unit before
	/// any line of sight is computed.
	/// </summary>
	private bool gatherLOSBetweenUnits = false;

	/// <summary>
	/// XmlSerializer calls this parameterless constructor before it fills the public fields. The
	/// two private tables created here (countersByID, unitsByOwner) survive deserialization and are
	/// filled in IsInitialized.
	/// </summary>
	public Scenario () : base() {
		if (counters == null) {
			counters = new List<Counter> ();
			countersByID = new Dictionary<int, Counter> ();
			unitsByOwner = new Dictionary<string, List<Unit>> ();
			unitsKIA = new List<Unit> ();
			supportWeaponsDestroyed = new List<SupportWeapon> ();
			locationControl = new List<LocControl> ();
			infantriesAttemptedRally = new List<int> ();
			infantriesAttemptedDeploy = new List<int> ();
			infantriesAttemptedRecombine = new List<int> ();
			infantryRecoveryAttempts = new List<KeyPair> ();
			infantrySWRepairAttempts = new List<KeyPair> ();
			knownEnemyUnitIDsDuringRout = new List<KeyPair> ();
			buildingsMoppedUp = new List<int> ();

			attackerFieldPromotionMMC = Counter.NONE;

			nextCounterID = 0;
			commandIndex = 0;
		}
	}
	/// <summary>
	/// The order matters. The map must exist before counters are placed. Map counters are
	/// registered first, then units and snipers, then everything else. LOS is gathered only once
	/// every unit has a key in losBetweenUnits.
	/// </summary>
	public override void IsInitialized () {
		base.IsInitialized ();
		SetMap (mapName);
		nationalityBySide = new Dictionary<string, string> ();
		nationalityBySide.Add (SCENARIO_ATTACKER, scenarioAttacker);
		nationalityBySide.Add (SCENARIO_DEFENDER, scenarioDefender);

		sniperByOwner = new Dictionary<string, Sniper> ();
		// Only these two owner keys exist. A unit whose owner is neither side throws when it is
		// added to unitsByOwner.
		unitsByOwner.Add (SCENARIO_ATTACKER, new List<Unit> ());
		unitsByOwner.Add (SCENARIO_DEFENDER, new List<Unit> ());

		losBetweenUnits = new Dictionary<Unit, List<LOSUnit>> ();
		gatherLOSBetweenUnits = false;

		if (counters.Count > 0) {
			// add map counters to count queue(and game) and to unit id table (so units can be transformed w/o confusing ids
			foreach (Counter counter in counters) {
				// Residual firepower counters are map counters, but they are held back to the
				// third pass with the ordinary counters.
				if (counter.Is (typeof(MapCounter)) && !counter.Is (typeof(FireLaneResidualFirepower))) {
					countersByID.Add (counter.id, counter);
					ww2t.Add (counter);
				}
			}
			// add units necessary for game to run into count queue and unit id table and snipers to sniperByOwner
			foreach (Counter counter in counters) {
				if (counter.Is (typeof(Unit))) {
					Unit unit = (Unit)counter;
					unitsByOwner [unit.owner].Add (unit);
					countersByID.Add (counter.id, counter);
					// Only creates an empty LOS entry. The actual lines are computed after the
					// flag below is set.
					AddLOSUnit (unit);
					ww2t.Add (counter);
				}
				// snipers work as support weapons in some senses
				else if (counter.Is (typeof(Sniper))) {
					Sniper sniper = (Sniper)counter;
					sniperByOwner.Add (sniper.owner, sniper);
					countersByID.Add (counter.id, counter);
					ww2t.Add (counter);
				}
			}
			// add remaining counters to count queue(and game) and to unit id table
			foreach (Counter counter in counters) {
				if (!counter.Is (typeof(Unit)) && !counter.Is (typeof(Sniper))) {
					// Takes exactly the counters that the first two passes skipped, so each
					// counter is added to countersByID once. A duplicate ID throws in
					// Dictionary.Add.
					if (!counter.Is (typeof(MapCounter)) || counter.Is (typeof(FireLaneResidualFirepower))) {
						countersByID.Add (counter.id, counter);
						ww2t.Add (counter);
					}
				}
			}
		}

		gatherLOSBetweenUnits = true;
		GatherLOSBetweenUnits (SCENARIO_ATTACKER);
		GatherLOSBetweenUnits (SCENARIO_DEFENDER);

		// add known enemies during rout
		knownEnemyUnitsDuringRout = new Dictionary<Unit, List<Unit>> ();
		foreach (KeyPair kP in knownEnemyUnitIDsDuringRout) {
			// Turns each saved ID pair back into unit objects through the ID lookup.
			AddKnownEnemyUnitDuringRout (GetUnitKIAOrNotByID (kP.x), GetUnitKIAOrNotByID (kP.y));
		}

		// add units kia to unit id table
		unitsKIAByID = new Dictionary<int, Unit> ();
		foreach (Unit unit in unitsKIA) {
			unitsKIAByID.Add (unit.id, unit);
		}

		// add moving stacks to count queue(and game)
		foreach (MovingStack movingStack in movingStacks) {
			ww2t.Add (movingStack);
			// Each restored stack is refreshed after it is re-registered, so that it recomputes
			// its state from the loaded data.
			movingStack.Refresh ();
		}

		// add close combat attacks to count queue(and game) and to close combat attack table
		closeCombatAttacksByLocation = new Dictionary<int, CloseCombatAttack> ();
		foreach (CloseCombatAttack cCA in closeCombatAttacks) {
			closeCombatAttacksByLocation.Add (cCA.locationID, cCA);
			ww2t.Add (cCA);
		}

		// add counter "selection" to count queue(and game)
		ww2t.selection.IsInitialized ();

		// initialize fire groups
		if (fireGroups == null) {
			ResetFireGroups ();
		}

		// set control of locations and add them to location control table, 
		// dummyunit set after map and counters initialized and when counting
		locationControlByLocationID = new Dictionary<int, LocControl> ();
		foreach (LocControl lC in locationControl) {
			locationControlByLocationID.Add (lC.loc, lC);
			// Restores the side and dummy flag on the map location itself, which the map does not
			// save.
			ww2t.map.GetLocationByID (lC.loc).SetControl (lC.side, lC.byDummyUnit);
		}

		// add events to count queue(and game)
		foreach (WW2TEvent evt in eventQueue) {
			ww2t.Add (evt);
		}
	}
	/// <summary>
	/// Each list is iterated as a copy, because the removal calls can change the live list.
	/// RemoveEvent removes from eventQueue itself. The map is removed last, and its view is
	/// destroyed last of all.
	/// </summary>
	public override void Remove () {
		foreach (Counter c in counters.ToArray()) {
			ww2t.Remove (c);
		}
		foreach (MovingStack movingStack in movingStacks.ToArray()) {
			ww2t.Remove (movingStack);
		}
		foreach (CloseCombatAttack cCA in closeCombatAttacks.ToArray()) {
			ww2t.Remove (cCA);
		}
		foreach (WW2TEvent evt in eventQueue.ToArray()) {
			RemoveEvent (evt);
		}
		if (ww2t.map != null) {
			ww2t.Remove (ww2t.map);
		}
		vM.DestroyMapView ();
	}

	/// <summary>
	/// Toggles ww2t.scenario.actor. Any value other than the attacker becomes the attacker. The
	/// current phase is then refreshed for the new actor.
	/// </summary>
	public void PassToOtherPlayer (string actor) {
		if (ww2t.scenario.actor == WW2T.ACTOR_ATTACKER) {
			ww2t.scenario.actor = WW2T.ACTOR_DEFENDER;
		} else {
			ww2t.scenario.actor = WW2T.ACTOR_ATTACKER;
		}
		ww2t.scenarioPlayer.GetCurrentPhase ().Refresh ();
	}

	public string GetNationalityBySide (string attackerOrDefender) {
		return nationalityBySide [attackerOrDefender];
	}
	public string GetOtherSide (string side) {
		// Any value that is not the attacker yields the attacker. For example, passing the
		// defender returns the attacker.
		return side == ww2t.scenario.attacker ? ww2t.scenario.defender : ww2t.scenario.attacker;
	}
	/// <summary>
	/// A missing ID throws KeyNotFoundException, which is caught and handed to Game.DefNull, so the
	/// caller gets null.
	/// </summary>
	public Counter GetCounterByID (int id) {
		Counter counter = null;
		try {
			counter = countersByID [id];
		} catch (Exception e) {
			Game.DefNull (e);
		}
		return counter;
	}
	/// <summary>
	/// Looks first among counters on the board, then among killed units. A counter that is not a
	/// Unit fails the cast, and an ID found in neither table throws. Both cases end in Game.DefNull
	/// and null.
	/// </summary>
	public Unit GetUnitKIAOrNotByID (int id) {
		Unit unit = null;
		try {
			unit = (Unit)GetCounterByID (id);
			// if it is not on board
			if (unit == null) {
				unit = unitsKIAByID [id];
			}
		} catch (Exception e) {
			Game.DefNull (e);
		}
		return unit;
	}
	public Unit GetUnitKIAByID (int id) {
		Unit unit = null;
		try {
			unit = unitsKIAByID [id];
		} catch (Exception e) {
			Game.DefNull (e);
		}
		return unit;
	}
	public List<Unit> GetUnits (string owner) {
		return unitsByOwner [owner];
	}
	public Sniper GetSniper (string owner) {
		return sniperByOwner [owner];
	}

	public void ResetFireGroups () {
		fireGroups = new List<FireGroup>();
	}
	public void AddFireGroup (FireGroup fG) {
		fireGroups.Add (fG);
	}
	/// <summary>
	/// Finds the first existing fire group that shares any leader with nFG. If none is found, nFG
	/// is marked new and the result stays true. Otherwise the result is true only when all of nFG's
	/// units and support weapons are already in that group. For example, old group units {1,2,3}
	/// and new {1,2} gives true, while new {1,4} gives false.
	/// </summary>
	public bool IsLeaderDirectingSameOrNewFireGroup (FireGroup nFG) {
		bool sameFireGroup = true;
		FireGroup oFG = null;
		foreach (FireGroup fG in fireGroups) {
			foreach (int leaderID in nFG.leaderIDs) {
				if (fG.leaderIDs.Contains (leaderID)) {
					oFG = fG;
					break;
				}
			}
			if (oFG != null) {
				break;
			}
		}
		// leader not yet directing other fire group
		if (oFG == null) {
			nFG.isNewFireGroup = true;
		} else {
			// start normal for each attacker
			foreach (int unitID in nFG.unitIDs) {
				if (!oFG.unitIDs.Contains (unitID)) {
					sameFireGroup = false;
					break;
				}
			}
			if (sameFireGroup) {
				foreach (int swID in nFG.swIDs) {
					if (!oFG.swIDs.Contains (swID)) {
						sameFireGroup = false;
						break;
					}
				}
			}
		}
		return sameFireGroup;
	}

	/// <summary>
	/// Unregisters and clears each old stack before the list is replaced, so ww2t keeps no stale
	/// stacks.
	/// </summary>
	public void ResetMovingStacks () {
		if (movingStacks != null) {
			foreach (MovingStack movingStack in movingStacks) {
				ww2t.Remove (movingStack);
				movingStack.Clear ();
			}
		}
		movingStacks = new List<MovingStack>();
	}
	/// <summary>
	/// Acts on the flags from QueryMovingStack. Only new units: close every open stack and start a
	/// fresh one. A subset of a stack: split it off. New and old units together while the old stack
	/// has spent only non-movement MF: add the new units to the old stack. Any other case returns
	/// the queried stack unchanged. With no stacks at all, the query reports new units only, so a
	/// fresh stack is created.
	/// </summary>
	public MovingStack GetMovingStack (MovingStackQuery movingStackQuery, List<Unit> movingUnits, Location originLocationMove) {
		MovingStack movingStack;
		// no moving stack, or next after a, new moving stack
		if (movingStackQuery.containsNewUnit && !movingStackQuery.containsOldUnit) {
			ww2t.scenario.EndMovesOfAllPreviousMovingStacks ();
			movingStack = ww2t.scenario.CreateNewMovingStack (movingUnits, originLocationMove);
		}
		// subset of current moving stack
		else if (movingStackQuery.isSubStack) {
			movingStack = ww2t.scenario.SplitMovingStack (movingStackQuery.movingStack, movingUnits, originLocationMove);
		} else if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit && movingStackQuery.hasSpentNonMovementMFOnly) {
			// if old stack has only spent non-movement mfs, it could still be a new stack but move along the units
			foreach (Unit unit in movingUnits) {
				if (!movingStackQuery.movingStack.GetUnits().Contains (unit)) {
					movingStackQuery.movingStack.AddUnit (unit);
				}
			}
			movingStack = movingStackQuery.movingStack;
		} else {
			movingStack = movingStackQuery.movingStack;
		}
		return movingStack;
	}
	/// <summary>
	/// Walks the stacks from newest to oldest and stops at the first ended stack. With three
	/// stacks, i runs 3, 2, 1 and reads indices 2, 1, 0. For each open stack it classifies the
	/// moving units as new, old, same stack or substack. If a stack matches neither as same nor as
	/// substack, containsNewUnit is reset to true and the walk goes on to the older stack.
	/// </summary>
	public MovingStackQuery QueryMovingStack (List<Unit> unitsMoving) {
		MovingStackQuery msQ = new MovingStackQuery ();
		// init as having a new unit to have correct result for no moving stack
		msQ.containsNewUnit = true;
		// loop stacks in reverse order
		for (int i = movingStacks.Count; i > 0; i--) {
			MovingStack movingStack = movingStacks [i - 1]; 
			//in nonmovement phases, a stack moving onto another stack will be a new stack

			msQ.hasSpentNonMovementMFOnly = movingStack.HasSpentNonMovementMFOnly ();
			msQ.movingStack = movingStack;
			// if a stack has ended ...
			if (movingStack.hasMoveEnded) {
				i = 0;
				break;
			} 
			msQ.containsNewUnit = false;
			// check if exactly the same units
			List<Unit> otherUnits = movingStack.GetUnits ();
			foreach (Unit movingUnit in unitsMoving) {
				if (!otherUnits.Contains (movingUnit)) {
						msQ.containsNewUnit = true;
				} else {
					msQ.containsOldUnit = true;
				}
			}
			if (!msQ.containsNewUnit) {
				// Check for Sub Stack
				// For every Unit owned by the movingStack
				foreach (Unit ownedUnit in otherUnits) {
					// Reset to true on each pass, and set to false as soon as a left-out unit can
					// still move. For example, stack {A,B,C} with moving {A,B} and C pinned keeps
					// it true.
					msQ.isSubStackButOnlyWithoutUnitsIncapableOfMovement = true;
					// If an active unit of the movingStack is not part of the new units moving
					if (!unitsMoving.Contains (ownedUnit)) {
						msQ.isSubStack = true;
						// If an active unit is not stopped from movement
						if (!ownedUnit.isPinned && !ownedUnit.isBroken && ownedUnit.IsInPlay ()) {
							msQ.isSubStackButOnlyWithoutUnitsIncapableOfMovement = false;
							break;
						}
					}
				}
			}
			if (!msQ.isSubStack && !msQ.containsNewUnit) {
				// check if same stack
				msQ.isSameStack = true;
			}
			if (msQ.isSubStack || msQ.isSameStack) {
				i = 0;
				break;
			}
			msQ.containsNewUnit = true;
		}
		return msQ;
	}
	/// <summary>
	/// Ends every open stack back to the most recent ended one, which marks where the earlier
	/// stacks are already closed.
	/// </summary>
	public void EndMovesOfAllPreviousMovingStacks () {
		// loop stacks in reverse order
		for (int i = movingStacks.Count; i > 0; i--) {
			MovingStack movingStack = movingStacks [i - 1];
			// end all unfinished stacks
			if (movingStack.hasMoveEnded) {
				i = 0;
				break;
			}
			movingStack.EndMove ();
		}
	}
	public MovingStack CreateNewMovingStack (List<Unit> unitsMoving, Location originLocation) {
		MovingStack movingStack = new MovingStack (originLocation);
		movingStacks.Add (movingStack);
		ww2t.Add (movingStack);
		// add unit to moving stack
		foreach (Unit movingUnit in unitsMoving) {
			movingStack.AddUnit (movingUnit);
		}
		return movingStack;
	}
	/// <summary>
	/// The new stack inherits the parent's dash, bypass and MF state, so the split units continue
	/// from what the stack has already spent. The chosen units are moved out of the parent, using a
	/// snapshot of its units while the parent is changed.
	/// </summary>
	public MovingStack SplitMovingStack (MovingStack splitMovingStack, List<Unit> unitsMoving, Location originLocation) {
		MovingStack movingStack = new MovingStack (originLocation);
		movingStack.dashLocations = splitMovingStack.dashLocations;
		movingStack.bypassDirections = splitMovingStack.bypassDirections;
		movingStack.bypassedHexSides = splitMovingStack.bypassedHexSides;
		movingStack.mfSpent = splitMovingStack.mfSpent;
		movingStack.smokePlacedMF = splitMovingStack.smokePlacedMF;
		movingStack.nonMovementMF = splitMovingStack.nonMovementMF;
		movingStacks.Add (movingStack);
		ww2t.Add (movingStack);
		// add unit to moving stack
		foreach (Unit movingUnit in splitMovingStack.GetUnits().ToArray()) {
			if (unitsMoving.Contains (movingUnit)) {
				movingStack.AddUnit (movingUnit);
				splitMovingStack.RemoveUnit (movingUnit);
			}
		}
		return movingStack;
	}
	// bypass ability of a stack is invoked instantly, so the last move of a stack 
	// ending in bypass phase is not the last that contained the stack
	public MovingStack GetLastUnfinishedBypassStack () {
		MovingStack movingStack = null;
		// loop stacks in reverse order
		for (int i = movingStacks.Count; i > 0; i--) {
			MovingStack otherMovingStack = movingStacks [i - 1];
			if (otherMovingStack.hasMoveEnded) {
				break;
			}
			if (otherMovingStack.HasBypassedDuringLastMove () && otherMovingStack.ContainsMoveableUnits ()) {
				movingStack = otherMovingStack;
				break;
			}
		}
		return movingStack;
	}
	/// <summary>
	/// Same search as the bypass version, but for a stack that dashed during its last move and can
	/// still move.
	/// </summary>
	public MovingStack GetLastUnfinishedDashStack () {
		MovingStack movingStack = null;
		// loop stacks in reverse order
		for (int i = movingStacks.Count; i > 0; i--) {
			MovingStack otherMovingStack = movingStacks [i - 1];
			if (otherMovingStack.hasMoveEnded) {
				break;
			}
			if (otherMovingStack.HasDashedDuringLastMove () && otherMovingStack.ContainsMoveableUnits()) {
				movingStack = otherMovingStack;
				break;
			}
		}
		return movingStack;
	}
	/// <summary>
	/// Newest stack first. It compares the stack's last location with l. The Hex version below
	/// matches any location in that hex. Both return null when nothing matches or the list is null.
	/// </summary>
	public MovingStack GetLastMovingStackAtLocation (Location l) {
		MovingStack movingStack = null;
		if (movingStacks != null) {
			for (int i = movingStacks.Count; i > 0; i--) {
				MovingStack ms = movingStacks [i - 1];
				if (ms.GetLastLocation () == l) {
					movingStack = ms;
					break;
				}
			}
		}
		return movingStack;
	}
	public MovingStack GetLastMovingStackAtHex (Hex h) {
		MovingStack movingStack = null;
		if (movingStacks != null) {
			for (int i = movingStacks.Count; i > 0; i--) {
				MovingStack ms = movingStacks [i - 1];
				if (ms.GetLastLocation ().hex == h) {
					movingStack = ms;
					break;
				}
			}
		}
		return movingStack;
	}
	public void RemoveCloseCombatAttack (CloseCombatAttack ccA) {
		closeCombatAttacks.Remove (ccA);
		closeCombatAttacksByLocation.Remove (ccA.location.id);
		ww2t.Remove (ccA);
	}
	public void ResetCloseCombatAttacks () {
		foreach (CloseCombatAttack ccA in closeCombatAttacks) {
			ww2t.Remove (ccA);
		}
		closeCombatAttacks = new List<CloseCombatAttack>();
		closeCombatAttacksByLocation = new Dictionary<int, CloseCombatAttack>();
	}
	/// <summary>
	/// Get or create: each location has at most one attack. A new attack is put in both the list
	/// and the table and registered with ww2t.
	/// </summary>
	public CloseCombatAttack GetCloseCombatAttack (Location l) {
		CloseCombatAttack cCA = null;
		if (closeCombatAttacksByLocation.ContainsKey (l.id)) {
			cCA = closeCombatAttacksByLocation [l.id];
		} else {
			cCA = new CloseCombatAttack (l);
			closeCombatAttacks.Add(cCA);
			closeCombatAttacksByLocation.Add (l.id, cCA);
			ww2t.Add (cCA);
		}
		return cCA;
	}
	public bool IsCloseCombatAttackLocation (Location l) {
		if (closeCombatAttacksByLocation.ContainsKey (l.id)) {
			return true;
		} else {
			return false;
		}
	}
	public void AddPlayer (string player) {
		if (players == null) {
			players = new List<string> ();
		}
		players.Add (player);
	}

	public void AddSniper (Sniper s) {
		sniperByOwner.Add (s.owner, s);
		AddCounter (s);
	}
	/// <summary>
	/// Assigns the next ID and then increments it. For example, with nextCounterID 5 the counter
	/// gets ID 5 and the next one will get 6. Units are also filed under their owner and get an
	/// empty LOS entry.
	/// </summary>
	public void AddCounter (Counter c) {
		c.id = nextCounterID;
		nextCounterID++;
		counters.Add (c);
		countersByID.Add (c.id, c);
		if (c.Is (typeof(Unit))) {
			Unit unit = (Unit)c;
			unitsByOwner [unit.owner].Add (unit);
			AddLOSUnit (unit);
		}
		ww2t.Add (c);
	}
	/// <summary>
	/// Does nothing for a counter already marked removed. For a unit, it also removes the unit's
	/// LOS and rout entries. It then re-checks control of the unit's location for the other side:
	/// the first good-order MMC found gives that side control and stops the loop, while Dummy units
	/// set control with the dummy flag.
	/// </summary>
	public void RemoveCounter (Counter c) {
		if (!c.isRemoved) {
			c.hex.RemoveCounter (c);
			counters.Remove (c);
			countersByID.Remove (c.id);
			if (c.Is (typeof(Unit))) {
				Unit unit = (Unit)c;
				unitsByOwner [unit.owner].Remove (unit);
				RemoveLOSUnit (unit, false);
				RemoveKnownEnemyUnitDuringRout (unit);
				string otherSide = ww2t.scenario.GetOtherSide (unit.owner);
				// units in good order or units with gun need to control to capture location
				if (unit.location.ContainsEnemyUnit (otherSide)) {
					foreach (Unit u in unit.location.GetUnits (otherSide)) {
						if (u.Is (typeof(MMC))) {
							MMC mmc = (MMC)u;
							if (mmc.IsInGoodOrder ()) {
								unit.location.SetControl (otherSide, false);
								break;
							}
						} else {
							if (u.Is (typeof (Dummy))) {
								unit.location.SetControl (otherSide, true);
							}
						}
					}
				}
			}
			ww2t.Remove (c);
		}
	}
	public void AddUnitToKIA (Unit u) {
		unitsKIA.Add (u);
	}
	public void SupportWeaponDestroy (SupportWeapon sw) {
		supportWeaponsDestroyed.Add (sw);
	}
	/// <summary>
	/// Called from IsInitialized on load, and it also sets mapName. It creates the map view and
	/// registers the map with ww2t.
	/// </summary>
	public void SetMap (string filename) {
		mapName = filename;
		ww2t.map = Map.LoadMap (filename, vM);
		vM.CreateMapView ();
		ww2t.Add (ww2t.map);
	}

	#region XML & FILES

	/// <summary>
	/// Produces the bytes that CreateScenario expects on the receiving side.
	/// </summary>
	public static byte[] GetByteArray (Scenario scenario_) {
		return Game.SerializeObjectGetBytes (scenario_, new XmlSerializer(typeof(Scenario)));
	}

	public static void SaveScenario(Scenario scenario_, string path, string filename, ViewManager vM,  ref string scenarioMD5) {
		vM.Log ("Saving scenario...");
		byte[] utf8ByteArray = Game.SerializeObjectGetBytes (scenario_, new XmlSerializer(typeof(Scenario)));
		String scenario = Game.SerializeObject (utf8ByteArray);
		// "\r\n" in win "\n" in mac/linux
		// always \n
		scenario = scenario.Replace (System.Environment.NewLine, "\n");
		using (StreamWriter sw = new StreamWriter(Path.Combine(path, filename), false)) {
			sw.Write (scenario);
		}
		// The hash is taken over the UTF-8 bytes of the normalized text, which is the same input
		// LoadScenario hashes after its own normalization.
		scenarioMD5 = Game.GetMD5 (Game.StringToUTF8ByteArray (scenario));
		vM.Log ("Scenario saved with Hash " + scenarioMD5);
	}
	/// <summary>
	/// On any failure the exception is logged and the method returns null, and scenarioMD5 keeps
	/// its previous value.
	/// </summary>
	public static Scenario LoadScenario (string filename, ViewManager vM, ref string scenarioMD5, string path) {
		Scenario scenario_ = null;
		try {
			vM.Log ("Loading scenario...");
			string scenario;
			using (StreamReader sr = new StreamReader(Path.Combine(path, filename))) {
				scenario = sr.ReadToEnd ();
			}
			// in case file was saved with win
			scenario = scenario.Replace(Environment.NewLine, "\n");
			// MacOSX 10.11 in Notepad.app and in Textedit
			scenario = scenario.Replace("\r\n", "\n");
			byte[] utf8ByteArray = Game.StringToUTF8ByteArray (scenario);
			scenario_ = (Scenario)Game.DeserializeObject (utf8ByteArray, new XmlSerializer(typeof(Scenario)));
			scenarioMD5 = Game.GetMD5 (utf8ByteArray);
			vM.Log ("Scenario loaded with Hash " + scenarioMD5);

		} catch (Exception e) {
			// Log error.
			Debug.Log ("e " + e);
			Game.DefNull (e);
			vM.Log ("Could not find/load scenario " + filename + " " + path);
		}
		return scenario_;
	}

	/// <summary>
	/// Hashes the received bytes as they are, with no line-end normalization, and returns null on
	/// failure.
	/// </summary>
	public static Scenario CreateScenario (byte[] utf8ByteArrayNew, ViewManager vM, ref string scenarioMD5) {
		Scenario scenario_ = null;
		try {
			vM.Log ("Loading synced scenario from Master...");
			scenario_ = (Scenario)Game.DeserializeObject (utf8ByteArrayNew, new XmlSerializer(typeof(Scenario)));
			scenarioMD5 = Game.GetMD5 (utf8ByteArrayNew);
			vM.Log ("Scenario loaded with Hash " + scenarioMD5);
		} catch (Exception e) {
			// Log error.
			Debug.Log ("e " + e);
			Game.DefNull (e);
			vM.Log ("Could not load synced scenario from Master!");
		}
		return scenario_;
	}

	#endregion

	/// <summary>
	/// Keeps the saved control list in step with the table. Before IsInitialized builds the table,
	/// it does nothing. It does not change the map location itself.
	/// </summary>
	public void SetLocationControl (int locationID, string side, bool byDummyUnit) {
		if (locationControlByLocationID != null) {
			if (locationControlByLocationID.ContainsKey (locationID)) {
				locationControlByLocationID [locationID].SetControl (side, byDummyUnit);
			} else {
				LocControl lC = new LocControl (locationID, side);
				locationControl.Add (lC);
				locationControlByLocationID.Add (locationID, lC);
			} 
		}
	}

	#region EVENTS

	public void QueueEvent (WW2TEvent e) {
		if (eventQueue == null) {
			eventQueue = new List<WW2TEvent>();
		}
		eventQueue.Add (e);
		ww2t.Add (e);
	}
	/// <summary>
	/// Inserts the event right after afterEvent. For example, if afterEvent is at index 2, e goes
	/// to index 3. If afterEvent is not in the queue, IndexOf returns -1 and e goes to index 0.
	/// </summary>
	public void QueueEventAfter (WW2TEvent e, WW2TEvent afterEvent) {
		if (eventQueue == null) {
			eventQueue = new List<WW2TEvent>();
		}
		eventQueue.Insert(eventQueue.IndexOf(afterEvent) + 1, e);
		ww2t.Add (e);
	}
	public void QueueEventFirst (WW2TEvent e) {
		if (eventQueue == null) {
			eventQueue = new List<WW2TEvent>();
		}
		eventQueue.Insert(0, e);
		ww2t.Add (e);
	}
	public void RemoveEvent (WW2TEvent e) {
		eventQueue.Remove (e);
		ww2t.Remove (e);
	}
	public List<WW2TEvent> GetEventQueue () {
		if (eventQueue == null) {
			eventQueue = new List<WW2TEvent>();
		}
		return eventQueue;
	}

	#endregion

	#region LOS Methods

	private void GatherLOSBetweenUnits (string side) {
		foreach (Unit unit in unitsByOwner[side]) {
			UpdateLOSUnit (unit);
		}
	}

	private void AddLOSUnit (Unit unit) {
		losBetweenUnits.Add (unit, new List<LOSUnit> ());
	}
	/// <summary>
	/// Removes the unit from every enemy's list it appears in, matching entries through LOSUnit
	/// equality. With fromLOSOnly, the unit keeps its key with an empty list. Otherwise the key
	/// itself is dropped.
	/// </summary>
	private void RemoveLOSUnit (Unit unit, bool fromLOSOnly) {
		LOSUnit u = new  LOSUnit (unit, false);
		foreach (LOSUnit enemyUnit in losBetweenUnits[unit].ToArray()) {
			try {
				losBetweenUnits [enemyUnit.unit].Remove (u);
			} catch (KeyNotFoundException e) {
				Game.DefNull (e);
				Debug.Log ("KNF exc enemyUnit " + enemyUnit.unit.id + " unit " + unit.id);
			}
		}
		if (fromLOSOnly) {
			losBetweenUnits [unit].Clear ();
		} else {
			losBetweenUnits.Remove (unit);
		}
	}
	/// <summary>
	/// Rebuilds both directions for one unit against every onboard enemy. For example, if A sees X
	/// with a hindrance DRM of 1 and sees Y with 0, A's list holds X flagged true and Y flagged
	/// false, and X and Y each gain an entry for A. An off-board unit is left with an empty list.
	/// </summary>
	public void UpdateLOSUnit (Unit unit) {
		if (gatherLOSBetweenUnits) {
			RemoveLOSUnit (unit, true);

			if (unit.IsOnboard ()) {
				List<LOSUnit> losUnits = new List<LOSUnit> ();
				foreach (Unit enemyUnit in unitsByOwner[GetOtherSide(unit.owner)]) {
					if (enemyUnit.IsOnboard()) {
						LineOfSight los = new LineOfSight (ww2t, unit.location, enemyUnit.location, true, false);
						if (los.hasLOS) {
							losUnits.Add (new LOSUnit (enemyUnit, los.hindranceDRM > 0f));
							losBetweenUnits [enemyUnit].Add (new LOSUnit( unit, los.hindranceDRM > 0f));
						}
					}
				}
				losBetweenUnits [unit] = losUnits;
			}
		}
	}
	public List<LOSUnit> GetListOfUnitsInLOSOf (Unit u) {
		return losBetweenUnits [u];
	}
	/// <summary>
	/// Probes with a LOSUnit flagged false and returns the flag stored on the matching entry. It
	/// gives false when either unit is unknown or has no LOS to the other.
	/// </summary>
	public bool IsLOSBetweenUnitsWithHindrance (Unit a, Unit b) {
		bool isLOSWithHindrance = false;
		if (losBetweenUnits.ContainsKey (a)) {
			LOSUnit lU = new LOSUnit (b, false);
			int index = losBetweenUnits [a].IndexOf (lU);
			if (index >= 0) {
				isLOSWithHindrance = losBetweenUnits [a] [index].isLOSWithHindrance;
			}
		}
		return isLOSWithHindrance;
	}
	public bool HasUnitLOSToUnit (Unit a, Unit b) {
		bool hasLOS = false;
		if (losBetweenUnits.ContainsKey (a)) {
			hasLOS = losBetweenUnits [a].Contains (new LOSUnit (b, false));
		}
		return hasLOS;
	}

	#endregion LOS Methods

	public Dictionary<int, LocControl> GetLocationControlList () {
		return locationControlByLocationID;
	}

	#region KNOWN ENEMIES DURING ROUT

	public void ClearKnownEnemyUnitsDuringRout () {
		knownEnemyUnitIDsDuringRout.Clear ();
		knownEnemyUnitsDuringRout.Clear ();
	}
	/// <summary>
	/// Writes both the saved ID pair and the object map, so that the relation survives a save and
	/// reload.
	/// </summary>
	public void AddKnownEnemyDuringRout (Unit u, Unit knownEnemy) {
		knownEnemyUnitIDsDuringRout.Add (new KeyPair (u.id, knownEnemy.id));
		AddKnownEnemyUnitDuringRout (u, knownEnemy);
	}
	private void AddKnownEnemyUnitDuringRout (Unit u, Unit knownEnemy) {
		if (!knownEnemyUnitsDuringRout.ContainsKey (u)) {
			knownEnemyUnitsDuringRout.Add (u, new List<Unit> ());
		}
		knownEnemyUnitsDuringRout [u].Add (knownEnemy);
	}
	public bool IsOrWasKnownEnemyDuringRout (Unit u, Unit enemy) {
		bool isOrWasKnownEnemy = false;
		if (knownEnemyUnitsDuringRout.ContainsKey (u)) {
			isOrWasKnownEnemy = knownEnemyUnitsDuringRout [u].Contains (enemy);
		}
		return isOrWasKnownEnemy;
	}
	public List<Unit> GetKnownEnemyUnitsDuringRout (Unit u) {
		if (knownEnemyUnitsDuringRout.ContainsKey (u)) {
			return knownEnemyUnitsDuringRout [u];
		}
		return new List<Unit> ();
	}
	/// <summary>
	/// Drops every pair in which the unit appears on either side. When the unit is the known enemy,
	/// it is also removed from the watching unit's list. Finally the unit's own entry goes.
	/// </summary>
	private void RemoveKnownEnemyUnitDuringRout (Unit u) {
		foreach (KeyPair kP in knownEnemyUnitIDsDuringRout.ToArray()) {
			if (kP.y == u.id) {
				knownEnemyUnitIDsDuringRout.Remove (kP);
				knownEnemyUnitsDuringRout [(Unit)GetCounterByID (kP.x)].Remove (u);
			} else {
				if (kP.x == u.id) {
					knownEnemyUnitIDsDuringRout.Remove (kP);
				}
			}
		}
		if (knownEnemyUnitsDuringRout.ContainsKey (u)) {
			knownEnemyUnitsDuringRout.Remove (u);
		}
	}

	#endregion
}
