/*
 * Registers English and Spanish text for the Four-Tails form and its four skills. Each key is a
 * shared prefix plus a suffix, and the same key is added once with no language and once per
 * Spanish locale. The numbers are formatted from FourTailsStaticValues, so the text follows tuning
 * changes. P turns a damage coefficient into a whole percent, and Percent turns a small fraction
 * into a percent with up to one decimal.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    public static class FourTailsTokens
    {
        /// <summary>
        /// Rounds to a whole number: 2.2 gives "220" and 7 gives "700".
        /// </summary>
        private static string P(float coefficient)
        {
            return (100f * coefficient).ToString("0");
        }

        private static string Percent(float share)
        {
            // The "0.#" format keeps one decimal only when needed: 0.015 gives "1.5" and 0.15
            // gives "15".
            return (100f * share).ToString("0.#");
        }

        public static void Init()
        {
            // Every key in this method starts with this prefix, and English and Spanish share each
            // full key.
            string prefix = "QUANENIA_NARUTOSHIPPUDEN_";

            Modules.Language.Add(prefix + "FOURTAILS_NAME", "Four-Tails");
            // The ":0" format drops decimals, so a threshold of 25 prints as "25%".
            Modules.Language.Add(prefix + "FOURTAILS_DESCRIPTION", $"From <style=cIsUtility>{FourTailsStaticValues.enterThreshold:0}%</style>: " +
                $"<style=cIsHealth>your clones are gone</style> and the chakra bursts for <style=cIsDamage>{P(FourTailsStaticValues.enterDamageCoefficient)}%</style> in {FourTailsStaticValues.enterRadius:0}m. " +
                $"<style=cIsUtility>+{FourTailsStaticValues.moveSpeedBonus * 100f:0}% speed</style> and <style=cIsHealing>+{FourTailsStaticValues.armorBonus:0} armor</style>; " +
                $"the cloak <style=cIsDamage>burns</style> everything within {FourTailsStaticValues.cloakRadius:0}m and <style=cIsHealth>you</style> ({Percent(FourTailsStaticValues.cloakSelfBurn)}% health a second), and you <style=cIsHealing>heal {Percent(FourTailsStaticValues.lifeSteal)}% of your damage</style>. " +
                $"Turn back with X: what's left becomes experience, and the <style=cIsDamage>Kyuubi's chakra lingers</style>: burning blows, red Rasengans (+{FourTailsStaticValues.residueRasenganDamage * 100f - 100f:0}%), <style=cIsDamage>+{FourTailsStaticValues.residueAttackSpeed * 100f:0}% attack speed</style>.");

            Modules.Language.Add(prefix + "FOURTAILS_ARMS_NAME", "Chakra Arms");
            // The three combo hits are shown from the first three array entries; a shorter array
            // would throw here.
            Modules.Language.Add(prefix + "FOURTAILS_ARMS_DESCRIPTION", $"<style=cIsUtility>Agile.</style> Chakra arms reaching {FourTailsStaticValues.armReach:0}m: " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.armDamageCoefficients[0])}%</style>, <style=cIsDamage>{P(FourTailsStaticValues.armDamageCoefficients[1])}%</style> " +
                $"and <style=cIsDamage>{P(FourTailsStaticValues.armDamageCoefficients[2])}%</style>, <style=cIsDamage>igniting</style>. In the air, claws for <style=cIsDamage>" +
                $"{P(FourTailsStaticValues.airArmDamageCoefficient)}%</style>; looking down, a dive for <style=cIsDamage>{P(FourTailsStaticValues.diveDamageCoefficient)}%</style>.");

            Modules.Language.Add(prefix + "FOURTAILS_HAND_NAME", "Chakra Hand");
            // handSlamRadius uses "0.#" so 3.5 prints as "3.5" rather than being rounded.
            Modules.Language.Add(prefix + "FOURTAILS_HAND_DESCRIPTION", $"A chakra hand (up to {FourTailsStaticValues.handRange:0}m) <style=cIsUtility>drags</style> an enemy to you and slams it: " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.handDamageCoefficient)}%</style> in {FourTailsStaticValues.handSlamRadius:0.#}m, <style=cIsDamage>igniting</style>. A boss or a wall pulls you there instead.");

            Modules.Language.Add(prefix + "FOURTAILS_LEAP_NAME", "Crater Leap");
            Modules.Language.Add(prefix + "FOURTAILS_LEAP_DESCRIPTION", $"Pounce up to {FourTailsStaticValues.leapRange:0}m and crash down in an explosion: " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.leapDamageCoefficient)}%</style> in {FourTailsStaticValues.leapRadius:0}m, <style=cIsDamage>igniting</style>.");

            Modules.Language.Add(prefix + "FOURTAILS_ROAR_NAME", "Chakra Roar");
            // The wave count is fixed text here, not derived from roarWaveTimes.
            Modules.Language.Add(prefix + "FOURTAILS_ROAR_DESCRIPTION", $"Roar, <style=cIsUtility>invincible</style>: <style=cIsDamage>3 shockwaves</style> of " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.roarDamageCoefficient)}%</style> in {FourTailsStaticValues.roarRadius:0}m, <style=cIsDamage>igniting</style>; the last pushes back.");

            // Spanish entries reuse the English keys and differ only by the language passed in
            // AddSpanish.
            AddSpanish(prefix + "FOURTAILS_NAME", "Cuatro Colas");
            AddSpanish(prefix + "FOURTAILS_DESCRIPTION", $"Desde el <style=cIsUtility>{FourTailsStaticValues.enterThreshold:0} %</style>: " +
                $"<style=cIsHealth>tus clones se deshacen</style> y el chakra estalla con <style=cIsDamage>{P(FourTailsStaticValues.enterDamageCoefficient)}%</style> en {FourTailsStaticValues.enterRadius:0} m. " +
                $"<style=cIsUtility>+{FourTailsStaticValues.moveSpeedBonus * 100f:0} % de velocidad</style> y <style=cIsHealing>+{FourTailsStaticValues.armorBonus:0} de armadura</style>; " +
                $"el manto <style=cIsDamage>quema</style> todo a {FourTailsStaticValues.cloakRadius:0} m y <style=cIsHealth>a ti</style> ({Percent(FourTailsStaticValues.cloakSelfBurn)} % de vida por segundo), y te <style=cIsHealing>curas el {Percent(FourTailsStaticValues.lifeSteal)} % de tu da\u00f1o</style>. " +
                $"Vuelve con X: lo que quede es experiencia y el <style=cIsDamage>chakra del Ky\u016bbi perdura</style>: golpes que queman, Rasengan rojos (+{FourTailsStaticValues.residueRasenganDamage * 100f - 100f:0} %), <style=cIsDamage>+{FourTailsStaticValues.residueAttackSpeed * 100f:0} % de velocidad de ataque</style>.");

            AddSpanish(prefix + "FOURTAILS_ARMS_NAME", "Brazos de chakra");
            AddSpanish(prefix + "FOURTAILS_ARMS_DESCRIPTION", $"<style=cIsUtility>\u00c1gil.</style> Brazos de chakra que llegan a {FourTailsStaticValues.armReach:0} m: " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.armDamageCoefficients[0])}%</style>, <style=cIsDamage>{P(FourTailsStaticValues.armDamageCoefficients[1])}%</style> " +
                $"y <style=cIsDamage>{P(FourTailsStaticValues.armDamageCoefficients[2])}%</style>, que <style=cIsDamage>queman</style>. En el aire, zarpazos de <style=cIsDamage>" +
                $"{P(FourTailsStaticValues.airArmDamageCoefficient)}%</style>; mirando abajo, un picado de <style=cIsDamage>{P(FourTailsStaticValues.diveDamageCoefficient)}%</style>.");

            AddSpanish(prefix + "FOURTAILS_HAND_NAME", "Mano de chakra");
            AddSpanish(prefix + "FOURTAILS_HAND_DESCRIPTION", $"Una mano de chakra (hasta {FourTailsStaticValues.handRange:0} m) <style=cIsUtility>trae</style> a un enemigo y lo estampa: " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.handDamageCoefficient)}%</style> en {FourTailsStaticValues.handSlamRadius:0.#} m, <style=cIsDamage>quema</style>. Un jefe o una pared tiran de ti.");

            AddSpanish(prefix + "FOURTAILS_LEAP_NAME", "Salto del cr\u00e1ter");
            AddSpanish(prefix + "FOURTAILS_LEAP_DESCRIPTION", $"Saltas hasta {FourTailsStaticValues.leapRange:0} m y caes en una explosi\u00f3n: " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.leapDamageCoefficient)}%</style> en {FourTailsStaticValues.leapRadius:0} m, <style=cIsDamage>quema</style>.");

            AddSpanish(prefix + "FOURTAILS_ROAR_NAME", "Rugido de chakra");
            AddSpanish(prefix + "FOURTAILS_ROAR_DESCRIPTION", $"Ruges, <style=cIsUtility>invencible</style>: <style=cIsDamage>3 ondas</style> de " +
                $"<style=cIsDamage>{P(FourTailsStaticValues.roarDamageCoefficient)}%</style> en {FourTailsStaticValues.roarRadius:0} m que <style=cIsDamage>queman</style>; la \u00faltima empuja.");
        }

        /// <summary>
        /// Both Latin American and European Spanish get the same text.
        /// </summary>
        private static readonly string[] spanishLanguages = { "es-419", "es-ES" };

        private static void AddSpanish(string token, string text)
        {
            foreach (string language in spanishLanguages)
            {
                // The three-argument form of Modules.Language.Add takes the language code.
                Modules.Language.Add(token, text, language);
            }
        }
    }
}
