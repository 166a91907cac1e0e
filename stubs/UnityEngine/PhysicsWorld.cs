// Stand-in for Unity's physics simulation, kept plain (moves bodies, stops them at y = 0, sends contact messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Bodies move by their velocity and stop at the ground plane y = 0; collider boxes that overlap raise the trigger
    /// and collision messages and push dynamic bodies apart.
    /// </summary>
    internal static class PhysicsWorld
    {
        /// <summary>Sliding friction of the ground plane, times gravity, slows a body resting on it.</summary>
        private const float GroundFriction = 0.6f;
        /// <summary>Fraction of the spin a body on the ground loses per second.</summary>
        private const float GroundSpinDamping = 3f;
        /// <summary>A body sleeps after this many steps with v² + ω² below SleepSpeedSq.</summary>
        private const int StepsToSleep = 10;
        private const float SleepSpeedSq = 0.01f;
        /// <summary>Boxes closer than this still count as touching, so a resolved contact does not flicker.</summary>
        private const float ContactSkin = 0.001f;

        /// <summary>An unordered pair of colliders.</summary>
        private readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object obj) => obj is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }

        /// <summary>Pairs touching after the last step, and whether each is a trigger pair.</summary>
        private static Dictionary<Pair, bool> msTouching = new Dictionary<Pair, bool>();

        /// <summary>One physics step: move the bodies, turn the wheels, then find the touching pairs and send their messages.</summary>
        internal static void Step(float dt)
        {
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            foreach (Rigidbody body in bodies)
                Integrate(body, dt);

            List<ColliderBox> boxes = Physics.LiveBoxes();
            foreach (ColliderBox box in boxes)
                if (box.collider is WheelCollider wheel) wheel.Step(dt, boxes);

            // Sweep along x: after sorting by the boxes' left edges, a box only meets those that start before it ends.
            boxes.Sort((p, q) => p.bounds.min.x.CompareTo(q.bounds.min.x));
            Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();
            List<Action> messages = new List<Action>();
            for (int i = 0; i < boxes.Count; i++)
            {
                ColliderBox a = boxes[i];
                float maxX = a.bounds.max.x + ContactSkin;
                for (int j = i + 1; j < boxes.Count && boxes[j].bounds.min.x <= maxX; j++)
                {
                    ColliderBox b = boxes[j];
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    if (!Overlap(a.bounds, b.bounds)) continue;

                    Pair key = new Pair(a.collider, b.collider);
                    if (a.collider.isTrigger || b.collider.isTrigger)
                    {
                        touching[key] = true;
                        if (!msTouching.ContainsKey(key))
                        {
                            messages.Add(() => Send(a.collider, "OnTriggerEnter", b.collider));
                            messages.Add(() => Send(b.collider, "OnTriggerEnter", a.collider));
                        }
                        continue;
                    }
                    // Solid pairs: wheels find the ground by their ray only, and only a dynamic body collides.
                    if (a.collider is WheelCollider || b.collider is WheelCollider) continue;
                    if (!IsDynamic(a.body) && !IsDynamic(b.body)) continue;
                    touching[key] = false;
                    Collide(a, b, !msTouching.ContainsKey(key), messages);
                }
            }

            foreach (KeyValuePair<Pair, bool> old in msTouching)
            {
                if (touching.ContainsKey(old.Key) || !Live(old.Key.a) || !Live(old.Key.b)) continue;
                Collider ca = old.Key.a, cb = old.Key.b;
                if (old.Value)
                {
                    messages.Add(() => Send(ca, "OnTriggerExit", cb));
                    messages.Add(() => Send(cb, "OnTriggerExit", ca));
                }
                else
                {
                    messages.Add(() => Send(ca, "OnCollisionExit", new Collision(cb, Vector3.zero, new ContactPoint[0])));
                    messages.Add(() => Send(cb, "OnCollisionExit", new Collision(ca, Vector3.zero, new ContactPoint[0])));
                }
            }
            msTouching = touching;

            foreach (Rigidbody body in bodies)
                CheckSleep(body);
            foreach (Action message in messages)
                message();
        }

        private static bool IsDynamic(Rigidbody body) => body != null && !body.isKinematic;

        private static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 aLo = a.min, aHi = a.max, bLo = b.min, bHi = b.max;
            return aLo.x <= bHi.x + ContactSkin && bLo.x <= aHi.x + ContactSkin &&
                aLo.y <= bHi.y + ContactSkin && bLo.y <= aHi.y + ContactSkin &&
                aLo.z <= bHi.z + ContactSkin && bLo.z <= aHi.z + ContactSkin;
        }

        /// <summary>One step of a body: pending moves and pushes, gravity, drag, constraints, motion and the ground.</summary>
        private static void Integrate(Rigidbody body, float dt)
        {
            Transform t = body.transform;
            bool moved = body.mHasMovePosition, turned = body.mHasMoveRotation;
            if (moved) t.position = body.mMovePosition;
            if (turned) t.rotation = body.mMoveRotation;
            body.mHasMovePosition = body.mHasMoveRotation = false;
            Vector3 v = body.velocity + body.mPendingVelocity, w = body.angularVelocity + body.mPendingAngularVelocity;
            body.mPendingVelocity = body.mPendingAngularVelocity = Vector3.zero;
            if (body.isKinematic || body.IsSleeping()) return;

            if (body.useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - body.drag * dt);
            w *= Mathf.Clamp01(1f - body.angularDrag * dt);
            if (w.sqrMagnitude > Rigidbody.MaxAngularVelocity * Rigidbody.MaxAngularVelocity)
                w = w.normalized * Rigidbody.MaxAngularVelocity;
            RigidbodyConstraints k = body.constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;

            if (!turned && w.sqrMagnitude > 0f)
            {
                // Turn about the center of mass, which stays in place.
                Vector3 com = body.WorldCenterOfMass;
                t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
                if (!moved) t.position += com - body.WorldCenterOfMass;
            }
            if (!moved) t.position += v * dt;

            // The ground plane: lift the body out, stop its fall, and let friction slow it.
            Bounds box = body.ColliderBounds(out bool any);
            float bottom = any ? box.min.y : t.position.y;
            if (bottom < ContactSkin)
            {
                if (bottom < 0f) t.position += new Vector3(0f, -bottom, 0f);
                if (v.y < 0f) v.y = 0f;
                if (body.useGravity)
                {
                    Vector3 slide = new Vector3(v.x, 0f, v.z);
                    float speed = slide.magnitude, loss = GroundFriction * Mathf.Abs(Physics.gravity.y) * dt;
                    slide = speed > loss ? slide * ((speed - loss) / speed) : Vector3.zero;
                    v = new Vector3(slide.x, v.y, slide.z);
                    w *= Mathf.Clamp01(1f - GroundSpinDamping * dt);
                }
            }
            body.SetState(v, w);
        }

        /// <summary>A dynamic body that has stayed nearly still for a few steps goes to sleep.</summary>
        private static void CheckSleep(Rigidbody body)
        {
            if (body == null || body.isKinematic || body.IsSleeping()) return;
            if (body.velocity.sqrMagnitude + body.angularVelocity.sqrMagnitude >= SleepSpeedSq)
                body.mQuietSteps = 0;
            else if (++body.mQuietSteps >= StepsToSleep)
                body.FallAsleep();
        }

        /// <summary>
        /// A solid pair: along the axis of least overlap, the dynamic bodies are moved apart and lose their closing speed;
        /// a pair that has just met raises OnCollisionEnter on both sides with the velocities from before the push.
        /// </summary>
        private static void Collide(ColliderBox a, ColliderBox b, bool entered, List<Action> messages)
        {
            Vector3 lo = Vector3.Max(a.bounds.min, b.bounds.min), hi = Vector3.Min(a.bounds.max, b.bounds.max);
            Vector3 overlap = hi - lo;
            int axis = 0;
            for (int i = 1; i < 3; i++)
                if (overlap[i] < overlap[axis]) axis = i;
            Vector3 normal = Vector3.zero;
            normal[axis] = a.bounds.center[axis] >= b.bounds.center[axis] ? 1f : -1f;   // from b toward a
            float depth = Math.Max(overlap[axis], 0f);
            Vector3 point = (lo + hi) * 0.5f;

            Vector3 va = a.body != null ? a.body.GetPointVelocity(point) : Vector3.zero;
            Vector3 vb = b.body != null ? b.body.GetPointVelocity(point) : Vector3.zero;
            if (entered)
            {
                Collision toA = new Collision(b.collider, vb - va, new[] { new ContactPoint(point, normal, a.collider, b.collider, -depth) });
                Collision toB = new Collision(a.collider, va - vb, new[] { new ContactPoint(point, -normal, b.collider, a.collider, -depth) });
                messages.Add(() => Send(a.collider, "OnCollisionEnter", toA));
                messages.Add(() => Send(b.collider, "OnCollisionEnter", toB));
            }

            float ia = IsDynamic(a.body) ? 1f / a.body.mass : 0f, ib = IsDynamic(b.body) ? 1f / b.body.mass : 0f;
            if (depth > 0f)
            {
                if (ia > 0f) a.body.transform.position += normal * (depth * ia / (ia + ib));
                if (ib > 0f) b.body.transform.position -= normal * (depth * ib / (ia + ib));
            }
            float closing = Vector3.Dot(va - vb, normal);
            if (closing < 0f)
            {
                float j = -closing / (ia + ib);
                if (ia > 0f) Push(a.body, normal * (j * ia));
                if (ib > 0f) Push(b.body, normal * (-j * ib));
            }
        }

        /// <summary>A velocity change from a contact; it wakes a sleeping body only when it is more than a nudge.</summary>
        private static void Push(Rigidbody body, Vector3 dv)
        {
            if (body.IsSleeping())
            {
                if (dv.sqrMagnitude <= SleepSpeedSq) return;
                body.WakeUp();
            }
            body.SetState(body.velocity + dv, body.angularVelocity);
        }

        /// <summary>To the collider's object and, when it differs, its body's object, as Unity does.</summary>
        private static void Send(Collider c, string message, object arg)
        {
            if (c == null) return;
            GameObject own = c.gameObject;
            Rigidbody body = c.attachedRigidbody;
            SendTo(own, message, arg);
            if (body != null && body.gameObject != own) SendTo(body.gameObject, message, arg);
        }

        private static void SendTo(GameObject go, string message, object arg)
        {
            if (go == null) return;
            try
            {
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
