/*
 * Registers every display string for the survivor, in English and in Spanish, under keys built
 * from one shared prefix. Init runs AddEnglish, which passes each key and text straight to
 * Language.Add, then AddSpanish. AddSpanish builds the same keys and sends each text through a
 * private overload that repeats it once for every locale code in spanishLanguages. Descriptions
 * are assembled by concatenation and string.Format from ShippudenStaticValues, with P turning
 * fractions into whole percentages, so the numbers in the text follow the tuning constants instead
 * of being typed in.
 */
using System;
using NarutoShippudenMod.Modules;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenTokens
    {
        /// <summary>
        /// Turns a coefficient into a whole percentage string by multiplying by 100 and formatting
        /// with no decimals, rounding to the nearest integer. For example, 0.35 gives "35", 3.2
        /// gives "320" and 0.06 gives "6". The rounding also hides the small float error of the
        /// multiplication, but a percentage with a fractional part loses its decimals.
        /// </summary>
        static string P(float coefficient) => (100f * coefficient).ToString("0");

        /// <summary>
        /// Both passes register the same keys: English first, then Spanish with a locale code
        /// attached to each call.
        /// </summary>
        public static void Init()
        {
            AddEnglish();

            AddSpanish();
        }

        static void AddEnglish()
        {
            // Every key is this prefix plus a suffix such as NAME or PASSIVE_DESCRIPTION.
            // AddSpanish declares the same literal separately, so the two must stay identical or
            // the Spanish texts land under different keys.
            string prefix = @"QUANENIA_NARUTOSHIPPUDEN_";

            // The description opens with a sentence and a color tag, then appends each tip as its
            // own paragraph with two newlines before it, so the tag precedes all the tips.
            string desc = "Naruto never fights alone: his shadow clones fight beside him, and everything they learn comes back to him.<color=#CCD3E0>";
            // string.Format puts maxClones into the first tip, so with 4 it reads "up to 4".
            desc += Environment.NewLine + Environment.NewLine + string.Format(@"< ! > Your combo's finisher leaves a shadow clone behind (up to {0}). They copy your items and go after whatever you hit.", ShippudenStaticValues.maxClones);
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Every clone that's gone hands you its experience: you strike faster, and your next Rasengan hits harder (the ×N by the crosshair).";
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Your clones' Rasengans crash into the same enemy as yours.";
            // P(0.1) gives the 10% health cost shown here.
            desc += Environment.NewLine + Environment.NewLine + @"< ! > The Rasen-Shuriken spends your experience for more than the Rasengan, but its backlash throws you back and costs " + P(ShippudenStaticValues.rasenShurikenBacklashHealthFraction) + "% of your health.";
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Chakra control: hold Jump against a wall to run on it.";
            // This last tip also appends two trailing newlines after its text.
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Getting hurt, losing clones and killing fill the Kyuubi's chakra: press X to become the Four-Tails. It costs you your clones." + Environment.NewLine + Environment.NewLine;

            Language.Add(prefix + @"NAME", @"Naruto (Shippuden)");
            Language.Add(prefix + @"DESCRIPTION", desc);
            Language.Add(prefix + @"SUBTITLE", @"The Unpredictable Ninja");
            Language.Add(prefix + @"LORE", @"He came back to the Leaf after two years of training, still unable to form a Rasengan with one hand. So he never forms it alone: there's always another of him to help.");
            Language.Add(prefix + @"OUTRO_FLAVOR", @"..and so he left, a thousand of him cheering at once.");
            Language.Add(prefix + @"OUTRO_FAILURE", @"..and so he vanished, in a puff of smoke.");

            Language.Add(prefix + @"CLONE_NAME", @"Shadow Clone");

            Language.Add(prefix + @"SKIN_SASUKE_NAME", @"Sasuke's Outfit");
            Language.Add(prefix + @"SKIN_CLOAK_NAME", @"Hokage Cloak");

            Language.Add(prefix + @"PASSIVE_NAME", @"Shadow Clones");
            // The first half concatenates maxClones directly and the health and damage fractions
            // through P, as 40 and 35. The string.Format half prints P(0.06) as 6,
            // experienceDuration with {1:0} as 8 and the stack cap as 10, giving "+6% attack speed
            // (8s, up to 10)".
            Language.Add(prefix + @"PASSIVE_DESCRIPTION", @"Your combo's finisher leaves a <style=cIsUtility>shadow clone</style> (up to " + ShippudenStaticValues.maxClones + "): it copies your items, with <style=cIsHealth>" + P(ShippudenStaticValues.cloneHealthFraction) + "% of your health</style> and <style=cIsDamage>" + P(ShippudenStaticValues.cloneDamageFraction) + @"% of your damage</style>. " +
                string.Format(@"<style=cIsUtility>Experience</style>: every clone that's gone gives <style=cIsDamage>+{0}% attack speed</style> ({1:0}s, up to {2}) and <style=cIsDamage>1 point for every blow it landed</style>, which your Rasengan and Rasen-Shuriken spend.", P(ShippudenStaticValues.experienceAttackSpeed), ShippudenStaticValues.experienceDuration, ShippudenStaticValues.experienceMaxStacks));

            Language.Add(prefix + @"PRIMARY_COMBO_NAME", @"Uzumaki Combo");
            // Yields 150% per blow, 80% for the clone's hits and 320% for the finisher, then 150%
            // air blows and a 300% dive kick in 5m, with the radius rounded by {2:0}.
            Language.Add(prefix + @"PRIMARY_COMBO_DESCRIPTION", @"<style=cIsUtility>Agile.</style> Four blows for <style=cIsDamage>" + P(ShippudenStaticValues.comboDamageCoefficient) + @"%</style> (a clone joins the 2nd and 3rd for <style=cIsDamage>" + P(ShippudenStaticValues.comboCloneDamageCoefficient) + @"%</style>) and a finisher for <style=cIsDamage>" + P(ShippudenStaticValues.comboFinisherDamageCoefficient) + "%</style> that knocks back and leaves a clone. Your clones finish with you. " +
                string.Format(@"In the air, blows for <style=cIsDamage>{0}%</style>; looking down, a diving kick: <style=cIsDamage>{1}%</style> in {2:0}m.", P(ShippudenStaticValues.airComboDamageCoefficient), P(ShippudenStaticValues.diveKickDamageCoefficient), ShippudenStaticValues.diveKickRadius));

            Language.Add(prefix + @"SECONDARY_RASENGAN_NAME", @"Rasengan");
            // The format places the 12m dash ({0:0}), 4 drills at P(0.75)=75, a P(4.5)=450 burst
            // and the 5.5m radius ({4:0.#}, one optional decimal). The appended text adds +40% a
            // point from learnedDamagePerPoint. Decimal formats such as 0.# use the current
            // culture, so the separator follows the system settings.
            Language.Add(prefix + @"SECONDARY_RASENGAN_DESCRIPTION", string.Format(@"Charge up to {0:0}m: it <style=cIsDamage>drills</style> {1} times for <style=cIsDamage>{2}%</style>, then bursts for <style=cIsDamage>{3}%</style> in {4:0.#}m, <style=cIsDamage>stunning</style>. ", ShippudenStaticValues.rasenganDashDistance, ShippudenStaticValues.rasenganDrillTicks, P(ShippudenStaticValues.rasenganDrillDamageCoefficient), P(ShippudenStaticValues.rasenganDamageCoefficient), ShippudenStaticValues.rasenganRadius) +
                @"Spends your experience: <style=cIsDamage>+" + P(ShippudenStaticValues.learnedDamagePerPoint) + @"% a point</style>. Every clone of yours charges the same enemy with its own.");

            Language.Add(prefix + @"UTILITY_FUMA_NAME", @"Henge: Fuma Shuriken");
            // {0:0.#} prints fumaDuration 1.6 as 1.6s, and P(2.5) gives 250%.
            Language.Add(prefix + @"UTILITY_FUMA_DESCRIPTION", string.Format(@"Become a giant Fuma shuriken and fly for up to {0:0.#}s, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>{1}%</style> to every enemy you cut through. Press again to come out.", ShippudenStaticValues.fumaDuration, P(ShippudenStaticValues.fumaDamageCoefficient)));

            Language.Add(prefix + @"SPECIAL_RASENSHURIKEN_NAME", @"Wind Style: Rasen-Shuriken");
            // Seven arguments fill the placeholders in order: 2 clones, 20m, a 7m sphere, 8 cuts
            // at 80%, +2 a clone and an 800% burst. The appended part adds +70% a point and the
            // 10% max-health cost. Reordering the arguments without renumbering the placeholders
            // would put numbers in the wrong places.
            Language.Add(prefix + @"SPECIAL_RASENSHURIKEN_DESCRIPTION", string.Format(@"Form it with <style=cIsUtility>{0} of your clones</style> and charge up to {1:0}m: a {2:0}m sphere drags enemies in, <style=cIsDamage>cuts {3} times for {4}%</style> (+{5} a clone) and bursts for <style=cIsDamage>{6}%</style>. ", ShippudenStaticValues.rasenShurikenClones, ShippudenStaticValues.rasenShurikenDashDistance, ShippudenStaticValues.rasenShurikenRadius, ShippudenStaticValues.rasenShurikenCuts, P(ShippudenStaticValues.rasenShurikenCutDamageCoefficient), ShippudenStaticValues.rasenShurikenCutsPerClone, P(ShippudenStaticValues.rasenShurikenBlastDamageCoefficient)) +
                @"Spends your experience: <style=cIsDamage>+" + P(ShippudenStaticValues.rasenShurikenDamagePerPoint) + @"% a point</style>. Every cut gives 1 point. <style=cIsHealth>Throws you back and costs " + P(ShippudenStaticValues.rasenShurikenBacklashHealthFraction) + "% of your max health.</style>");
        }

        /// <summary>
        /// Locale codes that each Spanish text is registered for. Adding a code here registers
        /// every Spanish string for it too, and an empty array registers none.
        /// </summary>
        static readonly string[] spanishLanguages = { "es-419", "es-ES" };

        /// <summary>
        /// Mirrors AddEnglish key for key, with translated text and the same constants,
        /// placeholders and P calls. The Spanish format strings add a space before units, so 12
        /// prints as "12 m".
        /// </summary>
        static void AddSpanish()
        {
            string prefix = @"QUANENIA_NARUTOSHIPPUDEN_";

            string desc = "Naruto nunca pelea solo: sus clones de sombra luchan a su lado, y todo lo que aprenden vuelve a él.<color=#CCD3E0>";
            desc += Environment.NewLine + Environment.NewLine + string.Format(@"< ! > El remate de tu combo deja un clon de sombra (hasta {0}). Copian tus objetos y atacan a lo que golpeas.", ShippudenStaticValues.maxClones);
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Cada clon que se deshace te da su experiencia: golpeas más rápido y tu siguiente Rasengan pega más (el ×N junto a la mira).";
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Los Rasengan de tus clones caen sobre el mismo enemigo que el tuyo.";
            desc += Environment.NewLine + Environment.NewLine + @"< ! > El Rasen-Shuriken gasta tu experiencia por más que el Rasengan, pero su retroceso te lanza hacia atrás y te cuesta el " + P(ShippudenStaticValues.rasenShurikenBacklashHealthFraction) + "% de tu vida.";
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Control del chakra: mantén Saltar contra una pared para correr por ella.";
            desc += Environment.NewLine + Environment.NewLine + @"< ! > Recibir daño, perder clones y matar llena el chakra del Kyūbi: pulsa X para convertirte en el Cuatro Colas. Te cuesta tus clones." + Environment.NewLine + Environment.NewLine;

            AddSpanish(prefix + @"NAME", @"Naruto (Shippuden)");
            AddSpanish(prefix + @"DESCRIPTION", desc);
            AddSpanish(prefix + @"SUBTITLE", @"El ninja más imprevisible");
            AddSpanish(prefix + @"LORE", @"Volvió a la Hoja tras dos años de entrenamiento, sin saber aún formar un Rasengan con una sola mano. Así que nunca lo forma solo: siempre hay otro como él para ayudar.");
            AddSpanish(prefix + @"OUTRO_FLAVOR", @"..y así se fue, mil de él vitoreando a la vez.");
            AddSpanish(prefix + @"OUTRO_FAILURE", @"..y así desapareció, en una nube de humo.");

            AddSpanish(prefix + @"CLONE_NAME", @"Clon de sombra");

            AddSpanish(prefix + @"SKIN_SASUKE_NAME", @"Atuendo de Sasuke");
            AddSpanish(prefix + @"SKIN_CLOAK_NAME", @"Capa de Hokage");

            AddSpanish(prefix + @"PASSIVE_NAME", @"Clones de sombra");
            AddSpanish(prefix + @"PASSIVE_DESCRIPTION", @"El remate de tu combo deja un <style=cIsUtility>clon de sombra</style> (hasta " + ShippudenStaticValues.maxClones + "): copia tus objetos, con el <style=cIsHealth>" + P(ShippudenStaticValues.cloneHealthFraction) + "% de tu vida</style> y el <style=cIsDamage>" + P(ShippudenStaticValues.cloneDamageFraction) + @"% de tu daño</style>. " +
                string.Format(@"<style=cIsUtility>Experiencia</style>: cada clon que se deshace da <style=cIsDamage>+{0}% de velocidad de ataque</style> ({1:0} s, hasta {2}) y <style=cIsDamage>1 punto por cada golpe que acertó</style>, que gastan tu Rasengan y tu Rasen-Shuriken.", P(ShippudenStaticValues.experienceAttackSpeed), ShippudenStaticValues.experienceDuration, ShippudenStaticValues.experienceMaxStacks));

            AddSpanish(prefix + @"PRIMARY_COMBO_NAME", @"Combo Uzumaki");
            AddSpanish(prefix + @"PRIMARY_COMBO_DESCRIPTION", @"<style=cIsUtility>Ágil.</style> Cuatro golpes de <style=cIsDamage>" + P(ShippudenStaticValues.comboDamageCoefficient) + @"%</style> (un clon se suma al 2.º y al 3.º con <style=cIsDamage>" + P(ShippudenStaticValues.comboCloneDamageCoefficient) + @"%</style>) y un remate de <style=cIsDamage>" + P(ShippudenStaticValues.comboFinisherDamageCoefficient) + "%</style> que empuja y deja un clon. Tus clones rematan contigo. " +
                string.Format(@"En el aire, golpes de <style=cIsDamage>{0}%</style>; mirando abajo, una patada en picado: <style=cIsDamage>{1}%</style> en {2:0} m.", P(ShippudenStaticValues.airComboDamageCoefficient), P(ShippudenStaticValues.diveKickDamageCoefficient), ShippudenStaticValues.diveKickRadius));

            AddSpanish(prefix + @"SECONDARY_RASENGAN_NAME", @"Rasengan");
            AddSpanish(prefix + @"SECONDARY_RASENGAN_DESCRIPTION", string.Format(@"Embistes hasta {0:0} m: <style=cIsDamage>taladra</style> {1} veces con <style=cIsDamage>{2}%</style> y estalla con <style=cIsDamage>{3}%</style> en {4:0.#} m, <style=cIsDamage>aturde</style>. ", ShippudenStaticValues.rasenganDashDistance, ShippudenStaticValues.rasenganDrillTicks, P(ShippudenStaticValues.rasenganDrillDamageCoefficient), P(ShippudenStaticValues.rasenganDamageCoefficient), ShippudenStaticValues.rasenganRadius) +
                @"Gasta tu experiencia: <style=cIsDamage>+" + P(ShippudenStaticValues.learnedDamagePerPoint) + @"% por punto</style>. Cada clon tuyo embiste al mismo enemigo con el suyo.");

            AddSpanish(prefix + @"UTILITY_FUMA_NAME", @"Henge: shuriken Fūma");
            AddSpanish(prefix + @"UTILITY_FUMA_DESCRIPTION", string.Format(@"Te conviertes en un shuriken Fūma gigante y vuelas hasta {0:0.#} s, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>{1}%</style> a cada enemigo que atraviesas. Pulsa otra vez para salir.", ShippudenStaticValues.fumaDuration, P(ShippudenStaticValues.fumaDamageCoefficient)));

            AddSpanish(prefix + @"SPECIAL_RASENSHURIKEN_NAME", @"Fūton: Rasen-Shuriken");
            AddSpanish(prefix + @"SPECIAL_RASENSHURIKEN_DESCRIPTION", string.Format(@"Lo formas con <style=cIsUtility>{0} de tus clones</style> y embistes hasta {1:0} m: una esfera de {2:0} m atrae a los enemigos, <style=cIsDamage>corta {3} veces con {4}%</style> (+{5} por clon) y estalla con <style=cIsDamage>{6}%</style>. ", ShippudenStaticValues.rasenShurikenClones, ShippudenStaticValues.rasenShurikenDashDistance, ShippudenStaticValues.rasenShurikenRadius, ShippudenStaticValues.rasenShurikenCuts, P(ShippudenStaticValues.rasenShurikenCutDamageCoefficient), ShippudenStaticValues.rasenShurikenCutsPerClone, P(ShippudenStaticValues.rasenShurikenBlastDamageCoefficient)) +
                @"Gasta tu experiencia: <style=cIsDamage>+" + P(ShippudenStaticValues.rasenShurikenDamagePerPoint) + @"% por punto</style>. Cada corte da 1 punto. <style=cIsHealth>Te lanza hacia atrás y te cuesta el " + P(ShippudenStaticValues.rasenShurikenBacklashHealthFraction) + "% de tu vida máxima.</style>");
        }

        /// <summary>
        /// Inside this class, a two-argument AddSpanish call resolves to this overload rather than
        /// the parameterless one. Each token and text pair in AddSpanish therefore fans out to
        /// every entry of spanishLanguages.
        /// </summary>
        static void AddSpanish(string token, string text)
        {
            foreach (string language in spanishLanguages)
            {
                // The third argument carries the locale code, unlike the English calls, which pass
                // only the key and text.
                Language.Add(token, text, language);
            }
        }
    }
}
