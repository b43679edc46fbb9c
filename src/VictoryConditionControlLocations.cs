/*
 * Met when the attacker controls every listed location; an empty list counts as met.
 */
using System.Collections.Generic;

public class VictoryConditionControlLocations : AVictoryConditionBool {

	public List<int> locationIDs = new List<int>();

	public override bool Test(WW2T ww2t) {
		foreach (int id in locationIDs) {
			if (!ww2t.map.GetLocationByID(id).IsControlledBy(Scenario.SCENARIO_ATTACKER)) {
				return false;
			}
		}
		return true;
	}
}
