// A stand-in for the Unity engine: sprites and their renderer as plain holders; nothing is rendered.
namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public struct Vector2
    {
        public Vector2(float x, float y) { }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public class Sprite
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite();
        }
    }

    public class SpriteRenderer
    {
        public Sprite sprite;
    }
}
