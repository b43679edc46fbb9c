/*
 * Discovers a LAN peer. The host sends its IP as ASCII text to a broadcast address on
 * BROADCAST_PORT, read from broadcast_address.txt. The joining side listens on that port with an
 * async receive loop and stores the latest text in ipReceived, which Net.Update polls.
 * StopUDPClient closes and nulls both sockets and is also called from the constructor.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class UDPBroadcast
{
	public string ipReceived;

	UdpClient sender;
	UdpClient receiver;
	IPEndPoint iep;
	
	public UDPBroadcast(Net net_)
	{
		ipReceived = string.Empty;
		StopUDPClient();
	}

	public void StartBroadcastingIP()
	{
		sender = new UdpClient(AddressFamily.InterNetwork);
		// The address file lives under Application.dataPath and is trimmed; a missing file or
		// unparseable text throws here.
		iep = new IPEndPoint(IPAddress.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "broadcast_address.txt")).Trim()), Net.BROADCAST_PORT);
	}

	public void BroadcastIP()
	{
		string ip = Network.player.ipAddress.ToString();
		if(ip != string.Empty)
		{
			Byte[] sendBytes = Encoding.ASCII.GetBytes(ip);
			// ASCII encodes one byte per character, so ip.Length equals the byte count.
			sender.Send(sendBytes, ip.Length, iep);
		}
	}

	public void StopUDPClient()
	{
		if(sender != null)
		{
			try
			{
				sender.Close();
			}
			catch(System.Exception e)
			{
				Debug.Log("Could not close udp client: " + e.ToString());
			}
			sender = null;
		}
		
		if(receiver != null)
		{
			try
			{
				receiver.Close();
			}
			catch(System.Exception e)
			{
				Debug.Log("Could not close udp client: " + e.ToString());
			}
			receiver = null;
		}
	}

	public void StartReceivingIP()
	{
		ipReceived = string.Empty;
		try
		{
			// The socket is created only once, so a repeat call while already listening just
			// clears ipReceived.
			if(receiver == null)
			{
				receiver = new UdpClient(Net.BROADCAST_PORT);
				receiver.BeginReceive(new AsyncCallback(ReceiveData), null);
			}
		}
		catch(SocketException e)
		{
			Debug.Log(e.Message);
		}
	}
	
	private void ReceiveData(IAsyncResult result)
	{
		IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, Net.BROADCAST_PORT);
		Byte[] receivedBytes;
		// After StopUDPClient has nulled receiver, a pending callback returns without reading.
		if(receiver != null)
		{
			receivedBytes = receiver.EndReceive(result, ref ipEndPoint);
		}
		else
		{
			return;
		}
		// The receive is re-armed before the text is stored, so each later broadcast replaces
		// ipReceived.
		receiver.BeginReceive(new AsyncCallback(ReceiveData), null);
		ipReceived = Encoding.ASCII.GetString(receivedBytes);
	}
	
	void OnDisable()
	{
		StopUDPClient();
	}
}
