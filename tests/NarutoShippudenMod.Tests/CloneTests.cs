using System.Collections.Generic;
using System.Linq;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace NarutoShippudenMod.Tests
{
    // The shadow clones: summoned by the combo's finisher and the Rasen-Shuriken's backlash, their AI,
    // the moves Naruto orders, and what they learn for him. His damage stat is 12, so a clone's is 4.2.
    public class CloneTests
    {
        private static List<CharacterBody> Clones(CharacterBody player) => ShadowClones.CloneBodiesOf(player);

        // The hits one body dealt another of about this amount.
        private static int Hits(CharacterBody from, CharacterBody to, float amount) => Host.Hits(from, to).Count(h => Mathf.Abs(h - amount) <= 0.06f);

        // The player's HUD: its lit clone marks and the learned-points label.
        private static CloneHud Hud => Object.FindObjectsOfType<CloneHud>().Single();
        private static int LitMarks => Hud.GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name.StartsWith("Mark") && i.color == new Color(1f, 0.6f, 0.18f, 1f));
        private static string LearnedLabel => Hud.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.name == "NarutoLearnedLabel").text;

        private static void AimAt(CharacterBody player, CharacterBody target)
        {
            Vector3 to = target.footPosition - player.footPosition;
            Game.Aim(player, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, 0f);
        }

        // The finisher leaves a clone of 40 % of his health and 35 % of his damage (one per 8 s); each
        // Rasen-Shuriken's backlash leaves two, making room first by dismissing the oldest, so no more than 4
        // stand at once, each marked on his HUD; a clone lives 25 s.
        [Fact]
        public void TheFinisherAndTheBacklashSummonClonesFourAtMostFor25Seconds()
        {
            CharacterBody player = Host.Ready();
            Host.Hold(player, "primary", 4f);
            CharacterBody first = Clones(player).Single();
            Assert.Equal(0.4f * 130f, first.maxHealth, 2);
            Assert.Equal(0.35f * 12f, first.damage, 2);

            Host.Hold(player, "special", 0.1f);
            Engine.Run(2f);
            Assert.Equal(3, Clones(player).Count);
            Engine.Run(12f);
            Host.Hold(player, "special", 0.1f);
            Engine.Run(2f);
            Assert.Equal(4, Clones(player).Count);
            Assert.False(first);
            Assert.Equal(4, LitMarks);

            Engine.Run(25f);
            Assert.Empty(Clones(player));
            Assert.Equal(0, player.GetBuffCount(ShippudenBuffs.cloneCountBuff));
            Assert.Equal(0, LitMarks);
        }

        // His skin names the skin his clones wear: in Sasuke's Outfit, his clone wears the clone body's Sasuke's Outfit.
        [Fact]
        public void HisClonesWearHisSkin()
        {
            Host.Start();
            Game.Unlock("Skins.Quanenia.NarutoShippuden.Mastery");
            Game.ChooseSkin(Host.Naruto, 1);
            CharacterBody player = Game.SpawnPlayer(Host.Naruto, Vector3.zero);
            Engine.Run(4f);
            Host.Hold(player, "primary", 2f);
            ModelSkinController worn = Clones(player).Single().modelLocator.modelTransform.GetComponent<ModelSkinController>();
            Assert.Equal("Sasuke's Outfit", RoR2.Language.GetString(worn.skins[worn.currentSkinIndex].nameToken));
        }

        // A clone comes back to him when he walks off, fights the enemy nearest it, and turns on whatever he hits,
        // walking straight through him on the way (kin pass through each other).
        [Fact]
        public void ACloneFollowsFightsAndFocusesOnWhatNarutoHits()
        {
            CharacterBody player = Host.Ready();
            Host.Hold(player, "primary", 2f);
            CharacterBody clone = Clones(player).Single();
            Host.Hold(player, "back", 3f);
            Engine.Run(2f);
            Vector3 away = clone.footPosition - player.footPosition;
            Assert.InRange(away.magnitude, 0.5f, 6.5f);

            away.Normalize();
            CharacterBody near = Game.SpawnMonster(1000f, clone.footPosition + away * 4f, "Near");
            CharacterBody hit = Game.SpawnMonster(1000f, player.footPosition - away * 3f, "Hit");
            Engine.Run(2f);
            Assert.NotEmpty(Host.Hits(clone, near));
            Assert.Empty(Host.Hits(clone, hit));

            AimAt(player, hit);
            Host.Hold(player, "primary", 0.3f);
            Engine.Run(2.5f);
            Assert.NotEmpty(Host.Hits(clone, hit));
        }

        // His Rasengan orders his clones into theirs at the enemy nearest his aim: 4 drill ticks of 0.75, then a
        // burst of 4.5. His finisher orders an idle clone with an enemy near into its uppercut of 3.0.
        [Fact]
        public void TheRasenganAndTheFinisherOrderTheClonesMoves()
        {
            CharacterBody player = Host.Ready();
            Host.Hold(player, "primary", 2f);
            CharacterBody clone = Clones(player).Single();
            CharacterBody monster = Host.Monster(player, 8f, 5000f);
            Host.Hold(player, "secondary", 0.1f);
            Assert.IsType<CloneRasengan>(Host.State(clone));
            Engine.Run(1.5f);
            Assert.Equal(4, Hits(clone, monster, 0.75f * 4.2f));
            Assert.Equal(1, Hits(clone, monster, 4.5f * 4.2f));

            AimAt(player, monster);
            Host.Hold(player, "primary", 2f);
            Assert.Equal(1, Hits(clone, monster, 3f * 4.2f));
        }

        // Each of a clone's blows teaches it a point; when it goes, he gets an Experience stack (+6 % attack speed
        // for 8 s) and its points, shown on his HUD. A Rasengan that misses keeps them; one that hits spends them on
        // an extra blast of 0.4 a point.
        [Fact]
        public void WhatAGoneCloneLearnedIsSpentByTheNextRasenganThatHits()
        {
            CharacterBody player = Host.Ready();
            Host.Hold(player, "primary", 2f);
            CharacterBody clone = Clones(player).Single();
            CharacterBody monster = Host.Monster(player, 4f, 5000f);
            Engine.Run(26f);
            int blows = Host.Hits(clone, monster).Count();
            Assert.False(clone);
            Assert.Equal(1, player.GetBuffCount(ShippudenBuffs.experienceBuff));
            Assert.Equal(1.06f, player.attackSpeed, 3);
            Assert.Equal(blows, Learned.Known(player));
            Assert.Equal("×" + blows, LearnedLabel);

            Game.Aim(player, 180f, 0f);
            Host.Hold(player, "secondary", 0.1f);
            Engine.Run(2f);
            Assert.Equal(blows, Learned.Known(player));
            Engine.Run(6f);
            Assert.Equal(1f, player.attackSpeed, 3);

            AimAt(player, monster);
            Host.Hold(player, "secondary", 0.1f);
            Engine.Run(1.5f);
            Assert.Equal(1, Hits(player, monster, 0.4f * blows * 12f));
            Assert.Equal(0, Learned.Known(player));
            Assert.Equal("", LearnedLabel);
        }
    }
}
