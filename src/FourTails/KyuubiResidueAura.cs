/*
 * Shows an aura effect on the chest while the body is alive, KyuubiResidue.Active holds and
 * FourTailsContent.IsTransformed is false, checking only every 0.2 seconds. Show instantiates the
 * prefab under the Chest child, or under the model root when there is none. Hide stops its
 * particles and destroys it a second later, and OnDestroy removes it at once.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>Reads the replicated residue buff so the aura is visible to all clients.</summary>
    public class KyuubiResidueAura : MonoBehaviour
    {
        private const float checkInterval = 0.2f; // residue state is sampled, not polled per frame
        private const float auraScale = 0.95f;
        private CharacterBody body;
        private GameObject aura;
        private float timer;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void Update()
        {
            timer -= Time.deltaTime;
            if (timer > 0f)
            {
                return;
            }

            // The timer starts at zero, so the first check runs on the first frame.
            timer = checkInterval;

            bool want = body && body.healthComponent && body.healthComponent.alive &&
                        KyuubiResidue.Active(body) && !FourTailsContent.IsTransformed(body);
            // Only a change of state spawns or retires the aura; if Show bails out, aura stays
            // null and the next check retries.
            if (want && !aura)
            {
                Show();
            }
            else if (!want && aura)
            {
                Hide();
            }
        }

        private void Show()
        {
            if (!FourTailsContent.residueAuraPrefab || !body.modelLocator || !body.modelLocator.modelTransform)
            {
                return;
            }

            ChildLocator locator = body.modelLocator.modelTransform.GetComponent<ChildLocator>();
            Transform parent = locator ? locator.FindChild("Chest") : null;

            aura = Instantiate(FourTailsContent.residueAuraPrefab,
                parent ? parent : body.modelLocator.modelTransform);
            aura.transform.localPosition = Vector3.zero;
            aura.transform.localScale = Vector3.one * auraScale;
        }

        private void Hide()
        {
            // Stop, then destroy after the particles die: no pop.
            foreach (ParticleSystem particles in aura.GetComponentsInChildren<ParticleSystem>())
            {
                particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }

            // Clearing the field at once lets a new aura appear while the old one is still fading.
            Destroy(aura, 1f);
            aura = null;
        }

        private void OnDestroy()
        {
            if (aura)
            {
                Destroy(aura);
            }
        }
    }
}
