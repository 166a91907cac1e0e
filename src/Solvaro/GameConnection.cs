namespace Solvaro.Connection
{
	/// <summary>
	/// A session with the game server, as ConnectionManager flushes it and drops it once closed. Nothing in
	/// the game opens one or gives it a message, so it holds nothing to send and never closes.
	/// </summary>
	public class GameConnection
	{
		public bool IsClosed { get; }

		/// <summary>
		/// Sends the messages collected since the last flush; no caller collects any.
		/// </summary>
		public void Flush(bool force)
		{
		}
	}
}
