// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 forward { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Transform parent { get; set; }
        public Quaternion rotation { get; set; }
        public void SetParent(Transform p0, bool p1) { }
        public void SetPositionAndRotation(Vector3 p0, Quaternion p1) { }
        public Vector3 lossyScale { get; set; }
        public Transform Find(string p0) { return default; }
        public Vector3 InverseTransformPoint(Vector3 p0) { return default; }
        public Vector3 up { get; set; }
        public Vector3 TransformPoint(Vector3 p0) { return default; }
        public void Rotate(float p0, float p1, float p2, Space p3) { }
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { }
        public void Rotate(Vector3 eulers, Space relativeTo) { }
        public Vector3 right { get; set; }
        public Vector3 InverseTransformDirection(Vector3 p0) { return default; }
        public int childCount { get; set; }
        public Transform GetChild(int p0) { return default; }
        public int GetSiblingIndex() { return default; }
        public bool IsChildOf(Transform p0) { return default; }
        public IEnumerator GetEnumerator() { return default; }
        public void GetPositionAndRotation(out Vector3 p0, out Quaternion p1) { p0 = default; p1 = default; }
        public void SetAsFirstSibling() { }
        public Matrix4x4 worldToLocalMatrix;
        public Matrix4x4 localToWorldMatrix;
    }
}
