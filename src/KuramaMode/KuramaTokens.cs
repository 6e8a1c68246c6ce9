/*
 * Registers the name and description text for the Kurama chakra mode and its four skills, in
 * English and in two Spanish language codes. Each number in the text is formatted from
 * KuramaStaticValues when Init runs, so the wording follows those constants when they are retuned.
 * P turns a damage coefficient into a whole percentage. AddSpanish repeats one Spanish text across
 * every listed Spanish code, so each Spanish token is written once.
 */
using NarutoShippudenMod.Modules;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    public static class KuramaTokens {
        /// <summary>
        /// Scales by 100 and rounds with the "0" format, so a coefficient of 1.3 reads "130", 2.5
        /// reads "250" and 9 reads "900".
        /// </summary>
        private static string P(float coefficient) => (100f * coefficient).ToString("0");

        /// <summary>
        /// Both Spanish variants get identical text; a code added here is picked up by every
        /// AddSpanish call.
        /// </summary>
        private static readonly string[] spanishLanguages = { "es-419", "es-ES" };

        /// <summary>
        /// One Language.Add per language code, with the same token and text each time.
        /// </summary>
        private static void AddSpanish(string token, string text) {
            foreach (string language in spanishLanguages) Language.Add(token, text, language);
        }

        public static void Init() {
            // Every token below is this prefix plus a suffix, so the English and Spanish calls
            // must use matching suffixes to land on the same token.
            string NARUTO_PREFIX = "QUANENIA_NARUTOSHIPPUDEN_";

            Language.Add($"{NARUTO_PREFIX}KURAMA_NAME", "Kurama Chakra Mode");
            // Derived figures, traced: moveSpeedBonus 0.30 × 100 shows "30"; regenPerSecond 0.015
            // × 100 is 1.5, kept by "0.#" as "1.5"; ally regen 0.010 × 100 shows "1"; 1 / 0.2
            // gives "1s per 5%"; gaugeMax 100 × 0.2 gives a full gauge of "20s"; exhaustedDuration
            // shows "6s".
            Language.Add($"{NARUTO_PREFIX}KURAMA_DESCRIPTION",
                $"From <style=cIsUtility>{KuramaStaticValues.enterThreshold:0}%</style>, filled by your blows and your clones'. Your missing clones come out (up to {KuramaStaticValues.clonesOnEnter}). " +
                $"<style=cIsUtility>+{KuramaStaticValues.moveSpeedBonus * 100:0}% speed</style>, <style=cIsHealing>{KuramaStaticValues.regenPerSecond * 100:0.#}% health a second</style> (allies near you {KuramaStaticValues.allyRegenPerSecond * 100:0.#}%). " +
                $"Your clones wear the <style=cIsDamage>golden cloak</style>: more health and damage, <style=cIsDamage>+{KuramaStaticValues.cloneAttackSpeed * 100:0}% attack speed</style>, they last longer. " +
                $"Turn back with X: <style=cIsUtility>Shared Chakra</style>, the cloak stays on your clones and allies near you 1s per {1f / KuramaStaticValues.leftoverSharedPerPercent:0}% of the gauge left (full: {KuramaStaticValues.gaugeMax * KuramaStaticValues.leftoverSharedPerPercent:0}s). " +
                $"Run dry, Kurama withdraws: <style=cIsHealth>your clones burst and none come out for {KuramaStaticValues.exhaustedDuration:0}s</style>.");

            Language.Add($"{NARUTO_PREFIX}KURAMA_FLURRY_NAME", "Kurama's Flurry");
            // Reads entries 0 and 4 of comboDamageCoefficients (130% and 300%), so that array
            // needs at least five entries or Init throws. Only entry 0 is shown for the four
            // blows, so they stay accurate only while the first four coefficients are equal.
            Language.Add($"{NARUTO_PREFIX}KURAMA_FLURRY_DESCRIPTION",
                $"<style=cIsUtility>Agile.</style> Lunge at your target: 4 blows of <style=cIsDamage>{P(KuramaStaticValues.comboDamageCoefficients[0])}%</style> and the cloak's arm for <style=cIsDamage>{P(KuramaStaticValues.comboDamageCoefficients[4])}%</style>.");

            Language.Add($"{NARUTO_PREFIX}KURAMA_RASENRANGAN_NAME", "Rasenrangan");
            // With the current constants: 5 Rasengan for 15s, enemies within 25m, 300% in 4m each.
            Language.Add($"{NARUTO_PREFIX}KURAMA_RASENRANGAN_DESCRIPTION",
                $"Equip <style=cIsUtility>{KuramaStaticValues.orbsMax} Rasengan</style> for {KuramaStaticValues.orbsDuration:0}s. The cloak's hand drives them into enemies within {KuramaStaticValues.orbsRange:0}m: <style=cIsDamage>{P(KuramaStaticValues.orbDamageCoefficient)}%</style> in {KuramaStaticValues.orbRadius:0}m each. Each hit teaches you a point. Use again to refill.");

            Language.Add($"{NARUTO_PREFIX}KURAMA_FLASH_NAME", "Kurama's Flash");
            // flashDistance fills both the length of the flash and the length of the cone, so both
            // read 15m; P(2.5) gives 250% and flashCharges gives 2 charges.
            Language.Add($"{NARUTO_PREFIX}KURAMA_FLASH_DESCRIPTION",
                $"<style=cIsUtility>Invulnerable</style> {KuramaStaticValues.flashDistance:0}m flash where you aim. Run into an enemy and you flash through every enemy in a {KuramaStaticValues.flashDistance:0}m cone beyond it, <style=cIsDamage>{P(KuramaStaticValues.flashDamageCoefficient)}%</style> each, ending at its end. <style=cIsUtility>{KuramaStaticValues.flashCharges} charges</style>.");

            Language.Add($"{NARUTO_PREFIX}KURAMA_RASENKYUGAN_NAME", "Rasenkyūgan");
            // Current figures: +100 armor, up to 6 enemies within 16m, a 900% burst in 10m, +120%
            // per clone and +50% per learned point.
            Language.Add($"{NARUTO_PREFIX}KURAMA_RASENKYUGAN_DESCRIPTION",
                $"Charge a giant Rasengan while you walk slowly, shielded by the cloak (<style=cIsUtility>+{KuramaStaticValues.ballArmor:0} armor</style>): its arms grab up to {KuramaStaticValues.ballMaxArms} enemies within {KuramaStaticValues.ballPullRadius:0}m and drag them in, <style=cIsDamage>stunned</style>. Then it bursts: <style=cIsDamage>{P(KuramaStaticValues.ballBurstDamageCoefficient)}%</style> in {KuramaStaticValues.ballBurstRadius:0}m, <style=cIsDamage>+{P(KuramaStaticValues.ballPerClone)}%</style> per clone alive and <style=cIsDamage>+{P(KuramaStaticValues.ballPerLearned)}%</style> per point (spent). Press again to burst it early.");

            // The Spanish text carries the same constants and formats as the English, so the
            // numbers in both languages always match.
            AddSpanish($"{NARUTO_PREFIX}KURAMA_NAME", "Modo Chakra de Kurama");
            // Spanish style puts a space before the percent sign here ("25 %"), unlike the P
            // values in the skill texts; derived values are traced as in the English description
            // (1.5 %, 5 %, 20 s).
            AddSpanish($"{NARUTO_PREFIX}KURAMA_DESCRIPTION",
                $"Desde el <style=cIsUtility>{KuramaStaticValues.enterThreshold:0} %</style>, se llena con tus golpes y los de tus clones. Salen los clones que te falten (hasta {KuramaStaticValues.clonesOnEnter}). " +
                $"<style=cIsUtility>+{KuramaStaticValues.moveSpeedBonus * 100:0} % de velocidad</style>, <style=cIsHealing>{KuramaStaticValues.regenPerSecond * 100:0.#} % de vida por segundo</style> (aliados cerca, {KuramaStaticValues.allyRegenPerSecond * 100:0.#} %). " +
                $"Tus clones llevan el <style=cIsDamage>manto dorado</style>: más vida y daño, <style=cIsDamage>+{KuramaStaticValues.cloneAttackSpeed * 100:0} % de velocidad de ataque</style> y duran más. " +
                $"Vuelve con X: <style=cIsUtility>Chakra compartido</style>, el manto sigue en tus clones y en los aliados cercanos 1 s por cada {1f / KuramaStaticValues.leftoverSharedPerPercent:0} % de barra que quede (llena: {KuramaStaticValues.gaugeMax * KuramaStaticValues.leftoverSharedPerPercent:0} s). " +
                $"Si se agota, Kurama se retira: <style=cIsHealth>tus clones se deshacen y no sale ninguno en {KuramaStaticValues.exhaustedDuration:0} s</style>.");

            AddSpanish($"{NARUTO_PREFIX}KURAMA_FLURRY_NAME", "Ráfaga de Kurama");
            // Uses the same entries 0 and 4 of comboDamageCoefficients as the English flurry text.
            AddSpanish($"{NARUTO_PREFIX}KURAMA_FLURRY_DESCRIPTION",
                $"<style=cIsUtility>Ágil.</style> Te lanzas a tu objetivo: 4 golpes de <style=cIsDamage>{P(KuramaStaticValues.comboDamageCoefficients[0])}%</style> y el brazo del manto de <style=cIsDamage>{P(KuramaStaticValues.comboDamageCoefficients[4])}%</style>.");

            AddSpanish($"{NARUTO_PREFIX}KURAMA_RASENRANGAN_NAME", "Rasenrangan");
            AddSpanish($"{NARUTO_PREFIX}KURAMA_RASENRANGAN_DESCRIPTION",
                $"Te equipas <style=cIsUtility>{KuramaStaticValues.orbsMax} Rasengan</style> durante {KuramaStaticValues.orbsDuration:0} s. La mano del manto los lleva a los enemigos a {KuramaStaticValues.orbsRange:0} m: <style=cIsDamage>{P(KuramaStaticValues.orbDamageCoefficient)}%</style> en {KuramaStaticValues.orbRadius:0} m cada uno. Cada acierto te enseña un punto. Úsalo otra vez para rellenar.");

            AddSpanish($"{NARUTO_PREFIX}KURAMA_FLASH_NAME", "Destello de Kurama");
            // As in English, flashDistance appears twice, for the flash and for the cone.
            AddSpanish($"{NARUTO_PREFIX}KURAMA_FLASH_DESCRIPTION",
                $"Destello <style=cIsUtility>invulnerable</style> de {KuramaStaticValues.flashDistance:0} m hacia donde apuntas. Si topas con un enemigo, pasas por todos los que haya en un cono de {KuramaStaticValues.flashDistance:0} m tras él, <style=cIsDamage>{P(KuramaStaticValues.flashDamageCoefficient)}%</style> a cada uno, y acabas al final. <style=cIsUtility>{KuramaStaticValues.flashCharges} cargas</style>.");

            AddSpanish($"{NARUTO_PREFIX}KURAMA_RASENKYUGAN_NAME", "Rasenkyūgan");
            // Same figures as the English Rasenkyūgan text, so a retuned ball constant updates
            // both languages at once.
            AddSpanish($"{NARUTO_PREFIX}KURAMA_RASENKYUGAN_DESCRIPTION",
                $"Cargas un Rasengan gigante mientras caminas despacio, protegido por el manto (<style=cIsUtility>+{KuramaStaticValues.ballArmor:0} de armadura</style>): sus brazos agarran hasta {KuramaStaticValues.ballMaxArms} enemigos a {KuramaStaticValues.ballPullRadius:0} m y los arrastran hacia la bola, <style=cIsDamage>aturdidos</style>. Luego estalla: <style=cIsDamage>{P(KuramaStaticValues.ballBurstDamageCoefficient)}%</style> en {KuramaStaticValues.ballBurstRadius:0} m, <style=cIsDamage>+{P(KuramaStaticValues.ballPerClone)}%</style> por clon vivo y <style=cIsDamage>+{P(KuramaStaticValues.ballPerLearned)}%</style> por punto (se gastan). Pulsa otra vez para que estalle antes.");
        }
    }
}
