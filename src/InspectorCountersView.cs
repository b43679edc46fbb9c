/*
 * Fills the counter inspector's content with text lines and one button per counter. Each listing
 * first clears the old children, then writes a heading and adds buttons. A button's label comes
 * from GetDetails, and its click and hover events go to the InspectorCountersInput given through
 * SetInspectorInput.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InspectorCountersView : AbstractView {
	public Transform content;
	private InspectorCountersInput inspectorInput;
	public void SetInspectorInput(InspectorCountersInput iI){
		this.inspectorInput = iI;
	}
	/// <summary>
	/// Groups by hex and then by side; each side in a hex gets its own heading, such as "Hex 3,4"
	/// followed by that side's nationality.
	/// </summary>
	public void Inspect(Inspection inspection){
		this.Clear();
		foreach(KeyValuePair<Hex, Dictionary<string, List<PlayerCounter>>> pair in inspection.playerCounters){
			foreach(KeyValuePair<string, List<PlayerCounter>> pair2 in pair.Value){
				this.AddLine("Hex " + pair.Key.x + "," + pair.Key.y + " " + this.vM.game.ww2t.scenario.GetNationalityBySide(pair2.Key));
				foreach(PlayerCounter counter in pair2.Value){
					this.AddCounter(counter);
				}
			}
		}
	}
	/// <summary>
	/// Ignores the inspection and lists every player counter the scenario's attacker owns; the
	/// defender variant below does the same for the defender.
	/// </summary>
	public void InspectCountersAttacker(Inspection inspection){
		this.InspectCounters(Scenario.SCENARIO_ATTACKER);
	}
	public void InspectCountersDefender(Inspection inspection){
		this.InspectCounters(Scenario.SCENARIO_DEFENDER);
	}
	/// <summary>
	/// owner is not used; the view is rebuilt from the whole inspection.
	/// </summary>
	public void InspectNewNationality(Inspection inspection, string owner){
		this.Inspect(inspection);
	}
	private void InspectCounters(string side){
		this.Clear();
		this.AddLine(this.vM.game.ww2t.scenario.GetNationalityBySide(side));
		foreach(Counter counter in this.vM.game.ww2t.scenario.counters){
			if(counter.Is(typeof(PlayerCounter)) && ((PlayerCounter)counter).owner == side){
				this.AddCounter((PlayerCounter)counter);
			}
		}
	}
	private void Clear(){
		// Destroy takes effect at the end of the frame, so the old lines are still children while
		// the new ones are added.
		foreach(Transform line in this.content){
			Destroy(line.gameObject);
		}
	}
	private void AddLine(string text){
		Text line = Instantiate(this.vM.game.reportEventLinePrefab, this.content).GetComponent<Text>();
		line.text = text;
	}
	private void AddCounter(PlayerCounter counter){
		GameObject button = this.vM.game.CreateButton();
		button.transform.SetParent(this.content, false);
		button.GetComponentInChildren<Text>().text = this.GetDetails(counter);
		// Copied into a local so that the click listener keeps this counter's id.
		string item = counter.id.ToString();
		button.GetComponent<Button>().onClick.AddListener(() => { this.inspectorInput.Clicked(item); });
		button.GetComponent<ButtonEventHandler>().Initialize(this.inspectorInput, item);
	}
	private string GetDetails(PlayerCounter counter){
		WW2T ww2t = this.vM.game.ww2t;
		string details = "#" + counter.id + " " + counter.nationality;
		if(counter.Is(typeof(Unit))){
			Unit unit = (Unit)counter;
			// In a running scenario, a concealed or hidden unit of another side shows only its id,
			// nationality and a question mark.
			if(ww2t.ww2tmode == WW2TMode.Scenario && unit.owner != ww2t.guiActor && (unit.IsConcealed() || unit.IsHidden())){
				return details + " ?";
			}
			details += " " + unit.GetType().ToString();
			if(unit.Is(typeof(MMC))){
				details += " fp " + ((MMC)unit).fp + ", range " + ((MMC)unit).range + ",";
			}
			else if(unit.Is(typeof(Leader))){
				details += " leadership " + ((Leader)unit).leadershipDRM + ",";
			}
			details += " morale " + unit.GetMorale() + ", " + (unit.isBroken ? "broken" : "good order");
			if(unit.isPinned){
				details += ", pinned";
			}
			if(unit.IsConcealed()){
				details += ", concealed";
			}
		}
		else if(counter.Is(typeof(SupportWeapon))){
			SupportWeapon supportWeapon = (SupportWeapon)counter;
			details += " " + supportWeapon.GetType().ToString() + " fp " + supportWeapon.fp + ", range " + supportWeapon.range + ", breakdown " + supportWeapon.breakdownNumber + ", " + (supportWeapon.isMalfunctioned ? "malfunctioned" : "functioning");
		}
		else{
			details += " " + counter.GetType().ToString();
		}
		return details;
	}
}
