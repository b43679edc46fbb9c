/*
 * Decides which broken infantry must or may rout, checks the selected group and destination, and
 * queues the rout move. Each Test first recomputes mustRout and canRout for both sides. It then
 * gathers the selected units from one location and searches outward from that location, ring by
 * ring, for the nearest acceptable Building, Wood or stairwell targets. It keeps only the targets
 * whose A* path costs the fewest MF. The selected destination must lie on the first step of one of
 * those paths. targetLocations, paths, lowestMF, mfCost, location and routingUnits are filled by
 * Test and then read by Command_Rout.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoutRule : AbstractPhaseRule {
	public List<Location> targetLocations;
	/// <summary>
	/// Maps each target location's id to its cheapest path. Index 0 of each path is the origin.
	/// </summary>
	public Dictionary<int, List<Location>> paths;
	public int pathStep;
	/// <summary>
	/// Lowest path cost among the current targets. It starts at 100 so that the first reachable
	/// target always wins.
	/// </summary>
	public float lowestMF;
	public Location originLocationRout;
	public List<Unit> routingUnits;

	// evaluated temporarily in functions
	private List<Location> nonEnterableLocations;
	private float mfCost;
	private float terrainEntranceCost;
	private Location location;

	// other rules
	private LowCrawlRule lowCrawlRule;

	public RoutRule(Phase phase_, LowCrawlRule lowCrawlRule_) : base(phase_) {
		priority = 122;
		lowCrawlRule = lowCrawlRule_;
		// Gives the low-crawl rule a back-reference to this rule.
		lowCrawlRule.SetRoutRule(this);
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", new object[] { "Rout" });
			tooltip = "Rout Unit";
		} else {
			vM.Display("DisableButton", new object[] { "Rout" });
		}

		return canDo;
	}

	public override bool Test(string actor) {
		// Runs before the base test, so the rout flags are current even when the test fails.
		SetupUnitsCanOrMustRout();

		canDo = base.Test(actor);

		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
			canDo = false;
		}

		// test if all units can rout
		if (canDo) {
			SetupRoutingUnits(actor, ref canDo, ref tooltip);

			if (canDo && routingUnits.Count == 0) {
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_UNIT;
				canDo = false;
			}
		}

		if (canDo) {
			lowestMF = 100;
			// The first selected unit stands for the whole group when finding targets, checking
			// entry and checking MF.
			DetermineTargetLocations(routingUnits[0]);
			
			if (targetLocations.Count == 0) {
				tooltip = Tooltip.TOOLTIP_ROUT_NO_ROUT_PATH;
				canDo = false;
			}
		}

		// selected a location
		if (canDo && ww2t.selection.GetLocations(actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_ROUT_SELECT_HEX;
			canDo = false;
		}


		if (canDo) {
			location = ww2t.selection.GetLocations(actor)[0];

			// the units must rout into an adjacent room/level/trench level
			if (!location.IsADJACENT(originLocationRout)) {
				tooltip = Tooltip.TOOLTIP_ROUT_NOT_ADJACENT;
				canDo = false;
			}
		}

		// check if the routing unit doesn't enter a hex with enemy units or where our disappeared enemy units are
		if (canDo && !CanEnterLocation(routingUnits[0], location)) {
			tooltip = Tooltip.TOOLTIP_ROUT_CLOSER_TO_ENEMY;
			canDo = false;
		}

		// check if the unit has enough MF
		if (canDo) {
			// For example, if the step costs 2 MF and the unit has mf 1, the test fails.
			mfCost = ww2t.terrainChart.GetMF(routingUnits[0].location, location);

			if (routingUnits[0].mf < mfCost) {
				tooltip = Tooltip.TOOLTIP_ROUT_NOT_ENOUGH_MF;
				canDo = false;
			}
		}

		// check if the selected location is along one of the possible paths
		if (canDo) {
			bool pathOK = false;
			pathStep = 1;

			// Accepts the move if a path's first step costs the same MF as the selected step and
			// the selected location is adjacent to that path's second step. For a two-location
			// path, the selected location must be the target itself. For example, with a 1 MF step
			// and the path [origin, A, B], any selected location adjacent to B is accepted.
			foreach (KeyValuePair<int, List<Location>> kvp in paths) {
				Location nextLocation = kvp.Value[pathStep];
				float nextMFCost = ww2t.terrainChart.GetMF(kvp.Value[pathStep - 1], nextLocation); // get the MF cost from the locations value, not the location itself! Otherwise this will be exactly the same as mfCost
				
				if (mfCost == nextMFCost) {
					if (kvp.Value.Count > pathStep + 1) {
						if (location.IsADJACENT(kvp.Value[pathStep + 1])) {
							pathOK = true;
							break;
						}
					} else if (location == nextLocation) {
						pathOK = true;
						break;
					}
				}
			}

			if (!pathOK) {
				tooltip = Tooltip.TOOLTIP_ROUT_SELECT_VALID_HEX_IN_PATH;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_Rout(string actor) {
		bool canDo = Test(actor);

		if (canDo) {
			foreach (Unit unit in routingUnits) {
				// 12.1 all IPs need to abandon all SWs if moving 
				if (unit.Is(typeof(Infantry))) {
					Infantry inf = (Infantry)unit;
					// A unit with a portage penalty drops its weapons. With several weapons, a
					// blocking event lets the player choose; a single weapon is dropped at once.
					if (inf.GetPPMFMalus() > 0) {
						if (inf.supportWeapons.Count > 1) {
							ww2t.scenario.QueueEvent(new WW2TAbandonSWEvent(WW2TEvent.BLOCKING, actor, inf));
						} else if (inf.supportWeapons.Count == 1) {
							SupportWeapon sw = inf.supportWeapons[0];
							sw.DropFromInfantry();
							vM.Log("Infantry #" + inf.id + " abandones SW # " + sw.id + " due to lack of IPC");
						}
					}
				}
			}

			// The rout is queued after any abandon events for these units.
			ww2t.scenario.QueueEvent(new WW2TRoutEvent (WW2TEvent.NON_BLOCKING, actor, originLocationRout, location, routingUnits, mfCost, false));
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}

		return canDo;
	}

	public void SetupRoutingUnits(string actor, ref bool canDoRef, ref string tooltipRef) {
		routingUnits = new List<Unit>();
		originLocationRout = null;

		// Stops at the first unit that fails. Each unit must be able to rout, be unpinned, have
		// spent under 6 MF and share one location with the units before it. routingUnits keeps the
		// units accepted before the failure.
		foreach (Unit unit in ww2t.selection.GetUnits(actor, actor)) {
			if (!unit.mustRout && !unit.canRout) {
				tooltipRef = Tooltip.TOOLTIP_ROUT_SELECT_UNITS_TO_ROUT;
				canDoRef = false;
				break;
			} else if (unit.isPinned) {
				tooltipRef = Tooltip.TOOLTIP_ROUT_IS_PINNED;
				canDoRef = false;
				break;
			} else if (unit.mfSpent >= 6) {
				tooltipRef = Tooltip.TOOLTIP_ROUT_MF_SPENT;
				canDoRef = false;
				break;
			}

			if (originLocationRout == null) {
				originLocationRout = unit.location;
			} else if (originLocationRout != unit.location) {
				tooltipRef = Tooltip.TOOLTIP_ROUT_SELECT_UNITS_FROM_ONE_LOCATION;
				canDoRef = false;
				break;
			}

			routingUnits.Add(unit);
		}

		// Copies the result into the rule's own fields for callers that do not pass them by
		// reference.
		this.canDo = canDoRef;
		this.tooltip = tooltipRef;
	}

	public void SetupUnitsCanOrMustRout() {
		// Runs once for each side, each time with the other side as the interdicting player.
		SetupUnitsCanOrMustRout(ww2t.scenario.attacker, ww2t.scenario.defender);
		SetupUnitsCanOrMustRout(ww2t.scenario.defender, ww2t.scenario.attacker);
	}

	private void SetupUnitsCanOrMustRout(string routingOwner, string interdictingOwner) {
		foreach (Unit u in ww2t.scenario.GetUnits(routingOwner)) {
			if (u.Is(typeof(Infantry))) {
				Infantry inf = (Infantry)u;

				// Only broken infantry that is not in melee is re-evaluated. Other units keep
				// their current flags.
				if (inf.isBroken && !inf.isInMelee) {
					inf.mustRout = false;
					inf.canRout = false;

					// break + ADJACENT = must rout (the interdicting player CAN reveal something during rout)
					if (IsADJACENTToArmedKnownUnbrokenEnemy(u, interdictingOwner)) {
						inf.mustRout = true;
					}

					// break + open + LOS & NR = must rout
					bool isInLOSNormalRangeOfKnownEnemy = false;
					if (!inf.mustRout) {
						// Otherwise, the unit must rout when it is in open ground and within
						// normal range of a known enemy in its line of sight, unless it has low
						// crawled.
						if (inf.hex.IsOpenGroundForMovement()) {
							isInLOSNormalRangeOfKnownEnemy = IsInLOSNormalRangeOfKnownEnemy(u, interdictingOwner);

							if (isInLOSNormalRangeOfKnownEnemy && !inf.hasLowCrawled) {
								inf.mustRout = true;
							}
						}
					}

					if (!inf.mustRout) {
						if (!inf.hasLowCrawled) {
							// A unit that does not have to rout may still rout if it has not low
							// crawled, is unpinned, and either has desperation morale or has
							// already spent MF.
							if (inf.isDesperationMorale || inf.mfSpent > 0) {
								if (!inf.isPinned) {
									inf.canRout = true;
								}
							}
						}
					}

					// if this unit can rout, remember what enemy units it sees
					if (inf.canRout || inf.mustRout) {
						// Each known enemy the unit sees is recorded once. CanEnterLocation later
						// forbids moving closer to or next to these enemies.
						foreach (LOSUnit visibleUnit in ww2t.scenario.GetListOfUnitsInLOSOf(u)) {
							if (visibleUnit.unit.IsKnownEnemy()) {
								if (!ww2t.scenario.IsOrWasKnownEnemyDuringRout(u, visibleUnit.unit)) {
									ww2t.scenario.AddKnownEnemyDuringRout(u, visibleUnit.unit);
								}
							}
						}

						// A unit that has not moved gets 6 MF, or 3 MF if it is a wounded SMC.
						if (inf.mfSpent == 0) {
							inf.mf = 6;					
							if (inf.Is(typeof(SMC))) {
								SMC smc = (SMC)inf;
								if (smc.isWounded) {
									smc.mf = 3;
								}
							}
						}
					}

					inf.Refresh();
				}
			}
		}

		ww2t.inspection.Refresh();
	}

	private bool IsInLOSNormalRangeOfKnownEnemy(Unit unit, string enemySide) {
		bool canDo = false;

		// The reach of a known enemy infantry unit is the larger of its MMC range and its
		// functioning weapons' ranges. For example, an MMC range of 4 and a weapon range of 6 give
		// 6, so a unit 5 hexes away returns true. A unit whose reach is zero never counts.
		foreach (LOSUnit losUnit in ww2t.scenario.GetListOfUnitsInLOSOf(unit)) {
			if (losUnit.unit.IsKnownEnemy() && losUnit.unit.Is(typeof(Infantry))) {
				Infantry infantry = (Infantry)losUnit.unit;

				float range = 0;
				if (infantry.Is(typeof(MMC))) {
					MMC mmc = (MMC)infantry;
					range = mmc.range;
				}
				foreach (SupportWeapon sw in infantry.GetFunctioningSupportWeapons()) {
					if (sw.GetRange() > range) {
						range = sw.GetRange();
					}
				}

				if (range > 0 && unit.hex.DistanceFrom(infantry.hex) <= range) {
					canDo = true;
					break;
				}
			}
		}

		return canDo;
	}

	private bool IsADJACENTToArmedKnownUnbrokenEnemy(Unit unit, string enemySide) {
		bool canDo = false;
		// Returns true if any adjacent location holds known, onboard, unbroken enemy infantry.
		foreach (Location l in unit.location.GetADJACENTLocations()) {
			foreach (Unit u in l.GetUnits(enemySide)) {
				if (u.IsOnboard() && u.IsKnownEnemy() && u.Is(typeof(Infantry))) {
					Infantry inf = (Infantry)u;
					// enemy isn't broken
					if (!inf.isBroken) {
						canDo = true;
						if (canDo) { 
							canDo = true;
							break;
						}
					}
				}
			}
		}
		return canDo;
	}

	public void DetermineTargetLocations(Unit u) {
		nonEnterableLocations = new List<Location>();

		// determine the paths
		paths = new Dictionary<int, List<Location>>();
		// Resets targets and paths before the search, so a new rout origin starts clean.
		lowestMF = 100;
		ClearPaths();

		Dictionary<int, List<Location>> rings = new Dictionary<int, List<Location>>();
		rings.Add(0, new List<Location>());
		rings[0].Add(originLocationRout);
		// Ring 0 is the origin. Ring i holds the enterable center locations on onboard hexes
		// adjacent to some location in ring i-1. The search stops at radius 6.
		for (int i = 1; i <= 6; i++) {
			rings.Add(i, new List<Location>());

			List<HexCubeCoord> cubeRing = HexCubeCoord.RING(originLocationRout.hex.cubeCoord, i);
			foreach (HexCubeCoord cube in cubeRing) {
				Hex ringHex = ww2t.map.GetHexByCubeCoord(cube);
				if (ringHex != null && !ringHex.GetTerrain().Is(typeof(Offboard))) {
					foreach (Location previousRingLocation in rings[i - 1]) {
						if (ringHex.IsAdjacent(previousRingLocation.hex)) {
							foreach (Location ringLocation in ringHex.locations) {
								if (ringLocation.type == Location.TYPE_CENTER && ringLocation.IsADJACENT(previousRingLocation)) {
									if (CanEnterLocation(u, ringLocation)) {
										rings[i].Add(ringLocation);

										// A Building or Wood location becomes a target as soon as
										// it is reached. Targets added here are pathfound while
										// only the locations rejected so far are avoided.
										if (ringLocation.terrain.Is(typeof(Building)) || ringLocation.terrain.Is(typeof(Wood))) {
											AddTargetLocation(ringLocation);
										}
									}
								}
							}
						}
					}
				}
			}

			// Stairwell up and down from the origin count as part of the first ring and are always
			// targets when they can be entered.
			if (i == 1) {
				if (originLocationRout.HasStairwellUp()) {
					Location stairwell = originLocationRout.GetStairwellUpLocation();
					if (CanEnterLocation(u, stairwell)) {
						rings[i].Add(stairwell);
						AddTargetLocation(stairwell);
					}
				}

				if (originLocationRout.HasStairwellDown()) {
					Location stairwell = originLocationRout.GetStairwellDownLocation();
					if (CanEnterLocation(u, stairwell)) {
						rings[i].Add(stairwell);
						AddTargetLocation(stairwell);

					}
				}
			}

			// The search stops at the first ring that yields any target.
			if (targetLocations.Count > 0) {
				break;
			}

			// no locations on this ring
			if (rings[i].Count == 0) {
				// add the locations in the prevous ring, these are our targets
				if (i > 1) {
					foreach (Location l in rings[i - 1]) {
						AddTargetLocation(l);
					}
				}

				break;
			}
		}

		vM.Display("RefreshRoutPaths", new object[] { paths });
	}

	/// <summary>
	/// Keeps only the cheapest targets. For example, with targets at 2 MF, a new target at 1.5 MF
	/// clears them and becomes the only target. A new target at 2 MF is added beside them, and one
	/// at 3 MF is ignored. An empty path means the goal was not reached.
	/// </summary>
	private void AddTargetLocation(Location l) {
		if (!targetLocations.Contains(l)) {
			List<Location> path = new List<Location>();
			float mf = GetMFOfShortestPathAndAddToPath(originLocationRout, l, path);

			if (path.Count > 0 && mf <= lowestMF) {
				if (mf < lowestMF) {
					foreach (Location t in targetLocations) {
						t.hex.isTarget = false;
						t.hex.RefreshRoutTarget();
					}
					targetLocations.Clear();
					paths.Clear();
				}
				l.hex.isTarget = true;
				targetLocations.Add(l);
				paths.Add(l.id, path);
				l.hex.RefreshRoutTarget();
				lowestMF = mf;
			}
		}
	}

	public bool CanEnterLocation(Unit u, Location l) {
		bool isForbidden = false;
		bool isAdjacentToEnemy = false;

		// The enemy side follows from the unit's owner.
		string enemyOwner = Scenario.SCENARIO_DEFENDER;
		if (u.owner == Scenario.SCENARIO_DEFENDER) {
			enemyOwner = Scenario.SCENARIO_ATTACKER;
		}

		// Any enemy unit in the location forbids entry.
		if (l.GetUnits(enemyOwner).Count > 0) {
			isForbidden = true;
		} else {
			foreach (Unit knownEnemyUnit in ww2t.scenario.GetKnownEnemyUnitsDuringRout(u)) {
				float previousDistance = originLocationRout.hex.DistanceFrom(knownEnemyUnit.hex);
				float nextDistance = l.hex.DistanceFrom(knownEnemyUnit.hex);

				// if this is true, the routing unit is going closer to the enemy
				if (nextDistance < previousDistance) {
					isForbidden = true;
					break;
				}

				if (knownEnemyUnit.location.IsADJACENT(l)) {
					// the unit with the last know movement might have gone left, right or straight on...
					isAdjacentToEnemy = true;
					break;
				}
			}
		}

		if (isForbidden || isAdjacentToEnemy) {
			// Every rejected location is remembered so that pathfinding avoids it.
			nonEnterableLocations.Add(l);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the MF of the shortest path from start to goal and adds its Locations to path
	/// </summary>
	private float GetMFOfShortestPathAndAddToPath(Location start, Location goal, List<Location> path) {
		float totalCost = 0;

		// A* search. The comparer lets equal priorities coexist in the SortedList, and index 0 is
		// always the lowest priority.
		SortedList<float, Location> frontier = new SortedList<float, Location>(new DuplicateKeyComparerLowToHigh<float>());
		frontier.Add(0, start);

		Dictionary<Location, Location> came_from = new Dictionary<Location, Location>();
		came_from.Add(start, null);
		Dictionary<Location, float> cost_so_far = new Dictionary<Location, float>();
		cost_so_far.Add(start, 0);

		int loop = 0;
		Location current = null;
		// The search gives up after 200 expansions. If the goal is never reached, the method
		// returns 0 and leaves path empty.
		while (frontier.Count > 0 && loop < 200) {
			loop++;

			current = frontier.Values[0];
			frontier.RemoveAt(0);

			if (current.Equals(goal)) {
				break;
			}


			foreach (Location neighbour in current.GetADJACENTLocations()) {
				if (neighbour.type == Location.TYPE_CENTER) {
					if (!nonEnterableLocations.Contains(neighbour)) {
						float new_cost = cost_so_far[current] + ww2t.terrainChart.GetMF(current, neighbour);

						if (!cost_so_far.ContainsKey(neighbour) || new_cost < cost_so_far[neighbour]) {
							if (!cost_so_far.ContainsKey(neighbour)) {
								cost_so_far.Add(neighbour, new_cost);
							} else {
								cost_so_far[neighbour] = new_cost;
							}

							// The priority is the cost so far plus the cube distance to the goal,
							// which guides the search toward the goal.
							float priority = new_cost + HexCubeCoord.DISTANCE(goal.hex.cubeCoord, neighbour.hex.cubeCoord);
							frontier.Add(priority, neighbour);

							if (came_from.ContainsKey(neighbour)) {
								came_from[neighbour] = current;
							} else {
								came_from.Add(neighbour, current);
							}
						}
					}
				}
			}


		}

		if (current != null && current.Equals(goal)) {
			totalCost = cost_so_far[current];

			// record the path
			current = goal;
			path.Add(current);

			// Walks came_from back from the goal and inserts each step at the front, so path runs
			// from start to goal.
			while (!current.Equals(start)) {
				current = came_from[current];
				path.Insert(0, current);
			}
		}

		return totalCost;
	}


	/// <summary>
	/// Unmarks the old target hexes and empties the target, rejection and path collections. It
	/// creates targetLocations on the first call.
	/// </summary>
	public void ClearPaths() {
		if (targetLocations == null) {
			targetLocations = new List<Location>();
		} else {
			foreach (Location l in targetLocations) {
				l.hex.isTarget = false;
				l.hex.RefreshRoutTarget();
			}
			targetLocations.Clear();
		}

		if (nonEnterableLocations != null) {
			nonEnterableLocations.Clear();
		}

		if (paths != null) {
			paths.Clear();
			vM.Display("RefreshRoutPaths", new object[] { paths });
		}
	}

	public bool Command_AskCanRout(string actor, string item) {
		ShowTooltip(actor, item);
		return true;
	}

}
