using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The boss's look, read from his CharacterBody: while he is in the Four-Tails form
    // (NarutoBoss.SetFourTails) the model swaps to the Four-Tails parts, grows, and carries the aura.
    public class NarutoBossLook : MonoBehaviour
    {
        // How long a ShowNow override holds before the live state takes over
        private const float headStart = 1.5f;
        private RoR2.CharacterBody body;
        private Transform model;
        private Animator animator;
        private Vector3 modelScale;
        private bool shown;
        private GameObject aura;
        private float showUntil = -1f;
        private float hideUntil = -1f;
        // Whether the form's look is showing on this body
        public static bool Shown(GameObject bodyObject) =>
            bodyObject && bodyObject.GetComponent<NarutoBossLook>() is { } look && look.shown;
        // Immediate switch of the look; showUntil/hideUntil are each a brief override window
        // that refresh clears the moment the real state agrees again.
        public static void ShowNow(GameObject bodyObject, bool on)
        {
            if (!(bodyObject && bodyObject.GetComponent<NarutoBossLook>() is { } look)) return;
            // Each override clears the opposite one, so the latest ShowNow call wins.
            if (on) { look.showUntil = Time.time + headStart; look.hideUntil = -1f; }
            else { look.hideUntil = Time.time + headStart; look.showUntil = -1f; }
            look.Refresh();
        }

        private void Start()
        {
            body = GetComponent<RoR2.CharacterBody>();
            model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            // The base scale is taken once, so growing to 1.1× and back never compounds.
            if (model) { animator = model.GetComponent<Animator>(); modelScale = model.localScale; }
        }
        private void Update()
        {
            Refresh();
            // Set every frame so the animator follows the look even when no switch happens.
            if (animator) animator.SetFloat("FourTails", shown ? 1 : 0);
        }

        private void Refresh()
        {
            // Without a body or model the look never changes.
            if (!body || !model) return;
            var onFour = NarutoBoss.IsFourTails(body);
            // Once the real state agrees with an override, that override is dropped; an opposing
            // one stays in force until it expires.
            if (onFour) showUntil = -1;
            else hideUntil = -1;
            // Example: ShowNow(false) at time 10 while the state still says Four-Tails keeps him
            // hidden until 11.5, after which the state rules again.
            var shouldShow = (onFour || Time.time < showUntil) && Time.time >= hideUntil;
            if (shouldShow != shown) Show(shouldShow);
        }

        private void Show(bool on)
        {
            shown = on;
            var children = model.GetComponent<ChildLocator>();
            if (children)
            {
                foreach (var child in new[] { "FourTailsBody", "FourTailsEyes" })
                    SetActive(children, child, on);
                foreach (var child in new[] { "NarutoShippudenBody", "NarutoShippudenEyes" })
                    SetActive(children, child, !on);
            }
            model.localScale = on ? modelScale * 1.1f : modelScale;
            TailPhysics.SetEnabled(model, on);
            if (animator)
            {
                var layer = animator.GetLayerIndex("Face, Override");
                // The face override layer is muted while the form shows.
                if (layer >= 0) animator.SetLayerWeight(layer, on ? 0 : 1);
            }
            // Exactly one aura while the form shows
            if (on && !aura && FourTailsContent.auraPrefab)
            {
                var chest = children ? children.FindChild("Chest") : null;
                // Falls back to the body's own transform when there is no Chest.
                aura = Object.Instantiate(FourTailsContent.auraPrefab, chest ? chest : transform);
                aura.transform.localPosition = Vector3.zero;
                aura.transform.localRotation = Quaternion.identity;
            }
            else if (!on && aura)
            {
                // Stopped, then destroyed a second later so emitted particles fade out.
                foreach (var particles in aura.GetComponentsInChildren<ParticleSystem>()) particles.Stop(true);
                Destroy(aura, 1);
                aura = null;
            }
        }

        private static void SetActive(ChildLocator children, string name, bool active)
        {
            var child = children.FindChild(name);
            if (child) child.gameObject.SetActive(active);
        }

        private void OnDestroy()
        {
            if (aura) Destroy(aura);
        }
    }
}
