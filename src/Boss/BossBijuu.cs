/*
 * Leaps the rival to a chosen landing spot and then hands over to the Tailed Beast Bomb charge.
 * The authority picks the spot and the flight time in OnEnter, and OnSerialize and OnDeserialize
 * carry both to the other peers. Each peer then plans the same arc from its own foot position.
 * FixedUpdate moves the feet along that arc by the share of the flight that has passed and snaps
 * them to the spot on arrival. It holds there for 0.3 seconds before BossBijuuCharge takes over
 * with the same target.
 */
using EntityStates;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public class BossBijuu : FourState
    {
        public Vector3 destination;
        public float flight;

        private KizunaMod.KizunaLeap leap;
        private bool landed;
        private float landedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            Vector3 start = characterBody.footPosition;

            if (isAuthority)
            {
                KizunaMod.KizunaArena arena = KizunaMod.KizunaArena.current;
                CharacterBody prey = TargetBody;
                Vector3 aim = prey ? prey.footPosition : start;
                // With no arena, the fallback spot is 25 units straight behind the rival.
                Vector3 destination = start - Forward * 25f;

                // With heads, the one nearest the target's feet wins, compared by squared
                // distance; with no target, the nearest to the rival's own feet wins.
                if (arena != null && arena.heads.Length > 0)
                {
                    float best = float.PositiveInfinity;
                    foreach (Vector3 head in arena.heads)
                    {
                        float distance = (head - aim).sqrMagnitude;
                        if (distance < best)
                        {
                            best = distance;
                            destination = head;
                        }
                    }
                }
                else if (arena != null)
                {
                    // an arena without heads: a spot along its lip
                    destination = arena.lip + Vector3.right * Random.Range(-0.4f, 0.4f) * arena.lipHalfWidth;
                }

                // Only the authority reaches this line; elsewhere destination and flight keep the
                // values OnDeserialize read.
                this.destination = BossVfx.Ground(destination, 8f, 40f);
                flight = BossFoxJump.Flight(start, this.destination);
            }

            // Here destination is the field again, because the local of the same name went out of
            // scope with the block.
            leap = KizunaMod.KizunaLeap.Plan(start, destination, 90f, flight, flight, 24f);
            Face(destination);

            Play("BossFourLeap", flight, 0.05f, "FourLeapStart");
            Say(NarutoVoiceLines.FourLeap, false);
            Util.PlaySound("Play_acrid_shift_jump", gameObject);

            if (isAuthority && characterMotor)
                characterMotor.Motor.ForceUnground(0.2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (landed)
            {
                Hold();
                if (isAuthority && fixedAge - landedAt >= 0.3f)
                    outer.SetNextState(new BossBijuuCharge { target = target });
                return;
            }

            // This is the share of the flight done, clamped to 0..1, and the 0.1 floor keeps a
            // zero flight from dividing by zero. With flight 1.2 at fixedAge 0.6, v is 0.5.
            float v = Mathf.Clamp01(fixedAge / Mathf.Max(0.1f, flight));
            PlaceFeet(leap.At(v));

            if (v >= 1f)
            {
                landed = true;
                landedAt = fixedAge;
                // The feet are set to destination itself rather than left at leap.At(1).
                PlaceFeet(destination);

                Play("FourLand", 0.4f, 0.05f, "BufferEmpty");
                Util.PlaySound(ShippudenSounds.diveKickLand, gameObject);
            }
        }

        public override void OnExit()
        {
            Release(0.1f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // These are written in the same order OnDeserialize reads them; changing one side
            // alone shifts every later value.
            writer.Write(destination);
            writer.Write(flight);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            destination = reader.ReadVector3();
            flight = reader.ReadSingle();
        }
    }
}
