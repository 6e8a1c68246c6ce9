// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaValleyActor : MonoBehaviour
    {
        public KizunaValleyStage stage;
        public void Sound(string p0) { }
        public void Effect(GameObject p0, object p1, float p2) { }
        public string handChild;
        public GameObject jutsuPrefab;
        public float jutsuScale;
        public float jutsuGrowth;
        public Color glow;
        public ValleyClip lunge;
        protected virtual GameObject MakeModel() { return default; }
        public AnimationClip perchPose;
        public GameObject ModelOf(GameObject p0, string p1) { return default; }
        protected virtual void Formed() { }
        protected virtual void Met() { }
        protected virtual void Burst() { }
        protected virtual void Puff(Vector3 at, float size) { }
        public void Effect(GameObject p0, Vector3 p1, float p2, Vector3 p3, bool p4) { }
    }
}
