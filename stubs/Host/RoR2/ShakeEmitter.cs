// Stand-in for the game (Risk of Rain 2): not the real code. A camera shake source: there is no camera here, so it
// only keeps its settings and goes away when its time is up.

namespace RoR2
{
    public class ShakeEmitter : MonoBehaviour
    {
        public Wave wave;
        public float duration;
        public float radius;
        public bool scaleShakeRadiusWithLocalScale;

        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool scaleShakeRadiusWithLocalScale)
        {
            GameObject obj = new GameObject("ShakeEmitter");
            obj.transform.position = position;
            ShakeEmitter emitter = obj.AddComponent<ShakeEmitter>();
            emitter.wave = wave;
            emitter.duration = duration;
            emitter.radius = radius;
            emitter.scaleShakeRadiusWithLocalScale = scaleShakeRadiusWithLocalScale;
            Destroy(obj, duration);
            return emitter;
        }
    }
}
