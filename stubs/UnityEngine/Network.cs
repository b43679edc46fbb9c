// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, RPC...) and WWW: never connected, calls return quietly.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18, ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69, NATTargetConnectionLost = 71, NATPunchthroughFailed = 73 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public struct NetworkPlayer {
		public string ipAddress, externalIP, guid;
		public int port, externalPort, index;
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer p && p == this; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID {
		public int id;
		public NetworkPlayer owner;
		public bool isMine { get { return owner == Network.player; } }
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
		public bool isMine { get { return viewID.isMine; } }
		public NetworkPlayer owner { get { return viewID.owner; } }
		public void RPC(string name, RPCMode mode, params object[] args) { }
		public void RPC(string name, NetworkPlayer target, params object[] args) { }
	}

	public static class Network {
		public static float sendRate = 15;
		public static string incomingPassword = "";
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		public static NetworkPlayer player = new NetworkPlayer { ipAddress = "127.0.0.1", externalIP = "127.0.0.1", guid = "0" };
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.NoError; }
		public static NetworkConnectionError Connect(string ip, int remotePort) { return NetworkConnectionError.NoError; }
		public static NetworkConnectionError Connect(string ip, int remotePort, string password) { return NetworkConnectionError.NoError; }
		public static void Disconnect() { peerType = NetworkPeerType.Disconnected; }
		public static void Disconnect(int timeout) { Disconnect(); }
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return null; }
		public static void RemoveRPCs(NetworkPlayer player) { }
		public static void RemoveRPCs(NetworkViewID viewID) { }
		public static void RemoveRPCs(NetworkPlayer player, int group) { }
		public static void DestroyPlayerObjects(NetworkPlayer player) { }
		public static void Destroy(NetworkViewID viewID) { }
		public static void Destroy(GameObject go) { }
	}

	public sealed class WWWForm {
		internal Dictionary<string, string> fields = new Dictionary<string, string>();
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
		public void AddField(string fieldName, int i) { fields[fieldName] = i.ToString(); }
		public byte[] data { get { return new byte[0]; } }
	}

	public class WWW : IDisposable {
		public string url;
		public WWW(string url) { this.url = url; }
		public WWW(string url, WWWForm form) : this(url) { }
		public WWW(string url, byte[] postData) : this(url) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public string error { get { return "not connected"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public void Dispose() { }
	}
}
