// Stand-in for Photon PUN classic (PhotonNetwork, PhotonView, PhotonPlayer, PunBehaviour...): works against the relay stand-in (stubs/PhotonRelay) at the address in the data folder's photon_server.txt, delivering callbacks, instantiations and RPCs from the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public enum ConnectionState { Disconnected, Connected }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerLogic }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer {
	public int ID;
	public string NickName = "";
	public bool IsLocal;
	public PhotonPlayer(bool isLocal, int actorID, string name) { IsLocal = isLocal; ID = actorID; NickName = name; }
	public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}

public class Room {
	public string name = "";
	public int playerCount;
	public byte maxPlayers;
	public bool open = true, visible = true;
}

public class RoomOptions {
	public byte MaxPlayers;
	public bool IsVisible = true, IsOpen = true;
	public byte maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
	public bool isVisible { get { return IsVisible; } set { IsVisible = value; } }
	public bool isOpen { get { return IsOpen; } set { IsOpen = value; } }
}

public class TypedLobby { }

public class ServerSettings {
	public string ServerAddress;
	public int ServerPort;
}

public struct PhotonMessageInfo {
	public PhotonPlayer sender;
	public PhotonView photonView;
	public double timestamp;
	public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view) { sender = player; this.timestamp = timestamp / 1000.0; photonView = view; }
}

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, parameters); }
}

public static class PhotonNetwork {
	public static bool autoJoinLobby = true;
	public static string gameVersion = "";
	public static ConnectionState connectionState = ConnectionState.Disconnected;
	public static PhotonPlayer player = new PhotonPlayer(true, -1, "");
	public static PhotonPlayer masterClient;
	public static Room room;
	static List<PhotonPlayer> players = new List<PhotonPlayer>();
	static Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static ConcurrentQueue<Action> incoming = new ConcurrentQueue<Action>();
	static TcpClient client;
	static BinaryWriter writer;
	static Room joining;
	static int lastViewID;

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	public static bool connectedAndReady { get { return connected; } }
	public static bool isMasterClient { get { return room != null && masterClient == player; } }

	public static ServerSettings PhotonServerSettings {
		get {
			string[] address = File.ReadAllText(Path.Combine(Application.dataPath, "photon_server.txt")).Trim().Split(':');
			return new ServerSettings { ServerAddress = address[0], ServerPort = int.Parse(address[1]) };
		}
	}

	public static bool ConnectUsingSettings(string gameVersion) {
		PhotonNetwork.gameVersion = gameVersion;
		ServerSettings settings = PhotonServerSettings;
		TcpClient c;
		try {
			c = new TcpClient(settings.ServerAddress, settings.ServerPort);
		} catch (SocketException) {
			incoming.Enqueue(() => SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect));
			// Unlike PUN, which reports a failed connection only through OnFailedToConnectToPhoton
			// and does not throw, this stub queues that callback and then rethrows the
			// SocketException to the caller.
			throw;
		}
		client = c;
		writer = new BinaryWriter(c.GetStream());
		connectionState = ConnectionState.Connected;
		new Thread(() => Receive(c)) { IsBackground = true }.Start();
		// OnConnectedToMaster fires here even when autoJoinLobby is true, and no lobby is joined,
		// whereas PUN would join the lobby and call OnJoinedLobby instead; gameVersion is never
		// sent.
		incoming.Enqueue(() => { SendMonoMessage("OnConnectedToPhoton"); SendMonoMessage("OnConnectedToMaster"); });
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		// The lobby argument is ignored, and a null roomOptions throws here, whereas PUN accepts
		// null and uses default options.
		joining = new Room { name = roomName, maxPlayers = roomOptions.MaxPlayers, open = roomOptions.IsOpen, visible = roomOptions.IsVisible };
		Send('J', roomOptions.MaxPlayers, Encoding.UTF8.GetBytes(roomName));
		return true;
	}

	public static void Disconnect() {
		// Throws when there is no open connection, since client is then null; PUN's Disconnect
		// does not.
		client.Close();
		client = null;
		connectionState = ConnectionState.Disconnected;
		room = null;
		masterClient = null;
		players.Clear();
		foreach (PhotonView view in views.Values) UnityEngine.Object.Destroy(view.gameObject);
		views.Clear();
		incoming.Enqueue(() => SendMonoMessage("OnDisconnectedFromPhoton"));
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		// There is no master-client check and the group is ignored, whereas PUN refuses this call
		// from a client that is not the master and returns null.
		object[] e = { prefabName, ++lastViewID, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w, data };
		Send('I', 0, Serialize(e));
		return Instantiate(player, e);
	}

	public static void RemoveRPCs(PhotonPlayer targetPlayer) {
		Send('R', targetPlayer.ID, new byte[0]);
	}

	public static void DispatchIncomingCommands() {
		Action a;
		while (incoming.TryDequeue(out a)) Engine.Guard(a);
	}

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters) {
		object[] e = { view.viewID, methodName, parameters };
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered) Execute(e);
		int to = target == PhotonTargets.MasterClient ? masterClient.ID : 0;
		Send(target.ToString().Contains("Buffered") ? 'B' : 'E', to, Serialize(e));
	}

	static GameObject Instantiate(PhotonPlayer sender, object[] e) {
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Engine.prefabs.Last(g => g.transform.parent == null && g.name == (string)e[0]), new Vector3((float)e[2], (float)e[3], (float)e[4]), new Quaternion((float)e[5], (float)e[6], (float)e[7], (float)e[8]));
		PhotonView view = go.GetComponent<PhotonView>();
		view.viewID = (int)e[1];
		views[view.viewID] = view;
		foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) Engine.Call(m, "OnPhotonInstantiate", new PhotonMessageInfo(sender, 0, view));
		return go;
	}

	static void Execute(object[] e) {
		// An unknown view ID throws KeyNotFoundException here, whereas PUN logs and drops the RPC.
		foreach (MonoBehaviour m in views[(int)e[0]].GetComponents<MonoBehaviour>()) {
			// Only public methods are found, and an overloaded name throws
			// AmbiguousMatchException, while PUN also calls non-public PunRPC methods.
			MethodInfo method = m.GetType().GetMethod((string)e[1]);
			if (method != null && method.IsDefined(typeof(PunRPC))) method.Invoke(m, (object[])e[2]);
		}
	}

	static void SendMonoMessage(string method, params object[] args) {
		foreach (GameObject root in Engine.Roots) foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>()) Engine.Call(m, method, args);
	}

	static void Send(char op, int actor, byte[] payload) {
		try {
			writer.Write(op);
			writer.Write(actor);
			writer.Write(payload.Length);
			writer.Write(payload);
			writer.Flush();
		} catch (IOException) { }
	}

	static void Receive(TcpClient c) {
		BinaryReader reader = new BinaryReader(c.GetStream());
		try {
			while (true) {
				char op = reader.ReadChar();
				int actor = reader.ReadInt32();
				byte[] payload = reader.ReadBytes(reader.ReadInt32());
				incoming.Enqueue(() => { if (client == c) Handle(op, actor, payload); });
			}
		} catch (Exception) {
			incoming.Enqueue(() => { if (client == c) { Disconnect(); SendMonoMessage("OnConnectionFail", DisconnectCause.DisconnectByServerLogic); } });
		}
	}

	static void Handle(char op, int actor, byte[] payload) {
		PhotonPlayer other = players.Find(p => p.ID == actor);
		if (op == 'J') {
			player.ID = actor;
			players = Enumerable.Range(0, payload.Length / 4).Select(i => BitConverter.ToInt32(payload, i * 4)).Select(id => id == actor ? player : new PhotonPlayer(false, id, "")).ToList();
			masterClient = players[0];
			room = joining;
			room.playerCount = players.Count;
			SendMonoMessage("OnJoinedRoom");
		} else if (op == 'F') {
			SendMonoMessage("OnPhotonJoinRoomFailed", (object)new object[] { (short)32765, "Game full" });
		} else if (op == 'C') {
			// Nicknames are never sent, so remote players always have an empty NickName, unlike
			// PUN, which shares them.
			other = new PhotonPlayer(false, actor, "");
			players.Add(other);
			room.playerCount = players.Count;
			SendMonoMessage("OnPhotonPlayerConnected", other);
		} else if (op == 'D') {
			players.Remove(other);
			masterClient = players[0];
			room.playerCount = players.Count;
			SendMonoMessage("OnPhotonPlayerDisconnected", other);
		} else if (op == 'I') {
			Instantiate(other, (object[])Read(new BinaryReader(new MemoryStream(payload))));
		} else {
			Execute((object[])Read(new BinaryReader(new MemoryStream(payload))));
		}
	}

	static byte[] Serialize(object o) {
		MemoryStream stream = new MemoryStream();
		Write(new BinaryWriter(stream), o);
		return stream.ToArray();
	}

	static void Write(BinaryWriter w, object o) {
		if (o == null) {
			w.Write('n');
		} else if (o is bool b) {
			w.Write('b');
			w.Write(b);
		} else if (o is int i) {
			w.Write('i');
			w.Write(i);
		} else if (o is float f) {
			w.Write('f');
			w.Write(f);
		} else if (o is string s) {
			w.Write('s');
			w.Write(s);
		} else if (o is byte[] a) {
			w.Write('a');
			w.Write(a.Length);
			w.Write(a);
		} else {
			object[] l = (object[])o;
			w.Write('l');
			w.Write(l.Length);
			foreach (object e in l) Write(w, e);
		}
	}

	static object Read(BinaryReader r) {
		switch (r.ReadChar()) {
			case 'b': return r.ReadBoolean();
			case 'i': return r.ReadInt32();
			case 'f': return r.ReadSingle();
			case 's': return r.ReadString();
			case 'a': return r.ReadBytes(r.ReadInt32());
			case 'l': return Enumerable.Range(0, r.ReadInt32()).Select(i => Read(r)).ToArray();
			default: return null;
		}
	}
}

namespace Photon {

	public class MonoBehaviour : UnityEngine.MonoBehaviour { }

	public class PunBehaviour : MonoBehaviour {
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnConnectedToMaster() { }
	}
}

namespace Photon.Realtime {

	public class LoadBalancingClient { }
}

namespace ExitGames.Client.Photon {

	public class PhotonPeer { }
}
