// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        public void Write(Vector3 p0) { }
        public void Write(int p0) { }
        public void Write(bool p0) { }
        public void Write(float p0) { }
        public void Write(GameObject p0) { }
        public void Write(NetworkInstanceId p0) { }
        public void Write(string p0) { }
    }
}
