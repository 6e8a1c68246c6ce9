// Replacement of the KizunaMod framework, written from its callers in this plug-in: one side of the
// Valley scene. The actor gives its model and jutsu; the scene calls it as the jutsu forms, as the
// two meet and as they burst.

namespace KizunaMod
{
    public abstract class KizunaValleyActor
    {
        /// <summary>The model's child the jutsu is held in.</summary>
        public string handChild;
        public GameObject jutsuPrefab;
        public float jutsuScale = 1f;
        /// <summary>How much the jutsu grows on the lunge.</summary>
        public float jutsuGrowth = 1f;
        public Color glow;
        public ValleyClip lunge;
        /// <summary>The pose the actor waits in before the scene.</summary>
        public AnimationClip perchPose;

        protected KizunaValleyStage stage { get; private set; }
        /// <summary>The staged model, while the scene runs.</summary>
        internal GameObject model { get; private set; }

        protected virtual GameObject MakeModel()
        {
            return null;
        }

        protected virtual void Formed()
        {
        }

        protected virtual void Met()
        {
        }

        protected virtual void Burst()
        {
        }

        protected virtual void Puff(Vector3 at, float size)
        {
        }

        /// <summary>A copy of the body prefab's model, standing on its own, without the named components.</summary>
        protected GameObject ModelOf(GameObject bodyPrefab, params string[] strip)
        {
            var locator = bodyPrefab ? bodyPrefab.GetComponent<ModelLocator>() : null;
            if (!locator || !locator.modelTransform) return null;
            // Made under an inactive holder, so the stripped components never wake.
            var holder = new GameObject("KizunaValleyHolder");
            holder.SetActive(false);
            var copy = Object.Instantiate(locator.modelTransform.gameObject, holder.transform);
            foreach (var component in copy.GetComponentsInChildren<Component>(true))
                if (component && Array.IndexOf(strip, component.GetType().Name) >= 0) Object.DestroyImmediate(component);
            copy.transform.SetParent(null);
            Object.Destroy(holder);
            return copy;
        }

        protected void Sound(string wwiseEvent)
        {
            Util.PlaySound(wwiseEvent, model);
        }

        protected void Effect(GameObject prefab, Vector3 at, float scale, Vector3 direction = default, bool genericBool = false)
        {
            if (!prefab) return;
            EffectManager.SpawnEffect(prefab, new EffectData
            {
                origin = at,
                scale = scale,
                rotation = direction.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(direction) : Quaternion.identity,
                genericBool = genericBool,
            }, false);
        }

        internal void Enter(KizunaValleyStage on)
        {
            stage = on;
            model = MakeModel();
        }

        internal void Leave()
        {
            if (model) Object.Destroy(model);
            model = null;
        }

        internal void CallFormed() { Formed(); }
        internal void CallMet() { Met(); }
        internal void CallBurst() { Burst(); }
        internal void CallPuff(Vector3 at, float size) { Puff(at, size); }
    }
}
