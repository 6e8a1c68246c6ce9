/*
 * Checks that starting the plug-in through the host registers Naruto's body prefab, survivor,
 * state machines, skills, language tokens and config, then checks his monster master, the primary
 * combo's step reset and his stat hook. Each test begins with Host.Start or Host.Ready before it
 * reads catalogs or spawns bodies. The stat test's numbers rest on the base move speed of 7
 * asserted in the first test.
 */
using System.IO;
using System.Linq;
using BepInEx;
using EntityStates;
using NarutoShippudenMod.Modules;
using Language = RoR2.Language;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Skills;
using StandIn;
using UnityEngine;
using Xunit;

namespace NarutoShippudenMod.Tests
{
    // Waking the plug-in registers the survivor, its master, states, skills, tokens and config.
    public class RegistrationTests
    {
        [Fact]
        public void WakingThePluginRegistersTheSurvivor()
        {
            Host.Start();
            GameObject prefab = BodyCatalog.FindBodyPrefab(Host.Naruto);
            CharacterBody body = prefab.GetComponent<CharacterBody>();
            // One tuple compares all six base stats at once, so their order has to match on both
            // sides.
            Assert.Equal((130f, 2.5f, 15f, 12f, 7f, 2), (body.baseMaxHealth, body.baseRegen, body.baseArmor, body.baseDamage, body.baseMoveSpeed, body.baseJumpCount));
            // Only the x scale is checked, to three decimal places.
            Assert.Equal(1.17f, prefab.GetComponent<ModelLocator>().modelTransform.localScale.x, 3);
            Assert.NotNull(SurvivorCatalog.FindSurvivorDefFromBody(prefab));
            Assert.Equal(typeof(NarutoIntro), body.preferredInitialStateType.stateType);
            Assert.Equal(typeof(ShippudenMain), EntityStateMachine.FindByCustomName(prefab, "Body").mainStateType.stateType);
            Assert.True(EntityStateMachine.FindByCustomName(prefab, "Weapon2"));
            // Passing true also counts hit box groups on inactive children; seven are expected.
            Assert.Equal(7, prefab.GetComponentsInChildren<HitBoxGroup>(true).Length);
            Assert.True(BodyCatalog.FindBodyPrefab("QuaneniaNarutoShippudenCloneBody"));

            SkillLocator skills = prefab.GetComponent<SkillLocator>();
            // IsType both asserts the type and returns the cast, so stepCount can be read from the
            // SlotSteppedSkillDef.
            var combo = Assert.IsType<SlotSteppedSkillDef>(skills.primary.skillFamily.variants[0].skillDef);
            Assert.Equal(("NarutoShippudenUzumakiCombo", 4), (combo.skillName, combo.stepCount));
            // Variant 1 is the alternative pick, and it must carry an unlockable.
            Assert.NotNull(skills.utility.skillFamily.variants[1].unlockableDef);
            Assert.NotNull(skills.special.skillFamily.variants[1].unlockableDef);
            Assert.True(EntityStateCatalog.GetStateIndex(typeof(UzumakiRendan)) >= 0);
            Assert.True(EntityStateCatalog.GetStateIndex(typeof(TalkNoJutsu)) >= 0);

            Assert.Equal("Naruto (Shippuden)", Language.GetString("QUANENIA_NARUTOSHIPPUDEN_NAME"));
            foreach (string spanish in new[] { "es-419", "es-ES" })
            {
                // Both Spanish locales must resolve to the same subtitle.
                Language.currentLanguageName = spanish;
                Assert.Equal("El ninja más imprevisible", Language.GetString("QUANENIA_NARUTOSHIPPUDEN_SUBTITLE"));
            }
            // Resets the language so lookups after this loop read English again.
            Language.currentLanguageName = Language.english;
            // Single fails unless exactly one config file was written.
            string config = File.ReadAllText(Directory.GetFiles(Paths.ConfigPath).Single());
            Assert.Contains("Form key = X", config);
        }

        // A monster of his body comes with his AI master, which sees the player at range and throws Fuma at him.
        [Fact]
        public void HisMonsterMasterUsesASightSkillOnThePlayer()
        {
            CharacterBody player = Host.Ready();
            CharacterBody naruto = Host.Monster(player, 30f, 500f, Host.Naruto);
            Host.RunUntil(() => Host.State(naruto) is FumaShuriken, 3f);
            Assert.IsType<FumaShuriken>(Host.State(naruto));
        }

        // SlotSteppedSkillDef: the combo keeps its step between swings, and goes back to the first
        // swing once the slot has been ready for longer than its 0.6 s grace.
        [Fact]
        public void TheComboStepResetsAfterTheGrace()
        {
            CharacterBody player = Host.Ready();
            GenericSkill primary = player.skillLocator.primary;
            Host.Hold(player, "primary", 0.05f);
            Engine.Run(0.3f);
            // After one short press, the step has advanced to 1 by 0.3 s.
            Assert.Equal(1, ((SteppedSkillDef.InstanceData)primary.skillInstanceData).step);
            Engine.Run(1.5f);
            // At 1.8 s the slot has been ready well past its 0.6 s grace, so the step is back to
            // 0.
            Assert.Equal(0, ((SteppedSkillDef.InstanceData)primary.skillInstanceData).step);
        }

        // The survivor's stat hook: Slowed is a flat -18 % move speed whatever its stacks, and each
        // Experience stack adds 6 % attack speed.
        [Fact]
        public void SlowedAndExperienceChangeTheStats()
        {
            CharacterBody player = Host.Ready();
            player.AddBuff(ShippudenBuffs.slowedBuff);
            player.AddBuff(ShippudenBuffs.slowedBuff);
            player.SetBuffCount(ShippudenBuffs.experienceBuff.buffIndex, 3);
            player.RecalculateStats();
            // Two Slowed stacks still give one flat -18 %, applied as 7 / 1.18 ≈ 5.932. Three
            // Experience stacks at 6 % each give an attack speed of 1.18.
            Assert.Equal(7f / 1.18f, player.moveSpeed, 3);
            Assert.Equal(1.18f, player.attackSpeed, 3);
        }
    }
}
