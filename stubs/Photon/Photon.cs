// Stand-in for Photon PUN classic (PhotonNetwork, PhotonView, PhotonPlayer, PunBehaviour...): never connected, calls return quietly.
using System;
using UnityEngine;

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum ClientState { Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver, ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver, ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster, ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating }
public enum DisconnectCause { DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic, Exception, InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect, DisconnectByClientTimeout, InternalReceiveException, AuthenticationTicketExpired }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer {
	public int ID;
	public string NickName = "";
	public bool IsLocal;
	public PhotonPlayer(bool isLocal, int actorID, string name) { IsLocal = isLocal; ID = actorID; NickName = name; }
	public string name { get { return NickName; } set { NickName = value; } }
	public bool isLocal { get { return IsLocal; } }
	public bool isMasterClient { get { return PhotonNetwork.isMasterClient && IsLocal; } }
	public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}

public class RoomInfo {
	public string name = "";
	public int playerCount;
	public byte maxPlayers;
	public bool open = true, visible = true;
}

public class Room : RoomInfo { }

public class RoomOptions {
	public byte MaxPlayers;
	public bool IsVisible = true, IsOpen = true;
	public byte maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
	public bool isVisible { get { return IsVisible; } set { IsVisible = value; } }
	public bool isOpen { get { return IsOpen; } set { IsOpen = value; } }
}

public class TypedLobby {
	public string Name = "";
	public LobbyType Type;
	public static readonly TypedLobby Default = new TypedLobby();
	public TypedLobby() { }
	public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
}

public struct PhotonMessageInfo {
	public PhotonPlayer sender;
	public PhotonView photonView;
	public double timestamp;
	public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view) { sender = player; this.timestamp = timestamp / 1000.0; photonView = view; }
}

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	public PhotonPlayer owner;
	public object[] instantiationData;
	public bool isMine { get { return owner == null || owner.IsLocal; } }
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { }
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { }
}

public static class PhotonNetwork {
	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	public static bool offlineMode;
	public static string gameVersion = "";
	public static ConnectionState connectionState = ConnectionState.Disconnected;
	public static PhotonPlayer player = new PhotonPlayer(true, -1, "");
	public static Room room;
	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	public static bool connecting { get { return connectionState == ConnectionState.Connecting; } }
	public static bool connectedAndReady { get { return connected && room != null; } }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return false; } }
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	public static PhotonPlayer[] playerList { get { return new PhotonPlayer[0]; } }
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	public static bool ConnectUsingSettings(string gameVersion) { PhotonNetwork.gameVersion = gameVersion; return false; }
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return false; }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return false; }
	public static bool JoinRoom(string roomName) { return false; }
	public static bool LeaveRoom() { return false; }
	public static void Disconnect() { connectionState = ConnectionState.Disconnected; room = null; }
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) { return null; }
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) { return null; }
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) { return null; }
	public static void Destroy(GameObject go) { }
	public static void Destroy(PhotonView view) { }
	public static void RemoveRPCs(PhotonPlayer targetPlayer) { }
	public static void RemoveRPCs(PhotonView targetPhotonView) { }
}

namespace Photon {

	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	public class PunBehaviour : MonoBehaviour {
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnConnectedToMaster() { }
	}
}

namespace Photon.Realtime {

	public class LoadBalancingClient { }
}

namespace ExitGames.Client.Photon {

	public class PhotonPeer { }
}
