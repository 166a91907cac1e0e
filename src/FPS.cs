/*
 * Measures frame rate on the realtime clock, logs average FPS split into menu, game and crash
 * time, shows an FPS readout and steps QualitySettings up or down. Each Update first records the
 * frame into the static counters. Unless the startup delay, a non-default menu mode or blocked
 * input applies, it then adds the frame's rate to an interval sum. When an interval ends, its mean
 * rate feeds a moving average and an eight-slot ring, and once the ring is full its median decides
 * any quality change. Counters and history are static, so they outlast any one instance, and the
 * totals are logged when it is destroyed.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
	public float updateInterval = 0.4f;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
    private float lastUpdate;
    public bool qualityChangeLogicEnabled = true;

    /// <summary>
    /// Seconds left before a quality increase is allowed again; it counts down by frame time and
    /// stops at zero.
    /// </summary>
    private float increaseBlocked   = 0.0f;
    /// <summary>
    /// Lockout added after each decrease; it doubles every time, so successive decreases add 5, 10,
    /// 20 and so on seconds.
    /// </summary>
    private float increaseBlock     = 5.0f;

    /// <summary>
    /// Ring of the last eight interval FPS values (rates, not times), written at FRAMETIMES_IDX.
    /// </summary>
    public static float[] FRAMETIMES    = new float[8];
    /// <summary>
    /// Scratch copy of FRAMETIMES that is sorted to find the median, leaving the ring order intact.
    /// </summary>
    public static float[] FRAMETIMES2   = new float[8];
    public static int FRAMETIMES_IDX    = 0;
    /// <summary>
    /// Counts samples stored since start or since the last quality change; the median is used only
    /// once this reaches the ring length.
    /// </summary>
    public static int FRAMES_SINCE_START= 0;
    public static float averageFps      = 30.0f;
    public static float lowerBound      = 30.0f;
    public static float upperBound      = 50.0f;

    /// <summary>
    /// Seconds of scaled time (Time.deltaTime) skipped at startup before frames count toward an
    /// interval.
    /// </summary>
    private float mSceneLoadingBlock = 0.5f;

    private GUIText mGuiText;

    private struct FrameCounter
    {
        private float frameTime;
        private int frameCount;

        public void Record(float deltaTime)
        {
            frameTime += deltaTime;
            ++frameCount;
        }

        /// <summary>
        /// Frames per second as count over summed time, e.g. 120 frames in 2.0 s gives 60; it is 0
        /// when nothing has been recorded.
        /// </summary>
        public float AverageFps
        {
            get
            {
                if (frameCount == 0 || frameTime == 0.0f)
					return 0.0f;

                return frameCount / frameTime;
            }
        }
    }

    /// <summary>
    /// These are static, so the totals accumulate across every FPS instance and scene for the whole
    /// run.
    /// </summary>
    private static FrameCounter totalFrames;
    private static FrameCounter totalGameFrames;
    private static FrameCounter totalCrashFrames;
    private static FrameCounter totalMenuFrames;

    private static bool msInitialized = false;

    // Use this for initialization
    void Start()
    {
        mGuiText = GetComponent<GUIText>();
        if( !mGuiText )
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            // Disabling the component stops Update, so no measuring or quality logic runs without
            // a label.
            enabled = false;
            return;
        }

        timeleft = updateInterval;
        lastUpdate = Time.realtimeSinceStartup;

        FRAMES_SINCE_START = 0;

        msInitialized = true;
    }

    private void PrintFrameStats()
    {
        Debug.Log(string.Format("[FPS] Average FPS (overall/menu/game/crash): {0:0.00}/{1:0.00}/{2:0.00}/{3:0.00}",
                                 totalFrames.AverageFps, totalMenuFrames.AverageFps, totalGameFrames.AverageFps, totalCrashFrames.AverageFps));
    }

    void OnDestroy()
    {
        PrintFrameStats();
    }
        
	// Update is called once per frame
	void Update()
    {
        float currTime = Time.realtimeSinceStartup;
        // This is a realtime delta, so the measurement ignores Time.timeScale.
        float frameTime = currTime - lastUpdate;

        timeleft -= frameTime;

        lastUpdate = currTime;

        // Paused frames are left out of all four averages.
        if (!TimeManager.IsPaused)
        {
            totalFrames.Record(frameTime);

            if (GameSceneManager.Active != null && GameSceneManager.GameStarted)
            {
                // Game frames are split by whether the player car has crashed; anything outside a
                // started game counts as menu.
                if (PlayerCar.active != null && PlayerCar.active.car.HasCrashed)
                    totalCrashFrames.Record(frameTime);
                else
                    totalGameFrames.Record(frameTime);
            }
            else
                totalMenuFrames.Record(frameTime);
        }

        // 		Subtract a small amount every frame for a couple of seconds after the loading screen exits
        mSceneLoadingBlock -= Time.deltaTime;
        if( mSceneLoadingBlock > 0.0f || (MainMenu.Instance != null && MainMenu.Instance.mode != MainMenu.MenuMode.Default) || GameScene.InputBlocked )
            return;

        timeleft -= frameTime;

        // Summing per-frame rates makes the interval value a mean of rates: frames of 0.02 s and
        // 0.04 s give (50 + 25) / 2 = 37.5.
        accum += (1.0f / frameTime);
		++frames;

        increaseBlocked -= frameTime;
        if (increaseBlocked < 0)
            increaseBlocked = 0;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0f )
        {
            // With time scaled to zero, the interval is dropped without touching the average, the
            // ring or the label.
            if (Time.timeScale > 0.0f)
            {
                float fps = accum / frames;

                // Moving average weighting history 9 to 1: from 30 with a new 40 it becomes (270 +
                // 40) / 10 = 31.
                averageFps = (averageFps * 9.0f + fps) / 10.0f;

                // 		Store the fps into the history array 
                FRAMETIMES[FRAMETIMES_IDX] = fps;
                FRAMETIMES_IDX = (FRAMETIMES_IDX + 1) % FRAMETIMES.Length;
                ++FRAMES_SINCE_START;

                if (FRAMES_SINCE_START >= FRAMETIMES.Length)
                {
                    for (int kk = 0; kk < FRAMETIMES.Length; ++kk)
                        FRAMETIMES2[kk] = FRAMETIMES[kk];

                    /* Insertion sort the data */
                    float temp;
                    int ii, jj;
                    for (ii = 1; ii < FRAMETIMES2.Length; ++ii)
                    {
                        temp = FRAMETIMES2[ii];
                        for (jj = ii - 1; jj >= 0 && FRAMETIMES2[jj] > temp; --jj)
                            FRAMETIMES2[jj + 1] = FRAMETIMES2[jj];
                        FRAMETIMES2[jj + 1] = temp;
                    }

                    // 		Using the median - discarding lows or top values
                    float resultFps = FRAMETIMES2[FRAMETIMES2.Length / 2];
                    // Quality changes only in player builds with the logic enabled, outside a game
                    // scene or before its game starts with input free, and not on legacy devices.
                    if( !Application.isEditor && qualityChangeLogicEnabled )
                    {
                        if( GameSceneManager.Active == null || (!GameSceneManager.GameStarted && !GameScene.InputBlocked ) )
                        {
                            if (!GameSession.IsLegacyDevice())
                            {
                                if (resultFps < FPS.lowerBound)
                                {
                                    // Resetting FRAMES_SINCE_START requires eight new samples at
                                    // the new level before another change, and the growing lockout
                                    // keeps an increase from following a drop right away.
                                    QualitySettings.DecreaseLevel();

                                    FRAMES_SINCE_START = 0;

                                    increaseBlocked += increaseBlock;
                                    increaseBlock *= 2.0f;
                                }
                                else if (resultFps > upperBound && increaseBlocked <= 0.0f)
                                {
                                    QualitySettings.IncreaseLevel();

                                    FRAMES_SINCE_START = 0;
                                }
                            }
                        }
                    }
                }

                // Readout colour: below 10 FPS red, below 28 yellow, otherwise green.
                if (mGuiText != null && mGuiText.enabled )
                {
                    mGuiText.text = System.String.Format("{0:F2} FPS", fps);
                    if (fps < 10)
                        mGuiText.material.color = Color.red;
                    else
                        if (fps < 28)
                            mGuiText.material.color = Color.yellow;
                        else
                            mGuiText.material.color = Color.green;
                }
            }

			// A new interval starts even when timeScale is zero, so samples gathered during it are
			// discarded.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
