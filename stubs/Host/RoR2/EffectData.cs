// Stand-in for the game (Risk of Rain 2): not the real code. What an effect is spawned with: where, how big, and
// a few values and objects its components read.

namespace RoR2
{
    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public Color32 color = new Color32(255, 255, 255, 255);
        public Vector3 start;
        public float genericFloat;
        public bool genericBool;
        public uint genericUInt;
        /// <summary>The object the effect is tied to (the referenced transform).</summary>
        public GameObject rootObject;

        // One process is host and client, so the networked reference is the object itself.
        private GameObject networkedObject;

        public EffectData() { }

        public void SetNetworkedObjectReference(GameObject obj)
        {
            networkedObject = obj;
        }

        public GameObject ResolveNetworkedObjectReference()
        {
            return networkedObject ? networkedObject : null;
        }

        public EffectData Clone()
        {
            return (EffectData)MemberwiseClone();
        }
    }
}
