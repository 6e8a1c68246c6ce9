using System.Collections.Generic;
using System.Linq;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using StandIn;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Record = StandIn.Record;

namespace NarutoShippudenMod.Tests
{
    // The network messages, the voice and the sound cues.
    public class NetVoiceTests
    {
        private static List<string> Net() => Record.Of("net").Select(entry => entry.text).ToList();

        private static List<string> Voice() => Record.Of("sound").Select(entry => entry.text).Where(text => text.StartsWith("Play_NarutoShippuden_")).ToList();

        private static void Hit(CharacterBody body, float share)
        {
            body.healthComponent.TakeDamage(new DamageInfo { damage = share * body.healthComponent.fullCombinedHealth, damageType = DamageType.BypassArmor, position = body.corePosition });
            Engine.Step();
        }

        // A remote client only asks; the server, a frame later, spends the points or takes the backlash, and only
        // for Naruto's body. The server tells the clients how many clones the rival's ball has swallowed.
        [Fact]
        public void MessagesCrossTheNetworkAndTheServerActsOnlyForNaruto()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 40f);
            Learned.Add(player, 3f);
            Learned.Add(monster, 3f);
            Game.AsClient(() =>
            {
                Learned.SpendFromAuthority(player);
                Learned.SpendFromAuthority(monster);
            });
            Assert.Equal(3, player.GetBuffCount(ShippudenBuffs.learnedBuff));
            Engine.Step();
            Assert.Equal((0, 3), (player.GetBuffCount(ShippudenBuffs.learnedBuff), monster.GetBuffCount(ShippudenBuffs.learnedBuff)));
            Assert.Contains("SpendMessage -> Server: bodyId=" + player.GetComponent<NetworkIdentity>().netId, Net());

            Game.AsClient(() =>
            {
                RasenShurikenBacklash.FromAuthority(player);
                RasenShurikenBacklash.FromAuthority(monster);
            });
            Assert.Equal(0f, Host.Lost(player));
            Engine.Step();
            Assert.Equal(0.1f * player.healthComponent.fullCombinedHealth, Host.Lost(player), 1);
            Assert.Equal(0f, Host.Lost(monster));
            Assert.Equal(2, Net().Count(text => text.StartsWith("BacklashMessage -> Server")));

            KizunaMod.KizunaRivals.Spawn("QuaneniaNarutoShippudenBossBody", player.footPosition + Vector3.forward * 25f);
            Engine.Run(3f);
            foreach (string line in new[] { "nsboss_branch kcm", "nsboss_hurt 1", "nsboss_hurt 1", "nsboss_pattern KcmClones" })
                Game.Command(line);
            Host.RunUntil(() => Record.Of("state").Any(entry => entry.text.EndsWith("BossKcmClones")), 10f);
            Game.Command("nsboss_pattern KcmBall");
            Host.RunUntil(() => Net().Any(text => text.StartsWith("SwallowMessage")), 6f);
            Assert.Equal("SwallowMessage -> Clients: boss=QuaneniaNarutoShippudenBossBody(Clone), count=1", Net().Last());
        }

        // A hit taking 15 % of his health at once draws a hurt line (a lighter one doesn't), at most one every 4 s;
        // death has its line.
        // His shadow clones never speak, not even as they arrive and fight.
        [Fact]
        public void HeavyHitsAreVoicedFourSecondsApartAndClonesStaySilent()
        {
            CharacterBody player = Host.Ready();
            // His intro line has ended: a line still being said isn't cut by a hurt line.
            Engine.Run(1.5f);
            int Hurts() => Voice().Count(line => line.Contains("_Hurt_"));
            var hurts = new List<int>();
            foreach ((float wait, float share) in new[] { (0f, 0.1f), (0f, 0.2f), (3f, 0.2f), (1.2f, 0.2f) })
            {
                Engine.Run(wait);
                Hit(player, share);
                hurts.Add(Hurts());
            }
            Assert.Equal(new[] { 0, 1, 1, 2 }, hurts);
            Hit(player, 2f);
            Assert.Equal("Play_NarutoShippuden_Death_0", Voice().Last());

            player = Host.Ready();
            Host.Monster(player, 8f, 100000f);
            Host.Hold(player, "special", 2f);
            Engine.Run(5f);
            Assert.Contains(Record.Of("state"), entry => entry.text.StartsWith("QuaneniaNarutoShippudenCloneBody") && entry.text.EndsWith("UzumakiCombo"));
            Assert.Equal(new[] { "Play_NarutoShippuden_MultiClone_0", "Play_NarutoShippuden_Intro_0", "Play_NarutoShippuden_RasenShuriken_0" }, Voice());
        }
    }
}
