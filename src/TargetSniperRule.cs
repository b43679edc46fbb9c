/*
 * Resolves a sniper event. The acting side's sniper is moved by a two-die roll, falls back to the
 * nearest hex holding enemy counters when it lands on an empty one, and then attacks one randomly
 * chosen counter in one randomly chosen occupied location of that hex. The event's againstSide,
 * bySide, dr and previousActor drive the attack. Results are collected into a ViewEvent shown to
 * the player, and a sniper check event may be queued right after this one. The event is freed at
 * the end whether or not a target was found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TargetSniperRule : AbstractPhaseRule
{
	WW2TSniperEvent sniperEvent;

	public TargetSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) 
	{
		priority = 160;
		ww2tEvent = ww2tEvent_;
		// The cast throws InvalidCastException if the event passed in is not a WW2TSniperEvent.
		sniperEvent = (WW2TSniperEvent)ww2tEvent_;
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
			vM.Display ("EnableButton", new object[] { "Target Sniper" });
			tooltip = "Target Sniper";
		} 
		else
		{
			vM.Display ("DisableButton", new object[] { "Target Sniper" });
		}
		return result;
	}

	public override bool Test(string actor) 
	{
		
		// No sniper-specific conditions apply; the result is just the base phase checks.
		canDo = base.Test (actor);

		return canDo;
	}

	public bool Command_TargetSniper (string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			Sniper sn = ww2t.scenario.GetSniper(actor);
			// The first die minus one indexes CUBE_DIRECTIONS and the second die is the distance.
			// Example: a roll of 3 and 4 tries direction index 2 at 4 hexes, then at 3, 2 and 1
			// until a hex exists on the map.
			DiceRoll dr = ww2t.dice.Roll(2);
			int targetDR = dr.result[0] - 1;
			int distance = dr.result[1];
			int distanceMoved = 0;
			Hex nextHex = null;
			// On a hit, distance is set to 0 and then decremented to -1, which ends the loop. If
			// no distance yields a hex, nextHex stays null and distanceMoved stays 0.
			while (distance > 0)
			{
				HexCubeCoord dif = HexCubeCoord.SCALE (HexCubeCoord.CUBE_DIRECTIONS[targetDR], distance);
				nextHex = ww2t.map.GetHexByCubeCoord (HexCubeCoord.ADD (sn.hex.cubeCoord, dif));

				if (nextHex != null)
				{
					distanceMoved = distance;
					distance = 0;
				}
				distance--;
			}

			// When every distance falls off the map, the sniper stays in its own hex.
			if (nextHex == null)
			{
				nextHex = sn.hex;
			}

			// The direction is logged as targetDR+1, which is the die value itself.
			vM.Log("Sniper moved " + distanceMoved + " hexes in direction " + (targetDR+1) + " according to Target Hex DR to " + nextHex.x + "," + nextHex.y);


			// Emptiness is judged on units only, so a hex that holds only an enemy sniper still
			// triggers the search.
			if (nextHex.GetUnits(sniperEvent.againstSide).Count == 0)
			{
				vM.Log ("Target Hex is void of enemy Units, search for closest enemy occupied Hex");
				// If the search returns null, nextHex keeps the rolled hex.
				Hex hex2 = DetermineClosestHexWithEligibleEnemyUnitOrSniper (nextHex, sniperEvent.againstSide);
				if (hex2 == null)
				{
					vM.Log ("No enemy on map or Sniper not moving. Sniper cannot find target");
				}
				else
				{
					nextHex = hex2;	
					vM.Log("Sniper moved to Hex " + nextHex.x + "," + nextHex.y);
				}
			}
		
			sn.SetLocation (nextHex.GetLocation ());
			bool plus1Drm = false;
			// The attack needs enemy units or an enemy sniper in the hex. Otherwise only the void
			// message is logged.
			if (nextHex.GetUnitsOrSnipers(sniperEvent.againstSide).Count > 0)
			{
				ViewEvent ve = new ViewEvent (sn.location);
				ve.AddLine ();
				ve.AddValue ("Sniper Attack Result", Color.red);   
				ve.AddValue (ww2t.scenario.GetNationalityBySide (sn.owner), Color.blue);
				ve.AddLine ();

				List<PlayerCounter> units = nextHex.GetUnitsOrSnipers ( sniperEvent.againstSide);
				// Locations are de-duplicated so that each occupied location is equally likely,
				// whatever its counter count. Example: three counters on level 0 and one on level
				// 1 give each location a 1/2 chance.
				List<Location> occupiedLocations = new List<Location> ();
				foreach (PlayerCounter pc in units)
				{
					if (!occupiedLocations.Contains (pc.location))
					{
						occupiedLocations.Add (pc.location);
					}
				}
				// The integer Random.Range excludes its upper bound, so the index runs from 0 to
				// Count-1.
				Location loc = occupiedLocations [UnityEngine.Random.Range (0, occupiedLocations.Count)];
				List<PlayerCounter> playerCounters = nextHex.GetUnitsAsPlayerCounters (sniperEvent.againstSide, loc);
			
				Sniper snSide = ww2t.scenario.GetSniper (sniperEvent.againstSide);
				// The enemy sniper joins the candidates when it is on board in the same hex as the
				// chosen location and is not already listed.
				if (!snSide.IsOffboard () && snSide.hex == loc.hex && !playerCounters.Contains(snSide))
				{
					playerCounters.Add (snSide);
				}
				PlayerCounter pc0 = playerCounters [UnityEngine.Random.Range (0, playerCounters.Count)];
			
				// A dr of 1 is the heavier table: an SMC or the sniper is killed, an MMC breaks
				// (or takes casualty reduction if already broken), and a dummy is removed. Any
				// other dr wounds, pins or removes instead.
				if (sniperEvent.dr == 1)
				{
					if (pc0.Is (typeof(SMC)))
					{
						SMC smc = (SMC)pc0;
						smc.KillInAction();
						// Removed counters leave playerCounters so that the DM loop below skips
						// them.
						playerCounters.Remove(smc);

						ve.AddValue ("SMC #" + smc.id + " Killed In Action");

					}
					else if (pc0.Is (typeof(Sniper)))
					{
						snSide.KillInAction();

						ve.AddValue ("Enemy Sniper Killed In Action, SAN -1");
					}
					else if (pc0.Is (typeof(MMC)))
					{
						MMC mmc = (MMC)pc0;
						if (mmc.isBroken)
						{
							// If casualty reduction yields a replacement unit, it takes the MMC's
							// place in the list so that the DM loop sees the reduced unit.
							Infantry cri = mmc.CasualtyReduction (false);
							if (cri != null)
							{
								playerCounters.Add (cri);
								playerCounters.Remove (mmc);
							}
							ve.AddValue ("MMC #" + mmc.id + " suffers CR");
						}
						else
						{
							mmc.Break();
							ve.AddValue ("MMC #" + mmc.id + " broken");
						}
					}
					else if (pc0.Is (typeof(Dummy)))
					{
						Dummy dm = (Dummy)pc0;
						dm.KillInAction();
						playerCounters.Remove(dm);
						ve.AddValue ("Dummy #" + dm.id + " removed");
					}
				}
				else
				{
					if (pc0.Is (typeof(SMC)))
					{
						SMC smc = (SMC)pc0;
						smc.Wound ();
						// A wounded SMC stays in the list unless the wound took it out of play.
						if (!smc.IsInPlay ())
						{
							playerCounters.Remove(smc);
						}
						ve.AddValue ("SMC #" + smc.id + " wounded");
					}
					else if (pc0.Is (typeof(Sniper)))
					{
						snSide.Pin();
						ve.AddValue ("Enemy Sniper pinned for remainder of Player Turn");
					}
					else if (pc0.Is (typeof(MMC)))
					{
						MMC mmc = (MMC)pc0;
						mmc.Pin();
						ve.AddValue ("MMC #" + mmc.id + " pinned");
					}
					else if (pc0.Is (typeof(Dummy)))
					{
						Dummy dm = (Dummy)pc0;
						dm.KillInAction();
						playerCounters.Remove(dm);
						ve.AddValue ("All Dummy units removed");
					}
				}

				// The concealment loss check runs only for a target that is still on the map and
				// is a Unit.
				if (!pc0.isRemoved && pc0.Is (typeof(Unit)))
				{
					List<Unit> tempUnits = new List<Unit>();
					tempUnits.Add ((Unit)pc0);
					ConcealmentCheck cc = new ConcealmentCheck (ww2t);
					cc.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (tempUnits, false, false);
				}

				pc0.Refresh();
				ve.AddLine ();
				ve.AddValue ("All broken Units become DM");
				// Broken infantry that are not yet in desperation morale become DM. This includes
				// an MMC the attack just broke. Any unpinned, mobile, good-order infantry that has
				// neither moved nor fired sets plus1Drm, and any remaining dummies are removed.
				foreach (PlayerCounter pc in playerCounters)
				{
					if (pc.Is (typeof(Infantry)))
					{
						Infantry inf = (Infantry)pc;
						if (inf.isBroken && !inf.isDesperationMorale)
						{
							inf.DM ();
						} 
						else if (!inf.isTemporarilyImmobilized && !inf.isPinned && inf.IsInGoodOrder () && !inf.hasMoved && !inf.hasFired)
						{
							plus1Drm = true;
						}
					}
					else if (pc.Is (typeof(Dummy)))
					{
						Dummy dm = (Dummy)pc;
						dm.KillInAction();
						vM.Log ("Remaining Dummy #" + dm.id + " removed");
					}
				}

				vM.Display ("ShowEvent", new object[]{ve});

				// Once the chosen location holds no units of the attacked side, the sniper's side
				// units there are taken out of melee.
				if (loc.GetUnits(sniperEvent.againstSide).Count == 0)
				{
					foreach (Unit u in loc.GetUnits (sniperEvent.bySide))
					{
						if (u.isInMelee)
						{
							u.isInMelee = false;
							u.Refresh ();
						}
					}
				}

				if (plus1Drm)
				{
					// The sniper check is queued as a blocking event directly after the current
					// sniper event. It targets the attacked side at the chosen location.
					ww2t.scenario.QueueEventAfter(new WW2TSniperCheckEvent(WW2TEvent.BLOCKING, sniperEvent.againstSide, loc, sniperEvent.previousActor), sniperEvent);
				}
				else
				{
					vM.Log ("No enemy Unit available for Sniper Check");
				}

			}
			else
			{
				vM.Log ("New Target Hex " + nextHex.x + "," + nextHex.y + " is void of enemy Units.");
			}

			sniperEvent.Free ();

		}
		else
		{
			Log ();
		}

		return result;
	}

	/// <summary>
	/// Searches rings of growing radius around h for non-offboard hexes holding otherSide units or
	/// a sniper. The radius limit is the largest coordinate gap to a map edge. Example: on a 20x10
	/// map with h at (3,4), maxX is 17, maxY is 6, and maxDistance is 17.
	/// </summary>
	private Hex DetermineClosestHexWithEligibleEnemyUnitOrSniper (Hex h, string otherSide)
	{
		int maxX = Mathf.Max (ww2t.map.dimX - h.x, h.x);
		int maxY = Mathf.Max (ww2t.map.dimY - h.y, h.y);
		int maxDistance = Mathf.Max (maxX, maxY);
		List<Hex> otherHexes = new List<Hex> ();
		for (int distance=1; distance <= maxDistance; distance++)
		{
			List<HexCubeCoord> ring = HexCubeCoord.RING (h.cubeCoord, distance);
			foreach (HexCubeCoord ringCoord in ring)
			{
				Hex h0 = ww2t.map.GetHexByCubeCoord (ringCoord);
				if (h0 != null )
				{
					if (!h0.GetTerrain().Is(typeof(Offboard))){
						if (h0.GetUnitsOrSnipers (otherSide).Count > 0)
						{
							otherHexes.Add (h0);
							// Pushing distance past the limit ends the outer loop, but the foreach
							// still finishes the current ring. Every match at that same radius is
							// collected, and one is picked at random below.
							distance = maxDistance + 1;
						}
					}
				}
			}
		}

		// A null return means no enemy was found within range.
		if (otherHexes.Count == 0)
		{
			return null;
		}

		return otherHexes [UnityEngine.Random.Range (0, otherHexes.Count)];
	}

    public bool Command_AskCanTargetSniper(string actor, string item)
    {
        ShowTooltip(actor, item);
        return true;
    }
}
