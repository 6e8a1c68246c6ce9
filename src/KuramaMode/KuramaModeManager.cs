using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    /// <summary>
    /// Tracks whether Link's head is out, and while the body is in Link gives
    /// every other body carrying the ally cloak buff its cloak look.
    /// </summary>
    public class LinkTracker : MonoBehaviour
    {
        private CharacterBody body;
        private bool headOut;
        /// <summary>
        /// Far enough back that Linkable is false from the start.
        /// </summary>
        private float headEndedAt = -99f;
        private float scan;

        public static LinkTracker Get(CharacterBody body)
        {
            LinkTracker tracker = body.GetComponent<LinkTracker>();
            return tracker ? tracker : body.gameObject.AddComponent<LinkTracker>();
        }

        private void Awake() { body = GetComponent<CharacterBody>(); }

        /// <summary>Marks the head as out, or as gone from now on.</summary>
        public void HeadOut() { headOut = true; }
        public void HeadGone()
        {
            headOut = false;
            headEndedAt = Time.time;
        }

        /// <summary>True while the head is out and for a second after it
        /// is gone.</summary>
        public bool Linkable => headOut || Time.time - headEndedAt <= 1f;

        private void Update()
        {
            if (!body || !LinkContent.allyCloakBuff || !LinkContent.InLink(body)) return;
            scan -= Time.deltaTime;
            // The bodies are scanned every 0.25 seconds, not every frame.
            if (scan > 0f) return;
            scan = 0.25f;
            // Looks are only added here, and only while this body is in Link; each LinkCloakLook
            // removes itself.
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!other || other == body || !other.HasBuff(LinkContent.allyCloakBuff)) continue;
                // One look per body.
                if (other.GetComponent<LinkCloakLook>()) continue;
                other.gameObject.AddComponent<LinkCloakLook>();
            }
        }
    }

    /// <summary>
    /// On whoever carries the ally cloak buff: an orange overlay over their
    /// model and an aura around them. Removed shortly after the buff is gone
    /// or the body dies.
    /// </summary>
    public class LinkCloakLook : MonoBehaviour
    {
        /// <summary>
        /// Shared by every look and made only once.
        /// </summary>
        private static Material overlayMaterial;
        private CharacterBody body;
        private TemporaryOverlayInstance overlay;
        private GameObject aura;
        private float missing;

        private void Start()
        {
            body = GetComponent<CharacterBody>();
            // Only this component is removed, not the body.
            if (!body) { Destroy(this); return; }
            Transform model = body.modelLocator ? body.modelLocator.modelTransform : null;
            // The overlay goes on the model, where the renderers are, and is
            // added to its CharacterModel.
            CharacterModel characterModel = model ? model.GetComponent<CharacterModel>() : null;
            Material material = OverlayMaterial();
            if (characterModel && material)
            {
                overlay = TemporaryOverlayManager.AddOverlay(model.gameObject);
                overlay.originalMaterial = material;
                // The overlay keeps the material's own alpha instead of fading.
                overlay.animateShaderAlpha = false;
                overlay.AddToCharacterModel(characterModel);
            }
            if (KuramaContent.auraPrefab)
            {
                aura = Instantiate(KuramaContent.auraPrefab, body.transform);
                aura.transform.position = body.corePosition;
                // radius / 0.7 clamped to 0.6..2.5, times 0.7, gives 0.42..1.75; a radius of 1.4
                // gives 1.4.
                aura.transform.localScale = Vector3.one * Mathf.Clamp(body.radius / 0.7f, 0.6f, 2.5f) * 0.7f;
            }
        }

        private static Material OverlayMaterial()
        {
            if (overlayMaterial) return overlayMaterial;
            Material crit = RoR2.LegacyResourcesAPI.Load<Material>("Materials/matFullCrit");
            if (!crit) return null;
            // A copy, so the game's own crit material keeps its tint.
            overlayMaterial = new Material(crit);
            overlayMaterial.name = "matNarutoShippudenLinkCloakOverlay";
            if (overlayMaterial.HasProperty("_TintColor"))
                overlayMaterial.SetColor("_TintColor", new Color(1f, 0.5f, 0.1f, 0.6f));
            return overlayMaterial;
        }

        // A short grace time keeps a single missed buff check from removing
        // the look.
        private void Update()
        {
            bool held = body && LinkContent.allyCloakBuff && body.HasBuff(LinkContent.allyCloakBuff) &&
                        body.healthComponent && body.healthComponent.alive;
            missing = held ? 0f : missing + Time.deltaTime;
            // The look stays for up to 0.3 seconds without the buff or after death.
            if (missing > 0.3f) Destroy(this);
        }

        private void OnDestroy()
        {
            if (overlay != null) overlay.Destroy();
            if (!aura) return;
            // Emission stops and the aura is destroyed a second later, so live particles fade out.
            foreach (ParticleSystem ps in aura.GetComponentsInChildren<ParticleSystem>())
                ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            Destroy(aura, 1f);
        }
    }
}
