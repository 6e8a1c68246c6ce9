// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    public static class RecalculateStatsAPI
    {
        public static event StatHookEventHandler GetStatCoefficients;
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
        public class StatHookEventArgs
        {
            public float armorAdd;
            public float moveSpeedMultAdd;
            public float damageMultAdd;
            public float attackSpeedMultAdd;
            public float moveSpeedReductionMultAdd;
            public float healthTotalMult;
            public float baseRegenAdd;
        }
    }
}
