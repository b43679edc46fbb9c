using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class UDPBroadcast
{
	public string ipReceived;

	UdpClient sender;
	UdpClient receiver;
	
	public UDPBroadcast(Net net_)
	{
		ipReceived = string.Empty;
		StopUDPClient();
	}

	public void StartBroadcastingIP()
	{
		sender = new UdpClient(Net.BROADCAST_PORT, AddressFamily.InterNetwork);
		IPEndPoint iep = new IPEndPoint(IPAddress.Broadcast, Net.BROADCAST_PORT);
		sender.Connect(iep);
	}

	public void BroadcastIP()
	{
		string ip = Network.player.ipAddress.ToString();
		if(ip != string.Empty)
		{
			Byte[] sendBytes = Encoding.ASCII.GetBytes(ip);
			sender.Send(sendBytes, ip.Length);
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
		if(receiver != null)
		{
			receivedBytes = receiver.EndReceive(result, ref ipEndPoint);
		}
		else
		{
			return;
		}
		receiver.BeginReceive(new AsyncCallback(ReceiveData), null);
		ipReceived = Encoding.ASCII.GetString(receivedBytes);
	}
	
	void OnDisable()
	{
		StopUDPClient();
	}
}
