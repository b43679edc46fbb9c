/*
 * Lets the host save the current match under a chosen file name. Online matches cannot use it.
 * Test sets tooltip when it refuses, and the toolbar shows that tooltip on request.
 */
using UnityEngine;

public class SaveMatchAsRule : AbstractRule {
	public SaveMatchAsRule() {
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);
		if (canDo) {
			vM.Display("EnableButton", new object[] { "Save Match As..." });
			tooltip = "Save Match As";
		} else {
			vM.Display("DisableButton", new object[] { "Save Match As..." });
		}

		return canDo;
	}

	public override bool Test(string actor) {
		canDo = true;

		// no online match
		if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			tooltip = Tooltip.TOOLTIP_SAVE_AS_MATCH_ONLINE;
			canDo = false;
		}

		// for multiplayer games, only the host can save the game
		if (canDo) {
			// Saving is allowed only in scenario mode. In that mode, a hotseat game always allows
			// it. Any other multiplayer game allows it only for the master role or the engine
			// actor.
			if (ww2t.ww2tmode == WW2TMode.Scenario && (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT ||
				ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT && (ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER || actor == WW2T.ACTOR_ENGINE))) {
				// host
			} else {
				tooltip = Tooltip.TOOLTIP_SAVE_MATCH_HOST;
				canDo = false;
			}
		}

		return canDo;
	}

	public bool Command_SaveMatchAs(string actor, string filename) {
		bool canDo = Test(actor);

		if (canDo) {
			ww2t.scenarioPlayer.SaveMatchAs(filename);
		} else {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}

		return canDo;
	}

	public bool Command_AskCanSaveMatchAs(string actor, string item) {
		// Shows whatever tooltip the last Test or Test_UI left and always returns true.
		vM.Display("ShowToolBarTooltip", new object[] { tooltip, item });

		return true;
	}
}
