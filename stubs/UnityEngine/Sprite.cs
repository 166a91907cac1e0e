// Stand-in for UnityEngine's Sprite: a rect of a texture with a pivot, and its bounds in world units.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        const float kPixelsPerUnit = 100f;

        Rect rect;
        Vector2 pivot;

        public Texture2D texture { get; private set; }

        /// <summary>pivot is normalized (0..1 over the rect), as src passes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return sprite;
        }

        /// <summary>Around the pivot, at 100 pixels a unit.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / kPixelsPerUnit, rect.height / kPixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / kPixelsPerUnit, (rect.height * 0.5f - pivot.y) / kPixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Font : Object
    {
    }
}
