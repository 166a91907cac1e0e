using System.IO;
using System.Net;

namespace Solvaro.Connection
{
	/// <summary>
	/// A session with the game server over the client's GameSocket. Messages are collected and go
	/// out together as one datagram on Flush; a send the network refuses closes the session.
	/// </summary>
	public class GameConnection
	{
		readonly GameSocket mSocket;
		readonly IPEndPoint mServer;
		readonly MemoryStream mPending = new MemoryStream();

		public GameConnection(GameSocket socket, IPEndPoint server)
		{
			mSocket = socket;
			mServer = server;
		}

		public bool IsClosed { get; private set; }

		public void Send(byte[] message)
		{
			if (!IsClosed)
				mPending.Write(message, 0, message.Length);
		}

		/// <summary>
		/// Sends the collected messages; with nothing collected, only a forced flush sends (an empty
		/// datagram that keeps the session alive).
		/// </summary>
		public void Flush(bool force)
		{
			if (IsClosed || (mPending.Length == 0 && !force))
				return;
			if (!mSocket.Send(mPending.ToArray(), mServer))
				IsClosed = true;
			mPending.SetLength(0);
		}
	}
}
