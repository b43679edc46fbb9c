/*
 * Re-establishes a network game in scenario or scenario-player mode. Test refuses hotseat games
 * and sessions that are already online. Command_Reconnect flags the scenario for sync with the
 * other player, drops any blocking event and stops the scenario player. It then restarts
 * networking by LAN IP exchange or through a Photon room, depending on the multiplayer type and
 * role.
 */
using UnityEngine;

public class ReconnectRule: AbstractRule {
	public ReconnectRule() {
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized ();
	}

	public override bool Test_UI (string actor) {
        bool canReconnect = Test(actor);
		
		if (canReconnect) {
			vM.Display ("EnableButton", "Reconnect");
            tooltip = "Try to reconnect";
		} else {
			vM.Display ("DisableButton", "Reconnect");			
		}
		return canReconnect;
    }

	public override bool Test(string actor) {
        canDo = true;
        
        if((ww2t.ww2tmode != WW2TMode.Scenario)&&(ww2t.ww2tmode != WW2TMode.ScenarioPlayer)) {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }

        // This check runs even when the mode check failed, and its tooltip then replaces the mode
        // tooltip.
        if((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) ||
           (ww2t.game.net.isOnline)) {
            tooltip = Tooltip.TOOLTIP_IS_CONNECTED;
            canDo = false;
        }

		return canDo;
    }

	public bool Command_Reconnect (string actor) {
		bool canReconnect = Test(actor);
		
		if (canReconnect) {
            vM.Log ("Trying to re-establish connection...");
            
            ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = true;

            // Remove any blocking event, is for setup units events or the scenario will freeze after reconnect
            WW2TEvent blockingEvent = ww2t.scenarioPlayer.GetBlockingEvent();
            if(blockingEvent != null) {
                ww2t.scenario.RemoveEvent(blockingEvent);
                blockingEvent.Free();
                blockingEvent = null;
            }

            ww2t.StopScenarioPlayer();

            // Any multiplayer type other than LAN goes through Photon. It joins the stored room
            // with the master flag taken from the local role.
            if(ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN) {
                if(ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER) {
                    ww2t.game.net.StartBroadcastingIP();
                } else {
                    // A client listens for the master's broadcast, using the stored password.
                    ww2t.game.net.StartReceivingIP(ww2t.game.net.password);
                }
            } else {
                ww2t.game.net.ConnectToPhoton(ww2t.game.net.photonRoomID, (ww2t.scenarioPlayer.masterOrClientChoice == ScenarioPlayer.MULTIPLAYER_ROLE_MASTER));
            }

        } else {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        }
		return canReconnect;
    }
	
	public bool Command_AskCanReconnect(string actor, string item) {
		vM.Display ("ShowToolBarTooltip", tooltip, item);
		return true;
	}
}
