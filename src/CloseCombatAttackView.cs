/*
 * Text report of a close combat attack. RefreshCCView stores the location, shows the panel, and
 * writes one block per side. Each block has a header line, then one line per row with unit ids,
 * target ids, odds name, DRM and attacking status. InspectCloseCombat rewrites the panel for one
 * side, using the location from the last RefreshCCView.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CloseCombatAttackView : AbstractView {
	public Transform content;
	private CloseCombatAttackInput inspectorInput;
	private Location location;
	public void SetInput(CloseCombatAttackInput aI){
		this.inspectorInput = aI;
	}
	public void InspectCloseCombat(string guiActor, string side){
		this.Clear();
		this.AddSide(side);
	}
	public void RefreshCCView(Location location){
		this.location = location;
		this.gameObject.SetActive(true);
		this.Clear();
		this.AddSide(this.vM.game.ww2t.scenario.attacker);
		this.AddSide(this.vM.game.ww2t.scenario.defender);
	}
	private void AddSide(string side){
		Scenario scenario = this.vM.game.ww2t.scenario;
		CloseCombatAttack ccA = scenario.GetCloseCombatAttack(this.location);
		bool isAttacker = side == scenario.attacker;
		// Chooses that side's attack: its attacking groups, the paired target groups, and the odds
		// columns and DRMs CalculateOdds produced for them.
		List<CloseCombatAttackGroup> groups = isAttacker ? ccA.attackerGroupsOfAttacker : ccA.defenderGroupsOfDefender;
		List<CloseCombatAttackGroup> targetGroups = isAttacker ? ccA.defenderGroupsOfAttacker : ccA.attackerGroupsOfDefender;
		List<int> cctColumns = isAttacker ? ccA.attackerCCTColumns : ccA.defenderCCTColumns;
		List<DRM> drms = isAttacker ? ccA.attackerDRMs : ccA.defenderDRMs;
		this.AddLine(scenario.GetNationalityBySide(side) + " CC attacks in Loc #" + ccA.locationID + (ccA.isResolved ? " resolved" : string.Empty));
		for(int rowIx = 0; rowIx < groups.Count; rowIx++){
			// Indexes targetGroups, cctColumns and drms by the same row, relying on CalculateOdds
			// having padded and filled them to the length of groups.
			this.AddLine("Group #" + rowIx + " " + this.IDs(groups[rowIx].units) + " vs " + this.IDs(targetGroups[rowIx].units) + " odds " + CloseCombatRule.ODDS_NAMES[cctColumns[rowIx]] + " DRM " + drms[rowIx].result + (groups[rowIx].isAttacking ? " attacking" : " not attacking"));
		}
	}
	private string IDs(List<Unit> units){
		return string.Join(",", units.Select(u => "#" + u.id));
	}
	private void Clear(){
		// Unity destroys objects at the end of the frame, so removing children while iterating
		// over them does not disturb the loop.
		foreach(Transform line in this.content){
			Destroy(line.gameObject);
		}
	}
	private void AddLine(string text){
		// Each line is a new copy of the game's report-line prefab placed under content.
		Text line = Instantiate(this.vM.game.reportEventLinePrefab, this.content).GetComponent<Text>();
		line.text = text;
	}
}
