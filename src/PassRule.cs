/// <summary>
/// Lets the acting side pass: Test is the base phase test alone, Test_UI mirrors it on the Pass
/// button, and Command_Pass frees the stored event when the test holds.
/// </summary>
public class PassRule : AbstractPhaseRule {

	public PassRule (Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		ww2tEvent = ww2tEvent_;
		priority = 200;
	}

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Pass");
			tooltip = "Pass";
		} else {
			vM.Display ("DisableButton", "Pass");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		canDo = base.Test (actor);
		return canDo;
	}

	public bool Command_Pass (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Log ("Player " + actor + " passed");
			ww2tEvent.Free ();
		} else {
			Log ();
		}
		return canDo;
	}

	public bool Command_AskCanPass (string actor, string item) {
		ShowTooltip (actor, item);
		return true;
	}
}
