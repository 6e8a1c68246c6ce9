/*
 * Checks the three Naruto items from the game's side: each test starts a fresh run through Host,
 * grants stacks through the player's inventory, drives him with held keys or direct damage, and
 * reads results from buffs, stats, lost health and the rival's drop table. Items and buffs are
 * reached through the static NarutoItems and item classes, so those must be set up once the
 * content has loaded, which the first Host.Start does.
 */
using System.Linq;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Items;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Language = RoR2.Language;

namespace NarutoShippudenMod.Tests
{
    // The three items, their texts, and the rival's drop tables.
    public class ItemTests
    {
        private static void Give(CharacterBody player, ItemDef item, int count = 1)
        {
            player.master.inventory.GiveItem(item, count);
            // One frame after the grant, so the new stack count is in place before the test reads
            // or acts.
            Engine.Step();
        }

        // A monster's blow on the player.
        private static void Strike(CharacterBody player, CharacterBody by, float damage, DamageType type = DamageType.BypassArmor)
        {
            // BypassArmor by default, so the health lost equals the damage given and the fury
            // counts below come out exact.
            player.healthComponent.TakeDamage(new DamageInfo { attacker = by.gameObject, damage = damage, position = player.corePosition, damageType = type });
        }

        [Fact]
        public void ItemsReadInEnglish()
        {
            Host.Start();
            Assert.Equal(new[] { "Rasengan", "Red Cloak's Fury", "Shared Chakra" },
                new[] { "NarutoShippudenRasengan", "NarutoShippudenRedCloak", "NarutoShippudenSharedChakra" }
                    .Select(name => Language.GetString(ItemCatalog.GetItemDef(ItemCatalog.FindItemIndex(name)).nameToken)));
            // Only the start of the description is checked, enough to show the token resolves to
            // English text with its style tags.
            Assert.StartsWith("Every <style=cIsUtility>4s</style>", Language.GetString(NarutoItems.rasengan.descriptionToken));
        }

        // A charge every 4 s; the next primary throws the ball at 16x his damage.
        [Fact]
        public void RasenganRidesOnThePrimary()
        {
            CharacterBody player = Host.Ready();
            Give(player, NarutoItems.rasengan);
            // 4.1 s rather than 4 s, so the first 4 s charge has surely been given before the buff
            // is checked.
            Engine.Run(4.1f);
            Assert.True(player.HasBuff(RasenganItem.readyBuff));
            CharacterBody monster = Host.Monster(player, 15f, 5000f);
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(1f);
            // 16 times 12, the survivor's damage in this run; the monster's 5000 health keeps it
            // alive so the whole hit shows in its lost health.
            Assert.Equal(16f * 12f, Host.Lost(monster));
            Assert.False(player.HasBuff(RasenganItem.readyBuff));
        }

        // Another skill keeps the charge; dropping the item takes it; two stacks throw at 24x and
        // the zone left where it burst pulls a foe in.
        [Fact]
        public void RasenganChargeAndStacks()
        {
            CharacterBody player = Host.Ready();
            Give(player, NarutoItems.rasengan);
            Engine.Run(4.1f);
            Host.Hold(player, "secondary", 0.1f);
            Assert.True(player.HasBuff(RasenganItem.readyBuff));
            // Losing the item must take the ready charge away even though it was earned.
            player.master.inventory.RemoveItem(NarutoItems.rasengan);
            Engine.Step();
            Assert.False(player.HasBuff(RasenganItem.readyBuff));

            // Host.Ready resets the engine and starts a new run, so the single stack given earlier
            // does not carry over.
            player = Host.Ready();
            Give(player, NarutoItems.rasengan, 2);
            Engine.Run(4.1f);
            CharacterBody hit = Host.Monster(player, 15f, 5000f);
            CharacterBody near = Host.Monster(player, 24f, 5000f);
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(1f);
            Assert.Equal(24f * 12f, Host.Lost(hit));
            // The second monster stood 24 m ahead; a z below 24 means it was pulled back toward
            // the burst.
            Assert.True(near.corePosition.z < 24f);
        }

        // Health lost fills the fury (half his health fills it); full, the cloak gives +40 % attack
        // and move speed; kills fill it too.
        [Fact]
        public void RedCloakFillsFromHurtAndKills()
        {
            CharacterBody player = Host.Ready();
            Give(player, NarutoItems.redCloak);
            CharacterBody monster = Host.Monster(player, 3f);
            Strike(player, monster, 26f);
            // A 26 damage blow gives four fury stacks; the following 40 damage blow fills the
            // gauge and turns it into the cloak.
            Assert.Equal(4, player.GetBuffCount(RedCloakItem.furyBuff));
            Strike(player, monster, 40f);
            Engine.Step();
            Assert.True(player.HasBuff(RedCloakItem.cloakBuff));
            // 1.4 is the +40 % attack speed; 9.8 is 7 move speed times 1.4.
            Assert.Equal(1.4f, player.attackSpeed, 3);
            Assert.Equal(9.8f, player.moveSpeed, 3);
            // After 10.1 s the cloak has run out.
            Engine.Run(10.1f);
            Assert.False(player.HasBuff(RedCloakItem.cloakBuff));

            // Four 1 health monsters killed by the player leave two fury stacks.
            for (int i = 0; i < 4; i++)
                Host.Monster(player, 3f, 1f).healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 10f });
            Assert.Equal(2, player.GetBuffCount(RedCloakItem.furyBuff));
        }

        // At three stacks the cloak survives one lethal hit, not a second, and never one that ignites.
        [Fact]
        public void RedCloakSurvivesOneLethalHit()
        {
            CharacterBody player = Host.Ready();
            Give(player, NarutoItems.redCloak, 3);
            CharacterBody monster = Host.Monster(player, 3f);
            Strike(player, monster, 66f);
            Assert.True(player.HasBuff(RedCloakItem.cloakBuff));
            // IgniteOnHit makes this lethal blow one the cloak does not stop, even on its first
            // use.
            Strike(player, monster, 1000f, DamageType.IgniteOnHit);
            Assert.False(player.healthComponent.alive);

            player = Host.Ready();
            Give(player, NarutoItems.redCloak, 3);
            monster = Host.Monster(player, 3f);
            Strike(player, monster, 66f);
            Strike(player, monster, 1000f);
            Assert.True(player.healthComponent.alive);
            // 1.1 s pass, then a second lethal blow is not survived.
            Engine.Run(1.1f);
            Strike(player, monster, 1000f);
            Assert.False(player.healthComponent.alive);
        }

        // The utility cloaks him and allies within 25 m (+30 armor, +20 % move speed); not again
        // within 10 s; three stacks add +25 % damage.
        [Fact]
        public void SharedChakraCloaksAlliesNearby()
        {
            CharacterBody player = Host.Ready();
            Give(player, NarutoItems.sharedChakra);
            CharacterBody near = Game.SpawnAlly("EngiTurretBody", player.footPosition + Vector3.forward * 10f);
            CharacterBody far = Game.SpawnAlly("EngiTurretBody", player.footPosition + Vector3.forward * 40f);
            Host.Hold(player, "utility", 0.1f);
            Assert.Equal((true, true, false), (player.HasBuff(SharedChakraItem.cloakBuff), near.HasBuff(SharedChakraItem.cloakBuff), far.HasBuff(SharedChakraItem.cloakBuff)));
            Assert.Equal(45f, player.armor);
            // 8.4 is 7 move speed times 1.2; the 45 armor is his own plus the cloak's 30.
            Assert.Equal(8.4f, player.moveSpeed, 3);
            Engine.Run(7f);
            Assert.False(player.HasBuff(SharedChakraItem.cloakBuff));
            // About 7.2 s after the first use, still inside the 10 s lockout: the stock is spent
            // but no cloak is given.
            Host.Hold(player, "utility", 0.1f);
            Assert.Equal(0, player.skillLocator.utility.stock);
            Assert.False(player.HasBuff(SharedChakraItem.cloakBuff));

            player = Host.Ready();
            Give(player, NarutoItems.sharedChakra, 3);
            Host.Hold(player, "utility", 0.1f);
            // With three stacks the damage is 12 times 1.25, that is 15.
            Assert.Equal((65f, 15f), (player.armor, player.damage));
        }

        // The rival drops from the Four-Tails table (Rasengan or Red Cloak); the Kurama branch
        // swaps in the Shared Chakra table.
        [Fact]
        public void TheRivalDropsFromTheItemTables()
        {
            CharacterBody player = Host.Ready();
            // The kcm branch is chosen before the rival appears, so his second bar takes the
            // Kurama branch.
            Game.Command("nsboss_branch kcm");
            CharacterBody rival = KizunaRivals.Spawn("QuaneniaNarutoShippudenBossBody", player.footPosition + Vector3.forward * 20f);
            Engine.Run(3f);
            var table = Assert.IsType<ExplicitPickupDropTable>(rival.GetComponent<DeathRewards>().bossDropTable);
            Assert.Equal(new[] { NarutoItems.rasengan, NarutoItems.redCloak }, table.pickupEntries.Select(e => e.pickupDef));
            // Two full-bar blows carry him into the second phase, where the Shared Chakra table
            // replaces Red Cloak.
            Game.Command("nsboss_hurt 1");
            Game.Command("nsboss_hurt 1");
            table = Assert.IsType<ExplicitPickupDropTable>(rival.GetComponent<DeathRewards>().bossDropTable);
            Assert.Equal(new[] { NarutoItems.rasengan, NarutoItems.sharedChakra }, table.pickupEntries.Select(e => e.pickupDef));
            // The chosen branch is held in static state, so it is set back to random to keep later
            // tests unaffected.
            Game.Command("nsboss_branch random");
        }
    }
}
