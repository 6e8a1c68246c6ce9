// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class EffectData
    {
        public Vector3 origin;
        public EffectData() { }
        public float scale;
        public float genericFloat;
        public bool genericBool;
        public Vector3 start;
        public GameObject rootObject;
        public uint genericUInt;
        public void SetNetworkedObjectReference(GameObject p0) { }
        public GameObject ResolveNetworkedObjectReference() { return default; }
        public Quaternion rotation;
        public Color32 color;
    }
}
