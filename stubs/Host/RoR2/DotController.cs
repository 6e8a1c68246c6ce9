// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The damage over time on one victim: a burn deals its damage in ticks of 0.5 s over 3 s, each its own
    // hit (flagged DoT, no procs). Added to the victim by InflictDot.
    public class DotController : NetworkBehaviour
    {
        public enum DotIndex
        {
            None = -1,
            Burn,
        }

        /// <summary>
        /// The duration and tick spacing are fixed here. In the game they come from the inflicted
        /// info and the dot's definition.
        /// </summary>
        private const float duration = 3f;
        private const float interval = 0.5f;

        private class Dot
        {
            public GameObject attacker;
            public DotIndex dotIndex;
            public float tickDamage;
            public int ticksLeft;
            public float timer;
        }

        private readonly List<Dot> dots = new List<Dot>();

        public static void InflictDot(ref InflictDotInfo info)
        {
            if (!NetworkServer.active || !info.victimObject || info.dotIndex == DotIndex.None)
                return;
            HealthComponent victim = info.victimObject.GetComponent<HealthComponent>();
            if (!victim || !victim.alive)
                return;
            CharacterBody attackerBody = info.attackerObject ? info.attackerObject.GetComponent<CharacterBody>() : null;
            float total = info.totalDamage ?? (attackerBody ? attackerBody.damage * 0.5f * duration : 0f);
            int ticks = Mathf.RoundToInt(duration / interval);

            DotController controller = info.victimObject.GetComponent<DotController>();
            if (!controller)
                controller = info.victimObject.AddComponent<DotController>();
            controller.dots.Add(new Dot { attacker = info.attackerObject, dotIndex = info.dotIndex, tickDamage = total * info.damageMultiplier / ticks, ticksLeft = ticks, timer = interval });
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active)
                return;
            HealthComponent victim = GetComponent<HealthComponent>();
            if (!victim || !victim.alive)
            {
                dots.Clear();
                return;
            }
            foreach (Dot dot in dots.ToArray())
            {
                dot.timer -= Time.fixedDeltaTime;
                if (dot.timer > 0f)
                    continue;
                dot.timer += interval;
                dot.ticksLeft--;
                if (dot.ticksLeft <= 0)
                    dots.Remove(dot);
                DamageInfo tick = new DamageInfo
                {
                    attacker = dot.attacker,
                    inflictor = dot.attacker,
                    damage = dot.tickDamage,
                    position = victim.body ? victim.body.corePosition : transform.position,
                    procCoefficient = 0f,
                    damageType = DamageType.DoT,
                    dotIndex = dot.dotIndex,
                };
                victim.TakeDamage(tick);
                if (!victim.alive)
                    break;
            }
        }
    }
}
