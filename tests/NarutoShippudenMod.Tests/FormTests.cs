using System.Linq;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace NarutoShippudenMod.Tests
{
    // The forms (Four-Tails, Kurama Chakra Mode, Link Mode): the gauge, the form key, the skills
    // swapped in, the phase, the drain and the way out.
    public class FormTests
    {
        private static string[] Skills(CharacterBody body)
        {
            SkillLocator skills = body.skillLocator;
            return new[] { skills.primary, skills.secondary, skills.utility, skills.special }
                .Select(slot => Language.GetString(slot.skillDef.skillNameToken)).ToArray();
        }

        [Fact]
        public void TheFourTailsComesOnTheKeyAndLeavesOnIt()
        {
            CharacterBody player = Host.Ready();
            Host.Charge(player);
            Assert.Equal(27, player.GetBuffCount(FourTailsContent.chakraBuff));

            Host.PressForm();
            Assert.Equal("FourTailsEnter", Host.StateName(player));
            Engine.Run(1f);
            Assert.True(player.HasBuff(FourTailsContent.formBuff));
            Assert.Equal(new[] { "Chakra Arms", "Chakra Hand", "Crater Leap", "Chakra Roar" }, Skills(player));
            Assert.Equal((75f, 8.75f), (player.armor, player.moveSpeed));

            CharacterBody monster = Host.Monster(player, 3f);
            StandIn.Record.Clear();
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(1f);
            Assert.Contains(26.4f, Host.Hits(player, monster));

            Host.PressForm();
            Engine.Run(0.5f);
            Assert.False(player.HasBuff(FourTailsContent.formBuff));
            Assert.Equal("Uzumaki Combo", Skills(player)[0]);
            Assert.True(player.HasBuff(KyuubiResidue.residueBuff));
        }

        // The dev meters: his igniting hit burns for the whole hit (the game's half and FullIgnite's), and the next
        // stage logs what he dealt in this one, the clones' learning as its note.
        [Fact]
        public void HisIgniteBurnsTheWholeHitAndTheNextStageLogsHisDamage()
        {
            CharacterBody player = Host.Ready();
            Host.Charge(player);
            Host.PressForm();
            Engine.Run(1f);
            CharacterBody monster = Host.Monster(player, 3f);
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(4f);
            Assert.Equal(12, Host.Hits(player, monster).Count(hit => hit == 2.2f)); // the claw's 26.4: two burns of 6 × 2.2

            Game.StartStage();
            Assert.Contains(StandIn.Record.Of("log"), entry => entry.text.StartsWith(
                "[Info:NarutoShippudenMod] [DamageMeter] Naruto: 305 damage in 84 hits over 10 s (29.1/s)\n    experience cashed:"));
        }

        [Fact]
        public void KuramaChakraModeComesOnTheKeyAndLeavesOnIt()
        {
            CharacterBody player = Host.ReadyKurama();
            Host.Charge(player);
            Assert.Equal(31, player.GetBuffCount(FourTailsContent.chakraBuff)); // 9 kills × 3 and 9 hits × 0.5
            Host.PressForm();
            Assert.Equal("KuramaEnter", Host.StateName(player));
            Engine.Run(1.5f);
            Assert.True(player.HasBuff(KuramaContent.formBuff));
            Assert.Equal(new[] { "Kurama's Flurry", "Rasenrangan", "Kurama's Flash", "Rasenkyūgan" }, Skills(player));
            Assert.Equal(12f * 1.67f, player.damage, 2);

            CharacterBody monster = Host.Monster(player, 6f);
            StandIn.Record.Clear();
            Host.Hold(player, "utility", 0.1f);
            Engine.Run(0.5f);
            Assert.Contains(50.1f, Host.Hits(player, monster)); // 2.5 × 12 × 1.67

            Host.PressForm();
            Engine.Run(0.5f);
            Assert.False(player.HasBuff(KuramaContent.formBuff));
            Assert.Equal("Uzumaki Combo", Skills(player)[0]);
            Assert.True(player.HasBuff(KuramaContent.sharedBuff));
        }

        [Fact]
        public void LinkModeComesWithTwentyMasteryLevels()
        {
            CharacterBody player = Host.ReadyKurama();
            FormMastery.AddLevels(player.master, 20);
            Host.Charge(player);
            Host.PressForm();
            Engine.Run(1.5f);
            Assert.Equal(new[] { "Kurama Link Combo", "Mini Tailed Beast Ball", "Kurama's Head", "Tailed Beast Ball" }, Skills(player));
            Assert.Equal(12f * 1.8f * 2.2f, player.damage, 2);
            Assert.Equal(15f + 20f, player.armor);
            ChildLocator model = player.modelLocator.modelTransform.GetComponent<ChildLocator>();
            Assert.Equal((true, false), (model.FindChild("LinkBody").gameObject.activeSelf, model.FindChild("KuramaBody").gameObject.activeSelf));

            CharacterBody monster = Host.Monster(player, 3f);
            StandIn.Record.Clear();
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(0.5f);
            Assert.Contains(76f, Host.Hits(player, monster)); // 1.6 × 12 × (1 + 0.04 × 20) × 2.2

            Host.PressForm();
            Engine.Run(0.5f);
            Assert.Equal("Uzumaki Combo", Skills(player)[0]);
        }

        // The form row: Four-Tails by default and while Kurama is locked, even for a body that picks Kurama;
        // once unlocked, Kurama for a body that picks it, and still Four-Tails for one that doesn't.
        [Fact]
        public void TheFormRowPicksTheForm()
        {
            CharacterBody player = Host.Ready();
            Assert.Same(FourTailsContent.definition, FormController.DefinitionOf(player));
            player = Host.SpawnWith(4);
            Assert.Same(FourTailsContent.definition, FormController.DefinitionOf(player));

            Game.Unlock("Skills.Quanenia.NarutoShippuden.KuramaMode");
            player = Game.SpawnPlayer(Host.Naruto, Vector3.zero);
            Assert.Same(FourTailsContent.definition, FormController.DefinitionOf(player));
            player = Host.SpawnWith(4);
            Engine.Run(3f);
            Host.Charge(player);
            Host.PressForm();
            Assert.Equal("KuramaEnter", Host.StateName(player));
        }

        // Four-Tails: +1 a 1 % of health lost to others (not to himself), +3 a kill, nothing while in form; the
        // key needs 25.
        [Fact]
        public void TheFourTailsGaugeFillsFromHurtAndKills()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 10f);
            Engine.Run(1f);
            player.healthComponent.TakeDamage(new DamageInfo { attacker = monster.gameObject, damage = 15.3f * 1.15f });
            player.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 30f });
            Engine.Step();
            Assert.Equal(11, player.GetBuffCount(FourTailsContent.chakraBuff));
            Host.Charge(player, 4);
            Assert.Equal(23, player.GetBuffCount(FourTailsContent.chakraBuff));
            Host.PressForm();
            Assert.Equal("ShippudenMain", Host.StateName(player));

            Host.Charge(player, 1);
            Host.PressForm();
            Assert.Equal("FourTailsEnter", Host.StateName(player));
            Engine.Run(0.7f);
            int gauge = player.GetBuffCount(FourTailsContent.chakraBuff);
            player.healthComponent.TakeDamage(new DamageInfo { attacker = monster.gameObject, damage = 50f });
            Engine.Run(1f);
            Assert.Equal(gauge - 5, player.GetBuffCount(FourTailsContent.chakraBuff));
        }

        // The drain ends the form when the gauge runs dry: a collapse, so no residue for the Four-Tails, and
        // a dry gauge this run keeps Mithrix's defeat from unlocking Kurama.
        [Fact]
        public void ADryGaugeEndsTheFormAndBarsTheKuramaUnlock()
        {
            CharacterBody player = Host.Ready();
            Host.Charge(player);
            Host.PressForm();
            Engine.Run(5f);
            Assert.True(player.HasBuff(FourTailsContent.formBuff));
            Engine.Run(1f);
            Assert.False(player.HasBuff(FourTailsContent.formBuff));
            Assert.Equal("Uzumaki Combo", Skills(player)[0]);
            Assert.False(player.HasBuff(KyuubiResidue.residueBuff));

            Host.Monster(player, 2f, 10f, "BrotherHurtBody");
            Host.Hold(player, "primary", 0.3f);
            Assert.Contains(StandIn.Record.Of("death"), entry => entry.text.StartsWith("BrotherHurtBody"));
            Assert.Empty(StandIn.Record.Of("unlock"));
        }

        // Kurama's way out: gauge left over keeps the shared cloak 20 s a full gauge; a collapse withdraws him
        // for 6 s and sends his clones off.
        [Fact]
        public void KuramaLeavesWithTheCloakSharedOrWithdrawn()
        {
            CharacterBody player = Host.ReadyKurama();
            Host.Charge(player);
            Host.PressForm();
            Engine.Run(1f);
            Host.PressForm();
            Engine.Step();
            Assert.True(player.HasBuff(KuramaContent.sharedBuff));

            Host.Charge(player);
            Host.PressForm();
            Engine.Run(8f);
            Assert.False(player.HasBuff(KuramaContent.formBuff));
            Assert.True(player.HasBuff(KuramaContent.exhaustedBuff));
            Assert.Empty(Survivors.NarutoShippuden.Clones.ShadowClones.CloneBodiesOf(player));
        }

        // Mastery: +4 % damage a level, and the gauge fills 1.25 % faster a level.
        [Fact]
        public void MasteryRaisesDamageAndFill()
        {
            CharacterBody player = Host.Ready();
            FormMastery.AddLevels(player.master, 10);
            Engine.Run(0.1f);
            Assert.Equal(12f * 1.4f, player.damage, 2);
            Host.Charge(player);
            Assert.Equal(30, player.GetBuffCount(FourTailsContent.chakraBuff)); // 9 × 3 × 1.125
        }

        // The phase follows mastery while the form is up: at 20 the Link skills replace Kurama's, ready even when his
        // were just used, and leaving gives back his own.
        [Fact]
        public void TheLinkSkillsComeInWhenMasteryReachesTwentyInForm()
        {
            CharacterBody player = Host.ReadyKurama();
            FormMastery.AddLevels(player.master, 19);
            Host.Charge(player);
            Host.PressForm();
            Engine.Run(1.5f);
            Assert.Equal("Kurama's Flurry", Skills(player)[0]);
            foreach (string key in new[] { "secondary", "utility", "special" })
                Host.Hold(player, key, 1.5f);

            FormMastery.Of(player).experience = FormMastery.Needed(19) - 1f;
            Host.Monster(player, 3f);
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(0.3f);
            Assert.Equal(new[] { "Kurama Link Combo", "Mini Tailed Beast Ball", "Kurama's Head", "Tailed Beast Ball" }, Skills(player));
            Assert.All(new[] { player.skillLocator.secondary, player.skillLocator.utility, player.skillLocator.special }, slot => Assert.True(slot.IsReady()));

            Engine.Run(1f);
            Host.PressForm();
            Engine.Run(0.5f);
            Assert.Equal(new[] { "Uzumaki Combo", "Rasengan", "Henge: Fuma Shuriken", "Wind Style: Rasen-Shuriken" }, Skills(player));
        }

        // The HUD's form slot: the gauge in percent, the key with the mastery level, the phase's name.
        [Fact]
        public void TheHudShowsTheGaugeTheKeyAndThePhase()
        {
            CharacterBody player = Host.ReadyKurama();
            FormMastery.AddLevels(player.master, 20);
            Host.Charge(player);
            GameObject slot = Object.FindObjectsOfType<RectTransform>().Select(rect => rect.gameObject).Single(chip => chip.name == "FormSlot");
            var texts = slot.GetComponentsInChildren<TMPro.TextMeshProUGUI>().ToDictionary(text => text.name, text => text.text);
            Assert.Equal("39", texts["CooldownText"]); // (9 × 3 + 9 × 0.5) × 1.25
            Assert.Equal("X/↑  Lv20", texts["SkillKeyText"]);
            Assert.Equal("Kurama Link Mode", Language.GetString(slot.GetComponent<RoR2.UI.TooltipProvider>().titleToken));
        }
    }
}
