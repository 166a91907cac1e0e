// Stand-in for UnityEngine's Ray: an origin and a unit direction.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            mDirection = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => mDirection;
            set => mDirection = value.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + mDirection * distance;

        public override string ToString() => "Origin: " + origin + ", Dir: " + mDirection;
    }
}
