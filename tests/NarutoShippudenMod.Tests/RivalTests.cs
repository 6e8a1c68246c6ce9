using System.Linq;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Boss;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Language = RoR2.Language;
using Object = UnityEngine.Object;
using Record = StandIn.Record;

namespace NarutoShippudenMod.Tests
{
    // The rival boss, spawned by KizunaMod's encounter: entrance, brain, phase one with his army,
    // the change into the Four-Tails or the Kurama branch, his death and rewards, and the dev commands.
    public class RivalTests
    {
        // The survivor, sturdy enough to stand in front of the rival for as long as a test needs.
        private static CharacterBody Sturdy(float difficulty = 1f) => Sturdy(Host.Ready(difficulty));

        private static CharacterBody Sturdy(CharacterBody body)
        {
            body.baseMaxHealth = 1000000f;
            body.RecalculateStats();
            return body;
        }

        // The rival as KizunaMod's encounter brings him, this far in front of the player.
        private static CharacterBody Rival(CharacterBody player, float distance = 20f)
        {
            return KizunaRivals.Spawn("Shippuden", player.footPosition + Vector3.forward * distance);
        }

        // Lets time pass until the rival stands in that state (a forced pattern waits for his move to end).
        private static void RunUntil(CharacterBody boss, string state, float most = 10f)
        {
            Host.RunUntil(() => Host.StateName(boss) == state, most);
            Assert.Equal(state, Host.StateName(boss));
        }

        private static bool Logged(string text) => Record.Of("log").Any(entry => entry.text.Contains(text));

        // Empties his bar through the console, the army first (it takes half of each blow while it stands).
        private static void EmptyBar()
        {
            for (int i = 0; i < 3; i++)
                Game.Command("nsboss_hurt 1");
        }

        // The rival past the change into his second bar, on that branch.
        private static CharacterBody InSecondPhase(string branch, float difficulty = 1f)
        {
            CharacterBody player = Sturdy(difficulty);
            CharacterBody boss = Rival(player);
            Engine.Run(3f);
            Game.Command("nsboss_branch " + branch);
            EmptyBar();
            Engine.Run(9f);
            return boss;
        }

        [Fact]
        public void TheRivalDropsInInvincibleLandsOnThePlayerAndRaisesHisArmy()
        {
            CharacterBody player = Host.Ready();
            CharacterBody boss = Rival(player, 5f);
            Engine.Run(0.5f);
            Assert.Equal("BossEntrance", Host.StateName(boss));
            Game.Command("nsboss_hurt");
            Assert.Equal(boss.healthComponent.fullHealth, boss.healthComponent.health);

            Engine.Run(2.5f);
            Assert.Equal("BossMain", Host.StateName(boss));
            Assert.False(boss.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.True(Host.Dealt(boss, player) > 0f);
            Assert.Equal(4, NarutoBossClones.Of(boss, BossCloneRole.Role.Army).Count);
            Assert.Equal((2800f, true), (boss.maxHealth, boss.isChampion));
        }

        // The brain: the nearest player first; whoever dealt the most in the last ten seconds once the
        // four-second hold is over; the first elite pattern no sooner than 11.4 s after he came.
        [Fact]
        public void TheBrainGoesForTheTopDamageDealerAndPacesItsPatterns()
        {
            CharacterBody player = Sturdy();
            CharacterBody boss = Rival(player);
            // Sturdy too: his clones fight whoever they see.
            CharacterBody ally = Sturdy(Game.SpawnAlly("AllyBody", player.footPosition + Vector3.back * 10f));
            NarutoBossBrain brain = boss.GetComponent<NarutoBossBrain>();
            Engine.Run(4f);
            Assert.Equal(player, brain.Target);

            boss.healthComponent.TakeDamage(new DamageInfo { attacker = ally.gameObject, damage = 300f, position = boss.corePosition });
            Engine.Run(6f);
            RunUntil(boss, "BossMain", 1f); // he turns between moves
            Assert.Equal(ally, brain.Target);
            Engine.Run(1.4f);
            Assert.DoesNotContain(Record.Of("log"), entry => entry.text.Contains("the rival: "));
            Engine.Run(8f);
            Assert.Contains(Record.Of("log"), entry => entry.text.Contains("the rival: "));
        }

        // Within 9 m he closes in with his basic combo, and it lands through BossStrike.
        [Fact]
        public void CloseByHeStrikesWithHisCombo()
        {
            CharacterBody player = Sturdy();
            CharacterBody boss = Rival(player, 12f);
            Engine.Run(3f);
            Assert.Equal(0f, Host.Dealt(boss, player));
            RunUntil(boss, "BossCombo", 3f);
            Engine.Run(2f);
            Assert.True(Host.Dealt(boss, player) > 0f);
        }

        // nsboss_pattern forces the next pattern, whatever its rules say; a name it doesn't know lists the names.
        [Fact]
        public void APatternForcedFromTheConsoleRunsAndHits()
        {
            CharacterBody player = Sturdy();
            CharacterBody boss = Rival(player);
            Engine.Run(3f);
            Game.Command("nsboss_pattern Rasengan");
            Engine.Run(0.1f);
            Assert.True(Logged("nsboss_pattern <None|Army|Squads|Big|"));
            Assert.Equal("BossMain", Host.StateName(boss));

            Game.Command("nsboss_pattern big");
            RunUntil(boss, "BossBigRasengan");
            float before = player.healthComponent.health;
            Engine.Run(4f);
            Assert.True(player.healthComponent.health < before);
        }

        // Phase one: half of each blow lands on the nearest army clone; once the army is gone he is spent,
        // down for 4 s and taking half again as much.
        [Fact]
        public void HisArmyTakesHalfHisBlowsAndItsFallLeavesHimSpent()
        {
            CharacterBody player = Sturdy();
            CharacterBody boss = Rival(player);
            Engine.Run(3f);
            Game.Command("nsboss_hurt");
            Assert.Equal(140f, Host.Lost(boss), 1);
            Assert.Equal(3, NarutoBossClones.Of(boss, BossCloneRole.Role.Army).Count);

            for (int i = 0; i < 3; i++)
                Game.Command("nsboss_hurt");
            Engine.Run(0.1f);
            Assert.Equal("BossExhausted", Host.StateName(boss));
            float before = boss.healthComponent.health;
            Game.Command("nsboss_hurt");
            Assert.Equal(420f, before - boss.healthComponent.health, 1);
            Engine.Run(4.1f);
            Assert.Equal("BossMain", Host.StateName(boss));
        }

        // His first bar can't kill him: it empties into the Four-Tails, a full bar with its title and stats.
        [Fact]
        public void HisFirstBarEmptiesIntoTheFourTails()
        {
            CharacterBody player = Sturdy();
            CharacterBody boss = Rival(player);
            KizunaRivalBoss rival = boss.GetComponent<KizunaRivalBoss>();
            Engine.Run(3f);
            Game.Command("nsboss_branch four");
            EmptyBar();
            Engine.Run(0.1f);
            Assert.True(boss.healthComponent.alive);
            Assert.Equal("BossAwaken", Host.StateName(boss));

            Engine.Run(9f);
            Assert.Equal(2, rival.phase);
            Assert.True(NarutoBoss.IsFourTails(boss));
            Assert.Equal(boss.healthComponent.fullHealth, boss.healthComponent.health);
            Assert.Equal("Four-Tails Cloak", Language.GetString(boss.subtitleNameToken));
            Assert.Equal(30f, boss.armor);
        }

        // The Four-Tails' seal: bared only while he rears, struck until 6 % of his bar, then he is held down.
        [Fact]
        public void StrikingTheBaredSealHoldsTheFourTailsDown()
        {
            CharacterBody boss = InSecondPhase("four");
            Game.Command("nsboss_seal 0");
            Assert.True(Logged("bared False"));

            Game.Command("nsboss_pattern Roar");
            RunUntil(boss, "BossRoar");
            Engine.Run(0.2f);
            Game.Command("nsboss_seal 0");
            Assert.True(Logged("bared True"));
            Game.Command("nsboss_seal");
            Assert.True(Logged("the seal: 0.50 full"));
            Engine.Run(0.1f);
            Assert.Equal("BossRoar", Host.StateName(boss));
            Game.Command("nsboss_seal");
            Engine.Run(0.1f);
            Assert.Equal("BossSealed", Host.StateName(boss));
            Assert.True(boss.HasBuff(NarutoBossMechanics.downBuff));
        }

        // The Kurama branch: the Chakra Mode with its golden cloak that takes the blows until it breaks, then
        // the Link Mode over a third bar, each with its title and health.
        [Fact]
        public void TheKuramaBranchCloaksHimThenLinksHim()
        {
            CharacterBody boss = InSecondPhase("kcm");
            KizunaRivalBoss rival = boss.GetComponent<KizunaRivalBoss>();
            Assert.Equal((2, 1), (rival.phase, NarutoBossKcm.Stage(boss)));
            Assert.Equal("Kurama Chakra Mode", Language.GetString(boss.subtitleNameToken));
            Assert.Equal(1680f, boss.healthComponent.health, 1);

            Game.Command("nsboss_hurt");
            Assert.Equal(1680f, boss.healthComponent.health, 1);
            Game.Command("nsboss_hurt 1");
            Engine.Run(0.1f);
            Assert.Equal("BossKcmWithdrawn", Host.StateName(boss));
            Game.Command("nsboss_hurt");
            Assert.Equal(168f * 1.5f, Host.Lost(boss), 1);

            Game.Command("nsboss_hurt 1");
            Engine.Run(5f);
            Assert.Equal((3, 2), (rival.phase, NarutoBossKcm.Stage(boss)));
            Assert.Equal("Kurama Link Mode", Language.GetString(boss.subtitleNameToken));
            Assert.Equal(2240f, boss.healthComponent.health, 1);
        }

        // The Link Mode's clashing Tailed Beast Ball: struck back all the way, it bursts on him and knocks him down.
        [Fact]
        public void StrikingTheClashBallBackKnocksHimDown()
        {
            CharacterBody boss = InSecondPhase("kcm");
            Game.Command("nsboss_hurt 1");
            Game.Command("nsboss_hurt 1");
            Engine.Run(5f);
            Game.Command("nsboss_pattern LinkBijuu");
            RunUntil(boss, "BossLinkBijuu");
            Game.Command("nsboss_ballhit");
            Assert.True(Logged("balls struck: 0"));

            Engine.Run(3.2f);
            Assert.Single(Object.FindObjectsOfType<BossClashBall>());
            float before = boss.healthComponent.health;
            Game.Command("nsboss_ballhit");
            Assert.True(Logged("balls struck: 1"));
            Engine.Run(0.1f);
            Assert.Equal("BossLinkKnocked", Host.StateName(boss));
            Assert.Equal(2240f * 0.06f, before - boss.healthComponent.health, 1);
            Assert.Empty(Object.FindObjectsOfType<BossClashBall>());
        }

        // Killed on his last bar: he kneels, says "Believe it", leaves in smoke, and rewards the run with 120
        // gold and experience a difficulty level and a drop from the Four-Tails branch's table.
        [Fact]
        public void KilledHeLeavesAndRewardsTheRun()
        {
            CharacterBody boss = InSecondPhase("four", 2f);
            Game.Command("nsboss_hurt 1");
            Assert.False(boss.healthComponent.alive);
            string reward = Assert.Single(Record.Of("reward")).text;
            Assert.Matches(@": 240 gold and 240 experience, drops (Rasengan|Red Cloak's Fury)$", reward);
            Engine.Run(0.1f);
            Assert.Equal("BossDeath", Host.StateName(boss));

            Engine.Run(5f);
            Assert.Contains(Record.Of("sound"), entry => entry.text.Contains("BelieveIt"));
            Assert.False(boss);
        }

        // The commands' bad arguments: a share that is no number is turned away; a branch that is neither
        // four nor kcm leaves the draw to the coin; the seal answers that there is no Four-Tails in phase one.
        [Fact]
        public void TheDevCommandsTurnAwayWhatTheyCannotUse()
        {
            CharacterBody player = Sturdy();
            CharacterBody boss = Rival(player);
            Engine.Run(3f);
            Game.Command("nsboss_hurt half");
            Game.Command("nsboss_ballhit half");
            Assert.Equal(boss.healthComponent.fullHealth, boss.healthComponent.health);
            Assert.False(Logged("the rival: ") || Logged("balls struck"));

            Game.Command("nsboss_branch kcm");
            Game.Command("nsboss_branch tails");
            Assert.True(Logged("the rival's next branch: random"));
            Game.Command("nsboss_seal");
            Assert.True(Logged("nsboss_seal: no Four-Tails now"));
        }
    }
}
