/*
 * Drives benchmark runs by pushing inspector settings into global engine state. Every frame it
 * re-applies the time scale (zero when frozen) and the LOD bias, so inspector edits take effect
 * during play. In Awake it copies the traffic flag onto the camera's autobahn. Once the autobahn
 * reports ready, it stores the summed road length of all tiles as the maximum position.
 */
using UnityEngine;
using System.Linq;
using UniRx;

public class BenchmarkControl : MonoBehaviour
{
    // Editor parameters
    public AutobahnCamera autobahnCamera;
    [Range(0, 25)]
    public float timeScale = 10.0f;
    [Range(0, 1)]
    public float lodBias = 1f;
    [Range(0, 0.2f)]
    public float largeDecoCulling = 0.01f;
    [Range(0, 0.2f)]
    public float smallDecoCulling = 0.02f;
    public bool quitAfterCycle = false;
    public bool freezeTime = false;
    public bool spawnTraffic = false;
    public bool overwriteCulling = false;


    // Private members
    private float maxBahnPosition = float.MaxValue;
    private float _largeDecoCulling = 0.0f;
    private float _smallDecoCulling;

    void Awake()
    {
        if (autobahnCamera != null)
        {
            // Done in Awake because Unity runs every Awake before any Start.
            autobahnCamera.autobahn.spawnTraffic = spawnTraffic;
        }
    }

    // Use this for initialization
    void Start()
    {
        // A time scale of zero stops physics and scaled time.
        Time.timeScale = freezeTime ? 0.0f : timeScale;

        if (autobahnCamera != null)
        {
            autobahnCamera.autobahn.OnReady.Subscribe((autobahn) =>
            {
                // Worked example: tiles with road lengths 100, 200 and 50 give 350.
                this.maxBahnPosition = autobahn.worldTiles.Select(tile => tile.tileInfo.roadLength).Sum();
            });
        }
    }
    // Update is called once per frame
    void Update()
    {
        // This repeats the Start assignment each frame, so slider changes apply live.
        Time.timeScale = freezeTime ? 0.0f : timeScale;
        QualitySettings.lodBias = lodBias;
    }
}
