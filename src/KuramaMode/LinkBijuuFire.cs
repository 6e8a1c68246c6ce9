/*
 * Runs the firing step of the tailed beast ball. On entry it opens the head's jaw and plays sound
 * and voice. It then releases either a charged run, started on the server, or a single quick
 * projectile fired by the authority. The state holds for a fixed time with sprinting suppressed,
 * and on exit it lowers the head and, on the server, clears the guard buff. Its four fields are
 * serialized so networked copies of the state get the same values.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Misc;
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
  public class LinkBijuuFire : BaseState, IFormState {
    public bool charged;
    public bool linked;
    public Vector3 origin;
    public Vector3 direction;
    LinkHeadLook head;
    public override void OnEnter() {
      base.OnEnter();
      head = LinkHeadLook.Get(characterBody);
      head.jawTarget = 1f;
      PlayCrossfade("FullBody, Override", "LinkBallChannel", 0.05f);
      // charged chooses the cry sound over the throw sound.
      Util.PlaySound(charged ? LinkSounds.bijuuCry : LinkSounds.bijuuThrow, gameObject);
      StormVoice.Say(gameObject, NarutoVoiceLines.LinkBijuuFire, charged ? 1f : 0.5f, false);
      // The quick throw's damage is damageStat times bijuuQuickDamageCoefficient. For example, 12
      // × 8 gives 96.
      if (charged) {
        if (NetworkServer.active) {
          // Only the server launches the charged run, passing the crit rolled here.
          LinkBijuuRun.Launch(characterBody, origin, direction, damageStat, RollCrit());
        }
      } else if (isAuthority && LinkContent.quickProjectile) {
        // the weaker throw is one projectile
        ProjectileManager.instance.FireProjectile(new FireProjectileInfo {
          projectilePrefab = LinkContent.quickProjectile,
          position = origin,
          rotation = Util.QuaternionSafeLookRotation(direction),
          owner = gameObject,
          damage = damageStat * LinkStaticValues.bijuuQuickDamageCoefficient,
          force = 1500f,
          crit = RollCrit()
        });
      }
    }
    public override void FixedUpdate() {
      base.FixedUpdate();
      // Checked every fixed tick, so a sprint started during the throw is cancelled again by the
      // authority.
      if (characterBody.isSprinting && isAuthority) {
        characterBody.isSprinting = false;
      }
      // With bijuuFireDuration at 0.45, the authority returns to the main state on the first fixed
      // tick at or past 0.45 s of age.
      if (isAuthority && fixedAge >= LinkStaticValues.bijuuFireDuration) {
        outer.SetNextStateToMain();
      }
    }
    public override void OnExit() {
      if (head) head.Lower();
      PlayCrossfade("FullBody, Override", "BufferEmpty", 0.25f);
      // The guard buff is cleared on any exit, including an interrupt, and only the server does
      // it.
      if (NetworkServer.active && LinkContent.bijuuGuardBuff) {
        characterBody.ClearTimedBuffs(LinkContent.bijuuGuardBuff);
      }
      base.OnExit();
    }
    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    /// <summary>
    /// Fields are written in a fixed order, and OnDeserialize must read them back in the same
    /// order. A new field has to go in the same place in both methods.
    /// </summary>
    public override void OnSerialize(NetworkWriter writer) {
      base.OnSerialize(writer);
      writer.Write(charged);
      writer.Write(linked);
      writer.Write(origin);
      writer.Write(direction);
    }
    public override void OnDeserialize(NetworkReader reader) {
      base.OnDeserialize(reader);
      charged = reader.ReadBoolean();
      linked = reader.ReadBoolean();
      origin = reader.ReadVector3();
      direction = reader.ReadVector3();
    }
  }
}
