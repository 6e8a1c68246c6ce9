// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    // The stat hook: CharacterBody.RecalculateStats asks every handler for its additions, then applies them.
    public static class RecalculateStatsAPI
    {
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        public class StatHookEventArgs
        {
            public float armorAdd;
            // Speed is multiplied by (1 + moveSpeedMultAdd) and divided by (1 + moveSpeedReductionMultAdd).
            public float moveSpeedMultAdd;
            public float moveSpeedReductionMultAdd;
            public float damageMultAdd;
            public float attackSpeedMultAdd;
            // Max health is multiplied by it at the end.
            public float healthTotalMult = 1f;
            public float baseRegenAdd;
        }

        internal static StatHookEventArgs Ask(CharacterBody body)
        {
            StatHookEventArgs args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }
}
