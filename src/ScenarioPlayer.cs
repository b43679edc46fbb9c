/*
 * Runs play mode. IsInitialized registers the session rules, the infantry fire table and
 * concealment handling, and then one of three StartMatch overloads loads or builds a Match for
 * hotseat, LAN or WAN play. Every overload ends in StartMatchInternal, which refuses to start on a
 * scenario hash or game version mismatch; otherwise it seeds the random generator, registers the
 * match and calls StartGamePlay. StartGamePlay creates the nine phases in turn order, and
 * NextPhase steps through them, swapping attacker and defender after the last phase and then
 * ending the turn or the scenario. Saves log the random seed, write the match and, in LAN or WAN
 * play, compare scenario hashes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The main game loop (apart from movement) is under the control of this fact.
/// </summary>
public class ScenarioPlayer : AbstractFact
{
	/// <summary>
	/// Keeps the shared WW2T object and sets the inherited priority field to 200.
	/// </summary>
	public ScenarioPlayer(WW2T ww2t_)
	{
		ww2t = ww2t_;
		priority = 200;
	}

	/// <summary>
	/// Role strings compared with masterOrClientChoice and with the masterOrClient argument to
	/// choose between server and client behaviour.
	/// </summary>
	public static string MULTIPLAYER_ROLE_MASTER = "master";
	public static string MULTIPLAYER_ROLE_CLIENT = "client";

	/// <summary>
	/// Hash of the loaded scenario. It is written through ref or out by LoadScenario,
	/// CreateScenario and each Match save, and compared against the other player's hash.
	/// </summary>
	public string scenarioMD5;
	/// <summary>
	/// Choices collected by the menu commands before a match starts; the StartMatch overloads read
	/// them to decide how to build the Match.
	/// </summary>
	public string matchFileNameChoice;
	public string scenarioFileNameChoice;
	/// <summary>
	/// Save names for a WAN match, copied onto each Match built for WAN play.
	/// </summary>
	public string wanMatchLastSave;
	public string wanMatchLastAutoSave;
	public string attackerOrDefenderChoice;
	public string multiPlayerChoice;
	public string masterOrClientChoice;
	/// <summary>
	/// Set by Command_PlayLANClientOrMaster from the client's sync argument.
	/// </summary>
	public bool syncScenarioWithOtherPlayer;
	public bool fromAutosaveChoice;
	/// <summary>
	/// Cleared for hotseat matches in StartMatchInternal.
	/// </summary>
	public bool onHoldTillOtherPlayerIsReady;
	/// <summary>
	/// Becomes false when a hash or version mismatch is found. It is set back to true at each match
	/// start and whenever a hash comparison matches.
	/// </summary>
	public bool isScenarioHashInSync;
	public InfantryFireTable ift;
	public ConcealmentLossGain concealmentLossGain;

	/// <summary>
	/// Phase objects created by StartGamePlay; each is also appended to phases.
	/// </summary>
	public SetupPhase setupPhase;
	public RallyPhase rally;
	public PrepFirePhase prepFirePhase;
	public MovementPhase infantryMovement;
	public DefensiveFirePhase defensiveFire;
	public AdvancingFirePhase advancingFirePhase;
	public RoutPhase rout;
	public AdvancePhase advance;
	public CloseCombatPhase closeCombat;
	
	/// <summary>
	/// Indexed by currentPhase, whose values come from Scenario.PHASES_INDICES, so the order of
	/// phases.Add in StartGamePlay has to match those indices.
	/// </summary>
	private List<Phase> phases;
	private int currentPhase;
	/// <summary>
	/// The event CheckEventQueue is holding back; null when no event blocks.
	/// </summary>
	private WW2TEvent blockingEvent;

	private List<Rule> rules;
	/// <summary>
	/// Hashes for the save-time check. Each side is filled on its own and both are cleared once
	/// compared, so a comparison happens only when both are present.
	/// </summary>
	private string myScenarioMD5ToVerify;
	private string otherScenarioMD5ToVerify;
	
	/// <summary>
	/// Creates and registers the nine session rules, loads and registers the fire table and
	/// concealment handling, and tests the rules against the current GUI actor before showing the
	/// player menu.
	/// </summary>
	public override void IsInitialized()
	{
		base.IsInitialized();
		attackerOrDefenderChoice = string.Empty;
		matchFileNameChoice = string.Empty;
		
		rules = new List <Rule>();
		ExitPlayRule exitPlayRule = new ExitPlayRule();
		rules.Add(exitPlayRule);
		SwitchPlayerRule switchPlayerRule = new SwitchPlayerRule();
		rules.Add(switchPlayerRule);
		ReadLogFileRule readLogFileRule = new ReadLogFileRule();
		rules.Add(readLogFileRule);
		WriteLogFileRule writeLogFileRule = new WriteLogFileRule();
		rules.Add(writeLogFileRule);
		StopLogFileRule stopLogFileRule = new StopLogFileRule();
		rules.Add (stopLogFileRule);
		SaveMatchRule saveMatchRule = new SaveMatchRule();
		rules.Add (saveMatchRule);
		SaveMatchAsRule saveMatchAsRule = new SaveMatchAsRule();
		rules.Add (saveMatchAsRule);
		SendMessageRule sendMessageRule = new SendMessageRule();
		rules.Add (sendMessageRule);
		ReconnectRule reconnectRule = new ReconnectRule();
		rules.Add (reconnectRule);

		foreach(Rule rule in rules)
		{
			ww2t.Add(rule);
		}
		
		ift = InfantryFireTable.LoadChart(vM);
		ww2t.Add(ift);
		concealmentLossGain = new ConcealmentLossGain();
		ww2t.Add (concealmentLossGain);
		// The list starts empty here; StartGamePlay fills it.
		phases = new List<Phase>();
		Test();
		vM.Display("EnableScenarioPlayerMenu", null);
	}
	
	public override void Remove()
	{
		// Unregisters phases, rules, the match and both chart objects, then unloads the fire table
		// data.
		foreach(Phase phase in phases)
		{
			ww2t.Remove(phase);
		}
		foreach(Rule rule in rules)
		{
			ww2t.Remove(rule);
		}
		
		ww2t.Remove(ww2t.match);
		ww2t.Remove(ift);
		ww2t.Remove(concealmentLossGain);
		ift.UnloadChart();
	}

	public void Test()
	{
		// Runs each rule's UI test for the current GUI actor; it is called at initialization and
		// again when gameplay starts.
		foreach(Rule rule in rules)
		{
			rule.Test_UI(ww2t.guiActor);
		}
	}

	public void CheckEventQueue()
	{
		// The break means at most the head of the queue is handled per call. An undisplayed event
		// is displayed first. A blocking event is then stored and blocked, and stays queued until
		// UnblockEvent removes it; a non-blocking event is removed and freed at once. ToArray lets
		// the loop remove from the queue safely.
		foreach(WW2TEvent e in ww2t.scenario.GetEventQueue().ToArray())
		{
			if (!e.hasBeenDisplayed)
			{
				e.Display();
			}

			if (e.isBlocking)
			{
					blockingEvent = e;
					e.Block();
			}
			else
			{
				ww2t.scenario.RemoveEvent(e);
				e.Free();
			}
			break;
		}
	}
	
	public void UnblockEvent(WW2TEvent e)
	{
		// Clears the blocking marker and drops the event from the queue, so the next
		// CheckEventQueue call reaches the following event. Free is not called here.
		blockingEvent = null;
		ww2t.scenario.RemoveEvent(e);
	}

	public WW2TEvent GetBlockingEvent()
	{
		return blockingEvent;
	}
	
	/// <summary>
	/// Local start. A WAN match is rebuilt from the chosen names, with its scenario loaded from the
	/// autosave or scenarios directory; any other match is loaded from its saved file. Its own hash
	/// and Game.VERSION are passed as the other player's values, so both checks in
	/// StartMatchInternal compare equal.
	/// </summary>
	public void StartMatch(bool fromAutosave)
	{
		Match match = null;
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
		{
			match = new Match(matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, false);
			match.lastSave = wanMatchLastSave;
			match.lastAutosave = wanMatchLastAutoSave;
			match.scenario = Scenario.LoadScenario(scenarioFileNameChoice, vM, ref scenarioMD5,
												fromAutosave ? 
												Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] 
												: Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		}
		else
		{
			match = Match.Load(vM, matchFileNameChoice, out scenarioMD5, fromAutosave);
		}

		StartMatchInternal(Game.GetRandomSeed(), match, scenarioMD5, Game.VERSION);
	}

	/// <summary>
	/// Start with values received from the other player. Hotseat and the LAN master load the saved
	/// match. A client builds a new Match from its choices and loads the scenario file, taking over
	/// the WAN save names when playing online.
	/// </summary>
	public void StartMatch(int randomSeed, 
	                       string otherPlayersScenarioMD5, 
	                       bool fromAutosave, 
	                       string otherPlayersGameVersion)
	{
		Match match = null;
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
		{
			match = Match.Load(vM, matchFileNameChoice, out scenarioMD5, fromAutosave);
		}
		else if (masterOrClientChoice == MULTIPLAYER_ROLE_MASTER)
		{
			match = Match.Load(vM, matchFileNameChoice, out scenarioMD5, fromAutosave);
		}
		else
		{
			match = new Match(matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, true);
			match.scenario = Scenario.LoadScenario(scenarioFileNameChoice, vM, ref scenarioMD5,
			                                       fromAutosave ? 
			                                       	Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] 
			                                       	: Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
			if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
			{
				match.lastSave = wanMatchLastSave;
				match.lastAutosave = wanMatchLastAutoSave;
			}
		}
		StartMatchInternal (randomSeed, match, otherPlayersScenarioMD5, otherPlayersGameVersion);
	}

	/// <summary>
	/// Client start from scenario data received as UTF-8 bytes rather than read from disk. The hash
	/// computed from those bytes is also passed as the other player's hash, so only the game
	/// version can fail the check.
	/// </summary>
	public void StartMatch(byte[] utf8ByteArray, 
	                       int randomSeed, 
	                       string otherPlayersGameVersion)
	{
		Match match = new Match(matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, true);
		match.scenario = Scenario.CreateScenario(utf8ByteArray, vM, ref scenarioMD5);
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
		{
			match.lastSave = wanMatchLastSave;
			match.lastAutosave = wanMatchLastAutoSave;
		}
		StartMatchInternal (randomSeed, match, scenarioMD5, otherPlayersGameVersion);
	}

	/// <summary>
	/// Checks run in order: hash, then version, then whether a scenario is loaded. A hash or
	/// version mismatch logs an error, and a null scenario does nothing. In every failure case the
	/// match stays unregistered. On success, UnityEngine.Random is seeded with the given value and
	/// the GUI side is set: attacker for hotseat, the match's host role for a master, otherwise the
	/// earlier choice stays.
	/// </summary>
	private void StartMatchInternal(int randomSeed,
	                                Match match, 
	                                string otherPlayersScenarioMD5, 
	                                string otherPlayersGameVersion)
	{
		isScenarioHashInSync = true;
		if (scenarioMD5 != otherPlayersScenarioMD5)
		{
			Debug.Log(scenarioMD5 + " - " + otherPlayersScenarioMD5);
			isScenarioHashInSync = false;
			vM.Log ("Scenarios not the same, check that both players have loaded the same Scenario", Game.LOG_TYPE_ERROR);
		}
		else if (otherPlayersGameVersion != Game.VERSION)
		{
			Debug.Log("Game version: v0.1.65a != " + otherPlayersGameVersion);
			isScenarioHashInSync = false;
			vM.Log ("Game version not the same, check that both players are running the same game version", Game.LOG_TYPE_ERROR);
		}
		else if (match.scenario != null)
		{
			UnityEngine.Random.seed = randomSeed;
			ww2t.match = match;
			ww2t.Add (match);
				if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
				{
					attackerOrDefenderChoice = Scenario.SCENARIO_ATTACKER;
					onHoldTillOtherPlayerIsReady = false;
				}
				else if (masterOrClientChoice == MULTIPLAYER_ROLE_MASTER)
				{
					attackerOrDefenderChoice = match.hostRole;
				}
				StartGamePlay();
			// Pending verification hashes are cleared so the first save starts a fresh comparison.
			otherScenarioMD5ToVerify = string.Empty;
			myScenarioMD5ToVerify = string.Empty;
		}
	}

	public void Command_PlayHotseat(string actor) 
	{
		// Only in ScenarioPlayer mode: marks hotseat play and opens the match picker on the
		// matches directory.
		if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer)
		{
			multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_HOTSEAT;
			vM.ShowFileExplorer();
			vM.Display("EnableMatchLoadMenu",
				new object[]{Game.CONFIG[Game.CONFIG_DIR_MATCHES]});
		}
	}

	public void Command_PlayOnline(string actor)
	{
		if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer )
		{
				// Marks online play, shows the web service login and has the engine run WSSession
				// locally without recording it or sending it over the network.
				multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_WAN;
			vM.webService.SetActive(true);
			vM.Display("EnableWebServiceLoginMenu", new object[]{string.Empty});
			ww2t.Do(WW2T.ACTOR_ENGINE, "WSSession",
					(object[]) null, // no arguments
					false, // does not have to be recorded by game recorder 
					Net.DONT_SEND_OVER_NETWORK, true);
		}
	}

	public void Command_CreateMatch(string actor, string matchName, string scenarioName, string role)
	{
		// Saving the new match also refreshes scenarioMD5 through the out argument.
		Match match = new Match(matchName, scenarioName, role);
		Match.SaveAs (match, match.name, vM, out scenarioMD5);
		
		// hide 'Create Match menu' and show 'Load match menu'
		vM.ShowFileExplorer();
		vM.Display("EnableMatchLoadMenu",
			new object[]{Game.CONFIG[Game.CONFIG_DIR_MATCHES]});
	}
	
	/// <summary>
	/// Swaps the file explorer for the create-match panel and its menu.
	/// </summary>
	public void CreateMatch()
	{
		// hide previous dialog and show new match dialog
		vM.HideFileExplorer();
		vM.createMatch.SetActive(true);
		vM.Display("EnableCreateMatchMenu", null);
	}
	
	public void Command_Play(string actor, string filename, string fromAutosave)
	{
		// fromAutosave is true only for the exact string "true"; Command_StartMultiplayerHotseat
		// below behaves identically.
		matchFileNameChoice = filename;
		StartMatch(fromAutosave == "true" ? true : false);
	}

	public void Command_StartMultiplayerHotseat(string actor, string filename, string fromAutosave)
	{
		matchFileNameChoice = filename;
		StartMatch(fromAutosave == "true" ? true : false);
	}

	public void Command_PlayLANMaster(string actor)
	{
		// Only in ScenarioPlayer mode: marks this side as LAN master and opens the match picker.
		if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer )
		{
			masterOrClientChoice = MULTIPLAYER_ROLE_MASTER;
			multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_LAN;
			vM.ShowFileExplorer();
			vM.Display("EnableMatchLoadMenu",
				new object[]{Game.CONFIG[Game.CONFIG_DIR_MATCHES]});
		}
	}
	
	public void Command_PlayLANClientOrMaster(string actor,
	                                          string password,
	                                          string masterOrClient,
	                                          string filename,
	                                          string fromAutosave,
	                                          string syncScenarioWithMaster_)
	{
		// The master starts a server with the password and, only if that succeeds, broadcasts its
		// IP and remembers the autosave choice. The client remembers whether to sync the scenario
		// and listens for the master's IP. The filename is stored even when the role is invalid.
		multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_LAN;
		if (masterOrClient == MULTIPLAYER_ROLE_MASTER)
		{
			if (ww2t.game.net.StartServer(password))
			{
				ww2t.game.net.StartBroadcastingIP();
				fromAutosaveChoice = fromAutosave == "true" ? true : false;
			}
		}
		else if (masterOrClient == MULTIPLAYER_ROLE_CLIENT)
		{
			syncScenarioWithOtherPlayer =
				(syncScenarioWithMaster_ == "true" ? true : false);
			ww2t.game.net.StartReceivingIP(password);
		}
		else
		{	
			vM.Log("Choose master or client", Game.LOG_TYPE_ERROR);
		}
		matchFileNameChoice = filename;
	}
	
	public void StartGamePlay()
	{
		vM.HideFileExplorer();
		vM.createMatch.SetActive(false);
		vM.closeCombatInspector.SetActive(false);
		vM.webService.SetActive(false);
		
		// Switches to Scenario mode with the chosen side as GUI actor, then creates and registers
		// the nine phases in turn order.
		ww2t.ww2tmode = WW2TMode.Scenario;
		ww2t.guiActor = attackerOrDefenderChoice;
		
		setupPhase = new SetupPhase();
		ww2t.Add(setupPhase);
		phases.Add(setupPhase);
		
		rally = new RallyPhase();
		ww2t.Add(rally);
		phases.Add(rally);
		
		prepFirePhase = new PrepFirePhase();
		ww2t.Add(prepFirePhase);
		phases.Add(prepFirePhase);
		
		infantryMovement = new MovementPhase();
		ww2t.Add(infantryMovement);
		phases.Add(infantryMovement);
		
		defensiveFire = new DefensiveFirePhase();
		ww2t.Add(defensiveFire);
		phases.Add(defensiveFire);

		advancingFirePhase = new AdvancingFirePhase();
		ww2t.Add(advancingFirePhase);
		phases.Add(advancingFirePhase);
		
		rout = new RoutPhase();
		ww2t.Add (rout);
		phases.Add(rout);
		
		advance = new AdvancePhase();
		ww2t.Add (advance);
		phases.Add(advance);
		
		closeCombat = new CloseCombatPhase();
		ww2t.Add(closeCombat);
		phases.Add(closeCombat);

		// set the indexer so current phase is updated
		currentPhase = Scenario.PHASES_INDICES[ww2t.scenario.phaseName];

		// starting phase needs to be done only once
		if (ww2t.scenario.phaseStep == Scenario.PHASE_STEP_START)
		{
			// The phase is started only if it was saved at its start step, so a match resumed
			// partway through a phase continues it rather than running its start again.
			phases[currentPhase].StartPhase();
		}
		phases[currentPhase].Refresh();

		// force refresh of all counters
		foreach(Counter c in ww2t.scenario.counters)
		{
			c.Refresh();
		}
		vM.Display("ShowActivePlayerColor", null);
		Test ();
	}

	public void StopGamePlay()
	{
		// Unregisters and clears the phases so a later StartGamePlay can rebuild them, and drops
		// the match. Rules and charts stay registered until Remove.
		foreach(Phase phase in phases)
		{
			ww2t.Remove(phase);
		}
		phases.Clear();
		ww2t.Remove(ww2t.match);
		ww2t.match = null;
	}

	public Phase GetCurrentPhase()
	{
		// Returns null instead of throwing when currentPhase is outside the list, for example
		// while phases is still empty before StartGamePlay.
		Phase phase = null;
		try
		{
			phase = phases[currentPhase];
		}
		catch(Exception e){Game.DefNull(e);}
		return phase;
	}

	/// <summary>
	///  The following code controls and goes from one phase to the other,
	///  similar to a state machine.
	/// </summary>
	public void NextPhase()
	{
			// Both end-of-phase flags are reset for the phase being entered.
			ww2t.scenario.attackerHasEndedPhase = false;
			ww2t.scenario.defenderHasEndedPhase = false;
			vM.Display("ResetEvents", null);
			// After the last phase, the sides swap. If the scenario attacker just played, the
			// defender takes the attacker role and play returns to the Rally phase of the same
			// turn. When the second side finishes, roles are restored and either the turn advances
			// or the scenario ends. Example: with maxTurns 5, the scenario ends when the second
			// side finishes its last phase while turn is 4.
			if (currentPhase == Scenario.PHASES_INDICES.Count - 1)
			{
				if (ww2t.scenario.attacker == Scenario.SCENARIO_ATTACKER)
				{
					ww2t.scenario.attacker = Scenario.SCENARIO_DEFENDER;
					ww2t.scenario.defender = Scenario.SCENARIO_ATTACKER;
					EndLastPhase ();
					StartPhase ();
				}
				else
				{
					ww2t.scenario.attacker = Scenario.SCENARIO_ATTACKER;
					ww2t.scenario.defender = Scenario.SCENARIO_DEFENDER;
					if (ww2t.scenario.turn == ww2t.scenario.maxTurns - 1)
					{
						EndScenario();
					}
					else
					{
						EndLastPhase ();
						EndTurn ();
						StartPhase ();
					}
				}
			}
			else
			{
				// Otherwise advance to the next phase in list order.
				currentPhase++;
				StartPhase ();
			}
	}
	
	private void StartPhase()
	{
		// The phase name and start step are recorded so that StartGamePlay can resume from them.
		// The phase is then started and refreshed, and autosaved unless a log is being replayed
		// from disk.
		ww2t.scenario.phaseName = Scenario.PHASE_NAMES[currentPhase];
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_START;

		phases[currentPhase].StartPhase();
		phases[currentPhase].Refresh();
		
		// autosave each phase
		if (!ww2t.isLogReadFromDisk)
		{
			// commandIndex is one higher only while the autosave runs and is restored afterwards,
			// so the save sees the incremented value while play continues with the original.
			ww2t.scenario.commandIndex++;
			AutoSaveMatch(WW2T.ACTOR_ENGINE);
			ww2t.scenario.commandIndex--;
		}
	}
	
	private void EndLastPhase()
	{
		// Resets to the Rally phase index, so the next side's phase sequence begins at Rally.
		currentPhase = Scenario.PHASES_INDICES[Scenario.PHASE_NAME_RALLY];
	}
	
	private void EndTurn()
	{
		ww2t.scenario.turn++;
	}

	public void Command_SetRandomSeed(string actor, string seed_)
	{
		// Trim lets input such as " 42 " parse; non-numeric text throws before the seed changes.
		int seed = int.Parse(seed_.Trim());
		UnityEngine.Random.seed = seed;
		vM.Log("Random Seed set to: " + seed);
	}
	
	private void EndScenario()
	{
		// Dummy counters of both sides are removed and control held through dummy units is
		// released before the victory condition is tested. ToArray lets the loops remove counters
		// while iterating.
		foreach(Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker).ToArray())
		{
			if (unit.Is(typeof(Dummy)))
			{
				vM.Log("Dummy Counter #" + unit.id + ", Loc #"+ unit.location.id + " removed from Play");
				ww2t.scenario.RemoveCounter(unit);
			}
		}
		
		foreach(Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender).ToArray())
		{
			if (unit.Is(typeof(Dummy)))
			{
				vM.Log("Dummy Counter #" + unit.id + ", Loc #"+ unit.location.id + "  removed from Play");
				ww2t.scenario.RemoveCounter(unit);
			}
		}
		
		foreach(KeyValuePair<int, LocControl> locControl in ww2t.scenario.GetLocationControlList())
		{
			if (locControl.Value.byDummyUnit)
			{
				locControl.Value.RemoveDummyControl(ww2t);
			}
		}

		ww2t.scenario.attackerWon = ww2t.scenario.victoryCondition.Test(ww2t);
	
		EndMatch();
	}
	
	public void EndMatch()
	{
		// Reports the result from the scenario attacker's point of view. WAN matches submit it to
		// the web service and other matches show a dialog. The scenario actor becomes the engine,
		// and the current phase is refreshed.
		string outString = "Match ended, Scenario Attacker (" + ww2t.scenario.scenarioAttacker + ") player " + (ww2t.scenario.attackerWon ? "won." : "lost.") + " Thank you for playing WW2T!";
		vM.Log (outString);
		ww2t.scenario.actor = WW2T.ACTOR_ENGINE;
		if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
		{
			vM.Log("Result is submitted to WW2T Web Service...");
			ww2t.webService.FinishMatch(ww2t.match.name, masterOrClientChoice, ww2t.scenario.attackerWon);
		}
		else
		{
			ww2t.game.StartCoroutine(ShowMatchEndedDialog(outString));
		}
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	private System.Collections.IEnumerator ShowMatchEndedDialog(string text)
	{
		// Waits one frame before showing the dialog.
		yield return null;
		
		vM.ShowDialog("Match ended", text, 
		              new string[]{"Ok"}, 
		              new ViewManager.DialogCallbackDelegate[]{vM.CancelDialog});
	}
	
	public void SaveMatch()
	{
		// Each save first writes the current random seed to the log, then stores the match,
		// refreshing scenarioMD5, then runs the networked hash check.
		ww2t.LogToDisk("# Random seed is " + UnityEngine.Random.seed);
		Match.Save(ww2t.match, vM, out scenarioMD5, false);
		VerifyScenarioHash();
	}

	public void SaveMatchAs(string filename)
	{
		ww2t.LogToDisk("# Random seed is " + UnityEngine.Random.seed);
		Match.SaveAs (ww2t.match, filename, vM , out scenarioMD5);
		VerifyScenarioHash();
	}
	
	private void AutoSaveMatch(string actor)
	{
		// Same as SaveMatch but saved as an autosave; the actor argument is not read.
		ww2t.LogToDisk("# Random seed is " + UnityEngine.Random.seed);
		Match.Save(ww2t.match, vM, out scenarioMD5, true);
		VerifyScenarioHash();
	}

	private void VerifyScenarioHash()
	{
		// Only in Scenario mode for LAN or WAN play. It stores this side's new hash, compares it
		// with any hash already received, then sends this side's hash. Passing Game.VERSION as the
		// other version means the version check cannot fail on this path.
		if (ww2t.ww2tmode == WW2TMode.Scenario)
		{
			if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN ||
				ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)
			{
				myScenarioMD5ToVerify = scenarioMD5;
				VerifyScenarioHash(otherScenarioMD5ToVerify, Game.VERSION);
				ww2t.game.net.netSync.SendScenarioHash();
			}
		}
	}
	
	public void VerifyScenarioHash(string otherScenarioMD5ToVerify_, string otherPlayersGameVersion)
	{
		// Stores the other side's hash. The comparison runs only once both stored hashes are
		// non-empty, whichever arrived last, and both are then cleared. Example: a remote hash
		// that arrives before this side saves waits in the field until the save fills
		// myScenarioMD5ToVerify and calls this method again.
		this.otherScenarioMD5ToVerify = otherScenarioMD5ToVerify_;
		
		if (myScenarioMD5ToVerify != string.Empty && otherScenarioMD5ToVerify != string.Empty)
		{
			if (myScenarioMD5ToVerify == otherScenarioMD5ToVerify)
			{
				isScenarioHashInSync = true;
				vM.Log("Scenario hash verified");
			}
			else
			{
				isScenarioHashInSync = false;
				GetCurrentPhase().Refresh();
				Debug.Log(myScenarioMD5ToVerify + "!=" + otherScenarioMD5ToVerify);
				vM.Log("Scenario hash is not the same!", Game.LOG_TYPE_ERROR);	
			}
			otherScenarioMD5ToVerify = string.Empty;
			myScenarioMD5ToVerify = string.Empty;
		}
		
		// The version check runs on every call, independent of the hash comparison. A mismatch
		// marks the match out of sync and refreshes the current phase.
		if (otherPlayersGameVersion != Game.VERSION)
		{
			isScenarioHashInSync = false;
			GetCurrentPhase().Refresh();
			vM.Log("Both player do not use the same Game Version!", Game.LOG_TYPE_ERROR);
		}
	}
	
	public void Log(string output)
	{
		vM.Log(output);
	}
}
