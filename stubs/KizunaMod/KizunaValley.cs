// Replacement of the KizunaMod framework, written from its callers in this plug-in: the Valley of the
// End scene, where the two sides of a pair each stand on a statue, form their jutsu, lunge, meet over
// the water and burst.

namespace KizunaMod
{
    public static class KizunaValley
    {
        private static readonly Dictionary<(string key, bool side), Func<KizunaValleyActor>> actors = new Dictionary<(string key, bool side), Func<KizunaValleyActor>>();

        /// <summary>One side of the pair the key names.</summary>
        public static void Register(string key, bool side, Func<KizunaValleyActor> factory)
        {
            actors[(key, side)] = factory;
        }

        /// <summary>
        /// Plays the scene of the key with the sides registered for it, meeting at the point. False
        /// when no side is registered.
        /// </summary>
        public static bool Play(string key, Vector3 core)
        {
            var cast = new List<(KizunaValleyActor actor, bool side)>();
            foreach (bool side in new[] { true, false })
                if (actors.TryGetValue((key, side), out var make)) cast.Add((make(), side));
            if (cast.Count == 0) return false;
            var scene = new GameObject("KizunaValley " + key).AddComponent<KizunaValleyScene>();
            scene.Begin(new KizunaValleyStage { Core = core }, cast);
            return true;
        }
    }

    /// <summary>Runs one Valley scene on the frame loop, then goes.</summary>
    internal class KizunaValleyScene : MonoBehaviour
    {
        // The scene's timeline, in seconds.
        private const float formed = 1f;
        private const float lunge = 1.2f;
        private const float met = 2.2f;
        private const float burst = 2.9f;
        private const float end = 3.4f;
        private const float perchDistance = 12f;

        private class Side
        {
            public KizunaValleyActor actor;
            public Vector3 perch;
            public GameObject jutsu;
        }

        private readonly List<Side> sides = new List<Side>();
        private KizunaValleyStage stage;
        private float age;
        private bool wasFormed, lunged, wasMet, burst_;

        public void Begin(KizunaValleyStage on, List<(KizunaValleyActor actor, bool side)> cast)
        {
            stage = on;
            foreach (var (actor, side) in cast)
            {
                actor.Enter(stage);
                var each = new Side { actor = actor, perch = stage.Core + Vector3.right * (side ? -perchDistance : perchDistance) * stage.CharacterScale };
                sides.Add(each);
                if (!actor.model) continue;
                actor.model.transform.SetPositionAndRotation(each.perch, Quaternion.LookRotation(Kizuna.Level(stage.Core - each.perch, Vector3.forward)));
                actor.model.transform.localScale = Vector3.one * stage.CharacterScale;
                actor.CallPuff(each.perch, stage.CharacterScale);
                Transform hand = Hand(actor);
                if (hand && actor.jutsuPrefab)
                {
                    each.jutsu = Object.Instantiate(actor.jutsuPrefab, hand);
                    each.jutsu.transform.localPosition = Vector3.zero;
                    each.jutsu.transform.localScale = Vector3.one * actor.jutsuScale * 0.3f;
                }
            }
        }

        private static Transform Hand(KizunaValleyActor actor)
        {
            if (string.IsNullOrEmpty(actor.handChild)) return actor.model.transform;
            var locator = actor.model.GetComponent<ChildLocator>();
            Transform hand = locator ? locator.FindChild(actor.handChild) : null;
            return hand ? hand : actor.model.transform;
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            foreach (var each in sides)
            {
                var actor = each.actor;
                if (each.jutsu)
                {
                    // The jutsu forms to its size, then grows on the lunge.
                    float size = age < lunge
                        ? Mathf.Lerp(0.3f, 1f, Mathf.Clamp01(age / formed))
                        : Mathf.Lerp(1f, actor.jutsuGrowth, Mathf.Clamp01((age - lunge) / (met - lunge)));
                    each.jutsu.transform.localScale = Vector3.one * actor.jutsuScale * size;
                }
                if (actor.model && age >= lunge && age < burst)
                    actor.model.transform.position = Vector3.Lerp(each.perch, stage.Core, Mathf.Clamp01((age - lunge) / (met - lunge)) * 0.9f);
            }
            if (!wasFormed && age >= formed)
            {
                wasFormed = true;
                foreach (var each in sides) each.actor.CallFormed();
            }
            if (!lunged && age >= lunge)
            {
                lunged = true;
                foreach (var each in sides)
                {
                    var clip = each.actor.lunge;
                    var animator = each.actor.model ? each.actor.model.GetComponentInChildren<Animator>(true) : null;
                    if (clip != null && animator) animator.CrossFadeInFixedTime(clip.animState, clip.crossfade, 0);
                }
            }
            if (!wasMet && age >= met)
            {
                wasMet = true;
                foreach (var each in sides) each.actor.CallMet();
            }
            if (!burst_ && age >= burst)
            {
                burst_ = true;
                foreach (var each in sides)
                {
                    each.actor.CallBurst();
                    if (each.jutsu) Object.Destroy(each.jutsu);
                    if (each.actor.model) each.actor.CallPuff(each.actor.model.transform.position, stage.CharacterScale);
                    each.actor.Leave();
                }
            }
            if (age >= end) Object.Destroy(gameObject);
        }

        private void OnDestroy()
        {
            foreach (var each in sides) each.actor.Leave();
        }
    }
}
