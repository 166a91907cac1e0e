using UnityEngine;

namespace Host
{
    /// <summary>
    /// The water and the trees by the road, as parts of the terrain the road runs through (TerrainPart streams its
    /// tiles and trees along with the road). A river runs beside the right-hand lanes: its tile (WaterPart) switches
    /// its water (WaterSurface) on while a camera sees it, and a car that leaves the road there splashes into it; one
    /// that goes under counts as a car underwater. The WaterController holds the splash, ripple and sound settings.
    /// Trees (TreesCollider) stand beside the left-hand lanes. Blank art; values in the tables.
    /// </summary>
    public static class WaterParts
    {
        // ---- plain data ----

        /// <summary>
        /// The river beside the road (relative to the road's start, x across, z along): its near and far bank, where it
        /// starts and ends, and its depth. The stand-in's ground is flat at 0, so the water stands on it, up to its depth.
        /// </summary>
        const float kRiverNearBank = 14.5f;
        const float kRiverFarBank = 44f;
        const float kRiverStart = 20f;
        const float kRiverEnd = 420f;
        const float kRiverDepth = 3f;

        /// <summary>
        /// The WaterController's level (the one level Car and WaterExplosion know): the ground, since below it nothing
        /// can sink here and Car plays crash sounds only above it.
        /// </summary>
        const float kWaterLevel = 0f;

        const string kSplashAudio = "Splash";
        const string kSplashSmallAudio = "SplashSmall";
        const string kBubbleAudio = "Bubbles";
        const string kSprayAudio = "Spray";
        const float kSplashSeconds = 2f;
        const int kRipples = 8;

        /// <summary>Trees beside the left-hand lanes (x across, z along the road), each a trunk collider.</summary>
        static readonly Vector2[] kTrees =
        {
            new Vector2(-17f, 60f), new Vector2(-19f, 95f), new Vector2(-16.5f, 140f), new Vector2(-18f, 210f),
            new Vector2(-17.5f, 290f), new Vector2(-16f, 360f),
        };
        static readonly Vector3 kTrunk = new Vector3(1.2f, 6f, 1.2f);

        /// <summary>The river, its water and controller, and the trees, for the road's terrain part.</summary>
        public static void AddToGame(TerrainPart terrain, Camera camera)
        {
            GameObject controllerObject = Make.Object("WaterController", null, typeof(WaterController));
            controllerObject.transform.position = new Vector3(0f, kWaterLevel, 0f);
            WaterController controller = controllerObject.GetComponent<WaterController>();
            controller.fullQuality = Make.Object("WaterHigh", controllerObject.transform, typeof(MeshRenderer));
            controller.lowQuality = Make.Object("WaterLow", controllerObject.transform, typeof(MeshRenderer));
            controller.followCamera = camera;
            controller.splashEffect = msSplash.transform;
            controller.splashAudioId = kSplashAudio;
            controller.splashSmallAudioId = kSplashSmallAudio;
            controller.bubbleAudioId = kBubbleAudio;
            controller.rippleEffect = Make.Object("Ripple", controllerObject.transform, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
            controller.effectLimit = kRipples;

            // The water: a trigger box from the ground up to the river's surface, beside the tile it belongs to.
            Vector3 centre = new Vector3((kRiverNearBank + kRiverFarBank) * 0.5f, kRiverDepth, (kRiverStart + kRiverEnd) * 0.5f);
            Vector3 size = new Vector3(kRiverFarBank - kRiverNearBank, kRiverDepth, kRiverEnd - kRiverStart);
            GameObject water = Make.Object("RiverWater", terrain.transform, typeof(BoxCollider), typeof(WaterSurface));
            water.transform.localPosition = centre;
            BoxCollider box = water.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = new Vector3(0f, -kRiverDepth * 0.5f, 0f);

            GameObject tile = Make.Object("River", terrain.terrain, typeof(MeshFilter), typeof(MeshRenderer), typeof(WaterPart));
            tile.transform.localPosition = new Vector3(centre.x, 0f, centre.z);
            tile.GetComponent<MeshFilter>().sharedMesh = Flat("River", size);
            tile.GetComponent<WaterPart>().waterSurface = water.GetComponent<WaterSurface>();

            for (int i = 0; i < kTrees.Length; i++)
            {
                GameObject tree = Make.Object("Tree" + i, terrain.trees, typeof(BoxCollider), typeof(TreesCollider));
                tree.transform.localPosition = new Vector3(kTrees[i].x, 0f, kTrees[i].y);
                tree.GetComponent<BoxCollider>().size = kTrunk;
                tree.GetComponent<BoxCollider>().center = new Vector3(0f, kTrunk.y * 0.5f, 0f);
            }
        }

        static GameObject msSplash;

        /// <summary>The asset: the splash a body makes going in (WaterExplosion: its sound, then its spray at the water level).</summary>
        public static void Build()
        {
            msSplash = Make.Object("Splash", null, typeof(WaterExplosion));
            Make.Object("Spray", msSplash.transform, typeof(ParticleSystem));
            msSplash.GetComponent<WaterExplosion>().blastAudioId = kSprayAudio;
            msSplash.GetComponent<WaterExplosion>().effectLength = kSplashSeconds;
        }

        /// <summary>A flat rectangle of that size (x, z) around the origin.</summary>
        static Mesh Flat(string name, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            Mesh mesh = new Mesh { name = name, vertices = new[] { new Vector3(-h.x, 0f, -h.z), new Vector3(h.x, 0f, -h.z), new Vector3(-h.x, 0f, h.z), new Vector3(h.x, 0f, h.z) } };
            mesh.SetTriangles(new[] { 0, 2, 1, 1, 2, 3 }, 0);
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
