/*
 * Plays voice lines for a body from its health and buff count, and a lobby line for preview
 * models. NarutoVoice compares each frame's combined health and chakra buff count with the
 * previous frame's to pick death, hurt and ready lines, using the transformed variants while the
 * Four Tails form is on; NarutoLobbyVoice speaks once shortly after it is enabled.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {

    public class NarutoVoice : MonoBehaviour {
        private const float heavyHit = 0.15f;
        private const float hurtCooldown = 4f;
        private const float readyCooldown = 30f;
        // No ready line in his first moments
        private const float settleTime = 5f;

        private CharacterBody body;
        private HealthComponent health;
        private bool wasAlive = true;
        private float lastHealth;
        private float lastHurt = -99f;
        private int lastChakra;
        private float lastReady = -99f;
        private float born;

        void Start() {
            body = GetComponent<CharacterBody>();
            health = GetComponent<HealthComponent>();
            born = Time.time;
            if (health) lastHealth = health.combinedHealth;
            if (body && FourTailsContent.chakraBuff) lastChakra = body.GetBuffCount(FourTailsContent.chakraBuff);
        }

        void Update() {
            // After the death line nothing more is said, even if the body comes back alive.
            if (!body || !health || !wasAlive) return;

            bool transformed = FourTailsContent.IsTransformed(body);
            if (!health.alive) {
                wasAlive = false;
                StormVoice.Say(gameObject, transformed ? NarutoVoiceLines.FourDeath : NarutoVoiceLines.Death);
                return;
            }

            float now = Time.time;
            float current = health.combinedHealth;
            // The drop is measured against the previous frame only: with 1000 full health, losing
            // 150 or more in one frame speaks, at most once per 4 seconds.
            if (lastHealth - current >= heavyHit * health.fullCombinedHealth && now - lastHurt > hurtCooldown) {
                lastHurt = now;
                StormVoice.Say(gameObject, transformed ? NarutoVoiceLines.FourHurt : NarutoVoiceLines.Hurt, interrupt: false);
            }
            lastHealth = current;

            int chakra = FourTailsContent.chakraBuff ? body.GetBuffCount(FourTailsContent.chakraBuff) : 0;
            // Ready speaks on the frame the chakra count first reaches the enter threshold from
            // below, never while transformed or in the first 5 seconds, and at most once per 30
            // seconds.
            if (!transformed && now - born > settleTime && lastChakra < FourTailsStaticValues.enterThreshold && chakra >= FourTailsStaticValues.enterThreshold && now - lastReady > readyCooldown) {
                lastReady = now;
                StormVoice.Say(gameObject, NarutoVoiceLines.AwakenReady, interrupt: false);
            }
            lastChakra = chakra;
        }
    }

    // On the lobby diorama and in the pick-screen preview, never in a live run
    public class NarutoLobbyVoice : MonoBehaviour {
        private const float delay = 0.25f;

        private float shownAt;
        private bool said;

        void OnEnable() {
            // Unscaled time keeps the delay running even when the game's time scale is zero.
            shownAt = Time.unscaledTime;
            said = false;
        }

        void OnDisable() => VoiceBox.Hush(gameObject);

        void Update() {
            if (said || Time.unscaledTime - shownAt < delay) return;
            said = true;

            var slot = GetComponentInParent<RoR2.SurvivorMannequins.SurvivorMannequinSlotController>();
            // A slot shown for another, non-local network user stays silent, and still counts as
            // having spoken.
            if (slot && slot.networkUser && !slot.networkUser.isLocalPlayer) return;

            StormVoice.Say(gameObject, NarutoVoiceLines.Lobby);
        }
    }
}
