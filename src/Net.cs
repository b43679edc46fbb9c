/*
 * Finds a second player and keeps one network link to them, either over Unity's built-in
 * networking on the LAN or through a Photon room. On the LAN, the host broadcasts its IP each
 * second through UDPBroadcast while the joining side listens. Update polls the address that
 * arrives and calls StartClient. On connection the server spawns the UnityNetSync prefab, or the
 * Photon master client spawns the PhotonNetSync scene object, and that object registers itself
 * through SetNetSync. netSync then runs the start-of-match handshake through
 * SendRequestStartGamePlay. Disconnect callbacks reset isConnectedToOtherPlayer and isOnline and
 * refresh the current phase; StopNetwork tears both transports down.
 */
using UnityEngine;
using System.Net.Sockets;

public class Net : Photon.PunBehaviour
{
	public GameObject unityNetSyncPrefab;
	public GameObject photonNetSyncPrefab;

	Game game;

	UDPBroadcast udpBroadcast;
	public NetSync netSync;

	/// <summary>
	/// Applied to Network.sendRate only in StartServer, so only the server side sets it here.
	/// </summary>
	static int SEND_RATE = 2;
	
	public static int BROADCAST_PORT = 11111; // game uses this port to find player in lan
	public static int GAME_PORT = 22222; // game uses this port to communicate with other player

	/// <summary>
	/// Keeps Update from touching udpBroadcast before Initialize has created it.
	/// </summary>
	bool isInitialized = false;

	/// <summary>
	/// Set true only by the NetSync ready handshake; TestDisconnect cleans up only while it is
	/// true.
	/// </summary>
	public bool isConnectedToOtherPlayer = false;
	public bool isOnline = false;
	public string password;
	public string photonRoomID;
	public bool isHost = false;

	public static bool DONT_SEND_OVER_NETWORK = false;

	public void Initialize(Game game_)
	{
		game = game_;
		// With auto-join off, Photon calls OnConnectedToMaster after ConnectUsingSettings, and the
		// room is joined there directly.
		PhotonNetwork.autoJoinLobby = false;
		udpBroadcast = new UDPBroadcast(this);
		isInitialized = true;
	}

	public void SetNetSync(NetSync netSync_)
	{
		netSync = netSync_;
	}

	void Update()
	{
		if(isInitialized)
		{
			// ipReceived is written by the UDP receive callback and read here on the main loop. It
			// is cleared before connecting, but each later broadcast fills it again until
			// OnConnectedToServer closes the receiver.
			if(udpBroadcast.ipReceived != string.Empty)
			{
				string ipToConnect = udpBroadcast.ipReceived;
				udpBroadcast.ipReceived = string.Empty;
				StartClient(ipToConnect);
			}
		}
	}
	
	public void StartBroadcastingIP()
	{
		isHost = true;
		isOnline = true;
		isConnectedToOtherPlayer = false;
		udpBroadcast.StartBroadcastingIP();
		// Calls BroadcastIP after one second and then every second, until OnPlayerConnected or
		// StopNetwork cancels it.
		InvokeRepeating("BroadcastIP", 1.0f, 1.0f);
	}
	
	void BroadcastIP()
	{
		game.vM.Log("Waiting for other player to join ...");
		udpBroadcast.BroadcastIP();
	}
	
	public void StartReceivingIP(string password_)
	{
		isHost = false;
		isOnline = true;
		isConnectedToOtherPlayer = false;
		// Kept so that StartClient, and the re-listen in TestDisconnect, send the same password to
		// the server.
		password = password_;
		udpBroadcast.StartReceivingIP();
		game.vM.Log("Waiting for master to start game...");
	}
	
	public bool StartServer(string password)
	{
		bool ret = true;
		Network.sendRate = SEND_RATE;
		Network.incomingPassword = password;
		// Allows a single incoming connection on GAME_PORT without NAT. The client's password must
		// match the incomingPassword set above.
		NetworkConnectionError error = Network.InitializeServer(1, GAME_PORT, false);
		if(error == NetworkConnectionError.NoError)
		{
			game.vM.Log("Master started");
		}
		else
		{
			ret = false;
			game.vM.Log("Error starting Master: " + error);
		}
		
		return ret;
	}
	
	public void StartClient(string ip)
	{
		NetworkConnectionError error = Network.Connect(ip, GAME_PORT, password);
		if(error == NetworkConnectionError.NoError)
		{
			game.vM.Log("Connecting to Master...");
		}
		else
		{
			game.vM.Log("Error connecting to Master: " + error, Game.LOG_TYPE_ERROR);
		}
	}

	public void StopNetwork()
	{
		isOnline = false;
		isConnectedToOtherPlayer = false;
		
		// Unity networking is torn down only when a connection exists; with zero connections these
		// calls are skipped.
		if(Network.connections.Length > 0)
		{
			Network.RemoveRPCs(Network.player);
			Network.DestroyPlayerObjects(Network.player);
			Network.Disconnect();
		}

		if(PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}

		if(netSync != null)
		{
			// Picks the cast by runtime type: a PhotonNetSync takes this branch, and any other
			// NetSync is cast to UnityNetSync.
			if(netSync.GetType().IsAssignableFrom(typeof(PhotonNetSync)))
			{
				// This check is necessary for some reason because calling Destroy on the null
				// reference of a destroyed object does not throw exception (at least on Android)
				try
				{
					GameObject go = ((PhotonNetSync)netSync).gameObject;
					if(go != null)
					{
						Destroy(go);
					}
				}
				catch(MissingReferenceException ee)
				{
					Game.DefNull(ee);
				}
			}
			else
			{
				GameObject go = ((UnityNetSync)netSync).gameObject;
				if(go != null)
				{
					Destroy(go);
				}
			}
			// Clearing netSync lets OnPlayerConnected or OnJoinedRoom spawn a fresh sync object on
			// the next connection.
			netSync = null;
		}
		
		udpBroadcast.StopUDPClient();
		
		// Only the host path through StartBroadcastingIP schedules BroadcastIP.
		if(isHost)
		{
			CancelInvoke("BroadcastIP");
		}
		
		game.vM.Log("Network stopped");
	}
	
	void OnServerInitialized()
	{
		game.vM.Log("Master initialized");
	}
	
	void OnPlayerConnected(NetworkPlayer player)
	{
		game.vM.Log("Other player connected, setting up scenario ...");
		
		// Drops RPCs buffered from this player before a new handshake starts.
		Network.RemoveRPCs(player);
		CancelInvoke("BroadcastIP");
		udpBroadcast.StopUDPClient();
		// Only the server spawns the sync object. Its OnNetworkInstantiate calls SetNetSync, and
		// the handshake below needs netSync to be set.
		if(Network.isServer && netSync == null)
		{
			Network.Instantiate(unityNetSyncPrefab, Vector3.zero, Quaternion.identity, 0);
		}
		
		// Starting syncing:
		if(Network.connections.Length == 1)
		{
			// Starts the handshake only when exactly one peer is connected. It sends this side's
			// sync choice and host flag.
			netSync.SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, isHost);
		}
	}
	
	void OnConnectedToServer()
	{
		udpBroadcast.StopUDPClient();
		game.vM.Log("Connected to Master");
		
	}
	
	void OnFailedToConnect()
	{
		game.vM.Log("Failed to connect to Master", Game.LOG_TYPE_ERROR);
	}
	
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		TestDisconnect(player);
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection nD)
	{
		// On the client, the lost link is its own, so it passes its own player.
		TestDisconnect(Network.player);
	}
	
	void TestDisconnect(NetworkPlayer player)
	{
		// Does nothing unless the ready handshake had completed, so a drop before that neither
		// cleans up nor resumes discovery.
		if(isConnectedToOtherPlayer)
		{
			isConnectedToOtherPlayer = false;
			
			Network.RemoveRPCs(player);
			Network.DestroyPlayerObjects(player);

			if(netSync != null)
			{
				// This check is necessary for some reason because calling Destroy on the null
				// reference of a destroyed object does not throw exception (at least on Android)
				try
				{
					GameObject go = ((UnityNetSync)netSync).gameObject;
					if(go != null)
					{
						Destroy(go);
					}
				}
				catch(MissingReferenceException ee)
				{
					Game.DefNull(ee);
				}
				netSync = null;
			}
			
			// Without internet the side stays offline. Otherwise it returns to its discovery role:
			// a client listens again with its stored password, and the server broadcasts again.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				game.vM.Log("We lost connection");
				isOnline = false;
			}
			else
			{
				game.vM.Log("Client with IP " + player.ipAddress + " disconnected");
				if(Network.isClient)
				{
					StartReceivingIP(password);
				}
				else
				{
					StartBroadcastingIP();
				}
			}

			Phase curPhase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if(curPhase != null)
			{
				curPhase.Refresh();
			}
		}
	}

	public void ConnectToPhoton(string roomID, bool isHost_)
	{
		// When already online in a full room of two, netSync exists and only the start request is
		// resent. Otherwise a fresh Photon connection is made.
		if(isOnline && PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 2)
		{
			// Masterclient clicks, both clients connected
			netSync.SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, isHost);
		}
		else
		{
			photonRoomID = roomID;
			isHost = isHost_;

			try
			{
				if(PhotonNetwork.connectionState == ConnectionState.Connected)
				{
					// StopNetwork resets the flags and destroys netSync before reconnecting.
					// isHost has already been set above, so StopNetwork uses the new value.
					StopNetwork();
				}
				// Game.VERSION is passed as the Photon game version, so only clients with the same
				// version share rooms.
				PhotonNetwork.ConnectUsingSettings(Game.VERSION);
			}
			catch(System.Net.Sockets.SocketException ee)
			{
				game.vM.Log("Service not reacheable (1)... please try again later", Game.LOG_TYPE_ERROR);
				Game.DefNull(ee);
			}
		}
	}

	public override void OnConnectedToMaster()
	{
		base.OnConnectedToMaster();

		RoomOptions roomOptions = new RoomOptions();
		// A hidden room of two can be joined only by its exact ID, which is photonRoomID from
		// ConnectToPhoton.
		roomOptions.maxPlayers = 2;
		roomOptions.isVisible = false;
		roomOptions.isOpen = true;
		try
		{
			PhotonNetwork.JoinOrCreateRoom(photonRoomID, roomOptions, null);
			// Read right after the join request, not after the join completes.
			isOnline = PhotonNetwork.connectedAndReady;
		}
		catch(System.Net.Sockets.SocketException ee)
		{
			game.vM.Log("Service not reacheable (3)... please try again later", Game.LOG_TYPE_ERROR);
			Game.DefNull(ee);
		}
	}

	public override void OnJoinedRoom()
	{
		base.OnJoinedRoom();

		game.vM.Log("Joined room, waiting for other player to connect ...");
		// Only the master client creates the shared "PhotonNetSync" object. Its
		// OnPhotonInstantiate registers it on every client.
		if(PhotonNetwork.isMasterClient)
		{
			if(netSync == null)
				PhotonNetwork.InstantiateSceneObject("PhotonNetSync", Vector3.zero, Quaternion.identity, 0, new object[1]);
		}
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		base.OnPhotonPlayerConnected(player);

		PhotonNetwork.RemoveRPCs(player);

		// The handshake starts once the room holds both players; netSync was set when the object
		// spawned after OnJoinedRoom.
		if(PhotonNetwork.room.playerCount == 2)
		{
			// Masterclient clicks, other client has room selected
			netSync.SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, isHost);
		}
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		Debug.Log("Other player disconnected");

		PhotonNetwork.RemoveRPCs(player);

		if(isConnectedToOtherPlayer)
		{
			game.vM.Log("Lost connection to other player, please wait for other player to reconnect");
			isConnectedToOtherPlayer = false;
			// Stays true while still connected to Photon, so a later ConnectToPhoton can take its
			// resend branch once the room is full again.
			isOnline = PhotonNetwork.connectedAndReady;

			Phase curPhase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if(curPhase != null)
			{
				curPhase.Refresh();
			}
		}

		base.OnPhotonPlayerDisconnected(player);
	}

	public override void OnDisconnectedFromPhoton()
	{
		// StopNetwork clears isOnline before calling PhotonNetwork.Disconnect, so a deliberate
		// stop logs nothing here.
		if(isOnline)
		{
			game.vM.Log("Lost network connection, please try to reconnect");
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			Phase curPhase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if(curPhase != null)
			{
				curPhase.Refresh();
			}
		}

		base.OnDisconnectedFromPhoton();
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
		if(isOnline)
		{
			game.vM.Log("Connection failed (1), please try to connect anew " + cause.ToString());
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			Phase curPhase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if(curPhase != null)
			{
				curPhase.Refresh();
			}
		}

		base.OnConnectionFail(cause);
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		if(isOnline)
		{
			game.vM.Log("Connection failed (2), please try later " + cause.ToString());
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			Phase curPhase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if(curPhase != null)
			{
				curPhase.Refresh();
			}
		}

		base.OnFailedToConnectToPhoton(cause);
	}
}
