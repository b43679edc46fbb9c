/*
 * Resolves all fire lane residual firepower in one location right after support weapon fire. The
 * event stores only the location ID and looks the location up again on initialization.
 */
using UnityEngine;

public class WW2TFireLaneResidualFirepowerEvent : WW2TEvent {
		
	public int originLocationID;
	Location location;	

	public WW2TFireLaneResidualFirepowerEvent() : base() { }
	public WW2TFireLaneResidualFirepowerEvent(bool isBlocking_, string previousActor_, Location originLocation_) : base(isBlocking_, previousActor_) {
		originLocationID = originLocation_.id;
	}
	
	public override void IsInitialized() {
		base.IsInitialized();
		location = ww2t.map.GetLocationByID(originLocationID);
		hasBeenDisplayed = false;		
	}

	public override void Free() {
		ww2t.scenario.actor = previousActor;
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
			
	public override void Display() {
		//Resolve fire lane residual fp immediately after support weapon fire
		foreach (FireLaneResidualFirepower frp in location.GetFireLaneResidualFirepowers().ToArray()) {
			frp.Resolve();
		}
		hasBeenDisplayed = true;
	}
}
