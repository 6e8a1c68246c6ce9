/*
 * adds an item that keeps a "ready" buff on its wielder and, when the primary skill fires on the
 * server, spends that buff to throw an extra projectile. one projectile prefab is built per stack
 * level at init, each cloned from the Elder Lemurian fireball and retuned. at stack two and above,
 * the projectile's destruction spawns a server-only zone object that drags foes toward it, and at
 * stack three that zone also blasts everything in range on a timer. the ready buff comes back four
 * seconds after it was spent.
 */
using BepInEx;
using NarutoShippudenMod.Modules;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Items
{
    // a pickup that recharges an extra Rasengan, thrown alongside the wielder's primary.
    // more stacks throw a bigger, harder-hitting ball; from the second stack the ball
    // leaves a zone where it bursts that pulls foes in, and at the third stack that
    // zone lingers and keeps cutting
    public static class RasenganItem
    {
        /// <summary>
        /// seconds without the ready buff before it is granted again.
        /// </summary>
        public const float recharge = 4f;

        /// <summary>
        /// pullSpeed and pullTime drive the zone's drag; the cut values set the third-stack zone's
        /// blast interval, damage coefficient, proc coefficient and reach.
        /// </summary>
        private const float pullSpeed = 16f;
        private const float pullTime = 0.6f;
        private const float cutsTime = 3f;    // 3rd stack: the zone lingers instead of ending after the pull
        private const float cutEvery = 0.3f;
        private const float cutDamage = 1f;
        private const float cutProc = 0.5f;
        private const float cutRadius = 10f;
        private const float speed = 70f;
        private const float range = 100f;
        private const float force = 1200f;
        /// <summary>
        /// these three arrays are indexed by the clamped stack minus one, so any stack above three
        /// uses the third entry.
        /// </summary>
        private static readonly float[] damage = { 16f, 24f, 36f };
        private static readonly float[] radius = { 7f, 12f, 12f };  // bigger stacks throw a bigger ball
        private static readonly float[] ballScale = { 2f, 3.2f, 3.2f };
        public static BuffDef readyBuff;
        private static GameObject blastEffect;
        private static NetworkSounds throwSound;
        /// <summary>
        /// filled by Init, one entry per stack level; an entry stays null if its prefab could not
        /// be built, and the throw is then skipped.
        /// </summary>
        private static readonly GameObject[] projectilePrefabs = new GameObject[3];

        public static void Init(AssetBundle bundle)
        {
            // the buff is neither stackable nor a debuff; its presence alone means a throw is
            // available.
            readyBuff = Content.CreateAndAddBuff("NarutoShippudenRasenganReady",
                bundle.LoadAsset<Sprite>("texNarutoShippudenRasenganReadyBuffIcon"),
                new Color(0.45f, 0.75f, 1f), false, false);
            throwSound = Content.CreateAndAddNetworkSounds(ShippudenSounds.rasenganDash);

            // the ball scales with the stacks, so there's one prefab per stack
            for (int stack = 1; stack <= 3; stack++)
                projectilePrefabs[stack - 1] = CreateProjectile(stack);
        }

        /// <summary>
        /// server-side behaviour: a timer grants the ready buff, and a primary-skill listener
        /// spends it on a throw.
        /// </summary>
        public class Behavior : CharacterBody.ItemBehavior
        {
            /// <summary>
            /// seconds accumulated toward the next ready buff; it only advances while the buff is
            /// absent.
            /// </summary>
            private float charging;
            /// <summary>
            /// true only if Start subscribed, so OnDestroy never unsubscribes a handler it never
            /// added.
            /// </summary>
            private bool listening;

            private void Start()
            {
                // clients never subscribe, so the recharge timer and the throw only run on the
                // server.
                if (!NetworkServer.active || !body)
                    return;

                // onSkillActivatedServer fires on the server, which is where the throw runs
                body.onSkillActivatedServer += OnSkillActivated;
                listening = true;
            }

            private void OnDestroy()
            {
                // nothing to undo on clients or if the body is already gone.
                if (!listening || !body)
                    return;

                body.onSkillActivatedServer -= OnSkillActivated;

                // the ready buff is taken off so a lost item leaves no ready buff behind.
                if (NetworkServer.active && readyBuff && body.HasBuff(readyBuff))
                    body.RemoveBuff(readyBuff);
            }

            private void FixedUpdate()
            {
                // returns while the buff is already held, so charging freezes instead of piling up
                // during that time.
                if (!listening || !body || !readyBuff || body.HasBuff(readyBuff))
                    return;

                charging += Time.fixedDeltaTime;
                if (charging < recharge)
                    return;

                // the timer resets when the buff is granted, so each throw is followed by a full
                // four-second wait.
                charging = 0f;
                body.AddBuff(readyBuff);
            }

            private void OnSkillActivated(GenericSkill skill)
            {
                var locator = body.skillLocator;
                // stack is clamped to 1..3; for example, five stacks use the level-3 prefab and
                // 36x damage.
                int level = Mathf.Clamp(stack, 1, 3);
                var projectilePrefab = projectilePrefabs[level - 1];

                // the extra rasengan rides on the primary
                if (!locator || skill != locator.primary || !body.HasBuff(readyBuff) || !projectilePrefab)
                    return;

                body.RemoveBuff(readyBuff);

                var aim = body.inputBank;
                // without an input bank, the throw comes from the body's core along its facing.
                Ray ray = aim ? new Ray(aim.aimOrigin, aim.aimDirection)
                              : new Ray(body.corePosition, body.transform.forward);

                // the 16/24/36 coefficient multiplies the body's damage, so at one stack a body
                // with 12 damage throws for 192; crit is rolled against the body's crit chance.
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = projectilePrefab,
                    position = ray.origin,
                    rotation = Util.QuaternionSafeLookRotation(ray.direction),
                    owner = gameObject,
                    damage = body.damage * damage[level - 1],
                    force = force,
                    crit = Util.CheckRoll(body.crit, body.master),
                    damageColorIndex = DamageColorIndex.Bleed
                });

                if (throwSound)
                    EffectManager.SimpleSoundEffect(throwSound.index, ray.origin, true);
            }
        }

        public static GameObject PickupModel()
        {
            // the callback adds a sphere to the pickup model, sized from the span value that
            // Pickup supplies, and colours it with the orb's material.
            return NarutoItems.Pickup("NarutoShippudenRasenganPickup", ShippudenAssets.rasenganOrbPrefab, 0.9f,
                delegate (Transform model, float across)
                {
                    // the search includes inactive children, so a disabled orb renderer still
                    // supplies its material.
                    var ball = model.GetComponentInChildren<MeshRenderer>(true);

                    var fill = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // the primitive's collider is removed straight away, leaving the sphere purely
                    // visual.
                    Object.DestroyImmediate(fill.GetComponent<Collider>());
                    fill.name = "Ball";
                    fill.transform.SetParent(model, false);
                    fill.transform.localPosition = Vector3.zero;
                    // with a span of 2, the sphere's scale is 1.1 on each axis.
                    fill.transform.localScale = Vector3.one * across * 0.55f;

                    var mesh = fill.GetComponent<MeshRenderer>();
                    mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    // if the orb has no mesh renderer, the sphere keeps Unity's default material.
                    if (ball) mesh.sharedMaterial = ball.sharedMaterial;
                });
        }

        // the projectile is built on the Elder Lemurian fireball, without its single-target impact,
        // DoT zone and child projectiles, and with the rasengan orb as its ghost
        private static GameObject CreateProjectile(int level)
        {

            // returns null when either source asset is missing, which disables the throw for that
            // level.
            if (!ShippudenAssets.rasenganOrbPrefab)
                return null;

            var ballPrefab = PrefabAPI.InstantiateClone(ShippudenAssets.rasenganOrbPrefab, "NarutoShippudenRasenganItemGhost" + level, false);
            ballPrefab.transform.localScale = Vector3.one * ballScale[level - 1];
            // the ghost keeps its own ballScale instead of taking the projectile's scale.
            ballPrefab.AddComponent<ProjectileGhostController>().inheritScaleFromProjectile = false;

            var attributes = ballPrefab.AddComponent<VFXAttributes>();
            attributes.DoNotPool = true;
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;

            // the load blocks until the addressable asset is ready, so this runs synchronously
            // during Init.
            var fireball = Addressables.LoadAssetAsync<GameObject>(
                RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LemurianBruiser.LemurianBigFireball_prefab).WaitForCompletion();
            if (!fireball)
            {
                Log.Error("Rasengan item: no Elder Lemurian fireball to build its projectile on");
                return null;
            }

            var projectilePrefab = PrefabAPI.InstantiateClone(fireball, "NarutoShippudenRasenganItemProjectile" + level, true);

            // only stacks two and three leave a zone when the projectile is destroyed.
            if (level >= 2)
                projectilePrefab.AddComponent<BurstLeaves>().level = level;

            var controller = projectilePrefab.GetComponent<ProjectileController>();
            if (controller)
            {
                controller.ghostPrefab = ballPrefab;

                // clear the addressable ghost reference so the ghost assigned above is the one used
                var referenceField = typeof(ProjectileController).GetField("ghostPrefabAddress")
                    ?? typeof(ProjectileController).GetField("ghostPrefabReference");
                referenceField?.SetValue(controller, new UnityEngine.AddressableAssets.AssetReferenceT<GameObject>(string.Empty));

                controller.procCoefficient = 1f;
            }

            // the fireball's own components are removed with asset destruction allowed, since they
            // live on a prefab.
            foreach (var single in projectilePrefab.GetComponentsInChildren<ProjectileSingleTargetImpact>(true))
                Object.DestroyImmediate(single, true);

            foreach (var zone in projectilePrefab.GetComponentsInChildren<ProjectileDotZone>(true))
                Object.DestroyImmediate(zone, true);

            const float burstTime = 1.4285715f;

            var projectileExplosion = projectilePrefab.GetComponent<ProjectileImpactExplosion>();
            if (!projectileExplosion)
                projectileExplosion = projectilePrefab.AddComponent<ProjectileImpactExplosion>();

            // the blast uses no falloff and a coefficient of 1, so every foe in the 7 or 12 unit
            // radius takes the full thrown damage.
            projectileExplosion.blastRadius = radius[level - 1];
            projectileExplosion.blastDamageCoefficient = 1;
            projectileExplosion.blastProcCoefficient = 1;
            projectileExplosion.falloffModel = BlastAttack.FalloffModel.None;
            projectileExplosion.destroyOnEnemy = true;
            projectileExplosion.destroyOnWorld = true;
            projectileExplosion.impactOnWorld = true;
            // with timerAfterImpact off, the lifetime counts from launch, so the ball bursts after
            // burstTime even if it hits nothing.
            projectileExplosion.timerAfterImpact = false;
            projectileExplosion.lifetime = burstTime;
            projectileExplosion.fireChildren = false;
            projectileExplosion.childrenProjectilePrefab = null;
            projectileExplosion.applyDot = false;
            // the blast effect is shared by all three levels; it is built on the first call and
            // reused after that.
            projectileExplosion.explosionEffect = BlastEffect();
            projectileExplosion.impactEffect = null;
            projectileExplosion.blastImpactEffect = ShippudenAssets.hitSparkEffect;
            projectileExplosion.explosionSoundString = string.Empty;    // the effect prefab plays the blast cue

            var motion = projectilePrefab.GetComponent<ProjectileSimple>();
            if (motion)
            {
                motion.desiredForwardSpeed = speed;
                // the motion component lives half a second longer than the explosion timer, so the
                // timed burst goes off before the projectile is removed.
                motion.lifetime = burstTime + 0.5f;
            }

            var orb = projectilePrefab.GetComponent<SphereCollider>();
            if (orb)
                orb.radius = Mathf.Max(orb.radius, 0.6f);

            var projectileDamage = projectilePrefab.GetComponent<ProjectileDamage>();
            if (projectileDamage)
                projectileDamage.damageType = DamageTypeCombo.Generic;

            Content.AddProjectilePrefab(projectilePrefab);
            return projectilePrefab;
        }

        // the skill's blast effect, scaled and carrying the blast sound
        private static GameObject BlastEffect()
        {
            // once built, the effect is cached; if the source asset is missing, null is returned
            // and nothing is cached, so a later call tries again.
            if (blastEffect)
                return blastEffect;

            if (!ShippudenAssets.rasenganBlastEffect)
                return null;

            var clone = PrefabAPI.InstantiateClone(ShippudenAssets.rasenganBlastEffect, "NarutoShippudenRasenganItemBlast", false);
            blastEffect = clone;

            var effect = clone.GetComponent<EffectComponent>();
            if (effect)
            {
                // applyScale lets the spawn's scale value resize the effect, so the blast visual
                // matches the radius it is spawned with.
                effect.applyScale = true;
                effect.soundName = ShippudenSounds.rasenganBlast;
            }

            Content.CreateAndAddEffectDef(clone);
            return clone;
        }

        // the zone left where the ball burst: it pulls foes in for pullTime, or at the
        // 3rd stack lingers for cutsTime and cuts everything inside it every cutEvery
        private class BurstZone : MonoBehaviour
        {
            /// <summary>
            /// a null owner, or an owner without a team component, makes the zone destroy itself on
            /// its next physics step.
            /// </summary>
            public CharacterBody owner;
            public int level;
            private float age;
            /// <summary>
            /// starts at zero, so the first third-stack cut lands on the zone's first physics step.
            /// </summary>
            private float nextCut;

            private void Start()
            {
                // the burst visual and sound play once, and only for the lingering third-stack
                // zone.
                if (level >= 3 && ShippudenAssets.rasenShurikenBlastEffect)
                    EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenBlastEffect, new EffectData()
                    {
                        origin = transform.position,
                        scale = cutRadius
                    }, true);
                if (level >= 3 && ShippudenAssets.rasenShurikenBlastSoundEvent)
                    EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBlastSoundEvent.index, transform.position, true);
            }

            private void FixedUpdate()
            {
                age += Time.fixedDeltaTime;
                // a second-stack zone lasts 0.6 s; a third-stack zone lasts 3 s, which at 0.3 s
                // intervals gives about ten cuts.
                float life = level >= 3 ? cutsTime : pullTime;
                if (age >= life || !owner || !owner.teamComponent)
                {
                    Destroy(gameObject);
                    return;
                }

                // the pull runs every step, before the cut check, for every level.
                Pull();

                if (level < 3 || age < nextCut)
                    return;

                // the next cut is scheduled from the current age, not from the previous schedule,
                // so a long step delays the cuts that follow.
                nextCut = age + cutEvery;
                new BlastAttack
                {
                    attacker = owner.gameObject,
                    inflictor = owner.gameObject,
                    teamIndex = owner.teamComponent.teamIndex,
                    position = transform.position,
                    radius = cutRadius,
                    baseDamage = owner.damage * cutDamage,
                    procCoefficient = cutProc,
                    crit = owner.RollCrit(),
                    falloffModel = BlastAttack.FalloffModel.None,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    damageColorIndex = DamageColorIndex.Bleed,
                    damageType = DamageTypeCombo.Generic
                }.Fire();

                // the grind visual spawns at a random point inside 60% of the cut radius, to
                // scatter the hits.
                if (ShippudenAssets.rasenShurikenGrindEffect)
                    EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenGrindEffect, new EffectData()
                    {
                        origin = transform.position + UnityEngine.Random.insideUnitSphere * cutRadius * 0.6f,
                        scale = 2f
                    }, true);
            }

            private void Pull()
            {
                // only players and monsters are handled: a player-team owner drags monsters, and
                // any other team drags players.
                TeamIndex foeTeam = owner.teamComponent.teamIndex == TeamIndex.Player ? TeamIndex.Monster : TeamIndex.Player;
                // the reach is 12 at stack two and 10 at stack three, since the third stack uses
                // cutRadius instead of the ball radius.
                float reach = level >= 3 ? cutRadius : radius[level - 1];
                foreach (var member in TeamComponent.GetTeamMembers(foeTeam))
                {
                    var victim = member ? member.body : null;
                    // dead bodies, bodies without a health component and bosses are never dragged.
                    if (!victim || !victim.healthComponent || !victim.healthComponent.alive || victim.isBoss)
                        continue;

                    var delta = transform.position - victim.corePosition;
                    // bodies out of reach are skipped, and so are bodies within one unit, which
                    // also avoids normalising a near-zero vector.
                    if (delta.sqrMagnitude > reach * reach || delta.sqrMagnitude < 1f)
                        continue;

                    float mass = victim.characterMotor ? victim.characterMotor.mass
                               : victim.rigidbody ? victim.rigidbody.mass : range;
                    // the force scales with mass, so light and heavy foes move about the same; for
                    // example, with mass 100 and a 0.02 s step it is 16*100*0.02*4 = 128 per step
                    // toward the centre.
                    victim.healthComponent.TakeDamageForce(delta.normalized * pullSpeed * mass * Time.fixedDeltaTime * 4f, true, false);
                }
            }
        }

        // leaves a BurstZone behind when the projectile is destroyed
        private class BurstLeaves : MonoBehaviour
        {
            public int level;

            /// <summary>
            /// the scene and Run checks stop a zone from spawning when the projectile is cleared by
            /// a scene unload or the end of a run.
            /// </summary>
            private void OnDestroy()
            {
                if (!NetworkServer.active || !Run.instance || !gameObject.scene.isLoaded)
                    return;

                var controller = GetComponent<ProjectileController>();
                var owner = controller ? controller.owner : null;
                if (!owner)
                    return;

                var zone = new GameObject("RasenganItemZone");
                zone.transform.position = transform.position;
                var cuts = zone.AddComponent<BurstZone>();
                // if the owner has no CharacterBody, this is null and the zone removes itself on
                // its first step.
                cuts.owner = owner.GetComponent<CharacterBody>();
                cuts.level = level;
            }
        }
    }
}
