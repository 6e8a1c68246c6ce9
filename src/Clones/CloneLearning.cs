/*
 * Learned keeps a per-body queue of expiry times on the server, one entry per whole stack, and
 * each stack lapses 15s after it was earned. Fractional amounts wait in pending until they add up
 * to a stack. The count is mirrored into the learned buff so clients can read it. Spend empties
 * the whole queue and tallies the result in LearnedStats. A client asks the server to spend
 * through SpendMessage, which Init registers together with the two damage types.
 */
using System.Collections.Generic;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones {
    public class CloneLearning : MonoBehaviour {
        public float learned;
        public float lastBlow = -1f;
    }

    // the cashes of the held stacks: casts, points paid, dry cashes, and how much was handed per clone
    public static class LearnedStats {
        static int casts, dry, points, clones; static float handed;
        /// <summary>
        /// A spend of zero counts as dry, not as a cast. For example, Count(3) then Count(0) gives
        /// casts 1, points 3 and dry 1.
        /// </summary>
        public static void Count(int spent) { if (spent <= 0) dry++; else { casts++; points += spent; } }
        public static void Handed(float amount) { clones++; handed += amount; }

        // the interval's ledger, zeroed as it's printed
        public static string Report() {
            // Mathf.Max(1, …) keeps an average at 0 when nothing was cast or handed, rather than
            // dividing by zero.
            string line = $"\n    experience cashed: Rasengan {casts}x, {points} points (avg {(float)points / Mathf.Max(1, casts):0.0}); dry {dry}x; clones gone {clones}, handed {handed:0} (avg {handed / Mathf.Max(1, clones):0.0});";
            clones = points = dry = casts = 0; handed = 0f;
            return line;
        }
    }

    // a held count of learned stacks on Naruto's body, each expiring on its own, shown as a buff
    public class Learned : MonoBehaviour {
        // the buff's displayed count is capped here, not the held count
        public const int syncedCap = 255;

        public static DamageAPI.ModdedDamageType burst, cut;
        CharacterBody body;
        float pending;
        readonly Queue<float> expiries = new Queue<float>();
        int shown = -1;
        float lastCut = -1f;

        public static void Init() {
            burst = DamageAPI.ReserveDamageType();
            cut = DamageAPI.ReserveDamageType();
            NetworkingAPI.RegisterMessageType<SpendMessage>();
        }
        public static bool IsBurst(DamageInfo damageInfo) { return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, burst); }

        static Learned Get(CharacterBody body) {
            var learned = body.GetComponent<Learned>();
            // Made on first use and given its body, since FixedUpdate and Sync do nothing without
            // one.
            if (!learned) { learned = body.gameObject.AddComponent<Learned>(); learned.body = body; }
            return learned;
        }
        public static void Cut(CharacterBody body) {
            if (!NetworkServer.active || !body) return;
            var learned = Get(body);
            // At most one cut counts per fixed step; a second hit in the same step returns here.
            if (learned.lastCut == Time.fixedTime) return;
            learned.lastCut = Time.fixedTime;
            Add(body, 1f);
        }
        public static void Add(CharacterBody body, float amount) {
            if (!NetworkServer.active || !body || amount <= 0f) return;
            var learned = Get(body);
            learned.pending += amount;
            float expiry = Time.fixedTime + 15f;
            // Every whole stack from this call shares the same expiry. For example, pending 0.6
            // plus 1.7 makes 2.3, which queues two stacks and keeps 0.3.
            while (learned.pending >= 1f) { learned.pending -= 1f; learned.expiries.Enqueue(expiry); }
            learned.Sync();
        }
        // spends everything held at once
        public static int Spend(CharacterBody body) {
            var learned = body ? body.GetComponent<Learned>() : null;
            if (!NetworkServer.active || !learned) return 0;
            int held = learned.expiries.Count;
            learned.expiries.Clear();
            learned.Sync();
            LearnedStats.Count(held);
            return held;
        }
        public static void SpendFromAuthority(CharacterBody body) {
            if (!body) return;
            // A host spends directly. A client only sends the body's net id, and the count it gets
            // back is not the one spent.
            if (NetworkServer.active) { Spend(body); return; }
            var identity = body.GetComponent<NetworkIdentity>();
            if (identity) new SpendMessage(identity.netId).Send(NetworkDestination.Server);
        }
        // the held count: the server's own, a client's read off the buff
        public static int Known(CharacterBody body) {
            if (!body) return 0;
            var learned = NetworkServer.active ? body.GetComponent<Learned>() : null;
            if (learned) return learned.expiries.Count;
            // Clients read the buff count, which Sync caps at 255, so a larger held count reads as
            // 255 there.
            return ShippudenBuffs.learnedBuff ? body.GetBuffCount(ShippudenBuffs.learnedBuff) : 0;
        }
        void FixedUpdate() {
            if (!NetworkServer.active || !body) return;
            bool changed = false;
            // Expiries are queued with a non-decreasing fixedTime, so every expired entry sits at
            // the head.
            while (expiries.Count > 0 && expiries.Peek() <= Time.fixedTime) { expiries.Dequeue(); changed = true; }
            if (changed) Sync();
        }
        void Sync() {
            int shownNow = expiries.Count < syncedCap ? expiries.Count : syncedCap;
            // Returns when nothing moved, so SetBuffCount runs only on a change of the shown
            // count.
            if (shownNow == shown || !ShippudenBuffs.learnedBuff || !body) return;
            shown = shownNow;
            body.SetBuffCount(ShippudenBuffs.learnedBuff.buffIndex, shownNow);
        }

        class SpendMessage : INetMessage, ISerializableObject {
            NetworkInstanceId bodyId;
            /// <summary>
            /// The empty constructor lets the receiving side build the message before Deserialize
            /// fills in the id.
            /// </summary>
            public SpendMessage() { }
            public SpendMessage(NetworkInstanceId bodyId) { this.bodyId = bodyId; }
            public void Serialize(NetworkWriter writer) { writer.Write(bodyId); }
            public void Deserialize(NetworkReader reader) { bodyId = reader.ReadNetworkId(); }
            public void OnReceived() {
                if (!NetworkServer.active) return;
                var obj = Util.FindNetworkObject(bodyId);
                var body = obj ? obj.GetComponent<CharacterBody>() : null;
                // The server spends only for a body that ShadowClones.IsNaruto accepts; any other
                // id is ignored.
                if (body && ShadowClones.IsNaruto(body)) Spend(body);
            }
        }
    }
}
