/*
 * Builds the game's data assets at launch and publishes the finished GameDataManager through
 * GameData. Build makes the player, title, social and crash-sound data first, then one car, wheel
 * and power-up per table row, and last the manager that references all of them. The tables are
 * joined by name: a car's paints, its CarInfo, its UnlockableCarInfo and every power-up's
 * per-model anchor list all come from rows matching the model string. Renaming a model in kCars
 * therefore needs the same change in kPaints. RunAssets and PowerUpParts build their assets after
 * GameData is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The assets Unity would load: the GameDataManager with its sub-assets, and the player-car, wheel and power-up
    /// prefabs (blank placeholders holding the game's components). Names, prices and values are the tables below.
    /// </summary>
    public static class Assets
    {
        // ---- plain data ----

        /// <summary>Coins a new player starts with (PlayerData's default balance).</summary>
        const long kStartCoins = 1000;

        /// <summary>The player cars, in garage order; the first is the default car. A "Tank..." model gets the Tank component; VehicleParts adds the other special cars' parts.</summary>
        static readonly (string model, int price, float speed, float gainPerMinute, float maxSpeed, float mass, Vector3 size)[] kCars =
        {
            ("Compact", 0, 38f, 10f, 65f, 1000f, new Vector3(1.7f, 1.4f, 3.8f)),
            ("Coupe", 600, 42f, 11f, 75f, 1250f, new Vector3(1.8f, 1.25f, 4.3f)),
            ("Pickup", 800, 38f, 12f, 75f, 1800f, new Vector3(2f, 1.8f, 5f)),
            ("CopCar", 1000, 42f, 11f, 75f, 1400f, new Vector3(1.8f, 1.45f, 4.6f)),
            ("IceTruck", 1200, 34f, 8f, 60f, 3200f, new Vector3(2.2f, 2.6f, 5.6f)),
            ("Hackervan", 1800, 44f, 9f, 70f, 2400f, new Vector3(2f, 2.3f, 5f)),
            ("Hovercraft", 2200, 40f, 10f, 70f, 1500f, new Vector3(2.4f, 1.5f, 5.5f)),
            ("Tank", 3000, 30f, 6f, 55f, 8000f, new Vector3(3f, 2.2f, 6f)),
        };

        /// <summary>Paints per car model, cheapest first (the paint panel shows them in this order); the first of a car is its default; price 0 is free.</summary>
        static readonly (string model, string key, int price, Color primary, Color secondary)[] kPaints =
        {
            ("Compact", "red", 0, new Color(0.8f, 0.1f, 0.1f), Color.white),
            ("Compact", "blue", 0, new Color(0.1f, 0.2f, 0.8f), Color.white),
            ("Compact", "black", 150, Color.black, new Color(0.8f, 0.1f, 0.1f)),
            ("Compact", "gold", 400, new Color(0.9f, 0.75f, 0.2f), Color.black),
            ("Coupe", "yellow", 0, new Color(1f, 0.85f, 0.1f), Color.black),
            ("Coupe", "graphite", 0, new Color(0.25f, 0.25f, 0.28f), Color.white),
            ("Coupe", "purple", 250, new Color(0.45f, 0.1f, 0.6f), Color.white),
            ("Coupe", "pearl", 500, new Color(0.95f, 0.95f, 0.9f), new Color(0.6f, 0.6f, 0.6f)),
            ("Pickup", "white", 0, Color.white, new Color(0.5f, 0.5f, 0.5f)),
            ("Pickup", "green", 0, new Color(0.1f, 0.5f, 0.2f), Color.white),
            ("Pickup", "orange", 200, new Color(1f, 0.5f, 0f), Color.black),
            ("Pickup", "silver", 350, new Color(0.75f, 0.75f, 0.8f), Color.black),
            ("CopCar", "police", 0, Color.white, new Color(0.1f, 0.2f, 0.6f)),
            ("IceTruck", "vanilla", 0, new Color(1f, 0.95f, 0.8f), new Color(1f, 0.6f, 0.7f)),
            ("Hackervan", "grey", 0, new Color(0.5f, 0.5f, 0.5f), Color.black),
            ("Hovercraft", "orange", 0, new Color(1f, 0.5f, 0f), Color.white),
            ("Tank", "olive", 0, new Color(0.4f, 0.45f, 0.2f), Color.black),
        };

        /// <summary>Wheels: the first is the default, the rest by name; price 0 is free. The wheel panel sorts them cheapest first.</summary>
        static readonly (string key, int price, float radius)[] kWheels =
        {
            ("Standard", 0, 0.35f),
            ("Chrome", 600, 0.4f),
            ("Offroad", 1200, 0.5f),
            ("Sport", 250, 0.38f),
        };

        /// <summary>Power-ups by name (the empty choice is PowerUpInfo.Empty); price 0 is free. The power-up panel sorts them cheapest first.</summary>
        static readonly (string key, int price, Type component)[] kPowerUps =
        {
            ("Blow", 1500, typeof(PowerUpBlow)),
            ("Boost", 700, typeof(PowerUpBoost)),
            ("Explosive", 2500, typeof(PowerUpExplosive)),
            ("Jump", 0, typeof(PowerUpJump)),
            ("Magnet", 300, typeof(PowerUpMagnet)),
        };

        /// <summary>Where the named children of a power-up prefab sit on each car (the same on every model here; a car's front is local -z).</summary>
        static readonly (string powerUp, string child, Vector3 position)[] kPowerUpAnchors =
        {
            ("Boost", "LeftFlame", new Vector3(0.5f, 0.4f, 2.2f)),
            ("Boost", "RightFlame", new Vector3(-0.5f, 0.4f, 2.2f)),
            ("Blow", "Engine", new Vector3(0f, 0.8f, 2f)),
            ("Blow", "Sensor", new Vector3(0f, 0.5f, -4f)),
        };

        /// <summary>Crash sounds by the least force that plays them, ascending.</summary>
        static readonly (float minForce, string audioId)[] kCrashSounds =
        {
            (5f, "CrashLight"),
            (20f, "CrashHeavy"),
        };

        const string kPlayerCrashSound = "CrashPlayer";

        // ---- the assets ----

        public static GameDataManager GameData;

        public static void Build()
        {
            // PlayerData first, so it is enabled (and loads the save) before anything asks for PlayerData.Instance.
            PlayerData playerData = Make.Asset<PlayerData>("PlayerData").Set("m_Coins", kStartCoins);

            TitleData titleData = StoreParts.NewTitleData();
            // Both social id lists start empty, so these assets define no achievement or
            // leaderboard ids.
            SocialData socialData = Make.Asset<SocialData>("SocialData")
                .Set("m_Achievements", new SocialData.SocialId[0])
                .Set("m_Leaderboards", new SocialData.SocialId[0]);

            // The sparks object is made with no parent, so that CarGlobals can hold its
            // ParticleEmitter.
            GameObject sparks = Make.Object("Sparks", null, typeof(ParticleEmitter));
            // The rows are copied in table order, so the ascending minForce order of kCrashSounds
            // carries over into CarGlobals.
            CarGlobals carGlobals = Make.Asset<CarGlobals>("CarGlobals")
                .Set("m_CrashSounds", kCrashSounds.Select(s => new CarGlobals.CrashSound { minForce = s.minForce, audioId = s.audioId }).ToArray())
                .Set("m_PlayerCrashSound", kPlayerCrashSound)
                .Set("m_Sparks", sparks.GetComponent<ParticleEmitter>());

            // One shared paint material becomes the collection's default and every car body's Main
            // layer material.
            Material paint = new Material(Shader.Find("Car/Paint")) { name = "CarPaint" };
            // There is one Entry per kCars row, keyed by model and kept in table order, so the
            // first entry is the Compact.
            PlayerCarPrefabCollection playerCars = Make.Asset<PlayerCarPrefabCollection>("PlayerCars")
                .Set("m_DefaultMaterial", paint)
                .Set("m_Prefabs", kCars.Select(c => Entry(c.model, PlayerCarPrefab(c.model, paint))).ToArray());

            // Entries keep kWheels order, not price order, so Standard stays first.
            WheelPrefabCollection wheels = Make.Asset<WheelPrefabCollection>("Wheels")
                .Set("m_Prefabs", kWheels.Select(w => Entry(w.key, WheelPrefab(w.key, w.price, w.radius))).ToArray());

            // Power-ups go in as PowerUpInfo assets directly, not as PrefabCollection entries;
            // each info carries its own prefab.
            PowerUpCollection powerUps = Make.Asset<PowerUpCollection>("PowerUps")
                .Set("m_PowerUps", kPowerUps.Select(p => PowerUp(p.key, p.price, p.component)).ToArray());

            // The manager is made last because it is handed every asset built above.
            // m_MenuSceneName is set only when Boot.HasMenuScene is true; otherwise it gets an
            // empty string.
            GameData = Make.Asset<GameDataManager>("Game")
                .Set("m_TitleData", titleData)
                .Set("m_PlayerData", playerData)
                .Set("m_SocialData", socialData)
                .Set("m_GameSceneName", Boot.GameScene)
                .Set("m_MenuSceneName", Boot.HasMenuScene ? Boot.MenuScene : "")
                .Set("m_ManagerSceneName", Boot.ManagersScene)
                .Set("m_CarGlobals", carGlobals)
                .Set("m_PlayerCars", playerCars)
                .Set("m_Wheels", wheels)
                .Set("m_PowerUps", powerUps)
                .Set("m_DamageFont", new Font { name = "DamageFont" })
                .Set("m_DamageFontMaterial", new Material(Shader.Find("GUI/Text Shader")) { name = "DamageFont" });

            // These run only after GameData has been assigned.
            RunAssets.Build();
            PowerUpParts.Build();
        }

        /// <summary>
        /// The entry stores the prefab's GameObject rather than the component passed in.
        /// </summary>
        static PrefabCollection.Entry Entry(string name, Component prefab)
        {
            return new PrefabCollection.Entry { name = name, prefab = prefab.gameObject };
        }

        /// <summary>
        /// A player car: the body box with the paint layer "Main", four wheel meshes with their colliders, the
        /// engine sounds, a rear number plate that names the model, and the car's tuning and unlock data.
        /// </summary>
        static PlayerCar PlayerCarPrefab(string model, Material paint)
        {
            // First throws InvalidOperationException for a model missing from kCars; the only
            // caller passes models taken from kCars.
            var row = kCars.First(c => c.model == model);
            Vector3 size = row.size;

            GameObject car = Make.Object(model, null, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(MaterialLayers), typeof(Car), typeof(PlayerCar));
            car.tag = Tags.Player;
            // StartsWith matches any model whose name begins with "Tank"; in the table only the
            // last row does.
            if (model.StartsWith("Tank"))
                car.AddComponent<Tank>();
            // The Rigidbody and the CarInfo below both take row.mass, so the two always agree.
            car.GetComponent<Rigidbody>().mass = row.mass;
            BoxCollider hull = car.GetComponent<BoxCollider>();
            // The centre is lifted by half the height so the box rests on the car's origin. For
            // the Compact, size.y is 1.4, giving a centre at y 0.7, a bottom at 0 and a top at
            // 1.4.
            hull.size = size;
            hull.center = new Vector3(0f, size.y * 0.5f, 0f);
            car.GetComponent<AudioSource>().playOnAwake = false;

            GameObject mesh = Make.Object("Mesh", car.transform, typeof(CarMesh));
            GameObject body = Make.Object("Body", mesh.transform, typeof(MeshFilter), typeof(MeshRenderer));
            // The body mesh uses the same size and lift as the hull collider, so what is drawn
            // matches what collides.
            body.GetComponent<MeshFilter>().sharedMesh = BoxMesh(model, size, new Vector3(0f, size.y * 0.5f, 0f));
            body.GetComponent<MeshRenderer>().sharedMaterials = new[] { paint };
            TextMesh plate = Make.Object("Plate", mesh.transform, typeof(TextMesh)).GetComponent<TextMesh>().Set("m_Text", model);
            // The plate sits at +z, which is the car's back because the front is -z. For the
            // Compact that is z 1.9.
            plate.transform.localPosition = new Vector3(0f, 0.4f, size.z * 0.5f);
            // The paint plate is placed at roof height, size.y.
            GarageParts.AddPaintPlate(mesh.transform, body.GetComponent<MeshRenderer>(), new Vector3(0f, size.y, 0f));
            if (!Boot.HasMenuScene)
            {
                // MainMenu's colour buttons step the body through the car's paints.
                MaterialChanger paints = body.AddComponent<MaterialChanger>();
                // This makes one material per paint row of the model, in kPaints order, so
                // materialNames[i] names materials[i]. Each material copies the shared paint and
                // gets its own 256x256 texture.
                foreach (var p in kPaints.Where(p => p.model == model))
                {
                    paints.materialNames.Add(p.key);
                    paints.materials.Add(new Material(paint) { name = p.key, mainTexture = new Texture2D(256, 256) { name = model + "_" + p.key } });
                }
                // Every model in kCars has at least one row in kPaints, so index 0, the model's
                // first paint, exists. It replaces the shared paint set above.
                body.GetComponent<MeshRenderer>().sharedMaterials = new[] { paints.materials[0] };
            }

            GameObject colliders = Make.Object("Wheels", car.transform);
            // Colliders are added in FL, FR, BL, BR order. The Car setup below reads indices 0 to
            // 3 as front-left, front-right, back-left and back-right, so this loop order must not
            // change.
            var wheelColliders = new List<WheelCollider>();
            var wheelMeshes = new List<WheelMeshController>();
            // Every car is built with the first kWheels row's radius, 0.35, for both the colliders
            // and the tyre meshes.
            float radius = kWheels[0].radius;
            // The front is local -z (as on every car), so its left is +x.
            foreach (var (corner, x, z) in new[] { ("FL", 1f, -1f), ("FR", -1f, -1f), ("BL", 1f, 1f), ("BR", -1f, 1f) })
            {
                // Each wheel is inset 0.1 from the side and 0.7 from the end. For the Compact (1.7
                // by 3.8), FL is at (0.75, 0.35, -1.2) and BR at (-0.75, 0.35, 1.2).
                Vector3 at = new Vector3(x * (size.x * 0.5f - 0.1f), radius, z * (size.z * 0.5f - 0.7f));
                // The collider and the tyre mesh share a name but sit under different parents
                // ("Wheels" and "Mesh"), so paths tell them apart.
                WheelCollider collider = Make.Object("Wheel" + corner, colliders.transform, typeof(WheelCollider)).GetComponent<WheelCollider>();
                collider.transform.localPosition = at;
                collider.radius = radius;
                wheelColliders.Add(collider);

                GameObject wheel = Make.Object("Wheel" + corner, mesh.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(WheelMeshController));
                wheel.transform.localPosition = at;
                // Each tyre is a 0.3-wide box whose height and depth are the diameter, 0.7 at
                // radius 0.35.
                wheel.GetComponent<MeshFilter>().sharedMesh = BoxMesh("Tyre", new Vector3(0.3f, radius * 2f, radius * 2f), Vector3.zero);
                // The mesh controller is linked to the collider at the same corner.
                wheel.GetComponent<WheelMeshController>().wheelCollider = collider;
                wheelMeshes.Add(wheel.GetComponent<WheelMeshController>());
            }

            AudioSource engine = Make.Object("Engine", car.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            engine.playOnAwake = false;
            engine.loop = true;
            // The looping engine clip is 2 seconds of mono audio at 44100 Hz.
            engine.clip = Clip(model + "Engine", 2f);
            AudioSource engineStart = Make.Object("EngineStart", car.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            engineStart.playOnAwake = false;
            // Shadow is an empty child transform handed to Car.
            Transform shadow = Make.Object("Shadow", car.transform).transform;

            // This asset is named by the bare model; the unlock asset below adds "Info" to the
            // name.
            CarInfo info = Make.Asset<CarInfo>(model);
            info.bodyProperties = new CarInfo.BodyProperties { mass = row.mass, drag = 0.05f, angularDrag = 0.5f };
            info.carType = model;
            info.playerControllable = true;
            info.speed = row.speed;
            info.speedGainPerMinute = row.gainPerMinute;
            info.maxSpeed = row.maxSpeed;
            info.length = size.z;
            // The centre of mass sits at 30% of the height, which is 0.42 for the Compact, while
            // the body box rises to 1.4.
            info.centerOfMass = new Vector3(0f, size.y * 0.3f, 0f);

            // The same kPaints rows, filtered and ordered as for MaterialChanger, become the
            // unlock data's materials. Each one gets a fresh texture of its own.
            UnlockableCarInfo unlockable = Make.Asset<UnlockableCarInfo>(model + "Info")
                .Set("m_SerializedMaterials", kPaints.Where(p => p.model == model).Select(p => new UnlockableCarInfo.SerializedCarMaterial
                {
                    key = p.key,
                    price = p.price,
                    texture = new Texture2D(256, 256) { name = model + "_" + p.key },
                    primaryColor = p.primary,
                    secondaryColor = p.secondary,
                }).ToArray());
            unlockable.modelName = model;
            // A price of 0, as on the Compact, is the free default car.
            unlockable.unlockPrice = row.price;

            // The Main layer links the body renderer to the shared paint material.
            car.GetComponent<MaterialLayers>().Set("m_Layers", new List<MaterialLayers.Layer>
            {
                new MaterialLayers.Layer("Main", new[] { paint }, new MaterialLayers.MeshLink[] { body.GetComponent<MeshRenderer>() }),
            });
            car.GetComponent<Car>()
                .Set("carInfo", info)
                .Set("meshTransform", mesh.transform)
                .Set("wheels", colliders)
                .Set("wheelFrontLeft", wheelColliders[0])
                .Set("wheelFrontRight", wheelColliders[1])
                .Set("wheelBackLeft", wheelColliders[2])
                .Set("wheelBackRight", wheelColliders[3])
                .Set("wheelMeshes", wheelMeshes.ToArray())
                .Set("shadow", shadow)
                .Set("engineAudioSource", engine);
            // Each car makes its own start, idle and race-start clips, so no two cars share a clip
            // object.
            return car.GetComponent<PlayerCar>()
                .Set("unlockable", unlockable)
                .Set("engineStartAudioSource", engineStart)
                .Set("engineStartSound", Clip(model + "Start", 1.5f))
                .Set("engineLoopSound", Clip(model + "Idle", 2f))
                .Set("engineLoopDelay", 1)
                .Set("raceStartSound", Clip("RaceStart", 2.6f));
        }

        /// <summary>A wheel: its mesh (sized by the radius), its icon and its unlock data.</summary>
        static WheelMesh WheelPrefab(string key, int price, float radius)
        {
            // The WheelInfo asset is named by the wheel key, and its price and icon come from the
            // same row.
            WheelInfo info = Make.Asset<WheelInfo>(key);
            info.modelName = key;
            info.unlockPrice = price;
            info.icon = Icon(key);
            GameObject wheel = Make.Object("Wheel" + key, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(WheelMesh));
            // The box is 0.3 wide with the row's diameter: Offroad's 0.5 radius gives 0.3 x 1.0 x
            // 1.0.
            wheel.GetComponent<MeshFilter>().sharedMesh = BoxMesh(key, new Vector3(0.3f, radius * 2f, radius * 2f), Vector3.zero);
            return wheel.GetComponent<WheelMesh>().Set("info", info);
        }

        /// <summary>A power-up: its unlock data and the prefab (with its named children) that goes onto the car.</summary>
        static PowerUpInfo PowerUp(string key, int price, Type component)
        {
            GameObject prefab = Make.Object("PowerUp" + key, null, component);
            // The switch matches on the component's runtime type. Only Jump, Boost and Blow get
            // extra setup; Explosive and Magnet keep the values their components start with.
            switch (prefab.GetComponent(component))
            {
                case PowerUpJump jump:
                    jump.Set("jumpSoundID", "Jump").Set("jumpEarnAudioId", "JumpCoins");
                    break;
                case PowerUpBoost boost:
                    AudioSource sound = prefab.AddComponent<AudioSource>();
                    sound.playOnAwake = false;
                    sound.clip = Clip("Nitro", 1f);
                    // The flame children are named LeftFlame and RightFlame, which are the names
                    // kPowerUpAnchors positions on each car.
                    boost.Set("leftWheel", Make.Object("LeftFlame", prefab.transform))
                        .Set("rightWheel", Make.Object("RightFlame", prefab.transform))
                        .Set("nitroSmoke", Make.Object("Smoke", prefab.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>())
                        .Set("boostSound", sound)
                        .Set("boostEarnAmount", 10)
                        .Set("boostEarnAudioID", "BoostCoins");
                    break;
                case PowerUpBlow blow:
                    // The sensor is a trigger sphere, so it reports overlaps without pushing
                    // anything. Its name and the Engine child's name match Blow's anchor rows.
                    GameObject sensor = Make.Object("Sensor", prefab.transform, typeof(SphereCollider), typeof(PowerUpBlowSensor));
                    sensor.GetComponent<SphereCollider>().isTrigger = true;
                    blow.Set("engine", Make.Object("Engine", prefab.transform).transform)
                        .Set("sensor", sensor.GetComponent<SphereCollider>())
                        .Set("blowRange", 20f)
                        .Set("blowForce", 3000f)
                        .Set("blowAngle", 20f)
                        .Set("blowAngleMax", 45f);
                    break;
            }

            PowerUpInfo info = Make.Asset<PowerUpInfo>(key);
            info.powerUpName = key;
            info.unlockPrice = price;
            info.icon = Icon(key);
            info.powerUpPrefab = prefab;
            // This builds one anchor list per kCars model, in kCars order, and every list is
            // identical because the anchors ignore the model. Boost and Blow get two anchors each;
            // Explosive, Jump and Magnet get empty lists.
            info.anchorsForModels = kCars.Select(c => new PowerUpInfo.AnchorListForModel
            {
                modelId = c.model,
                anchors = kPowerUpAnchors.Where(a => a.powerUp == key)
                    .Select(a => new PowerUpInfo.Anchor { name = a.child, position = a.position }).ToList(),
            }).ToList();
            return info;
        }

        // ---- blank art ----

        /// <summary>A box of that size around the centre (8 corners, 12 triangles).</summary>
        static Mesh BoxMesh(string name, Vector3 size, Vector3 centre)
        {
            // h holds the half extents, so each corner lies at the centre plus or minus h on each
            // axis.
            Vector3 h = size * 0.5f;
            var corners = new List<Vector3>();
            // Bits 0, 1 and 2 of i pick the x, y and z sign. For example, i = 5 (binary 101) gives
            // (+x, -y, +z).
            for (int i = 0; i < 8; i++)
                corners.Add(centre + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            Mesh mesh = new Mesh { name = name, vertices = corners.ToArray() };
            // The array has 36 indices, which make 12 triangles, two per face, over the eight
            // shared corners.
            mesh.SetTriangles(new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 }, 0);
            // Faces share the eight corners, so RecalculateNormals averages across them instead of
            // giving each face a flat normal.
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        static Sprite Icon(string name)
        {
            // The icon is a blank 128x128 texture with a centred pivot.
            Sprite icon = Sprite.Create(new Texture2D(128, 128), new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f));
            icon.name = name;
            return icon;
        }

        static AudioClip Clip(string name, float seconds)
        {
            // The clip is mono at 44100 Hz, and its sample count is truncated by the cast: 1.5
            // seconds gives 66150 samples.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }
}
