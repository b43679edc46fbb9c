/// <summary>
/// Lets one side pass for its opponent: Test applies the base phase test to the actor's other side,
/// Test_UI mirrors the result on the Pass other Player button, and the command frees the stored
/// event when the test holds.
/// </summary>
public class PassOtherPlayerRule : AbstractPhaseRule {

	public PassOtherPlayerRule (Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		ww2tEvent = ww2tEvent_;
		priority = 200;
	}

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Pass other Player");
			tooltip = "Pass for the other Player";
		} else {
			vM.Display ("DisableButton", "Pass other Player");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		canDo = base.Test (ww2t.scenario.GetOtherSide (actor));
		return canDo;
	}

	public bool Command_PassOtherPlayer (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Log ("Player " + ww2t.scenario.GetOtherSide (actor) + " passed");
			ww2tEvent.Free ();
		} else {
			Log ();
		}
		return canDo;
	}

	public bool Command_AskCanPassOtherPlayer (string actor, string item) {
		ShowTooltip (actor, item);
		return true;
	}
}
