using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Forms
{
    /// <summary>
    /// Gauge accumulated on the master, where it survives the body. Display
    /// is the synced body buff; the gauge exists only on the server.
    /// </summary>
    public class FormGauge : MonoBehaviour
    {
        public float value;

        public static FormGauge Of(CharacterBody body)
        {
            CharacterMaster master = body ? body.master : null;

            // Clients always get null, so every gauge read and write happens on the server.
            if (!master || !NetworkServer.active)
            {
                return null;
            }

            FormGauge gauge = master.GetComponent<FormGauge>();

            // Created on first use, so any server-side query gives the master a gauge.
            return gauge ? gauge : master.gameObject.AddComponent<FormGauge>();
        }

        /// <summary>
        /// Changes the gauge, clamped between zero and the form's maximum.
        /// Positive amounts are ignored while the form is active and are
        /// otherwise scaled by the form's mastery.
        /// </summary>
        public static void Add(CharacterBody body, float amount)
        {
            FormGauge gauge = Of(body);
            FormDefinition definition = FormController.DefinitionOf(body);

            if (!gauge || definition == null || amount == 0f)
            {
                return;
            }

            if (amount > 0f)
            {
                // A form spends the gauge, so sources that react to damage
                // dealt must not pay for its own bursts.
                if (definition.formBuff && body.HasBuff(definition.formBuff))
                {
                    return;
                }

                amount *= FormMastery.FillScale(body);
            }

            // For example gauge 95 plus a scaled 10 with max 100 stops at 100; a large negative
            // amount stops at 0.
            gauge.value = Mathf.Clamp(gauge.value + amount, 0f, definition.gaugeMax);
        }

        /// <summary>
        /// False without side effects when the gauge is short.
        /// </summary>
        public static bool Spend(CharacterBody body, float amount)
        {
            FormGauge gauge = Of(body);

            // No clamp is needed here because a spend larger than the gauge is refused outright.
            if (!gauge || gauge.value < amount)
            {
                return false;
            }

            gauge.value -= amount;

            return true;
        }
    }
}
