using System;

public class PerformSearchRule : AbstractPhaseRule {

	public PerformSearchRule (Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		ww2tEvent = ww2tEvent_;
		priority = 180;
	}

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Perform Search");
			tooltip = "Perform Search";
		} else {
			vM.Display ("DisableButton", "Perform Search");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		canDo = base.Test (actor);
		return canDo;
	}

	public bool Command_PerformSearch (string actor) {
		throw new NotImplementedException ("issue 10");
	}

	public bool Command_AskCanPerformSearch (string actor, string item) {
		ShowTooltip (actor, item);
		return true;
	}
}
