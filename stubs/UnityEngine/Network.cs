// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, RPC...): server and clients over TCP on this machine, messages delivered on the main thread by the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine {

	public enum NetworkConnectionError { NoError = 0, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18, AlreadyConnectedToServer = 16, CreateSocketOrThreadFailure = -2 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum RPCMode { Server = 0, Others = 1, All = 2, AllBuffered = 6 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public struct NetworkPlayer {
		public string ipAddress, externalIP, guid;
		public int port, index;
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer p && p == this; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID {
		public int id;
		public NetworkPlayer owner;
		public override string ToString() { return "AllocatedID: " + id; }
	}

	public struct NetworkMessageInfo {
		public NetworkPlayer sender;
		public NetworkView networkView;
		public double timestamp;
	}

	public class NetworkView : Behaviour {
		public NetworkViewID viewID;
		public int group;
		public NetworkPlayer owner { get { return viewID.owner; } }
		public void RPC(string name, RPCMode mode, params object[] args) { Network.RPC(this, name, mode, args); }
	}

	public static class Network {
		class Peer { public TcpClient tcp; public BinaryWriter writer; public NetworkPlayer player; }
		/// <summary>
		/// This value is ignored and no state synchronisation happens, unlike Unity, which
		/// serializes observed NetworkViews at this rate.
		/// </summary>
		public static float sendRate = 15;
		public static string incomingPassword = "";
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		public static NetworkPlayer player = new NetworkPlayer { ipAddress = IPAddress.Loopback.ToString(), externalIP = IPAddress.Loopback.ToString(), guid = "0" };
		static TcpListener listener;
		static int maxConnections, lastPlayer, lastViewID;
		static List<Peer> peers = new List<Peer>();
		static List<(NetworkPlayer sender, object[] message)> buffer = new List<(NetworkPlayer, object[])>();
		static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();

		public static NetworkPlayer[] connections { get { return peers.Select(p => p.player).ToArray(); } }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			try {
				// The server listens on loopback only and useNat is ignored, whereas Unity's
				// server accepts connections on all interfaces.
				listener = new TcpListener(IPAddress.Loopback, listenPort);
				listener.Start();
			} catch (SocketException) {
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			maxConnections = connections;
			player.index = 0;
			peerType = NetworkPeerType.Server;
			TcpListener l = listener;
			new Thread(() => { try { while (true) Open(l.AcceptTcpClient()); } catch (Exception) { } }) { IsBackground = true }.Start();
			inbox.Enqueue(() => Message("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string ip, int remotePort, string password) {
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
			peerType = NetworkPeerType.Connecting;
			new Thread(() => {
				try {
					Write(Open(new TcpClient(ip, remotePort)), new object[] { "hello", password });
				} catch (Exception) {
					inbox.Enqueue(() => { peerType = NetworkPeerType.Disconnected; Message("OnFailedToConnect", NetworkConnectionError.ConnectionFailed); });
				}
			}) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() {
			Message("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			Close();
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			object[] m = { "instantiate", ++lastViewID, player.index, (prefab as GameObject ?? ((Component)prefab).gameObject).name, group, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w };
			if (isServer) buffer.Add((player, m));
			Send(m);
			return Spawn(prefab, m, player);
		}

		public static void RemoveRPCs(NetworkPlayer player) { buffer.RemoveAll(b => b.sender == player); }
		public static void RemoveRPCs(NetworkViewID viewID) { buffer.RemoveAll(b => (int)b.message[1] == viewID.id && (int)b.message[2] == viewID.owner.index); }
		public static void DestroyPlayerObjects(NetworkPlayer player) {
			foreach (NetworkView v in Views().Where(v => v.owner == player)) Destroy(v.viewID);
		}
		public static void Destroy(NetworkViewID viewID) {
			object[] m = { "destroy", viewID.id, viewID.owner.index };
			Send(m);
			Object.Destroy(Find(m)?.gameObject);
		}

		internal static void RPC(NetworkView view, string name, RPCMode mode, object[] args) {
			object[] m = new object[] { "rpc", view.viewID.id, view.viewID.owner.index, name }.Concat(args).ToArray();
			if (isServer && ((int)mode & 4) != 0) buffer.Add((player, m));
			if (mode != RPCMode.Server || isClient) Send(m);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer)) Invoke(view, name, args);
		}

		internal static void Deliver() {
			while (inbox.TryDequeue(out Action a)) Engine.Guard(a);
		}

		static Peer Open(TcpClient tcp) {
			IPEndPoint remote = (IPEndPoint)tcp.Client.RemoteEndPoint;
			Peer p = new Peer { tcp = tcp, writer = new BinaryWriter(tcp.GetStream()), player = new NetworkPlayer { ipAddress = remote.Address.ToString(), externalIP = remote.Address.ToString(), port = remote.Port } };
			new Thread(() => {
				BinaryReader r = new BinaryReader(tcp.GetStream());
				try {
					while (true) {
						object[] m = new object[r.ReadInt32()];
						for (int i = 0; i < m.Length; i++) {
							switch (r.ReadChar()) {
								case 'b': m[i] = r.ReadBoolean(); break;
								case 'i': m[i] = r.ReadInt32(); break;
								case 'f': m[i] = r.ReadSingle(); break;
								case 's': m[i] = r.ReadString(); break;
								default: m[i] = r.ReadBytes(r.ReadInt32()); break;
							}
						}
						inbox.Enqueue(() => Receive(p, m));
					}
				} catch (Exception) {
					inbox.Enqueue(() => Closed(p));
				}
			}) { IsBackground = true }.Start();
			return p;
		}

		static void Write(Peer p, object[] m) {
			try {
				p.writer.Write(m.Length);
				foreach (object o in m) {
					if (o is bool b) { p.writer.Write('b'); p.writer.Write(b); }
					else if (o is int i) { p.writer.Write('i'); p.writer.Write(i); }
					else if (o is float f) { p.writer.Write('f'); p.writer.Write(f); }
					else if (o is string s) { p.writer.Write('s'); p.writer.Write(s); }
					else { p.writer.Write('y'); p.writer.Write(((byte[])o).Length); p.writer.Write((byte[])o); }
				}
				p.writer.Flush();
			} catch (IOException) {
			}
		}

		static void Send(object[] m) {
			foreach (Peer p in peers.ToList()) Write(p, m);
		}

		static void Receive(Peer p, object[] m) {
			switch ((string)m[0]) {
				case "hello":
					NetworkConnectionError error = (string)m[1] != incomingPassword ? NetworkConnectionError.InvalidPassword : peers.Count >= maxConnections ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
					if (error != NetworkConnectionError.NoError) {
						Write(p, new object[] { "refuse", (int)error });
						p.tcp.Close();
						return;
					}
					p.player.index = ++lastPlayer;
					peers.Add(p);
					Write(p, new object[] { "welcome", p.player.index });
					foreach (var b in buffer) Write(p, b.message);
					Message("OnPlayerConnected", p.player);
					break;
				case "welcome":
					player.index = (int)m[1];
					p.player.index = 0;
					peers.Add(p);
					peerType = NetworkPeerType.Client;
					Message("OnConnectedToServer");
					break;
				case "refuse":
					p.tcp.Close();
					peerType = NetworkPeerType.Disconnected;
					Message("OnFailedToConnect", (NetworkConnectionError)(int)m[1]);
					break;
				// The server applies a client's instantiation but does not forward it to other
				// clients, and the same holds for RPCs and destroys below; Unity relays such calls
				// through the server to every other client as the mode asks.
				case "instantiate":
					if (isServer) buffer.Add((p.player, m));
					Spawn(Engine.prefabs.Last(g => g.transform.parent == null && g.name == (string)m[3]), m, p.player);
					break;
				case "rpc":
					NetworkView view = Find(m);
					if (view == null) Debug.Log("Could not invoke RPC " + m[3] + ": no NetworkView " + m[1]);
					else Invoke(view, (string)m[3], m.Skip(4).ToArray());
					break;
				case "destroy":
					Object.Destroy(Find(m)?.gameObject);
					break;
			}
		}

		static void Closed(Peer p) {
			if (!peers.Remove(p)) return;
			if (isServer) {
				Message("OnPlayerDisconnected", p.player);
			} else {
				Message("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
				Close();
			}
		}

		static void Close() {
			if (listener != null) listener.Stop();
			listener = null;
			foreach (Peer p in peers) p.tcp.Close();
			peers.Clear();
			buffer.Clear();
			peerType = NetworkPeerType.Disconnected;
		}

		static Object Spawn(Object prefab, object[] m, NetworkPlayer sender) {
			Object o = Object.Instantiate(prefab, new Vector3((float)m[5], (float)m[6], (float)m[7]), new Quaternion((float)m[8], (float)m[9], (float)m[10], (float)m[11]));
			NetworkView view = (o as GameObject ?? ((Component)o).gameObject).GetComponent<NetworkView>();
			view.viewID = new NetworkViewID { id = (int)m[1], owner = new NetworkPlayer { index = (int)m[2] } };
			view.group = (int)m[4];
			view.gameObject.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo { sender = sender, networkView = view, timestamp = Time.time });
			return o;
		}

		static IEnumerable<NetworkView> Views() {
			return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<NetworkView>()).ToList();
		}

		static NetworkView Find(object[] m) {
			return Views().FirstOrDefault(v => v.viewID.id == (int)m[1] && v.viewID.owner.index == (int)m[2]);
		}

		static void Invoke(NetworkView view, string name, object[] args) {
			foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>()) {
				MethodInfo f = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// Only the sent arguments are passed, so an RPC method that also takes a trailing
				// NetworkMessageInfo, as Unity allows, fails with a parameter count mismatch.
				if (f != null && f.IsDefined(typeof(RPC), true)) f.Invoke(b, args);
			}
		}

		static void Message(string method, params object[] args) {
			foreach (GameObject root in Engine.Roots)
				foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>())
					if (!b.destroyed && b.enabled) Engine.Call(b, method, args);
		}
	}
}
