/*
 * Decides once, as the rival's first bar runs out, whether his second phase follows the Kurama
 * branch, and if so rewrites his phase plan. It also keeps his subtitle in step with the Kurama
 * stage on each later phase.
 */
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Items;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // As the rival's first bar empties, a coin flip picks his second phase: the
    // Four-Tails or Kurama. The Kurama branch gives him three bars, its own
    // changes, titles and reward table.
    public class NarutoBossBranch : MonoBehaviour
    {
        private KizunaRivalBoss rival;
        private CharacterBody body;
        private bool drawn;

        private void Awake()
        {
            rival = GetComponent<KizunaRivalBoss>();
            body = GetComponent<CharacterBody>();

            // Without the rival component nothing is hooked, and the second phase is never
            // rewritten.
            if (!rival) return;
            rival.onBeforeChange += Draw;
            rival.onPhaseTwo += Titled;
            rival.onPhaseThree += Titled;
        }

        private void Draw(KizunaRivalBoss boss)
        {
            // The drawn flag keeps repeated change events from rolling again.
            if (boss.phase != 1 || drawn) return; // drawn once, as the first bar empties
            drawn = true;

            string forced = NarutoBossKcm.forcedBranch;
            // A forced "kcm" or "four" decides the branch; anything else falls to a roll against
            // kcmChance, so a chance of 0.3 would pick Kurama in about three fights out of ten.
            bool kcm = forced == "kcm" || (forced != "four" && Random.value < NarutoBossKcmValues.kcmChance);
            Log.Info("the Naruto rival's second phase: " + (kcm ? "the Kurama branch" : "the Four-Tails"));
            // The Four-Tails path changes nothing and keeps the rival's own settings.
            if (!kcm) return;

            boss.phaseCount = 3;
            boss.transitionState = new EntityStates.SerializableEntityStateType(typeof(BossKcmAwaken));
            boss.transitionStateThree = new EntityStates.SerializableEntityStateType(typeof(BossLinkAwaken));
            boss.phaseTwoSubtitleToken = NarutoBossKcm.KcmSubtitle;
            boss.phaseThreeSubtitleToken = NarutoBossKcm.LinkSubtitle;
            boss.longestChange = 16f;

            if (NarutoItems.kcmDropTable) boss.SetRewardTable(NarutoItems.kcmDropTable);
        }

        private void Titled(KizunaRivalBoss boss)
        {
            // The stage comes from the Kurama buffs; at stage 0 the subtitle is left as it was.
            int stage = NarutoBossKcm.Stage(body);
            if (stage == 1) body.subtitleNameToken = NarutoBossKcm.KcmSubtitle;
            else if (stage == 2) body.subtitleNameToken = NarutoBossKcm.LinkSubtitle;
        }
    }
}
