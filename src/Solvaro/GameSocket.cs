using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Solvaro.Connection
{
	/// <summary>
	/// The client's UDP socket (IPv4, any free local port, never blocking). A ping is one datagram
	/// 'P' + the 8-byte send time in ms; the server sends it back unchanged, and the difference to
	/// the receive time is the round-trip time.
	/// </summary>
	public class GameSocket
	{
		const byte kPingMark = (byte)'P';
		const int kPingSize = 9;
		const int kBufferSize = 2048;

		static readonly Stopwatch msClock = Stopwatch.StartNew();

		readonly Socket mSocket;
		readonly byte[] mBuffer = new byte[kBufferSize];
		/// <summary>
		/// Latest unread round-trip time (ms) per server.
		/// </summary>
		readonly Dictionary<IPEndPoint, int> mPingRTT = new Dictionary<IPEndPoint, int>();

		public GameSocket()
		{
			mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			mSocket.Blocking = false;
			mSocket.Bind(new IPEndPoint(IPAddress.Any, 0));
		}

		public void Ping(IPEndPoint server)
		{
			byte[] packet = new byte[kPingSize];
			packet[0] = kPingMark;
			BitConverter.GetBytes(msClock.ElapsedMilliseconds).CopyTo(packet, 1);
			Send(packet, server);
		}

		/// <summary>
		/// The round-trip time in ms of the latest ping reply from the server that has not been read
		/// yet; -1 when no new reply has arrived.
		/// </summary>
		public int GetPingRTT(IPEndPoint server)
		{
			ClearQueues();
			int rtt;
			if (!mPingRTT.TryGetValue(server, out rtt))
				return -1;
			mPingRTT.Remove(server);
			return rtt;
		}

		/// <summary>
		/// Reads every datagram that has arrived, so none pile up in the socket: ping replies are
		/// noted per sender, anything else is dropped.
		/// </summary>
		public void ClearQueues()
		{
			try
			{
				while (mSocket.Available > 0)
				{
					EndPoint from = new IPEndPoint(IPAddress.Any, 0);
					int size = mSocket.ReceiveFrom(mBuffer, ref from);
					if (size == kPingSize && mBuffer[0] == kPingMark)
						mPingRTT[(IPEndPoint)from] = (int)(msClock.ElapsedMilliseconds - BitConverter.ToInt64(mBuffer, 1));
				}
			}
			catch (SocketException e)
			{
				// e.g. a "port unreachable" report for an earlier ping while no server listens.
				UnityEngine.Debug.LogWarning("[GameSocket] receive: " + e.SocketErrorCode);
			}
		}

		/// <summary>
		/// Sends one datagram; false when the network refused it.
		/// </summary>
		internal bool Send(byte[] data, IPEndPoint to)
		{
			try
			{
				mSocket.SendTo(data, to);
				return true;
			}
			catch (SocketException e)
			{
				UnityEngine.Debug.LogWarning("[GameSocket] send to " + to + ": " + e.SocketErrorCode);
				return false;
			}
		}
	}
}
