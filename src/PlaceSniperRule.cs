/*
 * Lets a side place its selected sniper counter on one of a set of highlighted onboard hexes. Test
 * finds the sniper in the selection and recomputes and highlights the allowed hexes through
 * DetermineHexes. It then requires exactly one selected location whose hex is in that set. The
 * chosen hex and the sniper are kept in fields for Command_PlaceSniper. targetHexes holds one list
 * per side and must be created by IsInitialized before any test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaceSniperRule : AbstractPhaseRule {
	/// <summary>
	/// Keyed by the scenario's attacker and defender; looking up any other actor throws
	/// KeyNotFoundException.
	/// </summary>
	protected Dictionary<string, List<Hex>> targetHexes; 
	protected Hex hex;
	protected Sniper sniper;

	public PlaceSniperRule (Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		priority = 160;
		ww2tEvent = ww2tEvent_;
	}
	public override void IsInitialized(){
		targetHexes = new Dictionary<string, List<Hex>>();
		targetHexes.Add (ww2t.scenario.attacker, new List<Hex>() );
		targetHexes.Add (ww2t.scenario.defender, new List<Hex>() );
		base.IsInitialized ();
	}
	public override bool Test_UI(string actor) {
		bool ok = Test (actor);
		if (ok) {
			vM.Display ("EnableButton", "Place Sniper");
			tooltip = "Place Sniper on one of the highlighted hexes";
		} else {
			vM.Display ("DisableButton", "Place Sniper");
		}
		return ok;
	}

	public override bool Test(string actor){
		canDo = base.Test (actor);
		// has to be a sniper selected
		if (canDo && ww2t.selection.GetPlayerCounters (actor,actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_SETUP_SELECT_SNIPER;
			canDo = false;
			// Clearing on failure removes highlights left by an earlier successful test.
			ClearTargetHexes (actor);
		}
		if (canDo) {
			sniper = null;
			// Only the first sniper found in the selection is used.
			foreach (PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(actor, actor)) {
				if (playerCounter.Is(typeof(Sniper))){
					sniper = (Sniper)playerCounter;
					break;
				}
			}
			if (sniper == null) {
				tooltip = Tooltip.TOOLTIP_SETUP_SELECT_SNIPER;
				canDo = false;
				ClearTargetHexes (actor);
			}
		}
		//update possible selections
		if (canDo) {
			DetermineHexes (actor);
		}

		//can only select one location
		if (canDo && ww2t.selection.GetLocations (actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_LOCATION;
			canDo = false;
		}
		//hex has to be in list
		if (canDo) {
			hex = ww2t.selection.GetLocations (actor) [0].hex;
			if (!targetHexes[actor].Contains(hex)){
				tooltip = Tooltip.TOOLTIP_SETUP_SNIPER_LOCATION;
				canDo = false;
			}
		}
		return canDo;
	}

	/// <summary>
	/// Both sides' highlights are cleared first, so only the actor's current candidates stay
	/// marked. With no onboard enemy units, every onboard hex qualifies. Otherwise, each onboard
	/// hex with no enemy units counts how many rings, of radius 1 to 6 around enemy-occupied hexes,
	/// it lies on. The list keeps the hexes that reach the highest count seen so far.
	/// </summary>
	private void DetermineHexes(string actor){
		string otherSide = ww2t.scenario.GetOtherSide (actor);
		ClearTargetHexes (actor);
		ClearTargetHexes (otherSide);
		int stackedCount = 0;
		//determine onboard hexes with enemy units
		List<Hex> hexesWithEnemyUnits = new List<Hex>();
		foreach (Unit unit in ww2t.scenario.GetUnits(otherSide)) {
			if (!hexesWithEnemyUnits.Contains (unit.location.hex) && !unit.location.hex.IsOffboard()) {
				hexesWithEnemyUnits.Add (unit.location.hex);
			}
		}
		if (hexesWithEnemyUnits.Count == 0) {
			foreach (Hex hex in ww2t.map.GetHexagons()) {
				if (!hex.IsOffboard ()) {
					targetHexes [actor].Add (hex);
				}
			}
		} else {
			//determine hexes within six hexes of enemy units
			Dictionary<Hex,int> possibleHexes = new Dictionary<Hex, int> ();
			foreach (Hex hexWithEnemyUnits in hexesWithEnemyUnits) {
				for (int radius = 1; radius <= 6; radius++) {
					List<HexCubeCoord> ring = HexCubeCoord.RING (hexWithEnemyUnits.cubeCoord, radius);
					foreach (HexCubeCoord hexCubeCoord in ring) {
						Hex hex = ww2t.map.GetHexByCubeCoord (hexCubeCoord);
						if (hex != null && !hex.IsOffboard () && hex.GetUnits(otherSide).Count == 0) {
							if (!possibleHexes.ContainsKey (hex)) {
								possibleHexes.Add (hex, 1);
							} else {
								possibleHexes [hex]++;
							}
							// When a hex passes the current count, the list is cleared and the
							// threshold raised; once the threshold reaches 6, clearing stops.
							// Example: with enemies in two hexes, a hex within six of both reaches
							// 2, which clears the hexes counted only once.
							if (possibleHexes [hex] > stackedCount && stackedCount <= 5){
								targetHexes[actor].Clear();
								stackedCount = possibleHexes [hex];
							}
							if (possibleHexes[hex] >= stackedCount) {
								targetHexes [actor].Add (hex);
							}
						}
					}
				}
			}
		}
		//highlight possble hexes
		foreach (Hex hex in targetHexes[actor]) {
			hex.isTarget = true;
			hex.RefreshTarget ();
		}
	}

	public bool Command_PlaceSniper(string actor) {
		bool ok = Test (actor);
		if (ok) {
			PlaceSniperInternal (actor);
		} else {
			Log ();
		}
		return ok;
	}

	private void PlaceSniperInternal (string actor){
		//place sniper in hex
		sniper.Place (hex.GetLocation ());
		vM.Log ("Sniper placed");
		phase.Test_UI(ww2t.guiActor);
	}

	public bool Command_AskCanPlaceSniper (string actor, string item){
		ShowTooltip (actor, item);
		return true;
	}

	/// <summary>
	/// Unmarks and refreshes every listed hex before emptying the list, so the map highlights match
	/// the list.
	/// </summary>
	public void ClearTargetHexes(string side){
		foreach (Hex hex in targetHexes[side]) {
			hex.isTarget = false;
			hex.RefreshTarget ();
		}
		targetHexes [side].Clear ();
	}
}
