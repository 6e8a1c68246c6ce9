// Replacement of the KizunaMod framework, written from its callers in this plug-in: small tools the
// bond code shares (per-pair cooldowns, echoed damage).

namespace KizunaMod
{
    public static class KizunaKit
    {
        private static readonly Dictionary<(CharacterBody, CharacterBody, string), float> stamps = new Dictionary<(CharacterBody, CharacterBody, string), float>();

        /// <summary>Marks the damage the framework deals again on its own, so no bond answers it twice.</summary>
        private static readonly R2API.DamageAPI.ModdedDamageType echo = R2API.DamageAPI.ReserveDamageType();

        /// <summary>
        /// A cooldown per pair and key: true (and the time noted) on the first call, and again once
        /// the gap has passed since the last true.
        /// </summary>
        public static bool Ready(CharacterBody a, CharacterBody b, string key, float gap)
        {
            if (!a || !b) return false;
            float now = Time.fixedTime;
            if (stamps.TryGetValue((a, b, key), out float last) && now - last < gap) return false;
            foreach (var gone in stamps.Keys.Where(each => !each.Item1 || !each.Item2).ToList()) stamps.Remove(gone);
            stamps[(a, b, key)] = now;
            return true;
        }

        public static bool IsEcho(DamageInfo damageInfo)
        {
            return damageInfo != null && R2API.DamageAPI.HasModdedDamageType(damageInfo, echo);
        }
    }
}
