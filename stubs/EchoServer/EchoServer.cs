// Stand-in for the game server: a UDP echo on a port that sends every datagram (the client's ping) straight back.
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class EchoServer
{
    static volatile UdpClient msClient;
    static Thread msThread;

    /// <summary>Listens on the port (all local addresses) on a background thread; a running server is stopped first.</summary>
    public static void Start(int port)
    {
        Stop();
        UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, port));
        msClient = client;
        msThread = new Thread(() => Serve(client)) { IsBackground = true, Name = "EchoServer" };
        msThread.Start();
    }

    public static void Stop()
    {
        if (msClient == null)
            return;
        UdpClient client = msClient;
        msClient = null;
        client.Close();
        msThread.Join();
        msThread = null;
    }

    static void Serve(UdpClient client)
    {
        while (msClient == client)
        {
            try
            {
                IPEndPoint from = null;
                byte[] data = client.Receive(ref from);
                client.Send(data, data.Length, from);
            }
            catch (SocketException)
            {
                // A closed socket ends the loop above; anything else (a client that went away) is skipped.
            }
            catch (System.ObjectDisposedException)
            {
                return;
            }
        }
    }
}
