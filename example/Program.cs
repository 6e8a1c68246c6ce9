// The start: plays the mod loader and the game around the plug-in. It wakes the plug-in from its built dll as
// the loader does, lets the game take the content, starts a run and a stage, spawns the survivor for the local
// player, then runs typed lines (from the arguments, split at ';', or else from stdin) and prints what the game
// was asked to show: states, damage, buffs, effects, sounds, chat, unlocks, console and log lines.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using StandIn;
using UnityEngine;

namespace Example
{
    internal static class Program
    {
        private const string BodyName = "QuaneniaNarutoShippudenBody";
        private static Assembly plugin;
        private static CharacterBody player;
        private static float yaw;

        private static int Main(string[] args)
        {
            Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "config");
            Record.added += entry => Console.WriteLine($"{entry.time,7:0.00}s  {entry.kind,-7} {entry.text}");

            plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "NarutoShippudenMod.dll"));
            Game.LoadPlugin(plugin);
            Game.LoadContent();
            Game.StartRun();
            Game.StartStage();
            Spawn();

            var lines = args.Length > 0 ? string.Join(" ", args).Split(';') : ReadAll(Console.In);
            foreach (string line in lines)
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + text);
                try
                {
                    Run(text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine("  cannot do that: " + e.Message);
                }
            }
            return 0;
        }

        private static string[] ReadAll(TextReader reader) => reader.ReadToEnd().Split('\n');

        private static void Run(string[] words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "survivor": Describe(); break;
                case "hold": Hold(words[1], Number(words, 2, 0.1f)); break;
                case "aim":
                    yaw = Number(words, 1, 0f);
                    Game.Aim(player, yaw, Number(words, 2, 0f));
                    break;
                case "wait": Engine.Run(Number(words, 1, 1f)); break;
                case "monster": Game.SpawnMonster(Number(words, 2, 1000f), Ahead(Number(words, 1, 5f)), words.Length > 3 ? words[3] : "MonsterBody"); break;
                case "wall": Game.PlaceWall(Ahead(Number(words, 1, 3f)), Quaternion.Euler(0f, yaw, 0f), Number(words, 2, 6f)); break;
                case "ally":
                    // An ally of another mod is one of its bond characters (see "bond").
                    KizunaMod.Kizuna.RegisterCharacter(words[1], null, null);
                    Game.SpawnAlly(words[1], Ahead(Number(words, 2, 3f)));
                    break;
                case "give": Give(words[1], (int)Number(words, 2, 1f)); break;
                case "console": Game.Command(string.Join(" ", words.Skip(1))); break;
                case "choose": Game.Choose(BodyName, (int)Number(words, 1, 0f), (int)Number(words, 2, 0f)); break;
                case "skin": Game.ChooseSkin(BodyName, (int)Number(words, 1, 0f)); break;
                case "respawn": Spawn(); break;
                case "teleporter": Game.StartTeleporter(Ahead(10f), Game.SpawnMonster(Number(words, 1, 1000f), Ahead(8f), "TeleporterBossBody")); break;
                case "charge": Game.ChargeTeleporter(); break;
                case "falseson": Game.DefeatFalseSon(); break;
                case "endrun":
                    Game.StartRun(Number(words, 2, 3f));
                    Game.StartStage();
                    Spawn();
                    Game.EndRun(words.Length < 2 || words[1] != "lost");
                    // Back from the game-over screen, the player starts the next run (what the profile unlocked stays).
                    Game.StartRun();
                    Game.StartStage();
                    Spawn();
                    break;
                case "bond":
                    // The partner's own mod would declare it a bond character; the host plays that mod here.
                    KizunaMod.Kizuna.RegisterCharacter(words[2], null, null);
                    if (!KizunaMod.Kizuna.StartBond(player, Partner(words[2]), words[1]))
                        Console.WriteLine("  no bond: the two must be partners standing together, with an enemy near");
                    break;
                case "signal": Signal(words[1], words[2], words.Length > 3 && words[3] == "clone"); break;
                case "mark":
                    // The partner's mod marks the enemies: its check holds for every monster.
                    KizunaMod.Kizuna.RegisterCheck(words[1], body => body.teamComponent && body.teamComponent.teamIndex == TeamIndex.Monster);
                    break;
                case "valley":
                    if (!KizunaMod.KizunaValley.Play(words.Length > 1 ? words[1] : "Shippuden", Ahead(10f) + Vector3.up))
                        Console.WriteLine("  no valley actor registered for that key");
                    break;
                case "rival":
                    string rival = words.Length > 1 ? words[1] : "QuaneniaNarutoShippudenBossBody";
                    if (!KizunaMod.KizunaRivals.Spawn(rival, Ahead(Number(words, 2, 20f))))
                        Console.WriteLine("  no rival registered under " + rival);
                    break;
                case "strike": Strike(words[1]); break;
                case "client":
                    // A remote client's machine does his skill's step there (it sends its message); the server receives it a frame later.
                    string[] step = words[1] == "spend" ? new[] { "Learned", "SpendFromAuthority" } : new[] { "RasenShurikenBacklash", "FromAuthority" };
                    Game.AsClient(() => plugin.GetTypes().First(t => t.Name == step[0]).GetMethod(step[1]).Invoke(null, new object[] { player }));
                    Engine.Step();
                    break;
                case "language": Language.currentLanguageName = words.Length > 1 ? words[1] : Language.english; break;
                case "hud": Hud(); break;
                case "display": Game.ShowDisplay(BodyName); break;
                case "stats": Stats(); break;
                default: Console.WriteLine("  unknown: " + words[0]); break;
            }
        }

        private static void Spawn()
        {
            player = Game.SpawnPlayer(BodyName, Vector3.zero);
            yaw = 0f;
            Game.Aim(player, 0f, 0f);
            // One frame, and he stands on the floor: what is placed ahead of him stands on it too.
            Engine.Step();
        }

        // Holds a key for some seconds, letting time pass, then lets it go; "form" is the form key of the config.
        // Keys joined by '+' are held together (e.g. "forward+jump").
        private static void Hold(string key, float seconds)
        {
            if (key == "form")
            {
                KeyCode code = FormKey();
                Keyboard.Hold(code, true);
                Engine.Run(seconds);
                Keyboard.Hold(code, false);
            }
            else
            {
                string[] keys = key.Split('+');
                foreach (string one in keys)
                    Game.Hold(player, one, true);
                Engine.Run(seconds);
                foreach (string one in keys)
                    Game.Hold(player, one, false);
            }
            Engine.Step();
        }

        private static KeyCode FormKey()
        {
            var field = plugin.GetTypes().First(t => t.Name == "FourTailsContent").GetField("key");
            return field.GetValue(null) is ConfigEntry<KeyboardShortcut> entry ? entry.Value.MainKey : KeyCode.X;
        }

        private static Vector3 Ahead(float distance)
        {
            Vector3 from = player ? player.footPosition : Vector3.zero;
            return from + Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * distance;
        }

        private static CharacterBody Partner(string bodyName)
        {
            return CharacterBody.readOnlyInstancesList.FirstOrDefault(body => body.name.StartsWith(bodyName)) ?? Game.SpawnAlly(bodyName, Ahead(3f));
        }

        // The partner's mod raises a signal from its body, about one of the player's clones or the enemy nearest it.
        private static void Signal(string name, string partnerName, bool atClone)
        {
            KizunaMod.Kizuna.RegisterCharacter(partnerName, null, null);
            CharacterBody partner = Partner(partnerName);
            CharacterBody other = atClone
                ? CharacterBody.readOnlyInstancesList.FirstOrDefault(body => body.name.StartsWith(BodyName.Replace("Body", "CloneBody")))
                : NearestMonster(partner);
            KizunaMod.Kizuna.Raise(name, new KizunaMod.Kizuna.Signal { source = partner, other = other, point = other ? other.corePosition : partner.corePosition });
        }

        private static CharacterBody NearestMonster(CharacterBody to)
        {
            return CharacterBody.readOnlyInstancesList.Where(body => body.teamComponent && body.teamComponent.teamIndex == TeamIndex.Monster)
                .OrderBy(body => (body.corePosition - to.corePosition).sqrMagnitude).FirstOrDefault();
        }

        // An ally of another mod strikes the monster nearest it with its own mod's attack: a hit of its damage.
        private static void Strike(string allyName)
        {
            CharacterBody ally = Partner(allyName);
            CharacterBody monster = NearestMonster(ally);
            if (!monster)
                throw new ArgumentException("no monster to strike");
            monster.healthComponent.TakeDamage(new DamageInfo { attacker = ally.gameObject, damage = ally.damage, position = monster.corePosition, procCoefficient = 1f });
        }

        // What the player's HUD shows now: each active graphic with its text or picture, and its colour (a sweep's fill is its alpha).
        private static void Hud()
        {
            foreach (RoR2.UI.HUD hud in UnityEngine.Object.FindObjectsOfType<RoR2.UI.HUD>())
                foreach (UnityEngine.UI.Graphic graphic in hud.GetComponentsInChildren<UnityEngine.UI.Graphic>().Where(graphic => graphic.enabled))
                    Console.WriteLine($"  {graphic.transform.parent.name}/{graphic.name}: "
                        + (graphic is TMPro.TMP_Text text ? $"\"{text.text}\" " : graphic is UnityEngine.UI.Image image && image.sprite ? image.sprite.name + " " : "") + graphic.color);
        }

        private static void Give(string itemName, int count)
        {
            ItemIndex item = ItemCatalog.FindItemIndex(itemName);
            if (item == ItemIndex.None)
                throw new ArgumentException("no item named " + itemName);
            player.master.inventory.GiveItem(item, count);
            Console.WriteLine($"  gave {count} {Language.GetString(ItemCatalog.GetItemDef(item).nameToken)}");
        }

        private static void Describe()
        {
            GameObject prefab = BodyCatalog.FindBodyPrefab(BodyName);
            CharacterBody body = prefab.GetComponent<CharacterBody>();
            Console.WriteLine($"  {BodyName}: {Language.GetString(body.baseNameToken)}, {Language.GetString(body.subtitleNameToken)}");
            Console.WriteLine($"  health {body.baseMaxHealth}, regen {body.baseRegen}, armor {body.baseArmor}, damage {body.baseDamage}, speed {body.baseMoveSpeed}, jumps {body.baseJumpCount}");
            foreach (GenericSkill slot in prefab.GetComponents<GenericSkill>())
                Console.WriteLine($"  {slot.skillName}: " + string.Join(", ", slot.skillFamily.variants.Select(v => Language.GetString(v.skillDef.skillNameToken) + (v.unlockableDef ? " (locked behind " + v.unlockableDef.cachedName + ")" : ""))));
            Stats();
        }

        private static void Stats()
        {
            if (!player)
                return;
            Console.WriteLine($"  player: health {player.healthComponent.health:0.0}/{player.healthComponent.fullHealth:0.0}, damage {player.damage:0.0}, attack speed {player.attackSpeed:0.00}, move speed {player.moveSpeed:0.00}, armor {player.armor:0.0}, feet at {player.footPosition}");
            ModelSkinController skins = player.modelLocator.modelTransform.GetComponent<ModelSkinController>();
            Console.WriteLine($"  loadout: " + string.Join(", ", player.GetComponents<GenericSkill>().Select(slot => $"{slot.skillName} {Language.GetString(slot.skillDef.skillNameToken)}"))
                + $", skin {Language.GetString(skins.skins[player.skinIndex].nameToken)}");
            // His minions (the clones among them), each in the skin its model wears.
            foreach (CharacterBody minion in CharacterBody.readOnlyInstancesList.Where(body => body.master && body.master.minionOwnership && body.master.minionOwnership.ownerMaster == player.master))
            {
                ModelSkinController worn = minion.modelLocator && minion.modelLocator.modelTransform ? minion.modelLocator.modelTransform.GetComponent<ModelSkinController>() : null;
                Console.WriteLine($"  minion {minion.name}: skin " + (worn && worn.currentSkinIndex >= 0 ? Language.GetString(worn.skins[worn.currentSkinIndex].nameToken) : "none"));
            }
        }

        private static float Number(string[] words, int index, float fallback)
        {
            return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
        }
    }
}
