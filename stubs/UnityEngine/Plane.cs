// Stand-in for UnityEngine's Plane: a unit normal and the distance from the origin (points p with Dot(n, p) + d = 0).
using System;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 mNormal;

        public Plane(Vector3 inNormal, float d)
        {
            mNormal = inNormal.normalized;
            distance = d;
        }

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            mNormal = inNormal.normalized;
            distance = -Vector3.Dot(mNormal, inPoint);
        }

        public Vector3 normal
        {
            get => mNormal;
            set => mNormal = value;
        }

        public float distance { get; set; }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(mNormal, point) + distance;

        /// <summary>
        /// Distance along the ray to the plane; false when the ray runs parallel (enter 0) or the plane
        /// lies behind the origin (enter negative).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, mNormal);
            float ndot = -Vector3.Dot(ray.origin, mNormal) - distance;
            if (Math.Abs(vdot) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString() => "(normal:" + mNormal + ", distance:" + distance.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")";
    }
}
