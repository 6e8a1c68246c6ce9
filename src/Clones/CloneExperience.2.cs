/*
 * Server code grants timed experience-buff stacks with effects and keeps per-body "learned"
 * points. Each learned point expires 15 s after it is earned. The point count is mirrored into a
 * buff count capped at 255, which is how clients read it through Known. Spend cashes every live
 * point at once, either directly on the server or from a client through SpendMessage, and records
 * the result in LearnedStats. LearnedStats keeps counting until Report returns the totals and
 * resets them. CloneAppear is a 0.3 s entry state.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones
{
    public static class CloneExperience
    {
        public static void Grant(CharacterBody owner, int stacks = 1)
        {
            if (!NetworkServer.active || !owner) return;
            // Each loop pass adds one 8 s stack, and the stack count is held at no more than 10.
            for (int i = 0; i < stacks; i++) owner.AddTimedBuff(ShippudenBuffs.experienceBuff, 8f, 10);
            if (ShippudenAssets.experienceEffect)
                EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, new EffectData { origin = owner.corePosition, rootObject = owner.gameObject }, true);
            if (ShippudenAssets.experienceSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.experienceSoundEvent.index, owner.corePosition, true);
        }
    }

    public class CloneLearning : MonoBehaviour
    {
        public float learned;
        public float lastBlow = -1f;
    }

    public class Learned : MonoBehaviour
    {
        public static DamageAPI.ModdedDamageType burst;
        public static DamageAPI.ModdedDamageType cut;
        public const int syncedCap = 255;
        private CharacterBody body;
        private readonly System.Collections.Generic.Queue<float> expiries = new System.Collections.Generic.Queue<float>();
        private int shown = -1;
        private float pending;
        private float lastCut = -1f;

        /// <summary>
        /// Must run before the damage types or SpendMessage are used, since both reserved types and
        /// the message registration come from here.
        /// </summary>
        public static void Init()
        {
            burst = DamageAPI.ReserveDamageType();
            cut = DamageAPI.ReserveDamageType();
            R2API.Networking.NetworkingAPI.RegisterMessageType<SpendMessage>();
        }

        public static bool IsBurst(DamageInfo damageInfo) => damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, burst);

        private static Learned Get(CharacterBody body)
        {
            Learned learned = body.GetComponent<Learned>();
            if (!learned)
            {
                learned = body.gameObject.AddComponent<Learned>();
                // The body field is set only here, so Sync and FixedUpdate only work on a
                // component obtained through Get.
                learned.body = body;
            }
            return learned;
        }

        public static void Cut(CharacterBody body)
        {
            if (!NetworkServer.active || !body) return;
            Learned learned = Get(body);
            // Limits Cut to at most one point per physics step, so several hits in the same tick
            // count once.
            if (learned.lastCut == Time.fixedTime) return;
            learned.lastCut = Time.fixedTime;
            Add(body, 1f);
        }

        public static void Add(CharacterBody body, float amount)
        {
            if (!NetworkServer.active || !body || amount <= 0f) return;
            Learned learned = Get(body);
            // Fractions carry over between calls, for example 0.4 then 0.7 gives pending 1.1, so
            // one point is queued and 0.1 is kept. Every whole point from one call shares the same
            // expiry.
            learned.pending += amount;
            float until = Time.fixedTime + 15f;
            while (learned.pending >= 1f)
            {
                learned.pending -= 1f;
                learned.expiries.Enqueue(until);
            }
            learned.Sync();
        }

        public static int Spend(CharacterBody body)
        {
            Learned learned = body ? body.GetComponent<Learned>() : null;
            if (!NetworkServer.active || !learned) return 0;
            // Takes every live point, and a count of zero is recorded as a dry cast.
            int spent = learned.expiries.Count;
            learned.expiries.Clear();
            learned.Sync();
            LearnedStats.Count(spent);
            return spent;
        }

        public static void SpendFromAuthority(CharacterBody body)
        {
            if (!body) return;
            // On the host the spend happens directly; a client instead sends the body's network id
            // for the server to resolve.
            if (NetworkServer.active)
            {
                Spend(body);
                return;
            }
            NetworkIdentity identity = body.GetComponent<NetworkIdentity>();
            if (identity) new SpendMessage(identity.netId).Send(R2API.Networking.NetworkDestination.Server);
        }

        private class SpendMessage : R2API.Networking.Interfaces.INetMessage
        {
            private NetworkInstanceId bodyId;

            public SpendMessage() { }
            public SpendMessage(NetworkInstanceId bodyId) { this.bodyId = bodyId; }

            public void Serialize(NetworkWriter writer) => writer.Write(bodyId);
            public void Deserialize(NetworkReader reader) => bodyId = reader.ReadNetworkId();

            public void OnReceived()
            {
                if (!NetworkServer.active) return;
                GameObject found = Util.FindNetworkObject(bodyId);
                CharacterBody body = found ? found.GetComponent<CharacterBody>() : null;
                // The server checks the resolved body again before spending, so the message only
                // acts on bodies that pass IsNaruto.
                if (body && ShadowClones.IsNaruto(body)) Learned.Spend(body);
            }
        }

        public static int Known(CharacterBody body)
        {
            if (!body) return 0;
            // On clients the queue is not consulted, and the synced buff count is used instead, so
            // values above 255 read as 255.
            Learned learned = NetworkServer.active ? body.GetComponent<Learned>() : null;
            if (!learned)
                return ShippudenBuffs.learnedBuff ? body.GetBuffCount(ShippudenBuffs.learnedBuff) : 0;
            return learned.expiries.Count;
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body) return;
            bool changed = false;
            // The queue is sorted because each expiry is the current fixed time plus the same 15
            // s. Popping from the front until the first unexpired entry therefore removes every
            // expired point.
            while (expiries.Count > 0 && expiries.Peek() <= Time.fixedTime)
            {
                expiries.Dequeue();
                changed = true;
            }
            if (changed) Sync();
        }

        private void Sync()
        {
            int count = Mathf.Min(expiries.Count, syncedCap);
            // The shown field skips repeated SetBuffCount calls with an unchanged value, and its
            // start of -1 makes the first Sync always write.
            if (count == shown || !ShippudenBuffs.learnedBuff || !body) return;
            shown = count;
            body.SetBuffCount(ShippudenBuffs.learnedBuff.buffIndex, count);
        }
    }

    public static class LearnedStats
    {
        private static int casts, dry, points;
        private static float handed;
        private static int clones;

        public static void Count(int spent)
        {
            if (spent <= 0) { dry++; return; }
            casts++;
            points += spent;
        }

        public static void Handed(float amount)
        {
            clones++;
            handed += amount;
        }

        public static string Report()
        {
            // Mathf.Max(1, …) keeps the averages defined when nothing was counted, for example 0
            // points over 0 casts prints 0.0.
            string report = $"\n    experience cashed: Rasengan {casts}x, {points} points (avg {(float)points / Mathf.Max(1, casts):0.0}); dry {dry}x; " +
                            $"clones gone {clones}, handed {handed:0} (avg {handed / Mathf.Max(1, clones):0.0});";
            casts = dry = points = 0;
            handed = 0f; clones = 0;
            return report;
        }
    }

    public class CloneAppear : EntityStates.BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority advances the state, so the return to main spreads from one side.
            if (isAuthority && fixedAge >= 0.3f)
                outer.SetNextStateToMain();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority() => EntityStates.InterruptPriority.Skill;
    }
}
