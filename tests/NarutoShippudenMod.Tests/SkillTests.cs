using System.Linq;
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace NarutoShippudenMod.Tests
{
    // The survivor's own skills, his passive wall run and his spawn intro, from the keys a player holds.
    // His damage stat is 12: a blow of 1.5 takes 18 from the monster.
    public class SkillTests
    {
        private const string Talk = "Skills.Quanenia.NarutoShippuden.Talk";
        private const string Rendan = "Skills.Quanenia.NarutoShippuden.Rendan";

        // A fresh survivor with the alternative chosen in a row (2 utility, 3 special), unlocked or not, past his intro.
        private static CharacterBody With(int row, string unlockable)
        {
            Host.Start();
            if (unlockable != null)
                Game.Unlock(unlockable);
            CharacterBody player = Host.SpawnWith(row);
            Engine.Run(4f);
            return player;
        }

        // Primary on the ground: 1.5 three times, the 3.2 finisher with its two scenic-clone blows of 0.8, and the
        // finisher leaves a real clone.
        [Fact]
        public void TheUzumakiComboLandsFourBlowsAndTheFinisherLeavesAClone()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 3f);
            Host.Hold(player, "primary", 1.5f);
            Engine.Run(1f);
            Assert.Equal(3 * 18f + 38.4f + 2 * 9.6f, Host.Dealt(player, monster), 1);
            Assert.Equal(1, player.GetBuffCount(ShippudenBuffs.cloneCountBuff));
        }

        // In the air the primary swings Air Uzumaki, also looking 30° down; from 35° down it is the dive kick, whose
        // landing blast deals 3.0 around him.
        [Fact]
        public void InTheAirThePrimarySwingsOrDivesByTheAim()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 3f);
            Host.Hold(player, "jump", 0.1f);
            Game.Aim(player, 0f, -30f);
            Host.Hold(player, "primary", 0.1f);
            Assert.IsType<AirUzumaki>(Host.State(player, "Weapon"));
            Engine.Run(1.5f);
            Assert.Equal(18f, Host.Lost(monster), 1);

            Host.Hold(player, "jump", 0.1f);
            Game.Aim(player, 0f, -50f);
            Host.Hold(player, "primary", 0.1f);
            Assert.IsType<DiveKick>(Host.State(player));
            Engine.Run(1f);
            Assert.Equal(18f + 36f, Host.Lost(monster), 1);
        }

        // Secondary: the Rasengan dashes into the monster, drills four ticks of 0.75, then bursts for 4.5 and stuns it.
        [Fact]
        public void TheRasenganDrillsIntoTheMonsterAndBursts()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 6f);
            Host.Hold(player, "secondary", 0.1f);
            Engine.Run(0.6f);
            Assert.Equal(4 * 9f + 54f, Host.Lost(monster), 1);
            Assert.IsType<SetStateOnHurt.StunState>(Host.State(monster));
        }

        // A Rasengan that touches nothing bursts where its 12 m dash ends: a monster 16 m away takes the burst alone.
        // Pressed again within its 5 s cooldown it does nothing; after it, it casts.
        [Fact]
        public void AMissedRasenganBurstsAtTheEndOfItsDashThenWaitsOutItsCooldown()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 16f);
            Host.Hold(player, "secondary", 0.1f);
            Engine.Run(1f);
            Assert.Equal(54f, Host.Lost(monster), 1);

            Host.Hold(player, "secondary", 0.1f);
            Assert.IsType<ShippudenMain>(Host.State(player));
            Engine.Run(4f);
            Host.Hold(player, "secondary", 0.1f);
            Assert.IsType<RasenganForm>(Host.State(player));
        }

        // Utility: he flies as the Fuma Shuriken, cutting for 2.5 as he passes, and nothing hurts him meanwhile.
        [Fact]
        public void TheFumaShurikenCutsTheMonsterWhileHeIsInvincible()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 8f);
            Host.Hold(player, "utility", 0.1f);
            Engine.Run(0.5f);
            Assert.IsType<FumaShuriken>(Host.State(player));
            player.healthComponent.TakeDamage(new DamageInfo { damage = 50f, position = player.corePosition });
            Assert.Equal(0f, Host.Lost(player));
            Engine.Run(1.5f);
            Assert.Equal(4 * 30f, Host.Lost(monster), 1);
        }

        // Talk no Jutsu stays behind its lock: chosen while locked, the key still throws the Fuma. Once granted, monsters
        // near him are stunned and listen (a "..." over them) while a boss is not; its 14 s cooldown runs from its end.
        [Fact]
        public void TalkNoJutsuOnceGrantedHoldsNearbyMonsters()
        {
            CharacterBody player = With(2, null);
            Host.Hold(player, "utility", 0.1f);
            Assert.IsType<FumaShuriken>(Host.State(player));

            player = With(2, Talk);
            CharacterBody monster = Host.Monster(player, 8f);
            CharacterBody boss = Host.Monster(player, 10f);
            boss.isBoss = true;
            Host.Hold(player, "utility", 0.1f);
            Engine.Run(0.5f);
            Assert.IsType<TalkNoJutsu>(Host.State(player));
            Assert.True(monster.HasBuff(ShippudenBuffs.listeningBuff));
            Assert.IsType<SetStateOnHurt.StunState>(Host.State(monster));
            Assert.True(monster.GetComponent<ListenBubble>());
            Assert.Equal("...", Object.FindObjectsOfType<TextMesh>().Single().text);
            Assert.False(boss.HasBuff(ShippudenBuffs.listeningBuff));
            Assert.IsType<GenericCharacterMain>(Host.State(boss));

            Engine.Run(2.6f);
            Assert.IsType<ShippudenMain>(Host.State(player));
            Assert.Equal(14f, player.skillLocator.utility.cooldownRemaining, 0);
        }

        // Special: the Rasen-Shuriken's sphere cuts 12 times for 0.8 and blasts for 8.0; the backlash costs him 10 % of
        // his health and leaves two clones.
        [Fact]
        public void TheRasenShurikenCutsAndBlastsThenLashesBack()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 8f);
            Host.Hold(player, "special", 0.1f);
            Engine.Run(2f);
            Assert.Equal(12 * 9.6f + 96f, Host.Dealt(player, monster), 1);
            Assert.Contains(StandIn.Record.Of("damage"), e => e.text.StartsWith("? -> " + player.name + ": 13.0 "));
            Assert.Equal(2, player.GetBuffCount(ShippudenBuffs.cloneCountBuff));
        }

        // The Rendan, once granted: four kicks of 1.5 (no clones yet), the 8.0 heel drop, the 6.0 landing, then four clones.
        [Fact]
        public void UzumakiRendanOnceGrantedKicksDropsAndLands()
        {
            CharacterBody player = With(3, Rendan);
            CharacterBody monster = Host.Monster(player, 8f);
            Host.Hold(player, "special", 0.1f);
            Engine.Run(2f);
            Assert.Equal(4 * 18f + 96f + 72f, Host.Dealt(player, monster), 1);
            Assert.Equal(4, player.GetBuffCount(ShippudenBuffs.cloneCountBuff));
        }

        // The passive: with jump held against a wall he runs up it and over its 6 m ledge; the same keys with no wall
        // only jump.
        [Fact]
        public void HoldingJumpAgainstAWallRunsHimUpAndOverIt()
        {
            CharacterBody player = Host.Ready();
            Game.Hold(player, "forward", true);
            Game.Hold(player, "jump", true);
            Engine.Run(1f);
            float jumped = player.footPosition.y;

            player = Host.Ready();
            Game.PlaceWall(new Vector3(0f, 0f, 2f), Quaternion.identity, 6f);
            Game.Hold(player, "forward", true);
            Game.Hold(player, "jump", true);
            Engine.Run(0.6f);
            Assert.True(player.footPosition.y > 4f && player.footPosition.z < 2f, "climbing: " + player.footPosition);
            Engine.Run(0.4f);
            Assert.True(player.footPosition.y > 6f && player.footPosition.z > 2f, "over the ledge: " + player.footPosition);
            Assert.True(jumped < 4f, "a jump: " + jumped);
        }

        // The spawn intro: he stands in it, invincible; keys in its first 1.3 s don't end it, a key after does.
        [Fact]
        public void TheSpawnIntroCanBeSkippedOnlyAfterItsOpening()
        {
            CharacterBody player = Host.Start();
            Host.Hold(player, "forward", 1f);
            Assert.IsType<NarutoIntro>(Host.State(player));
            Assert.True(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Engine.Run(0.5f);
            Host.Hold(player, "forward", 0.1f);
            Assert.IsType<ShippudenMain>(Host.State(player));
            Assert.False(player.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
        }
    }
}
