// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D p0, Rect p1, Vector2 p2, float p3) { return default; }
        public static Sprite Create(Texture2D p0, Rect p1, Vector2 p2) { return default; }
    }
}
