/*
 * A boss state that warns with an orange circle, then plays a flute sound and gives foes inside
 * the circle timed entangle and skill-disabling buffs. The server renews those buffs on a timer in
 * FixedUpdate. Update shows the listening bubble on each peer every quarter second. The authority
 * returns to main at 5.6 s.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public class BossTalk : BossState
    {
        const float bubbleScan = 0.25f;
        bool talking;
        float nextHold, nextScan;

        public override void OnEnter()
        {
            base.OnEnter();
            Release(0.15f);
            CharacterBody aim = TargetBody;
            if (aim) Face(aim.footPosition);
            if (NetworkServer.active) BossVfx.Warn(BossVfx.Shape.Circle, characterBody.footPosition, Forward, NarutoBossValues.talkRadius, NarutoBossValues.talkWarning, BossVfx.orange);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!talking && fixedAge >= NarutoBossValues.talkWarning)
            {
                talking = true;
                if (NarutoSfx.TalkFlute.Length > 0) Util.PlaySound(NarutoSfx.TalkFlute[0], gameObject);
            }
            // Renewing every talkRefresh seconds keeps giving the buffs to foes still in the
            // circle and to any who enter later.
            if (talking && NetworkServer.active && fixedAge >= nextHold)
            {
                nextHold = fixedAge + NarutoBossValues.talkRefresh;
                Listen();
            }
            if (isAuthority && fixedAge >= 5.6f) outer.SetNextStateToMain();
        }

        public override void Update()
        {
            base.Update();
            if (!talking || age < nextScan) return;
            nextScan = age + bubbleScan;
            // This uses frame age rather than fixedAge and is not limited to the server, so each
            // peer shows its own bubble.
            ListenBubble.Show(characterBody.corePosition, 31f);
        }

        void Listen()
        {
            Vector3 at = characterBody.footPosition;
            TeamIndex team = GetTeam();
            // The loop walks a copy of the instance list, so bodies added or removed while buffs
            // are applied don't break the enumeration.
            foreach (CharacterBody body in new System.Collections.Generic.List<CharacterBody>(CharacterBody.readOnlyInstancesList))
            {
                if (!BossStrike.Foe(body, team)) continue;
                if (!BossStrike.InCircle(at, NarutoBossValues.talkRadius, body, 8f, 6f)) continue;
                body.AddTimedBuff(RoR2Content.Buffs.Entangle, NarutoBossValues.talkHold);
                body.AddTimedBuff(DLC2Content.Buffs.DisableAllSkills, NarutoBossValues.talkHold);
                if (ShippudenBuffs.listeningBuff) body.AddTimedBuff(ShippudenBuffs.listeningBuff, NarutoBossValues.talkHold);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
