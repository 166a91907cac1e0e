// Stand-in for UnityEngine's Vector4: a 4D vector (a matrix column).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector4 : IEquatable<Vector4>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public bool Equals(Vector4 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object other) => other is Vector4 v && Equals(v);
        /// <summary>
        /// HashCode.Combine is seeded per process, so hash codes change between runs, unlike
        /// Unity's fixed formula.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public override string ToString() =>
            "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ", " +
            z.ToString("F1", CultureInfo.InvariantCulture) + ", " + w.ToString("F1", CultureInfo.InvariantCulture) + ")";
    }
}
