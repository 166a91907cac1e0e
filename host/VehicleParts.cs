using UnityEngine;

namespace Host
{
    /// <summary>
    /// The special player cars' own parts, added to the player car prefabs Assets builds (their rows and prices are
    /// in Assets.kCars): every car carries the dynamite explosion (PlayerCar.tntExplosion); the pickup detonates
    /// itself, the hackervan takes over the car ahead, the hovercraft blows cars aside, the ice truck jumps to music
    /// and collects cones, the cop car sounds its siren (the tank's Tank component is added by Assets). Blank art;
    /// values in the tables.
    /// </summary>
    public static class VehicleParts
    {
        // ---- plain data ----

        /// <summary>The hackervan: seconds to take a car over, the gaps it works in, the speed it slows to meanwhile.</summary>
        const float kHackSeconds = 3f;
        const float kHackMaxGap = 40f;
        const float kHackMinGap = 10f;
        const float kHackDoneGap = 8f;
        const float kHackSlowSpeed = 15f;

        /// <summary>The nitro a taken-over sports car gets (CarBoost): top speed, acceleration, deceleration.</summary>
        const float kBoostMaxSpeed = 180f;
        const float kBoostAcceleration = 200f;
        const float kBoostDeceleration = 150f;

        /// <summary>The hovercraft's blow behind it: range, push, full-force and outer cone angles; the propellers' turn per step.</summary>
        const float kBlowRange = 12f;
        const float kBlowForce = 3000f;
        const float kBlowAngle = 20f;
        const float kBlowAngleMax = 60f;
        const float kPropellorSpeed = 20f;

        /// <summary>The ice truck's coins per jump over a car.</summary>
        const int kJumpEarnAmount = 5;

        /// <summary>Sounds (clip name, seconds; a clip prints when played).</summary>
        static readonly (string name, float seconds)[] kClips =
        {
            ("HackInRange", 0.5f), ("HackProgress", 3f), ("HackCancel", 0.5f), ("Nitro", 1f),
            ("IceTruckMusic", 8f), ("IceJump", 0.8f), ("Siren", 2f), ("Honk", 0.5f),
        };
        const string kJumpCoinsAudio = "JumpCoins";

        static GameObject msBoost;
        static GameObject msHackBeam;
        static GameObject msHackMark;

        /// <summary>Adds the car's own parts, by its model name.</summary>
        public static void Equip(PlayerCar car)
        {
            car.tntExplosion = PowerUpParts.Explosion("TntExplosion");
            GameObject go = car.gameObject;
            Vector3 size = go.GetComponent<BoxCollider>().size;
            switch (car.modelName)
            {
                case "Pickup":
                    go.AddComponent<Pickup>().crashExplosion = PowerUpParts.Explosion("CrashExplosion");
                    break;
                case "Hackervan":
                    Hackervan(go);
                    break;
                case "Hovercraft":
                    Hovercraft(go, size);
                    break;
                case "IceTruck":
                    IceTruck ice = go.AddComponent<IceTruck>();
                    ice.music = Sound("Music", go.transform, "IceTruckMusic", true);
                    ice.jumpSound = Sound("JumpSound", go.transform, "IceJump", false);
                    ice.coinsEarnedText = PowerUpParts.CoinsText;
                    ice.jumpEarnAudioId = kJumpCoinsAudio;
                    ice.jumpEarnAmount = kJumpEarnAmount;
                    ice.Mesh = go.GetComponent<Car>().meshTransform.gameObject;
                    break;
                case "CopCar":
                    CopCar cop = go.AddComponent<CopCar>();
                    cop.siren = Sound("Siren", go.transform, "Siren", true);
                    cop.honk = Sound("Honk", go.transform, "Honk", false);
                    GameObject[] lights = new GameObject[5];
                    for (int i = 0; i < lights.Length; i++)
                        lights[i] = Make.Object("H" + (i + 1), cop.siren.transform, typeof(MeshRenderer));
                    cop.h1 = lights[0];
                    cop.h2 = lights[1];
                    cop.h3 = lights[2];
                    cop.h4 = lights[3];
                    cop.h5 = lights[4];
                    break;
            }
        }

        /// <summary>
        /// A traffic car's body and wheels parts (Car.body, Car.wheels), which the hackervan takes over with the car:
        /// empty, as the car's hull box is on the car itself. Trucks have theirs (Truck's tractor parts).
        /// </summary>
        public static void EquipTraffic(Car car)
        {
            if (car.GetComponent<Truck>() != null)
                return;
            car.body = Make.Object("Body", car.transform);
            car.wheels = Make.Object("Wheels", car.transform);
        }

        /// <summary>
        /// The hackervan: a satellite dish, its sounds, the beam put on the car being taken over and the mark that
        /// follows a car in range, the nitro a taken-over sports car gets, and a body of its own to give up for the
        /// taken-over car's (its hull collider is on the car itself).
        /// </summary>
        static void Hackervan(GameObject go)
        {
            go.GetComponent<Car>().body = Make.Object("Body", go.transform);
            Hackervan van = go.AddComponent<Hackervan>();
            van.timeToHack = kHackSeconds;
            van.maxHackingDist = kHackMaxGap;
            van.minHackingDist = kHackMinGap;
            van.hackingDist = kHackDoneGap;
            van.minSpeedClamping = kHackSlowSpeed;
            van.SateliteDish = Make.Object("Dish", go.transform, typeof(Animator)).GetComponent<Animator>();
            van.inRangeEffect = Sound("InRange", go.transform, "HackInRange", false);
            van.progressEffect = Sound("Progress", go.transform, "HackProgress", false);
            van.cancelEffect = Sound("Cancel", go.transform, "HackCancel", false);
            van.crashExplosion = PowerUpParts.Explosion("CrashExplosion");

            if (msHackBeam == null)
            {
                msHackBeam = Make.Object("HackBeam", null, typeof(ParticleSystem));
                msHackMark = Make.Object("HackMark", null, typeof(ParticleSystem), typeof(GroundEffect));
                msBoost = Make.Object("CarBoost", null, typeof(CarBoost));
                CarBoost boost = msBoost.GetComponent<CarBoost>();
                boost.crashExplosion = PowerUpParts.Explosion("CrashExplosion");
                boost.nitroAudio = Sound("NitroAudio", msBoost.transform, "Nitro", false);
                boost.nitroSmoke = Make.Object("NitroSmoke", msBoost.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                boost.nitroSmoke.transform.localPosition = new Vector3(0f, 0.4f, 2f);
                boost.nitroTrail = Make.Object("NitroTrail", msBoost.transform);
                boost.maxSpeed = kBoostMaxSpeed;
                boost.acceleration = kBoostAcceleration;
                boost.deceleration = kBoostDeceleration;
            }
            van.ParticleSys = msHackBeam;
            van.GroundParticleSys = msHackMark;
            van.BoostPrefab = msBoost;
        }

        /// <summary>
        /// The hovercraft: its engine at the back facing backwards (it pushes the craft on and blows behind it), the
        /// sensor round the engine that lists the bodies in reach, the propellers and their flow markers.
        /// </summary>
        static void Hovercraft(GameObject go, Vector3 size)
        {
            Transform engine = Make.Object("Engine", go.transform).transform;
            engine.localPosition = new Vector3(0f, size.y * 0.5f, size.z * 0.5f);
            GameObject sensor = Make.Object("Sensor", go.transform, typeof(SphereCollider), typeof(HovercraftSensor));
            sensor.transform.localPosition = engine.localPosition;
            sensor.GetComponent<SphereCollider>().isTrigger = true;
            PowerUpParts.SensorBody(sensor);

            Hovercraft craft = go.AddComponent<Hovercraft>();
            craft.engine = engine;
            craft.sensor = sensor.GetComponent<SphereCollider>();
            craft.blowRange = kBlowRange;
            craft.blowForce = kBlowForce;
            craft.blowAngle = kBlowAngle;
            craft.blowAngleMax = kBlowAngleMax;
            craft.propellorRotationSpeed = kPropellorSpeed;
            craft.propellorLeft = Make.Object("PropellorLeft", engine);
            craft.propellorRight = Make.Object("PropellorRight", engine);
            craft.flowDirectionLeft = Make.Object("FlowLeft", engine);
            craft.flowDirectionRight = Make.Object("FlowRight", engine);
        }

        static AudioSource Sound(string name, Transform parent, string clip, bool loop)
        {
            var row = System.Array.Find(kClips, c => c.name == clip);
            AudioSource source = Make.Object(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = loop;
            source.clip = AudioClip.Create(clip, (int)(row.seconds * 44100), 1, 44100, false);
            return source;
        }
    }
}
