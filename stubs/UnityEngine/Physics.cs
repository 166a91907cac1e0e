// Stand-in for UnityEngine's Physics: gravity, and ray and capsule queries against the colliders' world boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A live collider with its body and world box, worked out once per query or physics step.</summary>
    internal struct ColliderBox
    {
        public Collider collider;
        public Rigidbody body;
        public Bounds bounds;
    }

    public static class Physics
    {
        public const int AllLayers = ~0;
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>Queries that leave it to the global setting (UseGlobal) hit triggers, Unity's default.</summary>
        private const bool QueriesHitTriggers = true;

        /// <summary>Fills results with the colliders the ray enters within maxDistance, nearest first; returns how many.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            bool triggers = HitsTriggers(queryTriggerInteraction);
            foreach (ColliderBox box in LiveBoxes())
            {
                if (!Accepts(box.collider, layerMask, triggers)) continue;
                if (RayBox(box.bounds, ray, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = box.collider, point = ray.GetPoint(t), normal = n, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        /// <summary>
        /// Every collider that a capsule (the box around it) meets when swept from its place along direction for up to
        /// maxDistance; those it already overlaps come at distance 0 with point zero, as Unity gives them.
        /// </summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 r = new Vector3(radius, radius, radius);
            Bounds capsule = new Bounds();
            capsule.SetMinMax(Vector3.Min(point1, point2) - r, Vector3.Max(point1, point2) + r);
            Ray ray = new Ray(capsule.center, direction);
            bool triggers = HitsTriggers(queryTriggerInteraction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (ColliderBox live in LiveBoxes())
            {
                Collider c = live.collider;
                if (!Accepts(c, layerMask, triggers)) continue;
                Bounds box = live.bounds;
                if (capsule.Intersects(box))
                {
                    hits.Add(new RaycastHit { collider = c, point = Vector3.zero, normal = -ray.direction, distance = 0f });
                    continue;
                }
                // Sweeping a box against a box is a ray against the second box grown by the first one's size.
                Bounds grown = new Bounds(box.center, box.size + capsule.size);
                if (RayBox(grown, ray, out float t, out Vector3 n) && t <= maxDistance)
                {
                    Vector3 p = ray.GetPoint(t);
                    Vector3 point = Vector3.Min(Vector3.Max(p, box.min), box.max);
                    hits.Add(new RaycastHit { collider = c, point = point, normal = n, distance = t });
                }
            }
            return hits.ToArray();
        }

        /// <summary>Every enabled collider whose box comes within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (ColliderBox live in LiveBoxes())
            {
                if ((Vector3.Min(Vector3.Max(position, live.bounds.min), live.bounds.max) - position).sqrMagnitude <= radius * radius)
                    found.Add(live.collider);
            }
            return found.ToArray();
        }

        private static bool HitsTriggers(QueryTriggerInteraction q) =>
            q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && QueriesHitTriggers);

        private static bool Accepts(Collider c, int layerMask, bool triggers) =>
            (triggers || !c.isTrigger) && (layerMask & (1 << c.gameObject.layer)) != 0;

        /// <summary>Enabled colliders on active objects, each with its body and world box.</summary>
        internal static List<ColliderBox> LiveBoxes()
        {
            List<ColliderBox> list = new List<ColliderBox>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy)
                    list.Add(new ColliderBox { collider = c, body = c.attachedRigidbody, bounds = c.bounds });
            return list;
        }

        /// <summary>The nearest hit of the ray among the boxes, skipping those that skip() picks.</summary>
        internal static bool Cast(Ray ray, List<ColliderBox> boxes, float maxDistance, bool triggers, Func<ColliderBox, bool> skip, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (ColliderBox box in boxes)
            {
                if (box.collider == null || !Accepts(box.collider, AllLayers, triggers) || skip(box)) continue;
                if (RayBox(box.bounds, ray, out float t, out Vector3 n) && t <= maxDistance && t < hit.distance)
                    hit = new RaycastHit { collider = box.collider, point = ray.GetPoint(t), normal = n, distance = t };
            }
            return hit.collider != null;
        }

        /// <summary>Where the ray enters the box and the face normal there; false when it misses or starts inside.</summary>
        internal static bool RayBox(Bounds box, Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 lo = box.min, hi = box.max, o = ray.origin, d = ray.direction;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float side = 0f;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; side = s; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            distance = tMin;
            Vector3 n = Vector3.zero;
            n[axis] = side;
            normal = n;
            return true;
        }
    }
}
