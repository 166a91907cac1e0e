using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The power-up side of the assets and of the run: the explosion prefabs (a crash while boosting, the explosive
    /// power-up and a pickup's detonation, dynamite, rockets), the blow power-up's sensor, the rocket collectable and
    /// the rocket strike (GameSceneManager.rocketStrikeAction: the helicopter), the ice-cream cone the ice truck finds
    /// on the road (Autobahn.conePrefab) and the floating "+ coins" text; the special cars' parts (VehicleParts) and
    /// the river and trees (WaterParts) are hooked in from here. Blank art; values in the tables.
    /// </summary>
    public static class PowerUpParts
    {
        // ---- plain data ----

        /// <summary>Explosions: radius, velocity change at the centre (away and up), damage at the centre, blast sound.</summary>
        static readonly (string name, float radius, float force, float upward, float damage, string audio)[] kExplosions =
        {
            ("CrashExplosion", 10f, 20f, 6f, 20000f, "Explosion"),
            ("TntExplosion", 14f, 25f, 8f, 40000f, "TntBlast"),
            ("RocketExplosion", 7f, 15f, 6f, 15000f, "RocketBlast"),
        };

        /// <summary>Seconds an explosion's effect stays before it removes itself.</summary>
        const float kExplosionSeconds = 3f;

        /// <summary>The rocket collectable: its weight among the road's collectables (the coin's is 1), length, height, sound.</summary>
        const float kRocketWeight = 0.2f;
        const float kRocketLength = 2f;
        const float kRocketHeight = 1f;
        const string kRocketAudio = "RocketPickup";

        /// <summary>The strike: the helicopter's lead over the player's speed, its height, gaps ahead, time between rockets.</summary>
        const float kHelicopterSpeed = 50f;
        const float kHelicopterAltitude = 20f;
        const float kHelicopterMinDistance = 25f;
        const float kHelicopterMinDistanceOncoming = 100f;
        const float kHelicopterCooldown = 0.5f;
        const float kBladeSpeed = 720f;
        const string kRocketLaunchAudio = "RocketLaunch";
        const float kRocketSpeed = 100f;

        /// <summary>The ice-cream cone: coins it pays, road length, height, sound.</summary>
        const int kConeAmount = 10;
        const float kConeLength = 2f;
        const float kConeHeight = 1f;
        const string kConeAudio = "IceCream";

        // ---- the assets ----

        static readonly Dictionary<string, Explosion> msExplosions = new Dictionary<string, Explosion>();

        /// <summary>The "+ coins" text that follows the car (pool "Text"), shared by the cone and the ice truck.</summary>
        public static CoinsEarnedText CoinsText;
        /// <summary>The rocket lying in a lane: three collected launch the strike.</summary>
        public static Collectable RocketPickup;
        /// <summary>The ice-cream cone, spinning over its lane; the road lays cones only for the ice truck.</summary>
        public static GameObject Cone;
        /// <summary>The rocket strike: a helicopter that flies up the road and fires homing rockets.</summary>
        public static GameObject Strike;

        /// <summary>
        /// Called by Assets.Build once the game data, the cars and the power-ups exist: the prefabs above, the power-up
        /// prefabs completed, the player and traffic cars equipped (VehicleParts), the water's splash (WaterParts).
        /// </summary>
        public static void Build()
        {
            foreach (var row in kExplosions)
                msExplosions[row.name] = NewExplosion(row.name, row.radius, row.force, row.upward, row.damage, row.audio);
            CoinsText = NewCoinsText();
            RocketPickup = NewRocket();
            Cone = NewCone();
            Strike = NewStrike();
            WaterParts.Build();
            foreach (PowerUpInfo powerUp in Assets.GameData.PowerUps.GetObjects())
                EquipPowerUp(powerUp.powerUpPrefab);
            foreach (PrefabCollection.Entry car in Assets.GameData.PlayerCars.Prefabs)
                VehicleParts.Equip(car.prefab.GetComponent<PlayerCar>());
            foreach (PrefabCollection.Entry car in RunAssets.Cars.Prefabs)
                VehicleParts.EquipTraffic(car.prefab.GetComponent<Car>());
        }

        public static Explosion Explosion(string name)
        {
            return msExplosions[name];
        }

        static Explosion NewExplosion(string name, float radius, float force, float upward, float damage, string audio)
        {
            GameObject go = Make.Object(name, null, typeof(Explosion));
            Make.Object("Fire", go.transform, typeof(ParticleSystem));
            Explosion explosion = go.GetComponent<Explosion>();
            explosion.radius = radius;
            explosion.force = force;
            explosion.upwardForce = upward;
            explosion.damage = damage;
            explosion.blastAudioId = audio;
            explosion.effectLength = kExplosionSeconds;
            return explosion;
        }

        /// <summary>
        /// Completes a power-up prefab: the boost and the explosive blow up with the crash explosion; the blow
        /// power-up's sensor becomes a sensor (SensorBody).
        /// </summary>
        static void EquipPowerUp(GameObject prefab)
        {
            if (prefab.GetComponent<PowerUpBoost>() != null)
                prefab.GetComponent<PowerUpBoost>().crashExplosion = Explosion("CrashExplosion");
            if (prefab.GetComponent<PowerUpExplosive>() != null)
                prefab.GetComponent<PowerUpExplosive>().crashExplosion = Explosion("CrashExplosion");
            PowerUpBlow blow = prefab.GetComponent<PowerUpBlow>();
            if (blow != null)
                SensorBody(blow.sensor.gameObject);
        }

        /// <summary>
        /// A sensor on a car: tagged Sensor, on a kinematic body of its own, so what it touches is its own business
        /// (a trigger on the car's body would hand its touches to Car.OnTriggerEnter, which crashes the car).
        /// </summary>
        public static void SensorBody(GameObject sensor)
        {
            sensor.tag = Tags.Sensor;
            sensor.AddComponent<Rigidbody>().isKinematic = true;
        }

        static CoinsEarnedText NewCoinsText()
        {
            GameObject text = Make.Object("CoinsEarnedText", null, typeof(EasyFontTextMesh), typeof(CoinsEarnedText));
            CoinsEarnedText coins = text.GetComponent<CoinsEarnedText>();
            coins.text = text.GetComponent<EasyFontTextMesh>();
            coins.coin = Make.Object("CoinIcon", text.transform, typeof(MeshRenderer)).transform;
            return coins;
        }

        static Collectable NewRocket()
        {
            GameObject rocket = Pickable("CollectableRocket", kRocketHeight, typeof(Collectable), typeof(CollectableRocket));
            rocket.GetComponent<CollectableRocket>().Set("m_AudioId", kRocketAudio);
            Collectable collectable = rocket.GetComponent<Collectable>();
            collectable.length = kRocketLength;
            collectable.distributionFact = kRocketWeight;
            return collectable;
        }

        static GameObject NewCone()
        {
            GameObject go = Pickable("IceCreamCone", kConeHeight, typeof(Collectable), typeof(IceCreamCone));
            go.GetComponent<Collectable>().length = kConeLength;
            IceCreamCone cone = go.GetComponent<IceCreamCone>().Set("m_AudioId", kConeAudio);
            cone.amount = kConeAmount;
            cone.coinsEarnedText = CoinsText;
            cone.ConeMesh = Make.Object("ConeMesh", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform;
            return go;
        }

        /// <summary>The helicopter (HelicopterStrike, a spinning blade, two rocket silos) and its rocket.</summary>
        static GameObject NewStrike()
        {
            GameObject rocket = Make.Object("Rocket", null, typeof(Rocket));
            Make.Object("RocketMesh", rocket.transform, typeof(MeshFilter), typeof(MeshRenderer));
            rocket.GetComponent<Rocket>().speed = kRocketSpeed;
            rocket.GetComponent<Rocket>().explosion = Explosion("RocketExplosion");

            GameObject go = Make.Object("HelicopterStrike", null, typeof(HelicopterStrike));
            Make.Object("Blade", go.transform, typeof(HelicopterBlade)).GetComponent<HelicopterBlade>().rotSpeed = kBladeSpeed;
            Transform left = Make.Object("SiloLeft", go.transform).transform;
            left.localPosition = new Vector3(1.5f, -1f, 0f);
            Transform right = Make.Object("SiloRight", go.transform).transform;
            right.localPosition = new Vector3(-1.5f, -1f, 0f);
            HelicopterStrike strike = go.GetComponent<HelicopterStrike>()
                .Set("m_RocketSilos", new[] { left, right })
                .Set("m_RocketPrefab", rocket.GetComponent<Rocket>())
                .Set("m_RocketLaunchAudioId", kRocketLaunchAudio);
            strike.speed = kHelicopterSpeed;
            strike.altitude = kHelicopterAltitude;
            strike.minDistanceToTarget = kHelicopterMinDistance;
            strike.minDistanceToTargetOncomingLane = kHelicopterMinDistanceOncoming;
            strike.cooldown = kHelicopterCooldown;
            return go;
        }

        /// <summary>A collectable: a trigger box at its height, tagged Collectable, with a blank mesh.</summary>
        static GameObject Pickable(string name, float height, params System.Type[] components)
        {
            GameObject go = Make.Object(name, null, components);
            go.tag = Tags.Collectable;
            go.transform.position = new Vector3(0f, height, 0f);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1.2f, 1.2f, 1.2f);
            return go;
        }

        // ---- the run ----

        /// <summary>
        /// The run's part: rockets among the road's collectables, the cone for the ice truck, the strike, the river and
        /// trees.
        /// </summary>
        public static void AddToGame(Autobahn autobahn)
        {
            autobahn.collectables.Add(RocketPickup);
            autobahn.conePrefab = Cone;
            Object.FindObjectOfType<GameSceneManager>().rocketStrikeAction = Strike;
            WaterParts.AddToGame(autobahn.terrainPart, autobahn.cameraObj.GetComponent<Camera>());
        }
    }
}
