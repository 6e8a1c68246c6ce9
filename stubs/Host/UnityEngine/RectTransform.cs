// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public void SetSiblingIndex(int p0) { }
        public Rect rect { get; set; }
        public void GetWorldCorners(Vector3[] p0) { }
    }
}
