using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    /// <summary>Base for the boss's four-tails moves: chakra arm lines reaching from the boss's hands, cleaned up
    /// on exit, plus shared helpers for reach points, burning damage and prey selection.</summary>
    public abstract class FourState : BossState
    {
        private readonly System.Collections.Generic.List<ChakraArmLine> arms = new System.Collections.Generic.List<ChakraArmLine>();

        /// <summary>A chakra line from the named hand bone, thick enough to cover the hand mesh, kept in the list so
        /// OnExit sweeps it.</summary>
        protected ChakraArmLine Arm(string hand)
        {
            ChakraArmLine line = ChakraArmLine.Create(Child(hand));
            if (!line) return null;
            line.thickness = NarutoBossValues.armThickness;
            arms.Add(line);
            return line;
        }

        /// <summary>A point: in `way` swung `angle` about up, `distance` away, `height` above the boss's feet.</summary>
        protected Vector3 Reach(Vector3 way, float angle, float distance, float height = 1.5f)
            => characterBody.footPosition + Vector3.up * height + Quaternion.AngleAxis(angle, Vector3.up) * way * distance;

        /// <summary>Adds ignite-on-hit to the hit's damage type.</summary>
        protected static DamageTypeCombo Burning(DamageTypeCombo type)
        {
            type.damageType |= DamageType.IgniteOnHit;
            return type;
        }

        /// <summary>A random foe other than `not`, else the AI's current target, else `not`'s body.</summary>
        protected CharacterBody Prey(GameObject not)
        {
            System.Collections.Generic.List<CharacterBody> options = new System.Collections.Generic.List<CharacterBody>();
            foreach (CharacterBody foe in NarutoBossBrain.Foes(GetTeam())) if (foe.gameObject != not) options.Add(foe);
            if (options.Count > 0) return options[Random.Range(0, options.Count)];
            CharacterBody target = TargetBody;
            // With no other foe and no AI target, the excluded object's own body is returned, or
            // null if it is gone.
            if (!target) return not ? not.GetComponent<CharacterBody>() : null;
            return target;
        }

        public override void OnExit()
        {
            // Lines are destroyed on every exit, including interruptions, so none outlive the
            // move.
            foreach (ChakraArmLine line in arms) if (line) Destroy(line.gameObject);
            arms.Clear();
            base.OnExit();
        }
    }

    /// <summary>The boss's claw sweep: a chakra line from the swinging hand sweeps across in front of the boss,
    /// alternating hands by step. The hit is a wide burning sector with knockback.</summary>
    public class BossClaws : FourState
    {
        public int step;

        private ChakraArmLine arm;
        private float side;
        private Vector3 forward;
        private bool struck, paced;
        private string State => step % 2 == 0 ? "FourClaw1" : "FourClaw2";

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody prey = TargetBody;
            if (prey) Face(prey.footPosition);
            // Forward is fixed at entry, so the sweep and the hit share one direction even if the
            // boss turns.
            forward = Forward;
            // Even steps use the right hand and FourClaw1, odd steps the left and FourClaw2. Step
            // is serialized so every peer picks the same hand.
            bool right = step % 2 == 0;
            side = right ? 1f : -1f;
            Play(State, 0.6f / 0.36f);
            if (Random.value < 0.35f) Say(NarutoVoiceLines.FourGrunt);
            arm = Arm(right ? "HandR" : "HandL");
        }

        /// <summary>Maps state age to sweep progress: a third of the way in by 0.55 s, then slower afterwards.</summary>
        private float Share(float time) => time < NarutoBossValues.clawWindup ? NarutoBossValues.clawHit * time / NarutoBossValues.clawWindup : NarutoBossValues.clawHit + (time - NarutoBossValues.clawWindup) / 0.90f;

        public override void Update()
        {
            base.Update();
            if (!arm) return;
            float share = Mathf.Clamp01(Share(age));
            // The arm reaches out while the sweep crosses from one side to the other, then retracts slowly.
            float t = Mathf.Clamp01((share - NarutoBossValues.clawHit + 0.12f) / 0.24f);
            // Reach grows to the full 12 m at 0.55 s, exactly when Strike fires. It then falls
            // back to the 1.5 m floor by share 0.73, about 0.91 s.
            float retract = share < NarutoBossValues.clawHit ? share / NarutoBossValues.clawHit : Mathf.Clamp01(1f - (share - NarutoBossValues.clawHit) / 0.40f);
            arm.tip = Reach(forward, Mathf.Lerp(60f, -60f, t) * side, Mathf.Max(1.5f, 12f * retract));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!paced && fixedAge >= NarutoBossValues.clawWindup)
            {
                paced = true;
                Pace(State, NarutoBossValues.clawDuration);
                Util.PlaySound(FourTailsSounds.clawSwing, gameObject);
            }
            if (!struck && fixedAge >= NarutoBossValues.clawWindup)
            {
                struck = true;
                Strike();
            }
            // The state ends at 1.753 s, well after the hit at 0.55 s.
            if (isAuthority && fixedAge >= 1.753f) outer.SetNextStateToMain();
        }

        private void Strike()
        {
            if (!NetworkServer.active) return;
            // The apex sits 1.5 m behind the core, so foes pressed against the boss still fall
            // inside the 70° sector.
            Vector3 apex = characterBody.corePosition - forward * 1.5f;
            Vector3 way = forward;
            int hits = BossStrike.Hit(characterBody,
                body => BossStrike.InSector(apex, way, 13.5f, NarutoBossValues.clawHalfAngle, body, 8f), NarutoBossValues.clawDamage,
                body => way * NarutoBossValues.clawForce + Vector3.up * 300f, Burning(DamageTypeCombo.GenericPrimary), 1f,
                null, FourTailsContent.clawHitEffect);
            // The hit sound plays only when something was struck.
            if (hits > 0 && FourTailsContent.clawHitSound)
                EffectManager.SimpleSoundEffect(FourTailsContent.clawHitSound.index, characterBody.corePosition, true);
        }

        public override void OnExit()
        {
            Release(0.15f);
            base.OnExit();
        }

        /// <summary>Only priority skills and stronger interruptions can cut the slash short.</summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;

        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(step); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); step = reader.ReadInt32(); }
    }
}
