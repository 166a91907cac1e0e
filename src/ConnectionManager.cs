using System.Net.Sockets;
using System.Net;
using Solvaro.Connection;
using UnityEngine;

public class ConnectionManager : MonoBehaviour
{
    public static readonly int BUFFER_SIZE = 2048;
    public static readonly float FLUSH_INTERVAL = 0.1f;
    public static readonly float PING_INTERVAL = 2.5f;

    void Awake()
    {
        // Singleton. A duplicate, e.g. from a reloaded scene, destroys itself so the existing
        // static socket is kept.
        if (msInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        msInstance = this;
        DontDestroyOnLoad(this);

        msSocket = new GameSocket();
    }

    void Update()
    {
        // Skips a duplicate that is still alive until Destroy takes effect at the end of the
        // frame.
        if (msInstance != this)
            return;

        // Needed in the base instance to stop events from stacking up in the queues
        if (msSocket != null)
            msSocket.ClearQueues();
        
        // Both timers start at zero, so the first flush or ping happens on the first update.
        mTimeToFlush -= Time.deltaTime;
        mTimeToPing -= Time.deltaTime;

        if (msConnection != null)
        {
            if (msConnection.IsClosed)
            {
                // Dropping a closed connection switches back to pinging on the following frames.
                msConnection = null;
            }
            else
            {
                // Flush per the flush interval instead of per the update step
                if (mTimeToFlush <= 0)
                {
                    msConnection.Flush(false);
                    // With a 0.1 s interval there are at most about ten flushes per second,
                    // whatever the frame rate.
                    mTimeToFlush = FLUSH_INTERVAL;
                }
            }
        }
        else
        {
            // No connection active, likely still in the menu part of the game
            if (msSocket != null)
            {
                // Ping the server every so often
                if (mTimeToPing <= 0)
                {
                    msSocket.Ping(mServerAddress);
                    mTimeToPing = PING_INTERVAL;
                }

                // Always check to see if we have a reply
                int rtt = msSocket.GetPingRTT(mServerAddress);
                // -1 means no reply yet; the last measured value is kept.
                if (rtt != -1)
                {
                    mRTT = rtt;
                }
            }
        }
    }

    void OnGUI()
    {
        // Show current ping/RTT
        if (mRTT != -1)
            GUI.Label(new Rect(Screen.width * 0.5f - 35, 0, 70, 50), "RTT: " + mRTT);
    }

    static GameSocket            msSocket;
    static GameConnection        msConnection;

    static ConnectionManager     msInstance;

    float mTimeToFlush = 0.0f;
    float mTimeToPing = 0.0f;

    /// <summary>
    /// -1 hides the RTT label until a first reply arrives.
    /// </summary>
    int mRTT = -1;

    IPEndPoint mServerAddress = new IPEndPoint(IPAddress.Parse(System.Environment.GetEnvironmentVariable("PING_HOST") ?? "127.0.0.1"), int.Parse(System.Environment.GetEnvironmentVariable("PING_PORT") ?? "13888"));
}
