/*
 * Lets a hotseat scenario hand the interface to the other side. Test allows this only in scenario
 * mode with hotseat multiplayer, and leaves the reason for a refusal in tooltip. Test_UI mirrors
 * that result onto the Switch Player button, and Command_SwitchPlayer runs Test again before
 * acting. A switch un-draws the selection marks of both sides, flips guiActor, refreshes the
 * phase, player, inspection and counters, and then draws the marks again from the selection, which
 * is read here but never emptied.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchPlayerRule : AbstractRule
{
	public SwitchPlayerRule() 
	{
		priority = 160;
	}

	public override void IsInitialized ()
	{
		base.IsInitialized ();
	}

	public override bool Test_UI(string actor) 
	{
		bool result = Test(actor);
		if (result)
		{
			vM.Display ("EnableButton", new object[] { "Switch Player" });
			// The tooltip is only overwritten on success; on failure it still holds the reason
			// that Test left.
			tooltip = "Switch Player [TAB]";
		} 
		else
		{
			vM.Display ("DisableButton", new object[] { "Switch Player" });
		}
		return result;
	}

	public override bool Test(string actor) 
	{
		// canDo starts true and each check can only clear it. Once a check clears it, the later
		// checks are skipped, so tooltip keeps the first failing reason.
		canDo = true;

		if (ww2t.ww2tmode != WW2TMode.Scenario) 
		{
			tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
			canDo = false;
		}

		// Example: in scenario mode with any multiplayer choice other than hotseat, this sets
		// TOOLTIP_NOT_HOTSEAT and returns false.
		if (canDo && ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT) 
		{
			tooltip = Tooltip.TOOLTIP_NOT_HOTSEAT;
			canDo = false;
		}

		return canDo;
	}

	public bool Command_SwitchPlayer (string actor)
	{
		bool result = Test(actor);
		if (result)
		{
			// Every selected hex side, vertex, source hex and setup area of both sides is un-drawn
			// while guiActor is still the old side, and each is drawn again after the switch.
			foreach (HexSide hs in ww2t.selection.GetHexSides(ww2t.scenario.attacker))
			{
				vM.Display ("DeselectHexSide", new object[] { hs, ww2t.scenario.attacker });
			}

			foreach (HexSide hs in ww2t.selection.GetHexSides(ww2t.scenario.defender))
			{
				vM.Display ("DeselectHexSide", new object[] { hs, ww2t.scenario.defender });
			}

			foreach (HexVertex hv in ww2t.selection.GetHexVertices(ww2t.scenario.attacker))
			{
				vM.Display ("DeselectHexVertex", new object[] { hv, ww2t.scenario.attacker });
			}

			foreach (HexVertex hv in ww2t.selection.GetHexVertices(ww2t.scenario.defender))
			{
				vM.Display ("DeselectHexVertex", new object[] { hv, ww2t.scenario.defender });
			}

			foreach (Hex h in ww2t.selection.GetHexes(ww2t.scenario.attacker))
			{
				vM.Display ("DeselectSourceHex", new object[] { h, ww2t.scenario.attacker });
			}

			foreach (Hex h in ww2t.selection.GetHexes(ww2t.scenario.defender))
			{
				vM.Display ("DeselectSourceHex", new object[] { h, ww2t.scenario.defender });
			}

			foreach (SetupArea sa in ww2t.selection.GetSetupAreas(ww2t.scenario.attacker))
			{
				vM.Display ("DeselectSetupArea", new object[] { sa, ww2t.scenario.attacker });
			}

			foreach (SetupArea sa in ww2t.selection.GetSetupAreas(ww2t.scenario.defender))
			{
				vM.Display ("DeselectSetupArea", new object[] { sa, ww2t.scenario.defender });
			}

			// The phase refresh, the player Test and the counter refreshes that follow all run
			// with the new guiActor, so this assignment must come first.
			ww2t.guiActor = ww2t.scenario.GetOtherSide(ww2t.guiActor);
			ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
			ww2t.scenarioPlayer.Test();
			ww2t.inspection.Clear();
			vM.Display ("SwitchPlayer", null);

			foreach (Counter c in ww2t.scenario.counters)
			{
				c.Refresh();
			}

			// The same selection lists are redrawn in a different order (source hexes first),
			// after the switch display and the counter refresh.
			foreach (Hex h in ww2t.selection.GetHexes(ww2t.scenario.attacker))
			{
				vM.Display("SelectSourceHex", new object[]{h, ww2t.scenario.attacker});
			}
			
			foreach (Hex h in ww2t.selection.GetHexes(ww2t.scenario.defender))
			{
				vM.Display("SelectSourceHex", new object[]{h, ww2t.scenario.defender});
			}
			
			foreach (HexSide hs in ww2t.selection.GetHexSides(ww2t.scenario.attacker))
			{
				vM.Display ("SelectHexSide", new object[]{hs, ww2t.scenario.attacker});
			}
			
			foreach (HexSide hs in ww2t.selection.GetHexSides(ww2t.scenario.defender))
			{
				vM.Display ("SelectHexSide", new object[]{hs, ww2t.scenario.defender});
			}
			
			foreach (HexVertex hv in ww2t.selection.GetHexVertices(ww2t.scenario.attacker))
			{
				vM.Display ("SelectHexVertex", new object[]{hv, ww2t.scenario.attacker});
			}
			
			foreach (HexVertex hv in ww2t.selection.GetHexVertices(ww2t.scenario.defender))
			{
				vM.Display ("SelectHexVertex", new object[]{hv, ww2t.scenario.defender});
			}

			foreach (SetupArea sa in ww2t.selection.GetSetupAreas(ww2t.scenario.attacker))
			{
				vM.Display ("SelectSetupArea", new object[]{sa, ww2t.scenario.attacker});
			}
			
			foreach (SetupArea sa in ww2t.selection.GetSetupAreas(ww2t.scenario.defender))
			{
				vM.Display ("SelectSetupArea", new object[]{sa, ww2t.scenario.defender});
			}
		}
		else
		{
			// Test has already put the refusal reason in tooltip, so it is logged as an error
			// here.
			vM.Log (tooltip, Game.LOG_TYPE_ERROR);
		}
		return result;
	}

    /// <summary>
    /// This only shows whatever tooltip the last Test or Test_UI left, and it always returns true.
    /// </summary>
    public bool Command_AskCanSwitchPlayer(string actor, string item)
    {
        vM.Display("ShowToolBarTooltip", new object[] { tooltip, item });
        return true;
    }

}
