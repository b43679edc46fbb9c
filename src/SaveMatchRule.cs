/*
 * Lets the host save the current match. It applies the same host rule as Save Match As, but it has
 * no online-match check.
 */
using UnityEngine;


public class SaveMatchRule : AbstractRule {
	public SaveMatchRule() {
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", new object[] { "Save Match" });
			tooltip = "Save Match";
		} else {
			vM.Display("DisableButton", new object[] { "Save Match" });
		}

		return canDo;
	}

	public override bool Test(string actor) {
		// Starts as allowed, so the host condition below is the only check.
		canDo = true;

		// for multiplayer games, only the host can save the game
		if (ww2t.ww2tmode == WW2TMode.Scenario && (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT ||
			ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT && (ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER || actor == WW2T.ACTOR_ENGINE))) {
			// host
		} else {
			tooltip = Tooltip.TOOLTIP_SAVE_MATCH_HOST;
			canDo = false;
		}

		return canDo;
	}


	public bool Command_SaveMatch(string actor) {
		bool canDo = Test(actor);

		if (canDo) {
			ww2t.scenarioPlayer.SaveMatch();
		} else {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}

		return canDo;
	}

	public bool Command_AskCanSaveMatch(string actor, string item) {
		// Shows whatever tooltip the last Test or Test_UI left and always returns true.
		vM.Display("ShowToolBarTooltip", new object[] { tooltip, item });

		return true;
	}
}
