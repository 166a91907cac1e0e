// Stand-in for UnityEngine's Rect: a 2D rectangle from x, y, width and height.
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size => new Vector2(width, height);
        public Vector2 center => new Vector2(x + width * 0.5f, y + height * 0.5f);
        /// <summary>
        /// Negative sizes get sorted ends here, while Unity's xMin and yMin are simply x and y.
        /// </summary>
        public float xMin => Mathf.Min(x, x + width);
        public float xMax => Mathf.Max(x, x + width);
        public float yMin => Mathf.Min(y, y + height);
        public float yMax => Mathf.Max(y, y + height);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}
