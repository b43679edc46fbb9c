using UnityEngine;

/// <summary>
/// NetSync over Photon RPCs. Both peers run the same handshake, and every RPC goes only to the
/// other player.
/// </summary>
public class PhotonNetSync : Photon.PunBehaviour, NetSync
{
	Game game;

	PhotonView myNetworkView;

	bool isLogReadFromDisk = false;

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		base.OnPhotonInstantiate(info);

		myNetworkView = GetComponent<PhotonView>();

		// The game object is found by the hierarchy path of the root clone, so renaming that
		// object breaks the lookup.
		game = GameObject.Find("/Game(Clone)").GetComponent<Game>();
		game.net.SetNetSync(this);
		// Play stays on hold until one side runs SendOtherPlayerIsReady and the other receives it.
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = true;
		game.net.isConnectedToOtherPlayer = false;
	}

	public void SendRequestStartGamePlay(bool thisPlayerWillSync, bool thisPlayerIsHost)
	{
		myNetworkView.RPC("ReceiveRequestStartGamePlay", PhotonTargets.Others, thisPlayerWillSync, thisPlayerIsHost);
	}

	/// <summary>
	/// Handshake rules. If the other side wants to sync and we have a match, we send our match with
	/// the scenario bytes. If we are host, the client never has a match. If we are client and the
	/// other is host, we answer with our own sync wish.
	/// </summary>
	[PunRPC]
	public void ReceiveRequestStartGamePlay(bool otherPlayerWillSync, bool otherPlayerIsHost)
	{
		if(otherPlayerWillSync && game.ww2t.match != null)
		{
			// Case: we are the one with the scenario going on and want to sync with anyone else
			game.ww2t.inspection.Clear();
			game.ww2t.selection.DeselectAll();

			// Case: we are the one with the scenario going, no need to save since other client syncs with this one
			
			SendStartGamePlay(GetPlayerType(), game.ww2t.match.name, game.ww2t.match.scenarioName, 
			                  game.ww2t.scenarioPlayer.fromAutosaveChoice, 
			                  Game.VERSION, Scenario.GetByteArray(game.ww2t.scenario));
		}
		else if(game.net.isHost && !otherPlayerIsHost)
		{
			// Case: We are host, so we choose what scenario to start playing
			if(game.ww2t.match == null)
			{
				// We want to send our scenario but the other side does not want to receive it, so
				// the request goes back with our flag.
				if(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer && !otherPlayerWillSync)
				{
					// once the other player has synced, request syncing back
					SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, game.net.isHost);
				}
				else if(!otherPlayerWillSync)
				{
					// we are the one with the scenario going, no need to save since other client syncs with this one
					game.ww2t.scenarioPlayer.StartMatch(game.ww2t.scenarioPlayer.fromAutosaveChoice);
					
					// A null byte array tells the receiver to load the scenario by name.
					SendStartGamePlay(GetPlayerType(), game.ww2t.match.name, game.ww2t.match.scenarioName, 
					                  game.ww2t.scenarioPlayer.fromAutosaveChoice, 
					                  Game.VERSION, null);
				}
				else if(otherPlayerWillSync)
				{
					// we are the one with the scenario going, no need to save since other client syncs with this one
					game.ww2t.scenarioPlayer.StartMatch(game.ww2t.scenarioPlayer.fromAutosaveChoice);
					
					SendStartGamePlay(GetPlayerType(), game.ww2t.match.name, game.ww2t.match.scenarioName, 
					                  game.ww2t.scenarioPlayer.fromAutosaveChoice, 
					                  Game.VERSION, Scenario.GetByteArray(game.ww2t.scenario));
				}
				else
				{
					game.vM.Log("Both players try to sync, not possible", Game.LOG_TYPE_ERROR);
				}
			}
			else
			{
				game.vM.Log("Other player does not sync with existing match", Game.LOG_TYPE_ERROR);
			}
		}
		else if(!game.net.isHost && otherPlayerIsHost)
		{
			// We are client and other player is host, we wait for them to send scenario
			if(game.ww2t.match == null)
			{
				SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, game.net.isHost);
			}
			else
			{
				game.vM.Log("Other player does not sync with existing match", Game.LOG_TYPE_ERROR);
			}
		}
	}
	
	/// <summary>
	/// Returns the other player's side. If we chose attacker they get defender; any other choice
	/// gives them attacker.
	/// </summary>
	string GetPlayerType()
	{
		string myPlayerType = Scenario.SCENARIO_ATTACKER;
		if(game.ww2t.scenarioPlayer.attackerOrDefenderChoice == Scenario.SCENARIO_ATTACKER)
		{
			myPlayerType = Scenario.SCENARIO_DEFENDER;
		}
		return myPlayerType;
	}
	
	public void SendStartGamePlay(string playerType, string matchName, string scenarioFilename, bool fromAutosave, string otherPlayersGameVersion, byte[] utf8ByteArray)
	{
		// Random.seed is sent so both sides start the match from the same seed. The MD5 is sent
		// for the later hash check.
		myNetworkView.RPC("ReceiveStartGamePlay", PhotonTargets.Others, 
		                  Random.seed, game.ww2t.scenarioPlayer.scenarioMD5, 
		                  playerType, matchName, scenarioFilename, fromAutosave, otherPlayersGameVersion, utf8ByteArray);
	}
	
	[PunRPC]
	public void ReceiveStartGamePlay(int randomSeed, string scenarioMD5, string playerType, string matchName, string scenarioFilename, bool fromAutosave, string otherPlayersGameVersion, byte[] utf8ByteArray)
	{
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = true;
		game.ww2t.scenarioPlayer.fromAutosaveChoice = fromAutosave;
		game.ww2t.scenarioPlayer.matchFileNameChoice = matchName;
		game.ww2t.scenarioPlayer.scenarioFileNameChoice = scenarioFilename;
		game.ww2t.scenarioPlayer.attackerOrDefenderChoice = playerType;
		game.ww2t.scenarioPlayer.isScenarioHashInSync = true;
		game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer = false;
		game.net.isConnectedToOtherPlayer = false;
		
		// Null means load by name; anything else is the sender's serialized scenario.
		if(utf8ByteArray == null)
		{
			// Case: we just want to use the scenario
			game.vM.Log("Loading Scenario ...");
			
			game.ww2t.scenarioPlayer.StartMatch(randomSeed, scenarioMD5, fromAutosave, otherPlayersGameVersion);
		}
		else
		{
			game.vM.Log("Syncing Scenario from other player ...");
			if(game.ww2t.ww2tmode == WW2TMode.Scenario)
			{
				game.ww2t.inspection.Clear();
				game.ww2t.selection.DeselectAll();
			}
			
			// StartMatch will log the scenario hash - we override this again when a new match is started from this one
			game.ww2t.scenarioPlayer.StartMatch(utf8ByteArray, randomSeed, otherPlayersGameVersion); 
		}

		// The other side is told it is ready only if StartMatch actually produced a match.
		if(game.ww2t.match != null)
		{
			SendOtherPlayerIsReady();
		}
	}

	public void SendCommand(string command)
	{
		myNetworkView.RPC("ReceiveCommand", PhotonTargets.Others, command);
	}
	
	[PunRPC]
	public void ReceiveCommand(string command)
	{
		game.ww2t.ParseNetworkCommandString(command);
	}

	public void SendScenarioHash()
	{
		myNetworkView.RPC("ReceiveScenarioHash", PhotonTargets.Others, game.ww2t.scenarioPlayer.scenarioMD5, Game.VERSION);
	}
	
	[PunRPC]
	public void ReceiveScenarioHash(string scenarioMD5, string gameVersion)
	{
		game.ww2t.scenarioPlayer.VerifyScenarioHash(scenarioMD5, gameVersion);
	}

	public void SendOtherPlayerIsReady()
	{
		game.vM.Log("Both players ready to play");
		// The sender marks itself connected and releases the hold before telling the other side,
		// which does the same on receipt.
		game.net.isConnectedToOtherPlayer = true;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		game.ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
		myNetworkView.RPC("ReceiveOtherPlayerIsReady", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void ReceiveOtherPlayerIsReady()
	{
		game.vM.Log("Both players ready to play");
		game.net.isConnectedToOtherPlayer = true;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		game.ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}
	
	public void SendStartReadingFromLog()
	{
		myNetworkView.RPC("ReceiveStartReadingFromLog", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void ReceiveStartReadingFromLog()
	{
		// Sets the game-wide flag on the receiving side.
		game.ww2t.isLogReadFromDisk = true;
	}
	
	public void SendStopReadingFromLog()
	{
		myNetworkView.RPC("ReceiveStopReadingFromLog", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void ReceiveStopReadingFromLog()
	{
		game.ww2t.isLogReadFromDisk = false;
	}
}
