// Replacement of the KizunaMod framework, written from its callers in this plug-in: gifts, the
// server's links from a giver to the allies it gave to.

namespace KizunaMod
{
    public static class KizunaGifts
    {
        private class Gift
        {
            public CharacterBody giver;
            public CharacterBody receiver;
        }

        private static readonly List<Gift> gifts = new List<Gift>();

        /// <summary>
        /// A person: a live survivor that nobody owns, played by a player or a bond character;
        /// not a minion, a clone or a monster.
        /// </summary>
        public static bool IsPerson(CharacterBody body)
        {
            if (!Kizuna.Alive(body)) return false;
            var master = body.master;
            if (master && master.minionOwnership && master.minionOwnership.ownerMaster) return false;
            return body.isPlayerControlled || Kizuna.IsCharacter(body);
        }

        /// <summary>A fresh list of the persons of the giver's team within range of it.</summary>
        public static IEnumerable<CharacterBody> Receivers(CharacterBody giver, float range)
        {
            var found = new List<CharacterBody>();
            if (!giver) return found;
            var team = Kizuna.TeamOf(giver);
            foreach (var body in CharacterBody.readOnlyInstancesList)
            {
                if (body == giver || !IsPerson(body) || Kizuna.TeamOf(body) != team) continue;
                if ((body.corePosition - giver.corePosition).sqrMagnitude <= range * range) found.Add(body);
            }
            return found;
        }

        /// <summary>Links the giver to the receiver, once; it lasts while both live. Nothing reads the amount.</summary>
        public static void Give(CharacterBody giver, CharacterBody receiver, float amount)
        {
            if (!giver || !receiver || Receives(giver, receiver)) return;
            gifts.Add(new Gift { giver = giver, receiver = receiver });
        }

        /// <summary>The live bodies of that name that gave to someone.</summary>
        public static IEnumerable<CharacterBody> Givers(string bodyName)
        {
            Prune();
            return gifts.Select(each => each.giver).Where(giver => Kizuna.Is(giver, bodyName)).Distinct().ToList();
        }

        public static bool Receives(CharacterBody giver, CharacterBody receiver)
        {
            Prune();
            return gifts.Exists(each => each.giver == giver && each.receiver == receiver);
        }

        private static void Prune()
        {
            gifts.RemoveAll(each => !Kizuna.Alive(each.giver) || !Kizuna.Alive(each.receiver));
        }
    }
}
