/*
 * Runs the scenario-editing mode. Each Command_ method handles one editor action: it reads the
 * current selection from ww2t.selection and changes the scenario held in ww2t.scenario. Loading a
 * scenario stores it in ww2t.scenario and registers it with ww2t.Add, while closing or Remove
 * unregisters it and clears the field, so the editing commands expect a scenario to have been
 * loaded first. Counter creation goes through three shared builders (Command_AddMMC,
 * Command_AddSMC, Command_AddSW). Each looks up a capability from the national capabilities chart,
 * builds the matching counter class and adds it to the scenario. Results and errors are reported
 * through vM.Log, and menu changes through vM.Display.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The map designer (editor) uses this fact to create scenarios.
/// </summary>
public class ScenarioEditor : AbstractFact
{
	/// <summary>
	/// Keeps the shared WW2T object that every command works through and sets the priority field,
	/// which is not declared in this class, to 25.
	/// </summary>
	public ScenarioEditor(WW2T ww2t_)
	{
		ww2t = ww2t_;
		priority = 25;
	}

	/// <summary>
	/// Runs the base initialization first, then hands GUI input to the engine actor, hides the
	/// close combat inspector and shows the editor's main menu.
	/// </summary>
	public override void IsInitialized()
	{
		base.IsInitialized();
		ww2t.guiActor = WW2T.ACTOR_ENGINE;
		vM.closeCombatInspector.SetActive(false);
		vM.Display ("EnableScenarioEditorMenu", null);
		vM.Log ("Scenario Editor opened");
	}
	
	/// <summary>
	/// Unregisters the loaded scenario before dropping the reference. Unlike Command_CloseScenario,
	/// it does not show the editor menu again and only logs that the editor closed.
	/// </summary>
	public override void Remove()
	{
		ww2t.Remove (ww2t.scenario);
		ww2t.scenario = null;
		vM.Log ("Scenario Editor closed");
	}

	/// <summary>
	/// Unregisters the scenario before clearing the field, then shows the main editor menu again so
	/// another scenario can be chosen.
	/// </summary>
	public void Command_CloseScenario(string actor)
	{
		ww2t.Remove (ww2t.scenario);
		ww2t.scenario = null;
		vM.Display ("EnableScenarioEditorMenu", null);
	}

	public void Command_SelectScenario(string actor)
	{
		// Opens the file explorer and hands the configured scenarios directory to the load menu as
		// its only argument.
		vM.ShowFileExplorer();
		vM.Display("EnableScenarioLoadMenu", 
		           new object[]{Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]});
	}

	public void Command_LoadScenario(string actor, string filename)
	{
		// LoadScenario fills the hash through ref; the editor does not use it afterwards.
		string hash = string.Empty;
		Scenario scenario = Scenario.LoadScenario(filename, vM, ref hash, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		// A null result means the load failed. In that case the file explorer stays open and
		// ww2t.scenario keeps whatever it held before.
		if (scenario != null)
		{
			ww2t.scenario = scenario;
			ww2t.Add (ww2t.scenario);
			vM.HideFileExplorer();
			vM.Display ("EnableScenarioEditorLoadedMenu", null);
		}
	}

	public void Command_SaveScenario(string actor)
	{
		string hash = string.Empty;
		// Saves into the scenarios directory under the scenario's current name, which is read
		// directly from ww2t.scenario.
		Scenario.SaveScenario (ww2t.scenario, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], ww2t.scenario.name, vM, ref hash);
	}

	public void Command_SaveScenarioAs(string actor, string filename)
	{
		string hash = string.Empty;
		// The scenario is renamed before saving, so later Command_SaveScenario calls write to this
		// new filename.
		ww2t.scenario.name = filename;
		Scenario.SaveScenario (ww2t.scenario, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], filename, vM, ref hash);
	}

	public void Command_AddSetupArea(string actor)
	{
		// A setup area is created only when an attacker hex is selected. It is built from all
		// locations in the actor's selection; otherwise an error is logged and nothing is added.
		if (ww2t.selection.IsAttackerHexSelected())
		{
			SetupArea setupArea = new SetupArea (ww2t.selection.GetLocations(actor));
			ww2t.scenario.AddCounter (setupArea);
		}
		else
		{
			vM.Log("No Location(s) selected", Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_RemoveSetupArea(string actor)
	{
		SetupArea setupArea = ww2t.selection.GetSetupArea(actor);
		if (setupArea != null)
		{
			// removing a setup area means that the set up conditions
			// of all the player counters in the scenario that point to this setup area, 
			// have to be removed as well
			ww2t.scenario.RemoveCounter(setupArea);
	
			// now remove all the setup conditions
			foreach (Counter counter in ww2t.scenario.counters)
			{
				// Only player counters carry a setup condition. A counter whose condition points
				// at the removed area's id gets the default condition and is refreshed; counters
				// tied to other areas are left untouched.
				if (counter.Is(typeof(PlayerCounter)))
				{
					// do reset Setup Conditions
					PlayerCounter counter_ = (PlayerCounter) counter;
					if (counter_.setupCondition.setupAreaID == setupArea.id)
					{
						counter_.setupCondition = SetupCondition.DEFAULT();
						counter_.Refresh();
					}
				}
			}
		}
		else
		{
			vM.Log("No SetupArea selected", Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_SetConcealmentPoints(string actor, string points_)
	{
		SetupArea setupArea = ww2t.selection.GetSetupArea(actor);
		if (setupArea != null)
		{
			// int.Parse throws on non-numeric text such as "abc", so the area is then left
			// unchanged. Any integer, including a negative one, is stored as given and the area is
			// refreshed.
			int points = int.Parse (points_);
			setupArea.concealmentPoints = points;
			setupArea.Refresh();
			vM.Log("Set Concealment Points of Setup Area to : " + points);
		}
		else
		{
			vM.Log("Select a Setup Area", Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_AssignSetupCondition(string actor, string turn, string phase)
	{
		SetupArea setupArea = ww2t.selection.GetSetupArea(actor);
		// Needs both a setup area and at least one player counter in the actor's selection. Every
		// selected player counter then gets the same area id, turn and phase, overwriting any
		// earlier assignment.
		if (setupArea != null && ww2t.selection.GetPlayerCounters(actor).Count > 0)
		{
			foreach(PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(actor))
			{
				playerCounter.setupCondition.setupAreaID = setupArea.id;
		 		// Turn and phase are parsed inside the loop. A non-numeric turn throws on the
		 		// first counter after its area id has already been changed.
		 		playerCounter.setupCondition.turn = int.Parse (turn);
				playerCounter.setupCondition.phase = int.Parse (phase);
			}
			vM.Log("Assigned Turn, Phase, SetupArea # to PlayerCounters: " + turn + ", " + phase + ", " + setupArea.id);
		}
		else
		{
			vM.Log("No SetupArea or Player Counter(s) selected", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Shared builder for multi-man counters. It parses the location id, checks that the location
	/// exists on the map, and looks up the capability by nationality, class, type and variant. It
	/// then builds a Squad or HalfSquad when type equals that class's Type.ToString() name; for
	/// example, Command_AddSquad passes typeof(Squad).ToString() and so takes the Squad branch.
	/// </summary>
	public void Command_AddMMC(string actor, 
	                           string nationality_, 
	                           string owner_, 
	                           string clazz_, 
	                           string type, 
	                           string variant_, 
	                           string locationID_)
	{
		int locationID = int.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null)
		{
			MMCCapability capability = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality_, clazz_, type, variant_);
			Infantry infantry = null;
			// A missing capability or an unrecognised type leaves infantry null, so nothing is
			// added, but the inspection is still refreshed.
			if (capability == null)
			{
				vM.Log("Capability not found", Game.LOG_TYPE_ERROR);
			}
			else if (type == typeof (Squad).ToString())
			{
				infantry = new Squad (nationality_, owner_, capability, locationID);
			}
			else if (type == typeof(HalfSquad).ToString())
			{
				infantry = new HalfSquad (nationality_, owner_, capability, locationID);
			}
		
			if (infantry != null)
			{
				ww2t.scenario.AddCounter (infantry);
			}
			ww2t.inspection.Refresh();
		}
		else	
		{
			vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Wrappers that fix the type name so a caller only supplies nationality, owner, class, variant
	/// and location.
	/// </summary>
	public void Command_AddSquad(string actor, 
	                           string nationality_, 
	                           string owner_, 
	                           string clazz_, 
	                           string variant_, 
	                           string locationID_)
	{
		Command_AddMMC(actor, nationality_, owner_, clazz_, 
			typeof(Squad).ToString(), variant_, locationID_);
	}
	
	public void Command_AddHalfSquad(string actor, 
	                             string nationality_, 
	                             string owner_, 
	                             string clazz_,
	                             string variant_, 
	                             string locationID_)
	{
		Command_AddMMC(actor, nationality_, owner_, clazz_, 
			typeof(HalfSquad).ToString(), variant_, locationID_);
	}
	
	/// <summary>
	/// Same flow as Command_AddMMC for single-man counters, but the capability is matched by morale
	/// and leadership DRM. Only the Leader type produces a counter; any other type adds nothing.
	/// </summary>
	public void Command_AddSMC(string actor, 
	                           string nationality_, 
	                           string owner_,
	                           string type,
	                           string morale_, 
	                           string leadershipDRM_, 
	                           string locationID_)
	{
		int locationID = int.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null)
		{
			SMCCapability capability = 
				ww2t.nationalCapabilitiesChart.GetSMCCapability(nationality_, type,
		                                                morale_, leadershipDRM_);
			SMC smc = null;
			if (capability == null)
			{
				vM.Log("Capability not found", Game.LOG_TYPE_ERROR);
			}
			else if (type == typeof (Leader).ToString())
			{
				smc = new Leader (nationality_, owner_, capability, locationID);
			}

			if (smc != null)
			{
				ww2t.scenario.AddCounter (smc);
			}
			ww2t.inspection.Refresh();
		}
		else	
		{
			vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Fixes the type to Leader and forwards everything else to Command_AddSMC.
	/// </summary>
	public void Command_AddLeader(string actor, 
	                           string nationality_, 
	                           string owner_, 
	                           string morale_, 
	                           string leadershipDRM_, 
	                           string locationID_)
	{
		Command_AddSMC(actor, nationality_, owner_, 
		typeof(Leader).ToString(), morale_, leadershipDRM_, locationID_);
	}

	/// <summary>
	/// Support-weapon builder with five types recognised by their Type.ToString() name. A found
	/// capability with any other type adds nothing and logs nothing. Flamethrower and
	/// DemolitionCharge have no dedicated wrapper in this class.
	/// </summary>
	public void Command_AddSW(string actor, 
	                           string nationality_, 
	                           string owner_, 
	                           string type, 
	                           string variant_, 
	                           string locationID_)
	{
		int locationID = int.Parse(locationID_);
		Location location = ww2t.map.GetLocationByID(locationID);
		if (location != null)
		{
			SWCapability capability = ww2t.nationalCapabilitiesChart.GetSWCapability(nationality_, type, variant_);
			SupportWeapon supportWeapon = null;
			if (capability == null)
			{
				vM.Log("Capability not found", Game.LOG_TYPE_ERROR);
			}
			else if (type == typeof (LightMachineGun).ToString())
			{
				supportWeapon = new LightMachineGun (nationality_, owner_, capability, locationID);
			}
			else if (type == typeof(MediumMachineGun).ToString())
			{
				supportWeapon = new MediumMachineGun (nationality_, owner_, capability, locationID);
			}
			else if (type == typeof(HeavyMachineGun).ToString())
			{
				supportWeapon = new HeavyMachineGun (nationality_, owner_, capability, locationID);
			}
			else if (type == typeof(Flamethrower).ToString())
			{
				supportWeapon = new Flamethrower (nationality_, owner_, capability, locationID);
			}
			else if (type == typeof(DemolitionCharge).ToString())
			{
				supportWeapon = new DemolitionCharge (nationality_, owner_, capability, locationID);
			}

			if (supportWeapon != null)
			{
				ww2t.scenario.AddCounter(supportWeapon);
			}
			ww2t.inspection.Refresh();
		}
		else	
		{
			vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
		}
	}

	/// <summary>
	/// Machine-gun wrappers, each fixing the type name passed to Command_AddSW.
	/// </summary>
	public void Command_AddLightMachineGun(string actor, 
	                           string nationality_, 
	                           string owner_, 
	                           string variant_, 
	                           string locationID_)
	{
		Command_AddSW(actor, nationality_, owner_, 
		typeof(LightMachineGun).ToString(), variant_, locationID_);
	}
	
	public void Command_AddMediumMachineGun(string actor, 
	                              string nationality_, 
	                              string owner_, 
	                              string variant_, 
	                              string locationID_)
	{
		Command_AddSW(actor, nationality_, owner_, 
		typeof(MediumMachineGun).ToString(), variant_, locationID_);
	}
	
	public void Command_AddHeavyMachineGun(string actor, 
	                              string nationality_, 
	                              string owner_, 
	                              string variant_, 
	                              string locationID_)
	{
		Command_AddSW(actor, nationality_, owner_, 
		typeof(HeavyMachineGun).ToString(), variant_, locationID_);
	}

	public void Command_AssignSW(string actor)
	{
		// this means Geneology is set between the selected SW and MMC
		if (ww2t.selection.GetPlayerCounters(actor).Count == 2)
		{
			// Runs only when exactly two player counters are in the actor's selection. The weapon
			// and the infantry are then picked from the attacker's selection, and the last counter
			// of each kind wins if several match.
			SupportWeapon supportWeapon = null;
			Infantry infantry = null;

			// iterate through the selected counters of the attacker:
			foreach(PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker))
			{
				if (playerCounter.Is(typeof(SupportWeapon)))
				{
					supportWeapon = (SupportWeapon) playerCounter;
				}
				else if (playerCounter.Is(typeof(Infantry)))
				{
					infantry = (Infantry) playerCounter;
				}
			}

			if (supportWeapon!= null && infantry != null)
			{
				// The infantry recovers the weapon, and the weapon is moved to the infantry's
				// location so both share it. If either kind is missing, only the inspection
				// refresh happens.
				supportWeapon.RecoverByInfantry(infantry);
				supportWeapon.SetLocation (infantry.location);
			}
			ww2t.inspection.Refresh();
		}
	}

	public void Command_RemoveCounterByID(string actor, int counterID)
	{
		// Removes by id without touching the selection or refreshing the inspection; an unknown id
		// does nothing.
		Counter counter = ww2t.scenario.GetCounterByID(counterID);
		if (counter != null)
		{
			ww2t.scenario.RemoveCounter(counter);
		}
	}

	public void Command_RemoveCounter(string actor)
	{
		// ToArray iterates over a copy, so the loop is not disturbed if Deselect or RemoveCounter
		// change the selection's list. Each counter is deselected before it leaves the scenario.
		foreach(PlayerCounter playerCounter in (ww2t.selection.GetPlayerCounters(actor)).ToArray())
		{
			playerCounter.Deselect(actor);
			ww2t.scenario.RemoveCounter(playerCounter);
		}
		ww2t.inspection.Refresh();
	}
	
	public void Command_SelectHex(string actor, string x_, string y_)
	{
		// Picks the menu after a hex click. An attacker hex gives the selection menu, and no hex
		// and no attacker counters gives the main menu. Otherwise the menu stays as it is. x and y
		// are not read here.
		if (ww2t.selection.IsAttackerHexSelected())
		{
			vM.Display("EnableScenarioEditorSelectionMenu", null);
		}
		else if (ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker).Count == 0)
		{
			vM.Display("EnableScenarioEditorMenu", null);
		}
	}

	public void Command_SelectCounter(string actor, string id_)
	{
		// Mirror of Command_SelectHex with the checks swapped: selected attacker counters take
		// precedence over a selected hex when choosing the menu.
		if (ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker).Count > 0)
		{
			vM.Display("EnableScenarioEditorSelectionMenu", null);
		}
		else if (!ww2t.selection.IsAttackerHexSelected())
		{
			vM.Display("EnableScenarioEditorMenu", null);
		}
	}
}
