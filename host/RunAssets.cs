using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The assets of a run: the traffic car and truck prefabs (GameDataManager's car collection), the road part
    /// prefabs the Autobahn appends, the coin, and the hit list item of the HUD. Blank art; the values are the
    /// tables below. Called by Assets.Build once Assets.GameData exists.
    /// </summary>
    public static class RunAssets
    {
        // ---- plain data ----

        /// <summary>Traffic cars: spawn weight among all vehicles, body size (width, height, length) and mass.</summary>
        static readonly (string name, float spawnFact, Vector3 size, float mass)[] kCars =
        {
            ("Atilog", 1.0f, new Vector3(1.8f, 1.4f, 4.4f), 1300f),
            ("Cubara", 1.0f, new Vector3(1.8f, 1.5f, 4.2f), 1200f),
            ("Liga", 0.8f, new Vector3(1.9f, 1.5f, 4.7f), 1400f),
            ("Van", 0.6f, new Vector3(2.0f, 2.2f, 5.2f), 2200f),
        };

        /// <summary>
        /// Trucks (tractor and trailer): spawn weight, the car type they count as, what they carry (a hit on a
        /// "WoodTruck" counts for the player's wood trucks), the number of cars carried on the trailer, and masses.
        /// </summary>
        static readonly (string name, float spawnFact, string carType, string actualCarType, int carsLoaded, float tractorMass, float trailerMass)[] kTrucks =
        {
            ("Truck", 0.4f, "Truck", "", 0, 7000f, 9000f),
            ("WoodTruck", 0.3f, "Truck", "WoodTruck", 0, 7000f, 14000f),
            ("CarTransporter", 0.3f, "Truck", "CarTransporter", 2, 7000f, 8000f),
        };

        static readonly Vector3 kTractorSize = new Vector3(2.5f, 3.2f, 6f);
        static readonly Vector3 kTrailerSize = new Vector3(2.5f, 3.8f, 12f);
        const float kTractorTrailerGap = 0.5f;

        /// <summary>Road parts: name, whether the centre strip is closed by a barrier.</summary>
        static readonly (string name, bool barrier)[] kRoadParts =
        {
            ("RoadBase", true),
            ("RoadOpen", false),
            ("RoadOpenToBase", false),
            ("RoadBaseToOpen", false),
            ("RoadCurve", false),
            ("RoadBaseStretched", false),
        };

        /// <summary>Road part length (Autobahn appends straights of 15).</summary>
        const float kPartLength = 15f;

        /// <summary>The coin: its value, how much road it takes in its lane, the height it floats at, and its sound.</summary>
        const int kCoinAmount = 1;
        const float kCoinLength = 2f;
        const float kCoinHeight = 1f;
        const string kCoinAudio = "Coin";

        // ---- the assets ----

        public static CarPrefabCollection Cars;
        public static readonly Dictionary<string, Transform> RoadParts = new Dictionary<string, Transform>();
        public static Collectable Coin;
        public static GameObject HitListItem;
        /// <summary>One small picture per car type, named by the type, for the HUD's hit list.</summary>
        public static List<Sprite> CarIcons;

        public static void Build()
        {
            List<Car> cars = kCars.Select(c => TrafficCar(c.name, c.spawnFact, c.size, c.mass)).ToList();
            List<Car> trucks = kTrucks.Select(t => TruckPrefab(t.name, t.spawnFact, t.carType, t.actualCarType, t.carsLoaded, t.tractorMass, t.trailerMass, cars)).ToList();

            Cars = Make.Asset<CarPrefabCollection>("Cars")
                .Set("m_Prefabs", cars.Concat(trucks).Select(c => new PrefabCollection.Entry { name = c.carInfo.name, prefab = c.gameObject }).ToArray());
            Assets.GameData.Set("m_Cars", Cars);

            foreach (var part in kRoadParts)
                RoadParts[part.name] = RoadPart(part.name, part.barrier);

            Coin = CoinPrefab();

            CarIcons = kCars.Select(c => c.name).Concat(kTrucks.Select(t => t.carType)).Distinct().Select(Icon).ToList();

            HitListItem = Make.Ui("HitListItem", null, typeof(Image));
            Make.Ui("Count", HitListItem.transform, typeof(Text));
        }

        /// <summary>
        /// A traffic car: the car on a body that stays kinematic until it crashes, a box collider, its mesh with the
        /// indicator and brake lights, a shadow, and its tuning.
        /// </summary>
        static Car TrafficCar(string name, float spawnFact, Vector3 size, float mass)
        {
            GameObject car = Make.Object(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(Car));
            car.tag = Tags.Car;
            car.GetComponent<Rigidbody>().mass = mass;
            Box(car, size);

            GameObject mesh = Make.Object("Mesh", car.transform, typeof(MeshFilter), typeof(MeshRenderer));
            mesh.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
            var lights = new Dictionary<string, GameObject>();
            foreach (string light in new[] { "IndicatorFL", "IndicatorFR", "IndicatorBL", "IndicatorBR", "BrakeLightL", "BrakeLightR" })
                lights[light] = Make.Object(light, mesh.transform, typeof(MeshRenderer));

            car.GetComponent<Car>()
                .Set("carInfo", Info(name, name, "", spawnFact, size.z, size.y, mass))
                .Set("meshTransform", mesh.transform)
                .Set("shadow", Make.Object("Shadow", car.transform).transform)
                .Set("indicatorFrontLeft", lights["IndicatorFL"])
                .Set("indicatorFrontRight", lights["IndicatorFR"])
                .Set("indicatorBackLeft", lights["IndicatorBL"])
                .Set("indicatorBackRight", lights["IndicatorBR"])
                .Set("breakLightBackLeft", lights["BrakeLightL"])
                .Set("breakLightBackRight", lights["BrakeLightR"]);
            return car.GetComponent<Car>();
        }

        /// <summary>
        /// A truck: tractor and trailer are kinematic bodies joined by a hinge that follow the road until a hit hands
        /// them to physics; a sensor at the tractor's front does that early. Front is local -z, as on every car.
        /// A car transporter carries car meshes on its trailer (CarTruckLoad), which become real cars in a crash.
        /// </summary>
        static Car TruckPrefab(string name, float spawnFact, string carType, string actualCarType, int carsLoaded, float tractorMass, float trailerMass, List<Car> loadable)
        {
            float length = kTractorSize.z + kTractorTrailerGap + kTrailerSize.z;
            Vector3 tractorAt = new Vector3(0f, 0f, -(length - kTractorSize.z) * 0.5f);
            Vector3 trailerAt = new Vector3(0f, 0f, (length - kTrailerSize.z) * 0.5f);

            GameObject truck = Make.Object(name, null, typeof(Car), typeof(Truck));
            truck.tag = Tags.Car;
            Car car = truck.GetComponent<Car>();

            GameObject tractor = Body("Tractor", truck.transform, tractorAt, kTractorSize, tractorMass, car);
            GameObject trailer = Body("Trailer", truck.transform, trailerAt, kTrailerSize, trailerMass, car);
            HingeJoint hinge = tractor.AddComponent<HingeJoint>();
            hinge.connectedBody = trailer.GetComponent<Rigidbody>();
            hinge.anchor = new Vector3(0f, 1f, kTractorSize.z * 0.5f + kTractorTrailerGap * 0.5f);
            hinge.axis = Vector3.up;

            GameObject sensor = Make.Object("Sensor", tractor.transform, typeof(BoxCollider), typeof(TruckTriggerDelegate));
            BoxCollider sensorBox = sensor.GetComponent<BoxCollider>();
            sensorBox.isTrigger = true;
            sensorBox.center = new Vector3(0f, kTractorSize.y * 0.5f, -kTractorSize.z * 0.25f);
            sensorBox.size = new Vector3(kTractorSize.x + 0.2f, kTractorSize.y, kTractorSize.z * 0.6f);
            sensor.GetComponent<TruckTriggerDelegate>().Delegate = truck.GetComponent<Truck>();

            GameObject mesh = Make.Object("Mesh", truck.transform);
            GameObject tractorMesh = Make.Object("TractorMesh", mesh.transform, typeof(MeshFilter), typeof(MeshRenderer));
            tractorMesh.transform.localPosition = tractorAt;
            tractorMesh.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name + "Tractor" };
            GameObject trailerMesh = Make.Object("TrailerMesh", mesh.transform, typeof(MeshFilter), typeof(MeshRenderer));
            trailerMesh.transform.localPosition = trailerAt;
            trailerMesh.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name + "Trailer" };
            for (int i = 0; i < carsLoaded; i++)
            {
                CarTruckLoad load = Make.Object("Load" + i, trailerMesh.transform, typeof(CarTruckLoad)).GetComponent<CarTruckLoad>();
                load.transform.localPosition = new Vector3(0f, kTrailerSize.y * (i % 2 == 0 ? 0.25f : 0.7f), (i - (carsLoaded - 1) * 0.5f) * kTrailerSize.z / carsLoaded);
                load.cars = loadable;
                load.spawnFacts = new List<float>();
            }

            car.Set("carInfo", Info(name, carType, actualCarType, spawnFact, length, kTrailerSize.y, tractorMass + trailerMass))
                .Set("meshTransform", mesh.transform)
                .Set("shadow", Make.Object("Shadow", truck.transform).transform);
            truck.GetComponent<Truck>()
                .Set("tractor", tractor.GetComponent<Rigidbody>())
                .Set("trailer", trailer.GetComponent<Rigidbody>())
                .Set("tractorMesh", tractorMesh.transform)
                .Set("trailerMesh", trailerMesh.transform)
                .Set("hangerLength", 0f)
                .Set("tractorWheels", Make.Object("Wheels", tractor.transform))
                .Set("trailerWheels", Make.Object("Wheels", trailer.transform))
                .Set("tractorColliders", tractor)
                .Set("trailerColliders", trailer);
            return car;
        }

        /// <summary>A truck part: a kinematic body with its box, passing its hits on to the truck's car.</summary>
        static GameObject Body(string name, Transform truck, Vector3 at, Vector3 size, float mass, Car car)
        {
            GameObject body = Make.Object(name, truck, typeof(Rigidbody), typeof(BoxCollider), typeof(CarBodyDelegate));
            body.tag = Tags.Car;
            body.transform.localPosition = at;
            Rigidbody rigidbody = body.GetComponent<Rigidbody>();
            rigidbody.mass = mass;
            rigidbody.isKinematic = true;
            Box(body, size);
            body.GetComponent<CarBodyDelegate>().Delegate = car;
            return body;
        }

        static CarInfo Info(string name, string carType, string actualCarType, float spawnFact, float length, float height, float mass)
        {
            CarInfo info = Make.Asset<CarInfo>(name);
            info.carType = carType;
            info.actualCarType = actualCarType;
            info.carSpawnFact = spawnFact;
            info.length = length;
            info.bodyProperties = new CarInfo.BodyProperties { mass = mass, drag = 0.05f, angularDrag = 0.5f };
            info.damageIndicatorOffset = new Vector3(0f, height + 1f, 0f);
            info.centerOfMass = new Vector3(0f, height * 0.4f, 0f);
            return info;
        }

        /// <summary>
        /// A road part: the road's surface (the ground itself is the physics floor at y = 0) and, where the centre
        /// strip is closed, the barrier along it that a car running into the middle hits.
        /// </summary>
        static Transform RoadPart(string name, bool barrier)
        {
            GameObject part = Make.Object(name, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(AutobahnPartInfo));
            part.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
            if (barrier)
            {
                GameObject rail = Make.Object("Barrier", part.transform, typeof(BoxCollider));
                BoxCollider box = rail.GetComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = new Vector3(0f, 0.5f, 0f);
                box.size = new Vector3(1f, 1f, kPartLength);
            }
            return part.transform;
        }

        /// <summary>A coin floating over its lane, collected by the player car driving through it.</summary>
        static Collectable CoinPrefab()
        {
            GameObject coin = Make.Object("Coin", null, typeof(BoxCollider), typeof(Collectable), typeof(Coin));
            coin.tag = Tags.Collectable;
            coin.transform.position = new Vector3(0f, kCoinHeight, 0f);
            BoxCollider box = coin.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1.2f, 1.2f, 1.2f);
            GameObject mesh = Make.Object("CoinMesh", coin.transform, typeof(MeshFilter), typeof(MeshRenderer));
            mesh.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "Coin" };
            coin.GetComponent<Coin>().Set("amount", kCoinAmount).Set("m_AudioId", kCoinAudio).Set("CoinMesh", mesh.transform);
            return coin.GetComponent<Collectable>().Set("length", kCoinLength);
        }

        /// <summary>A box collider standing on the object's origin.</summary>
        static void Box(GameObject go, Vector3 size)
        {
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0f, size.y * 0.5f, 0f);
        }

        static Sprite Icon(string name)
        {
            Sprite icon = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            icon.name = name;
            return icon;
        }
    }
}
