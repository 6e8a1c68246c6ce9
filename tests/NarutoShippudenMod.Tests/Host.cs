using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using EntityStates;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

// The plug-in and the host stand-in keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NarutoShippudenMod.Tests
{
    /// <summary>
    /// Does the host's part as the example does: wakes the plug-in once as the mod loader would and lets the
    /// game take its content; then each test gets a fresh world, run and stage, and the survivor for the player.
    /// </summary>
    internal static class Host
    {
        public const string Naruto = "QuaneniaNarutoShippudenBody";
        private static bool loaded;

        public static CharacterBody Start(float difficulty = 1f)
        {
            if (!loaded)
            {
                Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "naruto-tests-" + System.Environment.ProcessId);
                Game.LoadPlugin(typeof(NarutoShippudenPlugin).Assembly);
                Game.LoadContent();
                loaded = true;
            }
            Engine.Reset();
            StandIn.Record.Clear();
            Random.InitState(7);
            Game.StartRun(difficulty);
            Game.StartStage();
            return Game.SpawnPlayer(Naruto, Vector3.zero);
        }

        /// <summary>The survivor, past his spawn intro and standing in his main state.</summary>
        public static CharacterBody Ready(float difficulty = 1f)
        {
            CharacterBody player = Start(difficulty);
            Engine.Run(4f);
            return player;
        }

        /// <summary>Holds a player's key for some seconds of game time, then lets it go.</summary>
        public static void Hold(CharacterBody player, string key, float seconds)
        {
            Game.Hold(player, key, true);
            Engine.Run(seconds);
            Game.Hold(player, key, false);
            Engine.Step();
        }

        /// <summary>A monster of the given health (and body name) this far in front of the player (who faces +z until aimed).</summary>
        public static CharacterBody Monster(CharacterBody player, float distance, float health = 1000f, string name = "MonsterBody")
        {
            return Game.SpawnMonster(health, player.footPosition + Vector3.forward * distance, name);
        }

        /// <summary>The survivor with his form row on Kurama Chakra Mode, unlocked for this run's player, past his intro.</summary>
        public static CharacterBody ReadyKurama()
        {
            Start();
            Game.Unlock("Skills.Quanenia.NarutoShippuden.KuramaMode");
            CharacterBody player = SpawnWith(4);
            Engine.Run(3f);
            return player;
        }

        /// <summary>
        /// A new survivor for the player with the second choice of a loadout row (2 utility, 3 special, 4 form), kept
        /// only when unlocked; later spawns get the row's first choice again.
        /// </summary>
        public static CharacterBody SpawnWith(int row)
        {
            Game.Choose(Naruto, row, 1);
            CharacterBody player = Game.SpawnPlayer(Naruto, Vector3.zero);
            Game.Choose(Naruto, row, 0);
            return player;
        }

        /// <summary>Steps until done, or until this much game time has passed.</summary>
        public static void RunUntil(System.Func<bool> done, float seconds)
        {
            for (float end = Time.time + seconds; !done() && Time.time < end;)
                Engine.Step();
        }

        /// <summary>Presses the form key (X, the config's default) for one frame.</summary>
        public static void PressForm()
        {
            Keyboard.Hold(KeyCode.X, true);
            Engine.Step();
            Keyboard.Hold(KeyCode.X, false);
            Engine.Step();
        }

        /// <summary>Charges the form gauge as play does: the player swings through weak monsters beside him, and kills them.</summary>
        public static void Charge(CharacterBody player, int kills = 9)
        {
            for (int i = 0; i < kills; i++)
                Monster(player, 2f, 10f);
            Hold(player, "primary", 0.3f);
            Engine.Run(1f);
        }

        public static float Lost(CharacterBody body) => body.healthComponent.fullHealth - body.healthComponent.health;

        /// <summary>The state one of the body's machines runs (its Body machine unless another is named).</summary>
        public static EntityState State(CharacterBody body, string machine = "Body") => EntityStateMachine.FindByCustomName(body.gameObject, machine).state;

        /// <summary>The name of the state the body's Body machine runs.</summary>
        public static string StateName(CharacterBody body) => State(body).GetType().Name;

        /// <summary>Every hit one body dealt another, as the damage numbers showed them (to a tenth).</summary>
        public static IEnumerable<float> Hits(CharacterBody from, CharacterBody to) => StandIn.Record.Of("damage")
            .Where(e => e.text.StartsWith(from.name + " -> " + to.name + ":"))
            .Select(e => float.Parse(e.text.Split(' ')[3], CultureInfo.InvariantCulture));

        /// <summary>What one body's own hits took from another, in all.</summary>
        public static float Dealt(CharacterBody from, CharacterBody to) => Hits(from, to).Sum();
    }
}
