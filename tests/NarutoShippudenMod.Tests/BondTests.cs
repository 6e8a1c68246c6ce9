using System.Linq;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using RoR2;
using RoR2.CharacterAI;
using StandIn;
using UnityEngine;
using Xunit;
using Record = StandIn.Record;

namespace NarutoShippudenMod.Tests
{
    // The bonds with other mods' characters (KizunaMod): the signals he listens for and raises, the
    // passive synergies, the eight bond parts, Naruto's Gift and the Valley actor.
    public class BondTests
    {
        /// <summary>A body of another mod beside the player, declared a bond character as its own mod would.</summary>
        private static CharacterBody Partner(CharacterBody player, string bodyName, float right = -3f)
        {
            Kizuna.RegisterCharacter(bodyName, null, null);
            return Game.SpawnAlly(bodyName, player.footPosition + new Vector3(right, 0f, 0f));
        }

        /// <summary>His combo's fourth swing leaves a clone (the newest of his own), in its main state once it has appeared.</summary>
        private static CharacterBody Clone(CharacterBody player)
        {
            Host.Hold(player, "primary", 2.2f);
            Engine.Run(0.5f);
            return ShadowClones.CloneBodiesOf(player).Last(clone => !ShadowClones.Escorting(clone.master));
        }

        private static string[] States(string body) =>
            Record.Of("state").Where(e => e.text.StartsWith(body)).Select(e => e.text.Substring(e.text.LastIndexOf(' ') + 1)).ToArray();

        private static Record.Entry Hit(float amount) => Record.Of("damage").FirstOrDefault(e => e.text.Contains($"-> MonsterBody(Clone): {amount:0.0} ("));

        private static bool Dealt(float amount) => Hit(amount) != null;

        [Theory]
        [InlineData("RasenganChidori", "SasukeShippudenBody")]
        [InlineData("RasenTarengan", "NarutoSageBody")]
        [InlineData("TeamSevenFuma", "SasukeShippudenBody")]
        [InlineData("DoubleRasengan", "MinatoBody")]
        [InlineData("NineBeasts", "NarutoSixPathsBody")]
        [InlineData("ShadowSwap", "SasukeRinneganBody")]
        [InlineData("ThousandReflections", "HakuBody")]
        [InlineData("WhirlpoolPrison", "ZabuzaBody")]
        public void EachBondPartPlaysAndEndsInABlastOnTheTarget(string move, string partnerName)
        {
            CharacterBody player = Host.Ready();
            Host.Monster(player, 8f, 5000f);
            Assert.True(Kizuna.StartBond(player, Partner(player, partnerName), move));
            Engine.Run(KizunaCombo.Of(move).duration + 0.5f);
            Assert.Equal(new[] { move + "Naruto", "ShippudenMain" }, States("QuaneniaNarutoShippudenBody(Clone)/Body").TakeLast(2));
            Assert.True(Dealt(player.damage * KizunaCombo.Of(move)["damage"]));
        }

        // The gate: while his form shows he takes part in no bond.
        [Fact]
        public void NoBondWhileHisFormShows()
        {
            CharacterBody player = Host.Ready();
            Host.Monster(player, 8f, 5000f);
            CharacterBody sasuke = Partner(player, "SasukeShippudenBody");
            Forms.FormController.ShowNow(player.gameObject, true);
            Assert.False(Kizuna.StartBond(player, sasuke, "RasenganChidori"));
        }

        // Zabuza's water-clone burst: two clones beside the burst point, for a Naruto within 30 m of it.
        [Fact]
        public void ZabuzasBurstAddsTwoClonesNearHim()
        {
            CharacterBody player = Host.Ready();
            CharacterBody zabuza = Partner(player, "ZabuzaBody", 50f);
            Kizuna.Raise("Zabuza.WaterCloneBurst", zabuza, player.corePosition + new Vector3(0f, 0f, 31f));
            Assert.Empty(ShadowClones.CloneBodiesOf(player));
            Kizuna.Raise("Zabuza.WaterCloneBurst", zabuza, player.corePosition + new Vector3(0f, 0f, 20f));
            Assert.Equal(2, ShadowClones.CloneBodiesOf(player).Count);
            Assert.All(ShadowClones.CloneBodiesOf(player), clone => Assert.Equal(1.5f, Mathf.Abs(clone.footPosition.x), 2));
        }

        // Sasuke's finisher: the clones near him lunge at the enemy beside them.
        [Fact]
        public void SasukesFinisherSendsTheClonesLunging()
        {
            CharacterBody player = Host.Ready();
            Host.Monster(player, 3f, 5000f);
            CharacterBody clone = Clone(player);
            Record.Clear();
            Kizuna.Raise("SasukeShippuden.Finisher", Partner(player, "SasukeShippudenBody"), Vector3.zero);
            Engine.Run(1f);
            Assert.Contains("CloneFinisher", States("QuaneniaNarutoShippudenCloneBody(Clone)/Body"));
            Assert.True(Dealt(clone.damage * 3f));
        }

        // Sasuke's perfect dodge: the clones near him strike his attacker with a Rasengan.
        [Fact]
        public void APerfectDodgeTurnsTheClonesOnTheAttacker()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 3f, 5000f);
            CharacterBody clone = Clone(player);
            Record.Clear();
            Kizuna.Raise("SasukeMangekyou.PerfectDodge", new Kizuna.Signal { source = Partner(player, "SasukeMangekyouBody"), other = monster });
            Engine.Run(1f);
            Assert.Contains("CloneRasengan", States("QuaneniaNarutoShippudenCloneBody(Clone)/Body"));
            Assert.True(Dealt(clone.damage * 2.5f));
        }

        // Minato at a clone: the clone strikes the enemy near it with a vanishing Rasengan, and its owner tells the
        // others it is gone; with no enemy near it, it just goes.
        [Fact]
        public void MinatoAtACloneMakesItStrikeAndVanish()
        {
            CharacterBody player = Host.Ready();
            CharacterBody clone = Clone(player);
            CharacterBody minato = Partner(player, "MinatoBody");
            Kizuna.Raise("Minato.AtClone", new Kizuna.Signal { source = minato, other = clone });
            Engine.Run(0.5f);
            Assert.False(clone);
            Assert.DoesNotContain("CloneRasengan", States("QuaneniaNarutoShippudenCloneBody(Clone)/Body"));

            Host.Monster(player, 3f, 5000f);
            Engine.Run(8f);
            clone = Clone(player);
            float strike = clone.damage * 2.5f;
            Record.Clear();
            Kizuna.Raise("Minato.AtClone", new Kizuna.Signal { source = minato, other = clone });
            Engine.Run(1.5f);
            Assert.True(Dealt(strike));
            Assert.False(clone);
            Assert.Contains(Record.Of("signal"), e => e.text == "NarutoShippuden.CloneGone from QuaneniaNarutoShippudenBody(Clone)");
        }

        // Sasuke's Chibaku Tensei: 0.45 s later the clones near the core strike it.
        [Fact]
        public void ChibakuTenseiCallsTheClonesToTheCoreLater()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 3f, 5000f);
            Clone(player);
            Record.Clear();
            Kizuna.Raise("SasukeRinnegan.Chibaku", Partner(player, "SasukeRinneganBody"), monster.corePosition);
            Engine.Run(0.4f);
            Assert.DoesNotContain("CloneRasengan", States("QuaneniaNarutoShippudenCloneBody(Clone)/Body"));
            Engine.Run(0.1f);
            Assert.Contains("CloneRasengan", States("QuaneniaNarutoShippudenCloneBody(Clone)/Body"));
        }

        // His Rasengan hits are told to the others, at most once in 0.5 s whoever of his lands them.
        [Fact]
        public void HisRasenganHitsAreTold()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 4f, 5000f);
            Host.Hold(player, "secondary", 1f);
            Assert.Single(Record.Of("signal"), e => e.text == "NarutoShippuden.Rasengan from QuaneniaNarutoShippudenBody(Clone) at MonsterBody(Clone)");

            Kizuna.Raise("Zabuza.WaterCloneBurst", Partner(player, "ZabuzaBody", 50f), monster.corePosition);
            Engine.Run(0.5f);
            Record.Clear();
            Kizuna.Raise("SasukeMangekyou.PerfectDodge", new Kizuna.Signal { source = Partner(player, "SasukeMangekyouBody"), other = monster });
            Engine.Run(1f);
            Assert.Equal(2, States("QuaneniaNarutoShippudenCloneBody(Clone)/Body").Count(state => state == "CloneRasengan"));
            Assert.Single(Record.Of("signal"), e => e.text.StartsWith("NarutoShippuden.Rasengan"));
        }

        // A Rasengan on an electrified target beside a Sasuke bursts for 2.5 more around it; on a target Minato
        // marked, beside a Minato, a golden burst of 3.375 follows 0.25 s later. Neither without the partner.
        [Fact]
        public void ARasenganOnAPartnersMarkBurstsAgain()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 4f, 5000f);
            Kizuna.RegisterCheck("SasukeShippuden.Electrified", body => body == monster);
            Kizuna.RegisterCheck("Minato.Marked", body => body == monster);
            Host.Hold(player, "secondary", 1.5f);
            Assert.False(Dealt(player.damage * 2.5f) || Dealt(player.damage * 3.375f));

            Partner(player, "SasukeShippudenBody");
            Partner(player, "MinatoBody", 3f);
            Engine.Run(5f);
            Record.Clear();
            Host.Hold(player, "secondary", 1.5f);
            Assert.Equal(0.25f, Hit(player.damage * 3.375f).time - Hit(player.damage * 2.5f).time, 2);
        }

        // A Six Paths partner within 40 m of a clone's summoning cloaks it: twice the health, 1.5 times the damage.
        [Fact]
        public void ASixPathsPartnerCloaksTheClones()
        {
            CharacterBody player = Host.Ready();
            CharacterBody sixPaths = Partner(player, "NarutoSixPathsBody", 50f);
            CharacterBody clone = Clone(player);
            Assert.Equal((player.maxHealth * 0.4f, player.damage * 0.35f), (clone.maxHealth, clone.damage));
            Assert.False(clone.HasBuff(NarutoKizuna.cloakBuff));

            TeleportHelper.TeleportBody(sixPaths, player.footPosition + new Vector3(-3f, 0f, 0f));
            Engine.Run(8f);
            clone = Clone(player);
            Assert.Equal((player.maxHealth * 0.8f, player.damage * 0.525f), (clone.maxHealth, clone.damage));
            Assert.Same(Kizuna.KuramaCloak, Kizuna.LookOf(clone));
        }

        // Beside a Mangekyou Sasuke his clones always crit what Sasuke marked; beside Sage Naruto within 30 m their
        // combo sends the frog kumite's wave.
        [Fact]
        public void TheClonesFightBetterBesideTheirPartners()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 3f, 5000f);
            Kizuna.RegisterCheck("SasukeMangekyou.Marked", body => body == monster);
            Kizuna.Share("NarutoSage.KumiteWave", new GameObject("KumiteWave"));
            CharacterBody clone = Clone(player);
            Record.Clear();
            Engine.Run(1f);
            Assert.True(Dealt(clone.damage * 1.2f));
            Assert.DoesNotContain(Record.Of("effect"), e => e.text == "KumiteWave");

            Partner(player, "SasukeMangekyouBody");
            Partner(player, "NarutoSageBody", 3f);
            Record.Clear();
            Engine.Run(1f);
            Assert.True(Dealt(clone.damage * 1.2f * 2f));
            Assert.False(Dealt(clone.damage * 1.2f));
            Assert.Contains(Record.Of("effect"), e => e.text == "KumiteWave");
        }

        // Naruto's Gift: a survivor beside him gets an escort clone that follows it, takes no clone slot, and goes
        // for whatever that survivor hits.
        [Fact]
        public void HisGiftSendsAnEscortWithTheAlly()
        {
            CharacterBody player = Host.Ready();
            CharacterBody monster = Host.Monster(player, 20f, 5000f);
            CharacterBody zabuza = Partner(player, "ZabuzaBody");
            Clone(player);
            CharacterBody escort = Assert.Single(ShadowClones.CloneBodiesOf(player), clone => ShadowClones.Escorting(clone.master));
            BaseAI ai = escort.master.GetComponent<BaseAI>();
            Assert.Same(zabuza.gameObject, ai.leader.gameObject);
            Assert.Equal(1, player.GetBuffCount(ShippudenBuffs.cloneCountBuff));

            monster.healthComponent.TakeDamage(new DamageInfo { attacker = zabuza.gameObject, damage = 1f, position = monster.corePosition, procCoefficient = 1f });
            Assert.Same(monster.gameObject, ai.currentEnemy.gameObject);
        }

        // The Valley of the End: his actor is registered under the pair's key and plays its part of the scene.
        [Fact]
        public void TheValleyPlaysHisSide()
        {
            Host.Ready();
            Record.Clear();
            Assert.True(KizunaValley.Play("Shippuden", new Vector3(0f, 5f, 20f)));
            Engine.Run(4f);
            // The jutsu forms, the two meet, the burst (between the puffs as he comes and goes).
            Assert.Equal(new[] { "Play_mage_m2_charge", "Play_loader_m2_impact", "Play_item_proc_vagrantNova_explode" },
                Record.Of("sound").Select(e => e.text).Where(sound => sound != "Play_bandit2_shift_exit"));
            Assert.Contains(Record.Of("effect"), e => e.text == "ShippudenRasenganBlast");
        }
    }
}
