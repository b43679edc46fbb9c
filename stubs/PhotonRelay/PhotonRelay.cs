// Stand-in for Photon's relay server: a TCP server on this machine keeping rooms of players (the first in a room is its master client) and passing their instantiations and RPCs between them, buffered ones also to later joiners.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class PhotonRelay {

	class Peer {
		public int id;
		public TcpClient client;
		public BinaryWriter writer;
		public RelayRoom room;
	}

	class RelayRoom {
		public string name;
		public int maxPlayers;
		public int lastID;
		public List<Peer> peers = new List<Peer>();
		public List<Tuple<char, int, byte[]>> buffer = new List<Tuple<char, int, byte[]>>();
	}

	TcpListener listener;
	Dictionary<string, RelayRoom> rooms = new Dictionary<string, RelayRoom>();

	public PhotonRelay(string address, int port) {
		listener = new TcpListener(IPAddress.Parse(address), port);
		listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Stop();
		lock (rooms) {
			foreach (Peer peer in rooms.Values.SelectMany(r => r.peers).ToList()) peer.client.Close();
		}
	}

	void Accept() {
		try {
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		} catch (SocketException) { }
	}

	void Serve(TcpClient client) {
		Peer peer = new Peer { client = client, writer = new BinaryWriter(client.GetStream()) };
		BinaryReader reader = new BinaryReader(client.GetStream());
		try {
			while (true) {
				char op = reader.ReadChar();
				int actor = reader.ReadInt32();
				byte[] payload = reader.ReadBytes(reader.ReadInt32());
				lock (rooms) Handle(peer, op, actor, payload);
			}
		} catch (Exception) { }
		lock (rooms) Leave(peer);
		client.Close();
	}

	void Handle(Peer peer, char op, int actor, byte[] payload) {
		if (op == 'J') {
			string name = Encoding.UTF8.GetString(payload);
			RelayRoom room;
			if (!rooms.TryGetValue(name, out room)) room = rooms[name] = new RelayRoom { name = name, maxPlayers = actor };
			if (room.maxPlayers > 0 && room.peers.Count >= room.maxPlayers) {
				Send(peer, 'F', 0, new byte[0]);
				return;
			}
			peer.id = ++room.lastID;
			peer.room = room;
			foreach (Peer other in room.peers) Send(other, 'C', peer.id, new byte[0]);
			room.peers.Add(peer);
			Send(peer, 'J', peer.id, room.peers.SelectMany(p => BitConverter.GetBytes(p.id)).ToArray());
			foreach (Tuple<char, int, byte[]> e in room.buffer) Send(peer, e.Item1, e.Item2, e.Item3);
		} else if (op == 'R') {
			peer.room.buffer.RemoveAll(e => e.Item1 == 'B' && e.Item2 == actor);
		} else {
			if (op != 'E') peer.room.buffer.Add(Tuple.Create(op, peer.id, payload));
			foreach (Peer other in peer.room.peers) if (actor == -1 || (actor == 0 && other != peer) || other.id == actor) Send(other, op, peer.id, payload);
		}
	}

	void Leave(Peer peer) {
		if (peer.room == null) return;
		peer.room.peers.Remove(peer);
		peer.room.buffer.RemoveAll(e => e.Item1 == 'B' && e.Item2 == peer.id);
		foreach (Peer other in peer.room.peers) Send(other, 'D', peer.id, new byte[0]);
		if (peer.room.peers.Count == 0) rooms.Remove(peer.room.name);
	}

	static void Send(Peer peer, char op, int actor, byte[] payload) {
		try {
			peer.writer.Write(op);
			peer.writer.Write(actor);
			peer.writer.Write(payload.Length);
			peer.writer.Write(payload);
			peer.writer.Flush();
		} catch (Exception) { }
	}
}
