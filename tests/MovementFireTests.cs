/*
 * Tests movement, fire and other rules on the demo scenario, mostly through text commands. Play
 * creates and loads the hotseat match m1, and To moves it to a named phase by answering each
 * blocking event with the command that clears it. As sends commands as the acting side and returns
 * only the log text they add, so each assertion sees just that output. Seed searches for a random
 * seed that makes the game's dice give the wanted rolls and passes it to the game. Put and GiveDC
 * change the board directly, and the last tests build rule objects without commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MovementFireTests {

	/// <summary>
	/// Play assigns this field; every helper below reads it. It is static and shared across the
	/// class's tests, which xUnit does not run in parallel by default.
	/// </summary>
	static Game game;

	/// <summary>
	/// With a null phase, the match stays where loading left it, in Setup.
	/// </summary>
	static Game Play(string phase) {
		game = StartTests.Start();
		foreach (string line in new[] { "click Play Match", "click Hotseat", "click Create", "type Create_Match_Offline_Name m1", "click Select Scenario", "click demo_scenario", "click Select Scenario", "click Create Match", "click m1", "click Load" }) {
			Program.Do(line);
		}
		if (phase != null) {
			To(phase);
		}
		return game;
	}

	/// <summary>
	/// Runs at most 40 steps. It keeps going while the phase differs or an event still blocks, so
	/// it stops only in the wanted phase with nothing pending. If the wanted phase was already
	/// passed this turn, it goes on into the next turn. The final Assert fails if 40 steps are not
	/// enough.
	/// </summary>
	static void To(string phase) {
		for (int i = 0; i < 40 && (game.ww2t.scenario.phaseName != phase || game.ww2t.scenarioPlayer.GetBlockingEvent() != null); i++) {
			WW2TEvent e = game.ww2t.scenarioPlayer.GetBlockingEvent();
			if (e is WW2TInspectScenarioOBEvent) {
				As("EndInspection True True True");
			} else if (e is WW2TSetupUnitsEvent) {
				As("CommitSetup True True True");
			} else if (e is WW2TSetupSniperEvent) {
				// Each sniper goes on the first hex marked isTarget that the map returns.
				As("SelectCounter True True True " + game.ww2t.scenario.GetSniper(game.ww2t.scenario.actor).id);
				Hex hex = game.ww2t.map.GetHexagons().First(h => h.isTarget);
				As("SelectHex True True True " + hex.x + " " + hex.y);
				As("PlaceSniper True True True");
				As("CommitSniperPlacement True True True");
			} else {
				// Any other event, or no event at all, is answered by ending the phase.
				As("EndPhase True True True");
			}
		}
		Assert.Equal(phase, game.ww2t.scenario.phaseName);
	}

	/// <summary>
	/// Before each line, switches the view to the acting side if needed, so a line may run for
	/// either side. The returned text starts at the log length taken before the first line.
	/// Substring throws if the log became shorter meanwhile.
	/// </summary>
	static string As(params string[] lines) {
		int n = Program.Log().Length;
		foreach (string line in lines) {
			if (game.ww2t.guiActor != game.ww2t.scenario.actor) {
				Program.Do("SwitchPlayer False False True");
			}
			Program.Do(line);
		}
		return Program.Log().Substring(n);
	}

	/// <summary>
	/// The cast throws InvalidCastException if the counter with that id is not a T.
	/// </summary>
	static T Counter<T>(int id) where T : Counter {
		return (T)game.ww2t.GetCounterByID(id);
	}

	/// <summary>
	/// Tries seeds 1 to 5000. For each one it sets UnityEngine.Random.seed and rolls game.ww2t.dice
	/// through the predicate. The predicate's rolls come in order, so "d.Roll(2).sum == 7
	/// &amp;&amp; d.Roll(2).sum &gt; 3" checks the first roll and then the second. First throws if
	/// no seed fits. The dice assertions that follow rely on SetRandomSeed giving the game the same
	/// sequence.
	/// </summary>
	static void Seed(Func<Dice, bool> wanted) {
		int seed = Enumerable.Range(1, 5000).First(s => { UnityEngine.Random.seed = s; return wanted(game.ww2t.dice); });
		As("SetRandomSeed True True True " + seed);
	}

	/// <summary>
	/// Moves the infantry and each support weapon it carries at once. No MF is spent and no rules
	/// are checked.
	/// </summary>
	static void Put(int id, int locationID) {
		Infantry infantry = Counter<Infantry>(id);
		infantry.SetLocation(game.ww2t.map.GetLocationByID(locationID));
		foreach (SupportWeapon sw in infantry.supportWeapons) {
			sw.SetLocation(infantry.location);
		}
	}

	/// <summary>
	/// The charge takes the infantry's nationality, owner and location, and is possessed by it. It
	/// is added to the scenario so that commands can find it by id.
	/// </summary>
	static DemolitionCharge GiveDC(int id) {
		Infantry infantry = Counter<Infantry>(id);
		DemolitionCharge dc = new DemolitionCharge(infantry.nationality, infantry.owner, game.ww2t.nationalCapabilitiesChart.GetSWCapability(infantry.nationality, "DemolitionCharge", "DC"), infantry.location.id);
		dc.isPossessed = true;
		dc.isPossessedBy = id;
		game.ww2t.scenario.AddCounter(dc);
		return dc;
	}

	static WW2TEvent Blocking() {
		return game.ww2t.scenarioPlayer.GetBlockingEvent();
	}

	[Fact]
	public void PrepFireAppliesTheFireTableResultToTheTargetAndOpportunityFireMarksTheFirers() {
		Play(Scenario.PHASE_NAME_PREP_FIRE);
		// The rolls are exactly 1 and 3, sum 4. The DRM +2 of location 57 gives the Final DR 6
		// checked below.
		Seed(d => d.Roll(2).result.SequenceEqual(new[] { 1, 3 }));
		string log = As("SelectPlayerCountersNew True True True 11", "SelectLocation True True True 57", "PrepFire True True True");
		Assert.Contains("PrepFire German LOS", log);
		Assert.Contains("Loc #57 DRM +2  = Final DR 6", log);
		Assert.Contains("MC/1 8 FP Units #2 #4", log);
		List<Unit> targets = new List<Unit> { Counter<Unit>(2), Counter<Unit>(4) };
		// The counts are taken from the targets' state after the fire, so the test holds whatever
		// the morale checks gave.
		Assert.Contains("Broken " + targets.Count(u => u.isBroken) + " Pinned " + targets.Count(u => u.isPinned), log);
		// Counter 13 is also marked, although the command named only 11.
		Assert.True(Counter<Unit>(11).hasPrepFired && Counter<Unit>(13).hasPrepFired);

		// The two OpportunityFire commands mark 14 and then 19. The log must end with the bounding
		// tooltip.
		log = As("SelectPlayerCountersNew True True True 14", "OpportunityFire True True True", "OpportunityFire True True True");
		Assert.Contains("Unit #14 marked for Opportunity Fire", log);
		Assert.Contains("Unit #19 marked for Opportunity Fire", log);
		Assert.EndsWith(Tooltip.TOOLTIP_ATTACKER_UNIT_IS_BOUNDING + "\n", log);
		Assert.True(Counter<Unit>(14).isBoundingFire);
	}

	[Fact]
	public void MoveSpendsTheTerrainMFOfEachEnteredLocationAndRefusesAMoveBeyondWhatIsLeft() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		string log = As("SelectPlayerCountersNew True True True 11", "SelectLocation True True True 49", "Move True True True");
		Assert.Contains("From/to Hex (Loc#) 2,2 (#48) to 3,2 (#49)", log);
		Assert.Contains("1.5 MF spent", log);
		// After the move, an MF expenditure event blocks and the defender acts. The Pass that
		// follows hands the move back.
		Assert.IsType<WW2TMFExpenditureInMovementPhaseEvent>(Blocking());
		Assert.Equal(game.ww2t.scenario.defender, game.ww2t.scenario.actor);
		log = As("Pass True True True", "SelectLocation True True True 52", "Move True True True", "Pass True True True");
		Assert.Contains("1 MF spent", log);
		Assert.Equal(52, Counter<PlayerCounter>(12).location.id);
		// Leader 13 moved along with the stack: 1.5 MF into 49 plus 1 MF into 52 gives 2.5.
		Assert.Equal(2.5f, Counter<Unit>(13).mfSpent);
		log = As("SelectPlayerCountersNew True True True 16", "SelectLocation True True True 49", "Move True True True", "Pass True True True", "SelectLocation True True True 53", "Move True True True");
		// Counter 16 has 1 MF left after entering 49 and passing, so the move to 53 is refused. It
		// stays at 49 and no event is left pending.
		Assert.EndsWith(Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: 1\n", log);
		Assert.Equal(49, Counter<Unit>(16).location.id);
		Assert.Null(Blocking());
	}

	[Fact]
	public void MinimumMoveEndsThePinnedMoveWhileAssaultMoveAndDoubleTimeMarkTheMovers() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		string log = As("SelectPlayerCountersNew True True True 14", "SelectLocation True True True 8", "MinimumMove True True True", "Pass True True True");
		Assert.Contains("Minimum Move German", log);
		Assert.True(Counter<Unit>(14).hasMoveEnded && Counter<Unit>(14).isPinned);
		// Counter 15 ends at 8 with counter 14.
		Assert.Equal(8, Counter<PlayerCounter>(15).location.id);
		log = As("SelectPlayerCountersNew True True True 16", "AssaultMove True True True", "SelectLocation True True True 21", "Move True True True", "Pass True True True");
		Assert.Contains("Declare Assault Move German", log);
		Assert.True(Counter<Unit>(18).isAssaulting);
		Assert.Equal(21, Counter<Unit>(18).location.id);
		log = As("SelectPlayerCountersNew True True True 11", "DoubleTime True True True");
		// After the +2 in the log, counter 11's MF is 6, so it was 4 before.
		Assert.Contains("Double Time granted to Unit 11, MF +2", log);
		Assert.True(Counter<Unit>(11).isExhausted);
		Assert.Equal(6f, Counter<Unit>(11).mf);
	}

	[Fact]
	public void BypassAndDashContinueOnlyIntoTheLocationsTheyLeadTo() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		// The units are placed directly so that the bypass and dash start from 31 and 21.
		Put(20, 31);
		Put(16, 21);
		// Counter 20 bypasses along side 5 of hex 6,1 and ends in location 37. Afterwards it may
		// enter 36 but not 43.
		string log = As("SelectPlayerCountersNew True True True 20", "SelectHex True True True 6 1", "SelectHexSide True True True 6 1 5", "Bypass True True True", "Pass True True True");
		Assert.Contains("Bypass Move German", log);
		Assert.Equal(37, Counter<Unit>(20).location.id);
		log = As("SelectLocation True True True 43", "Move True True True");
		Assert.EndsWith(Tooltip.TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES + "\n", log);
		log = As("SelectLocation True True True 36", "Move True True True", "Pass True True True");
		Assert.Equal(36, Counter<Unit>(20).location.id);
		// The dash names 53 and, through SelectLocationAdd, 33. The unit stops at 53 first, and
		// only 33 may be entered next; 28 is refused.
		log = As("SelectPlayerCountersNew True True True 16", "SelectLocation True True True 53", "SelectLocationAdd True True True 33", "Dash True True True", "Pass True True True");
		Assert.Contains("Street Dash German", log);
		Assert.Equal(53, Counter<Unit>(16).location.id);
		log = As("SelectLocation True True True 28", "Move True True True");
		Assert.EndsWith(Tooltip.TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC + "\n", log);
		As("SelectLocation True True True 33", "Move True True True");
		// SW 17 moves with counter 16, its possessor.
		Assert.Equal(33, Counter<PlayerCounter>(17).location.id);
	}

	[Fact]
	public void DropSWPlaceSmokePlaceDCAndSearchAreMovementPhaseActions() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		// Selecting the SW without its possessing unit is refused. Adding counter 16 lets the drop
		// succeed.
		string log = As("SelectCounter True True True 17", "DropSW True True True");
		Assert.EndsWith(Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT + "\n", log);
		log = As("SelectCounter True True True 16", "DropSW True True True");
		Assert.Contains("SW #17 is no longer in possession of Infantry #16", log);
		Assert.False(Counter<SupportWeapon>(17).isPossessed);
		// The first single-die roll is a 1, which is logged as a success for the smoke.
		Seed(d => d.Roll(1).sum == 1);
		log = As("DeselectAll True True True", "SelectCounter True True True 11", "SelectLocation True True True 49", "PlaceSmoke True True True", "Pass True True True");
		Assert.Contains("Original dr 1 Succeeded", log);
		Assert.NotNull(game.ww2t.map.GetLocationByID(49).GetSmokeGrenade());
		Put(20, 31);
		DemolitionCharge dc = GiveDC(20);
		log = As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 57", "PlaceDC True True True", "Pass True True True");
		Assert.Contains("Place DC (MF spent) German", log);
		Assert.True(dc.isIntendedToPlace);
		Put(14, 33);
		Counter<Unit>(9).Conceal();
		// Counter 14 is moved next to counter 9, which is concealed, before it searches.
		// PerformSearch without a selected hex only logs the tooltip. Hex 5,2 reveals counter 9
		// and leaves the searcher temporarily immobilized.
		log = As("SelectPlayerCountersNew True True True 14", "Search True True True");
		Assert.Contains("Search for concealed Units (1 MF) German", log);
		Assert.IsType<WW2TSearchEvent>(Blocking());
		Assert.Contains(Tooltip.TOOLTIP_PERFORM_SEARCH_HEXES, As("PerformSearch True True True"));
		log = As("SelectHex True True True 5 2", "PerformSearch True True True", "Pass True True True");
		Assert.Contains("Search revealed Unit #9", log);
		Assert.False(Counter<Unit>(9).IsConcealed());
		Assert.True(Counter<Unit>(14).isTemporarilyImmobilized);
	}

	[Fact]
	public void TheDefenderFirstFiresAtTheMovingStackWithAFireLaneAndLeavesResidualFirepower() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 19", "Move True True True");
		// The first 2d6 roll is 7 and the second is above 3. Both dice rolls come from the game's
		// dice.
		Seed(d => d.Roll(2).sum == 7 && d.Roll(2).sum > 3);
		// Three defending counters fire at location 19, first with a fire lane. SW 3 then holds a
		// fire lane, and location 19 keeps both kinds of residual firepower.
		string log = As("SelectCounter True True True 2", "SelectCounter True True True 3", "SelectCounter True True True 4", "SelectLocation True True True 19", "FirstFireWithFireLane True True True", "FirstFire True True True");
		Assert.Contains("FirstFire Russian LOS", log);
		Assert.Contains("Units #20", log);
		Assert.True(Counter<SupportWeapon>(3).hasFireLane);
		Assert.True(game.ww2t.map.GetLocationByID(19).HasFireLaneResidualFirepower());
		Assert.True(game.ww2t.map.GetLocationByID(19).HasResidualFirepower());
		Assert.True(Counter<Unit>(2).hasFirstFired);
	}

	[Fact]
	public void FinalProtectiveFireMakesTheFirersCheckMoraleWithTheirLeadersDRM() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		Put(20, 30);
		As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 31", "Move True True True");
		// Counter 2 is marked as having final fired, so its next fire here is final protective
		// fire. It must stay in good order and unpinned after rolling 7.
		Counter<Unit>(2).hasFinalFired = true;
		Seed(d => d.Roll(2).sum == 7);
		string log = As("SelectCounter True True True 2", "SelectCounter True True True 4", "SelectLocation True True True 31", "FirstFire True True True");
		Assert.Contains("Some units using Final Protect. Fire", log);
		Assert.True(Counter<Unit>(2).IsInGoodOrder() && !Counter<Unit>(2).isPinned);
	}

	[Fact]
	public void AnEffectiveSniperAttackLetsTheTargetsCheckTheSniper() {
		Play(Scenario.PHASE_NAME_PREP_FIRE);
		// The first 2d6 roll equals the defender's SAN and the next single die is at most 2. That
		// is logged as an effective sniper attack.
		Seed(d => d.Roll(2).sum == game.ww2t.scenario.sanDefender && d.Roll(1).sum <= 2);
		string log = As("DeselectAll True True True", "SelectCounter True True True 12", "SelectLocation True True True 57", "PrepFire True True True");
		Assert.Contains("Effective Sniper Attack by Russian", log);
		Assert.IsType<WW2TSniperEvent>(Blocking());
		Hex sniperHex = game.ww2t.scenario.GetSniper(game.ww2t.scenario.defender).hex;
		// The direction from the sniper's hex to hex 1,1 becomes a die face 1 to 6 by adding one,
		// and the distance becomes the second die. The sniper attack thus lands on hex 1,1. If the
		// distance is over 6, no seed fits and Seed throws.
		int direction = (int)Map.GetDirectionFromHexToHex(sniperHex.x, sniperHex.y, 1, 1) + 1;
		int distance = (int)sniperHex.DistanceFrom(game.ww2t.map.GetHex(1, 1));
		Seed(d => d.Roll(2).result.SequenceEqual(new[] { direction, distance }));
		log = As("TargetSniper True True True");
		Assert.Contains("Sniper Attack Result Russian", log);
		Assert.IsType<WW2TSniperCheckEvent>(Blocking());
		log = As("CheckSniper True True True");
		Assert.Contains("Sniper Check by German", log);
		Assert.Null(Blocking());
	}

	[Fact]
	public void AConcealedMoverInSightOfConcealedEnemiesIsRevealedOnlyIfTheyRevealThemselves() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		// Every defender unit and both movers are concealed, so each move below raises a reveal
		// event.
		foreach (Unit unit in game.ww2t.scenario.GetUnits(game.ww2t.scenario.defender)) {
			unit.Conceal();
		}
		Counter<Unit>(20).Conceal();
		Counter<Unit>(16).Conceal();
		As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 19", "Move True True True");
		Assert.IsType<WW2TRevealUnitEvent>(Blocking());
		string log = As("DontRevealUnit True True True");
		Assert.True(Counter<Unit>(20).IsConcealed());
		log = As("Pass True True True", "SelectPlayerCountersNew True True True 16", "SelectLocation True True True 21", "Move True True True");
		Assert.IsType<WW2TRevealUnitEvent>(Blocking());
		// The defender reveals its own unit 9 and the mover 16 loses concealment. After
		// DontRevealUnit, counter 20 stayed concealed.
		log = As("DeselectAll True True True", "SelectCounter True True True 9", "RevealUnit True True True");
		Assert.Contains("Unit revealed temp. by Russian", log);
		Assert.False(Counter<Unit>(16).IsConcealed());
	}

	[Fact]
	public void DefensiveFireFinalFiresThroughACoveredArcAndThrowsADemolitionCharge() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 19", "Move True True True", "Pass True True True");
		Put(16, 31);
		// The charge goes to defending counter 9 before the phase changes, so it is available to
		// throw in Defensive Fire.
		DemolitionCharge dc = GiveDC(9);
		To(Scenario.PHASE_NAME_DEFENSIVE_FIRE);
		Seed(d => d.Roll(2).sum == 7 && d.Roll(2).sum > 3);
		As("SelectPlayerCountersNew True True True 7", "SelectLocation True True True 19", "FinalFire True True True");
		Assert.IsType<WW2TSetSWCoveredArcEvent>(Blocking());
		// One counterclockwise turn gives an arc that is refused. A second turn, to SouthWest, is
		// accepted, and the fire then goes ahead.
		string log = As("TurnCA True True True ccw", "CommitCA True True True");
		Assert.EndsWith(Tooltip.TOOLTIP_CA_NOT_VALID + "\n", log);
		log = As("TurnCA True True True ccw", "CommitCA True True True");
		Assert.Contains("Covered Arc Set Russian", log);
		Assert.Contains("FinalFire Russian LOS", log);
		Assert.Equal(CADirection.SouthWest, Counter<SupportWeapon>(8).coveredArc.direction);
		Assert.True(Counter<Unit>(7).hasFinalFired);
		// The first 2d6 roll is above 2 and the second is below 10, and the thrown charge explodes
		// on counter 16.
		Seed(d => d.Roll(2).sum > 2 && d.Roll(2).sum < 10);
		log = As("DeselectAll True True True", "SelectCounter True True True " + dc.id, "SelectLocation True True True 31", "ThrowDC True True True");
		Assert.Contains("DC exploded", log);
		Assert.Contains("Thrown DC Detonation Russian", log);
		Assert.Contains("Units #16", log);
		Assert.True(dc.isDestroyed);
	}

	[Fact]
	public void TheDefenderDisassemblesAndReassemblesAMachineGunInItsDefensiveFirePhase() {
		Play(Scenario.PHASE_NAME_CLOSE_COMBAT);
		// The match goes through Close Combat into the next turn's Defensive Fire, where the sides
		// have switched and the scenario attacker is defending.
		To(Scenario.PHASE_NAME_DEFENSIVE_FIRE);
		Assert.Equal(Scenario.SCENARIO_ATTACKER, game.ww2t.scenario.defender);
		As("DeselectAll True True True", "SelectCounter True True True 14", "SelectCounter True True True 15", "DisassembleSW True True True");
		Assert.True(Counter<SupportWeapon>(15).isDismantled);
		As("ReassembleSW True True True");
		Assert.False(Counter<SupportWeapon>(15).isDismantled);
	}

	[Fact]
	public void AdvancingFireIsHalvedAndAPlacedDemolitionChargeIsResolved() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		Put(20, 31);
		DemolitionCharge dc = GiveDC(20);
		As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 57", "PlaceDC True True True", "Pass True True True");
		To(Scenario.PHASE_NAME_ADVANCING_FIRE);
		Assert.True(dc.isOperablyPlaced);
		Assert.Equal(57, dc.location.id);
		// With a 9, the advancing fire shows 4 FP against units 2 and 4, against the 8 FP that
		// prep fire logged on the same targets.
		Seed(d => d.Roll(2).sum == 9);
		string log = As("SelectPlayerCountersNew True True True 11", "SelectLocation True True True 57", "AdvanceFire True True True");
		Assert.Contains("AdvFire German LOS", log);
		Assert.Contains("NONE/0 4 FP Units #2 #4", log);
		Assert.True(Counter<Unit>(11).hasPrepFired);
		Seed(d => d.Roll(2).sum == 9);
		log = As("DeselectAll True True True", "SelectCounter True True True " + dc.id, "ResolvePlacedDC True True True");
		Assert.Contains("Placed DC Detonation German", log);
		// The placed charge's roll of 9 plus the DRM +3 of location 57 gives the Final DR 12.
		Assert.Contains("Loc #57 DRM +3  = Final DR 12", log);
		Assert.True(dc.isDestroyed);
	}

	[Fact]
	public void BrokenUnitsRoutOrLowCrawlToCoverAndAGoodOrderUnitMayBreakVoluntarily() {
		Play(Scenario.PHASE_NAME_MOVEMENT);
		As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 19", "Move True True True", "Pass True True True");
		// The unit is broken directly, so it has to rout in the Rout phase.
		Counter<Unit>(20).Break();
		To(Scenario.PHASE_NAME_ROUT);
		As("DeselectAll True True True", "SelectCounter True True True 18", "VoluntaryBreak True True True");
		Assert.True(Counter<Unit>(18).isBroken);
		// Counter 18, broken by choice, low crawls from 2,3 to 2,2 at 6 MF.
		string log = As("SelectLocation True True True 48", "LowCrawl True True True");
		Assert.Contains("Low Crawl 2,3 to 2,2 German 6 MF", log);
		// Location 13 is not a valid rout hex for counter 20. Location 48 is accepted and costs 2
		// MF.
		log = As("SelectPlayerCountersNew True True True 20", "SelectLocation True True True 13", "Rout True True True");
		Assert.EndsWith(Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH + "\n", log);
		log = As("SelectLocation True True True 48", "Rout True True True");
		Assert.Contains("Rout 3,1 to 2,2 German 2 MF", log);
		Assert.Equal(48, Counter<Unit>(20).location.id);
	}

	[Fact]
	public void AdvanceMovesIntoAnAdjacentLocation() {
		Play(Scenario.PHASE_NAME_ADVANCE);
		string log = As("SelectPlayerCountersNew True True True 11", "SelectLocation True True True 52", "Advance True True True");
		// Location 52 is not adjacent, so the advance is refused. The adjacent location 49 is
		// accepted at 1.5 MF.
		Assert.EndsWith(Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT + "\n", log);
		log = As("SelectLocation True True True 49", "Advance True True True");
		Assert.Contains("Advance 2,2 to 3,2 German 1.5 MF", log);
		Assert.True(Counter<Unit>(13).hasAdvanced);
		Assert.Equal(49, Counter<PlayerCounter>(12).location.id);
	}

	[Fact]
	public void EnteringALocationCostsItsTerrainPlusOneIntoSmokeAndOneThroughAStairwell() {
		Play(null);
		TerrainChart chart = game.ww2t.terrainChart;
		Map map = game.ww2t.map;
		// Costs are read from location to location. With a smoke grenade in 49, entering it costs
		// 2.5 instead of 1.5, while moving from 49 to 49 costs 1.5.
		Assert.Equal(1f, chart.GetMF(map.GetLocationByID(13), map.GetLocationByID(19)));
		Assert.Equal(2f, chart.GetMF(map.GetLocationByID(13), map.GetLocationByID(48)));
		Assert.Equal(1.5f, chart.GetMF(map.GetLocationByID(48), map.GetLocationByID(49)));
		Assert.Equal(2f, chart.GetMF(map.GetLocationByID(31), map.GetLocationByID(57)));
		Assert.Equal(1f, chart.GetMF(map.GetLocationByID(57), map.GetLocationByID(58)));
		game.ww2t.scenario.AddCounter(new SmokeGrenade(49));
		Assert.Equal(2.5f, chart.GetMF(map.GetLocationByID(48), map.GetLocationByID(49)));
		Assert.Equal(1.5f, chart.GetMF(map.GetLocationByID(49), map.GetLocationByID(49)));
	}

	[Fact]
	public void FireGroupFPMultipliesItsModifiersPerTargetAndAddsAssaultFireRoundedUp() {
		// The FireAttackTargetLocation objects are built with null arguments and used only as keys
		// for per-target modifiers. Advancing fire is set for all targets, point blank only for
		// adjacent, and long range plus two FFMO only for far.
		FireAttackTargetLocation adjacent = new FireAttackTargetLocation(null, null), far = new FireAttackTargetLocation(null, null);
		FireGroupFP squad = new FireGroupFP(1);
		squad.SetBaseValue(5);
		squad.SetFPModifier(FPModifier.ADVANCING_FIRE());
		squad.SetFPModifier(adjacent, FPModifier.PB_FIRE());
		squad.SetFPModifier(far, FPModifier.LONG_RANGE_FIRE());
		squad.SetDRModifier(far, DRModifier.FFMO());
		squad.SetDRModifier(far, DRModifier.FFMO());
		Assert.Equal(5f, squad.GetFP(1, 1, adjacent));
		// With the concealed value passed instead of 1, far gives 0.625 from the same base of 5.
		Assert.Equal(0.625f, squad.GetFP(1, FPModifier.CONCEALED_VALUE, far));
		// The two FFMO entries set on far total -1. Adjacent has no DR modifiers and gives 0.
		Assert.Equal(-1f, squad.GetDRMResult(far));
		Assert.Equal(0f, squad.GetDRMResult(adjacent));
		squad.SetToAssaultFire();
		// After switching to assault fire, far gives 3 with a factor of 1. finalFP is checked to
		// equal that value.
		Assert.Equal(3f, squad.GetFP(1, 1, far));
		Assert.Equal(3f, squad.finalFP);
	}

	[Fact]
	public void MoraleChecksPassPinBreakAndReduceByTheFinalDR() {
		Play(null);
		Squad squad = Counter<Squad>(11);
		// Each check works on the same squad, so its state carries over. Sum 6 passes, 7 pins, 8
		// breaks and clears the pin, and 9 reduces it to a broken half squad in desperation
		// morale.
		Assert.Equal(MoraleCheckResult.PASSED, squad.MoraleCheck(new DiceRoll(new List<int> { 3, 3 }, 6), 1).result);
		Assert.Equal(MoraleCheckResult.PINNED, squad.MoraleCheck(new DiceRoll(new List<int> { 3, 4 }, 7), 1).result);
		Assert.True(squad.isPinned);
		Assert.Equal(MoraleCheckResult.BROKEN, squad.MoraleCheck(new DiceRoll(new List<int> { 4, 4 }, 8), 1).result);
		Assert.True(squad.isBroken && !squad.isPinned);
		MoraleCheckResult reduced = squad.MoraleCheck(new DiceRoll(new List<int> { 4, 5 }, 9), 1);
		Assert.Equal(MoraleCheckResult.CR_BROKEN, reduced.result);
		Assert.True(reduced.resultingUnitOfCR.Is(typeof(HalfSquad)) && reduced.resultingUnitOfCR.isDesperationMorale);
		Assert.False(squad.IsInPlay());
		// Counter 14 rolls 12 with the -3 argument. That also reduces it, and the resulting unit
		// is broken.
		MoraleCheckResult casualty = Counter<Squad>(14).MoraleCheck(new DiceRoll(new List<int> { 6, 6 }, 12), -3);
		Assert.Equal(MoraleCheckResult.CR_BROKEN, casualty.result);
		Assert.True(casualty.resultingUnitOfCR.isBroken);
		// The first 2d6 roll is 6, and with argument 2 counter 16's pin task check gives PINNED.
		Seed(d => d.Roll(2).sum == 6);
		Assert.Equal(PinTaskCheckResult.PINNED, Counter<Squad>(16).PinTaskCheck(2).result);
	}

	[Fact]
	public void ACasualtyReductionResultStrikesOneUnitOnlyEvenWhenItWoundsALeader() {
		Play(null);
		// The first single die is higher than the second.
		Seed(d => d.Roll(1).sum > d.Roll(1).sum);
		Leader leader = Counter<Leader>(13);
		Squad squad = Counter<Squad>(11);
		// The CR result strikes the leader, who is wounded or out of play. The squad stays in
		// play, and no unit is counted as reduced.
		FireAttackResolution resolution = new FireAttackResolution(game.ww2t, new InfantryFireTableResult { result = InfantryFireTableResult.CR, number = -12 }, new List<Unit> { leader, squad });
		Assert.True(leader.isWounded || !leader.IsInPlay());
		Assert.True(squad.IsInPlay());
		Assert.Equal(0, resolution.unitsReduced);
	}
}
