/*
 * Drives whole runs through the Host, Game and Engine helpers and checks the unlock conditions
 * from outside. An unlock counts as granted when StandIn.Record's "unlock" channel holds its
 * identifier, and a skill counts as used when the "state" channel shows the player's Body machine
 * entering its state. Some tests grant an unlock and then spawn a fresh character with the reward
 * chosen and use it; others play only cases that must not grant. Damage, heals and teleporter
 * starts are ordered on purpose, each placed before or after the others to test one edge of a
 * condition.
 */
using System.Linq;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace NarutoShippudenMod.Tests
{
    // The five achievements grant their unlockables, and what they unlock can be used.
    public class AchievementTests
    {
        private const string Mastery = "Skins.Quanenia.NarutoShippuden.Mastery";
        private const string FalseSon = "Skins.Quanenia.NarutoShippuden.FalseSon";
        private const string Rendan = "Skills.Quanenia.NarutoShippuden.Rendan";
        private const string Talk = "Skills.Quanenia.NarutoShippuden.Talk";
        private const string Kurama = "Skills.Quanenia.NarutoShippuden.KuramaMode";

        /// <summary>
        /// The text must equal the whole identifier, so an entry for another unlock whose name
        /// merely contains this one doesn't count.
        /// </summary>
        private static bool Unlocked(string name) => StandIn.Record.Of("unlock").Any(e => e.text == name);

        /// <summary>
        /// The prefix ties the entry to the player's clone and its machine named Body, so a state
        /// entered by another body or another machine isn't counted.
        /// </summary>
        private static bool Entered(string state) => StandIn.Record.Of("state").Any(e => e.text == "QuaneniaNarutoShippudenBody(Clone)/Body: " + state);

        /// <summary>
        /// Finds the skin the body was spawned with through its skinIndex, then passes its token
        /// through the language table, so the tests compare display names.
        /// </summary>
        private static string Worn(CharacterBody body) =>
            RoR2.Language.GetString(body.modelLocator.modelTransform.GetComponent<ModelSkinController>().skins[body.skinIndex].nameToken);

        // The teleporter's event with a boss of this health this far ahead; it starts charging at once.
        private static CharacterBody Teleporter(CharacterBody player, float bossHealth, float distance = 2f)
        {
            // The boss has the given health and stands distance ahead of the player. With 10
            // health, half a second of primary kills it; with 1000, it survives the hits the tests
            // deal.
            CharacterBody boss = Host.Monster(player, distance, bossHealth, "TeleporterBossBody");
            // The teleporter stands 10 units ahead of the player's feet, and this body is bound to
            // it as the event's boss.
            Game.StartTeleporter(player.footPosition + Vector3.forward * 10f, boss);
            return boss;
        }

        [Fact]
        public void MasteryNeedsARunWonOnMonsoonAndDressesHimInSasukesOutfit()
        {
            // A win after Host.Start(2f) and a loss after Host.Start(3f) both leave Mastery
            // locked; only a win after Host.Start(3f) grants it.
            Host.Start(2f);
            Game.EndRun(true);
            Assert.False(Unlocked(Mastery));
            Host.Start(3f);
            Game.EndRun(false);
            Assert.False(Unlocked(Mastery));

            Host.Start(3f);
            Game.EndRun(true);
            Assert.True(Unlocked(Mastery));

            Game.StartRun();
            Game.StartStage();
            // Skin index 1 must be the mastery skin, and the fresh spawn's display name confirms
            // it.
            Game.ChooseSkin(Host.Naruto, 1);
            Assert.Equal("Sasuke's Outfit", Worn(Game.SpawnPlayer(Host.Naruto, Vector3.zero)));
        }

        [Fact]
        public void TheFalseSonFallingGivesTheHokageCloakOnlyToNaruto()
        {
            // With Commando as both player and ally, the False Son's defeat grants nothing.
            Host.Start();
            Game.SpawnAlly("CommandoBody", Vector3.right * -5f);
            Game.SpawnPlayer("CommandoBody", Vector3.zero);
            Engine.Step();
            Game.DefeatFalseSon();
            Assert.False(Unlocked(FalseSon));

            // The same defeat grants the skin only once a Naruto body has been spawned.
            Game.SpawnPlayer(Host.Naruto, Vector3.zero);
            Engine.Step();
            Game.DefeatFalseSon();
            Assert.True(Unlocked(FalseSon));

            Game.ChooseSkin(Host.Naruto, 2);
            Assert.Equal("Hokage Cloak", Worn(Game.SpawnPlayer(Host.Naruto, Vector3.zero)));
        }

        [Fact]
        public void BeatingTheTeleporterBossAfterFallingBelowATenthUnlocksRendan()
        {
            CharacterBody player = Host.Ready();
            CharacterBody boss = Teleporter(player, 10f);
            // The 140 blow leaves the player alive with a combined fraction inside 0.01 to 0.1,
            // which the next assertion pins down before the boss is killed.
            player.healthComponent.TakeDamage(new DamageInfo { damage = 140f, attacker = boss.gameObject, position = player.corePosition });
            Engine.Step();
            Assert.InRange(player.healthComponent.combinedHealthFraction, 0.01f, 0.1f);
            Host.Hold(player, "primary", 0.5f);
            Assert.False(boss.healthComponent.alive);
            Assert.True(Unlocked(Rendan));

            // A fresh character from Host.SpawnWith(3) runs 4 seconds, gets a monster 2 units
            // ahead, then holds special.
            player = Host.SpawnWith(3);
            Engine.Run(4f);
            Host.Monster(player, 2f);
            Host.Hold(player, "special", 0.3f);
            Assert.True(Entered(nameof(UzumakiRendan)));
        }

        // A dip before the teleporter starts doesn't count, and a boss beaten at full health grants nothing.
        [Fact]
        public void NeverGiveUpCountsOnlyADipDuringThatFight()
        {
            CharacterBody player = Host.Ready();
            // First round: the dip comes from a monster 20 units off, the player is healed by 200,
            // and only then does the teleporter start, so the dip falls before the fight.
            CharacterBody monster = Host.Monster(player, 20f);
            player.healthComponent.TakeDamage(new DamageInfo { damage = 140f, attacker = monster.gameObject, position = player.corePosition });
            Engine.Step();
            player.healthComponent.Heal(200f, default);
            Teleporter(player, 10f);
            Host.Hold(player, "primary", 0.5f);
            Assert.False(Unlocked(Rendan));

            // Second round: the dip again comes before the teleporter starts, and the heal comes
            // before the primary hold, so the boss dies while the player is healed.
            player.healthComponent.TakeDamage(new DamageInfo { damage = 140f, attacker = monster.gameObject, position = player.corePosition });
            Engine.Step();
            Teleporter(player, 10f);
            player.healthComponent.Heal(200f, default);
            Host.Hold(player, "primary", 0.5f);
            Assert.False(Unlocked(Rendan));
        }

        [Fact]
        public void ChargingTheTeleporterInItsZoneWithoutHurtingItsBossUnlocksTalk()
        {
            CharacterBody player = Host.Ready();
            // At 8 units, the 1000-health boss is left untouched by the player.
            CharacterBody boss = Teleporter(player, 1000f, 8f);
            Engine.Run(1f);
            // An ally's blow on the boss is not his own.
            CharacterBody ally = Game.SpawnAlly("CommandoBody", player.footPosition + Vector3.right * 2f);
            // The ally is the attacker of these 50 points, so the charge still grants Talk.
            boss.healthComponent.TakeDamage(new DamageInfo { damage = 50f, attacker = ally.gameObject, position = boss.corePosition });
            Game.ChargeTeleporter();
            Assert.True(Unlocked(Talk));

            // With the fresh character from Host.SpawnWith(2), holding utility near a monster must
            // enter TalkNoJutsu.
            player = Host.SpawnWith(2);
            Engine.Run(4f);
            Host.Monster(player, 5f);
            Host.Hold(player, "utility", 0.3f);
            Assert.True(Entered(nameof(TalkNoJutsu)));
        }

        // Hurting the boss himself, or stepping out of the zone once in it, keeps Talk locked for that teleporter.
        [Fact]
        public void HurtingTheBossOrLeavingTheZoneKeepsTalkLocked()
        {
            CharacterBody player = Host.Ready();
            CharacterBody boss = Teleporter(player, 1000f);
            Host.Hold(player, "primary", 0.3f);
            // Host.Lost confirms that the 0.3 second primary hold really hurt the boss before the
            // charge.
            Assert.True(Host.Lost(boss) > 0f);
            Game.ChargeTeleporter();
            Assert.False(Unlocked(Talk));

            Teleporter(player, 1000f, 8f);
            Engine.Run(0.5f);
            // Turned 180 degrees and walking forward for 12 seconds, the player ends more than 60
            // units from the teleporter, which is checked before the charge.
            Game.Aim(player, 180f, 0f);
            Host.Hold(player, "forward", 12f);
            Assert.True(Vector3.Distance(player.corePosition, TeleporterInteraction.instance.transform.position) > 60f);
            Game.ChargeTeleporter();
            Assert.False(Unlocked(Talk));
        }

        [Fact]
        public void BeatingMithrixWithoutRunningDryUnlocksTheKuramaChoice()
        {
            CharacterBody player = Host.Ready();
            // In and out of the Four-Tails by his own hand: the gauge is emptied, but it never ran dry.
            FormGauge.Of(player).value = 30f;
            Engine.Step();
            Host.PressForm();
            Engine.Run(1f);
            Host.PressForm();
            Engine.Run(1.5f);
            Assert.True(Entered("FourTailsEnter"));
            // A 10-health BrotherHurtBody 2 units ahead dies to the primary hold, and that kill
            // grants the Kurama choice.
            Host.Monster(player, 2f, 10f, "BrotherHurtBody");
            Host.Hold(player, "primary", 0.5f);
            Assert.True(Unlocked(Kurama));

            // With the Kurama choice from Host.SpawnWith(4) and the same 30 gauge, one press must
            // enter KuramaEnter.
            player = Host.SpawnWith(4);
            Engine.Run(4f);
            FormGauge.Of(player).value = 30f;
            Engine.Step();
            Host.PressForm();
            Assert.True(Entered(nameof(KuramaEnter)));
        }
    }
}
