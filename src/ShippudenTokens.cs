/*
 * Registers the display text for one survivor under keys that share a single prefix. English
 * strings go through the two-argument Modules.Language.Add. The same keys are then registered in
 * Spanish through an overload that takes a language code, once for each of two Spanish locales.
 * Init is the only entry point and runs the English pass before the Spanish pass; the two passes
 * share only the percent formatter P and the locale array. Every figure in the text is a literal
 * formatted at call time and written out separately in both passes, so a number changed in one
 * pass must be copied to the other to keep the languages in agreement.
 */
using System;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenTokens
    {
        /// <summary>
        /// Turns a coefficient into the whole-number percent shown in text by multiplying by 100
        /// and formatting with "0", which prints no decimals and rounds any fraction: 0.35 gives
        /// "35", 3.2 gives "320", 0.06 gives "6". A value whose percent has a fractional part loses
        /// it.
        /// </summary>
        private static string P(float coefficient) => (100f * coefficient).ToString("0");

        /// <summary>
        /// Each pass adds every key for its language. The Spanish pass reads nothing the English
        /// pass wrote, so their order only decides which Add calls come first.
        /// </summary>
        public static void Init()
        {
            AddEnglish();
            AddSpanish();
        }

        private static void AddEnglish()
        {
            // Every key is this prefix joined to a suffix. It must match the prefix in the Spanish
            // pass, character for character, or the two languages fill different keys.
            var token = "QUANENIA_NARUTOSHIPPUDEN_";
            // Environment.NewLine is "\r\n" on Windows and "\n" elsewhere. Two in a row leave a
            // blank line between the paragraphs of the long description.
            var newLine = Environment.NewLine;

            Modules.Language.Add(token + "NAME", "Naruto (Shippuden)");
            // Each "< ! >" paragraph is built by concatenation, where an int such as 4 becomes "4"
            // and P(0.1f) becomes "10". The text ends with two more line breaks after the last
            // paragraph.
            Modules.Language.Add(token + "DESCRIPTION", "Naruto never fights alone: his shadow clones fight beside him, and everything they learn comes back to him.<color=#CCD3E0>" + newLine + newLine
                + "< ! > Your combo's finisher leaves a shadow clone behind (up to " + 4 + "). They copy your items and go after whatever you hit."
                + newLine + newLine + "< ! > Every clone that's gone hands you its experience: you strike faster, and your next Rasengan hits harder (the ×N by the crosshair)."
                + newLine + newLine + "< ! > Your clones' Rasengans crash into the same enemy as yours."
                + newLine + newLine + "< ! > The Rasen-Shuriken spends your experience for more than the Rasengan, but its backlash throws you back and costs " + P(0.1f) + "% of your health."
                + newLine + newLine + "< ! > Chakra control: hold Jump against a wall to run on it."
                + newLine + newLine + "< ! > Getting hurt, losing clones and killing fill the Kyuubi's chakra: press X to become the Four-Tails. It costs you your clones."
                + newLine + newLine);
            Modules.Language.Add(token + "SUBTITLE", "The Unpredictable Ninja");
            Modules.Language.Add(token + "LORE", "He came back to the Leaf after two years of training, still unable to form a Rasengan with one hand. So he never forms it alone: there's always another of him to help.");
            Modules.Language.Add(token + "OUTRO_FLAVOR", "..and so he left, a thousand of him cheering at once.");
            Modules.Language.Add(token + "OUTRO_FAILURE", "..and so he vanished, in a puff of smoke.");

            Modules.Language.Add(token + "CLONE_NAME", "Shadow Clone");

            Modules.Language.Add(token + "SKIN_SASUKE_NAME", "Sasuke's Outfit");
            Modules.Language.Add(token + "SKIN_CLOAK_NAME", "Hokage Cloak");

            // Passive
              Modules.Language.Add(token + "PASSIVE_NAME", "Shadow Clones");
              // Percents here come from P: 0.4 gives "40" and 0.35 gives "35". The duration 8f
              // uses the "0" format and prints "8", while 10 is concatenated as an int.
              Modules.Language.Add(token + "PASSIVE_DESCRIPTION",
                  "Your combo's finisher leaves a <style=cIsUtility>shadow clone</style> (up to " + 4 + "): it copies your items, with <style=cIsHealth>" + P(0.4f) + "% of your health</style> and <style=cIsDamage>" + P(0.35f) + "% of your damage</style>. "
                  + "<style=cIsUtility>Experience</style>: every clone that's gone gives <style=cIsDamage>+" + P(0.06f) + "% attack speed</style> (" + 8f.ToString("0") + "s, up to " + 10 + ") and <style=cIsDamage>1 point for every blow it landed</style>, which your Rasengan and Rasen-Shuriken spend.");

              // Primary — Uzumaki Combo
              Modules.Language.Add(token + "PRIMARY_COMBO_NAME", "Uzumaki Combo");
              // With the factor of 100, the values print as 1.5 to "150", 0.8 to "80", 3.2 to
              // "320" and 3 to "300". The range 5f with "0" prints "5"; the same P(1.5f) appears
              // for both ground and air blows.
              Modules.Language.Add(token + "PRIMARY_COMBO_DESCRIPTION",
                  "<style=cIsUtility>Agile.</style> Four blows for <style=cIsDamage>" + P(1.5f) + "%</style> (a clone joins the 2nd and 3rd for <style=cIsDamage>" + P(0.8f) + "%</style>) and a finisher for <style=cIsDamage>" + P(3.2f) + "%</style> that knocks back and leaves a clone. Your clones finish with you. "
                  + "In the air, blows for <style=cIsDamage>" + P(1.5f) + "%</style>; looking down, a diving kick: <style=cIsDamage>" + P(3f) + "%</style> in " + 5f.ToString("0") + "m.");

              // Secondary — Rasengan
              Modules.Language.Add(token + "SECONDARY_RASENGAN_NAME", "Rasengan");
              // 5.5f uses "0.#", so one optional decimal is kept and it prints "5.5", while a
              // whole value such as 5f would print "5" with no trailing point. P(0.75f) gives "75"
              // and P(4.5f) gives "450".
              Modules.Language.Add(token + "SECONDARY_RASENGAN_DESCRIPTION",
                  "Charge up to " + 12f.ToString("0") + "m: it <style=cIsDamage>drills</style> " + 4 + " times for <style=cIsDamage>" + P(0.75f) + "%</style>, then bursts for <style=cIsDamage>" + P(4.5f) + "%</style> in " + 5.5f.ToString("0.#") + "m, <style=cIsDamage>stunning</style>. "
                  + "Spends your experience: <style=cIsDamage>+" + P(0.4f) + "% a point</style>. Every clone of yours charges the same enemy with its own.");

              // Utility - Henge: Fuma Shuriken
              Modules.Language.Add(token + "UTILITY_FUMA_NAME", "Henge: Fuma Shuriken");
              // "0.#" prints 1.6f as "1.6", and P(2.5f) gives "250".
              Modules.Language.Add(token + "UTILITY_FUMA_DESCRIPTION",
                  "Become a giant Fuma shuriken and fly for up to " + 1.6f.ToString("0.#") + "s, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>" + P(2.5f) + "%</style> to every enemy you cut through. Press again to come out.");

              // Special - Wind Style Rasen-Shuriken
              Modules.Language.Add(token + "SPECIAL_RASENSHURIKEN_NAME", "Wind Style: Rasen-Shuriken");
              // The literal 2 is used twice with different meanings: the number of clones that
              // form the sphere, and the extra cuts per clone. P(8f) gives "800", P(0.8f) gives
              // "80" and P(0.7f) gives "70".
              Modules.Language.Add(token + "SPECIAL_RASENSHURIKEN_DESCRIPTION",
                  "Form it with <style=cIsUtility>" + 2 + " of your clones</style> and charge up to " + 20f.ToString("0") + "m: a " + 7f.ToString("0") + "m sphere drags enemies in, <style=cIsDamage>cuts " + 8 + " times for " + P(0.8f) + "%</style> (+" + 2 + " a clone) and bursts for <style=cIsDamage>" + P(8f) + "%</style>. "
                  + "Spends your experience: <style=cIsDamage>+" + P(0.7f) + "% a point</style>. Every cut gives 1 point. <style=cIsHealth>Throws you back and costs " + P(0.1f) + "% of your max health.</style>");

              // Special 2 - Uzumaki Naruto Rendan
              Modules.Language.Add(token + "SPECIAL_RENDAN_NAME", "Uzumaki Naruto Rendan");
              // P(1.5f) gives "150", P(8f) gives "800" and P(6f) gives "600". Both the kicking
              // clones and the new clones are the literal 4.
              Modules.Language.Add(token + "SPECIAL_RENDAN_DESCRIPTION",
                  "Rush the enemy nearest the crosshair: " + 4 + " clones kick it into the air for <style=cIsDamage>" + P(1.5f) + "%</style> each (+1 kick per real clone of yours), "
                  + "then your heel comes down for <style=cIsDamage>" + P(8f) + "%</style> and a <style=cIsDamage>" + P(6f) + "%</style> shockwave in " + 8f.ToString("0") + "m, and you land among <style=cIsUtility>" + 4 + " new shadow clones</style> (the ones you had hand you what they learned). Bosses aren't lifted.");

              // Utility — Talk no Jutsu
              Modules.Language.Add(token + "UTILITY_TALK_NAME", "Talk no Jutsu");
              // "0.0" always keeps one decimal, so 0.5f prints "0.5"; 3f and 50f with "0" print
              // "3" and "50".
              Modules.Language.Add(token + "UTILITY_TALK_DESCRIPTION",
                  "Hold out your hand and talk for " + 3f.ToString("0") + "s, <style=cIsUtility>invulnerable</style>: enemies within " + 50f.ToString("0") + "m are <style=cIsUtility>stunned</style>, listening (not bosses). Your clones keep hitting them. "
                  + "Jump or press again to stop; after " + 0.5f.ToString("0.0") + "s, moving or any skill stops it too.");
        }

        /// <summary>
        /// Mirrors the English pass key for key and in the same order. It calls the local
        /// two-argument AddSpanish overload rather than Modules.Language.Add, so each string is
        /// registered once per code in spanishLanguages.
        /// </summary>
        private static void AddSpanish()
        {
            // Must equal the English prefix so each Spanish string lands on the key its English
            // counterpart uses.
            var token = "QUANENIA_NARUTOSHIPPUDEN_";
            var newLine = Environment.NewLine;

            AddSpanish(token + "NAME", "Naruto (Shippuden)");
            // Same paragraphs and numbers as the English description. Only the wording differs, so
            // a figure changed there has to be changed here as well.
            AddSpanish(token + "DESCRIPTION", "Naruto nunca pelea solo: sus clones de sombra luchan a su lado, y todo lo que aprenden vuelve a él.<color=#CCD3E0>" + newLine + newLine
                + "< ! > El remate de tu combo deja un clon de sombra (hasta " + 4 + "). Copian tus objetos y atacan a lo que golpeas."
                + newLine + newLine + "< ! > Cada clon que se deshace te da su experiencia: golpeas más rápido y tu siguiente Rasengan pega más (el ×N junto a la mira)."
                + newLine + newLine + "< ! > Los Rasengan de tus clones caen sobre el mismo enemigo que el tuyo."
                + newLine + newLine + "< ! > El Rasen-Shuriken gasta tu experiencia por más que el Rasengan, pero su retroceso te lanza hacia atrás y te cuesta el " + P(0.1f) + "% de tu vida."
                + newLine + newLine + "< ! > Control del chakra: mantén Saltar contra una pared para correr por ella."
                + newLine + newLine + "< ! > Recibir daño, perder clones y matar llena el chakra del Kyūbi: pulsa X para convertirte en el Cuatro Colas. Te cuesta tus clones."
                + newLine + newLine);
            AddSpanish(token + "SUBTITLE", "El ninja más imprevisible");
            AddSpanish(token + "LORE", "Volvió a la Hoja tras dos años de entrenamiento, sin saber aún formar un Rasengan con una sola mano. Así que nunca lo forma solo: siempre hay otro como él para ayudar.");
            AddSpanish(token + "OUTRO_FLAVOR", "..y así se fue, mil de él vitoreando a la vez.");
            AddSpanish(token + "OUTRO_FAILURE", "..y así desapareció, en una nube de humo.");

            AddSpanish(token + "CLONE_NAME", "Clon de sombra");

            AddSpanish(token + "SKIN_SASUKE_NAME", "Atuendo de Sasuke");
            AddSpanish(token + "SKIN_CLOAK_NAME", "Capa de Hokage");

              AddSpanish(token + "PASSIVE_NAME", "Clones de sombra");
              // Uses the same literals as the English passive: "40", "35", "6", "8" and 10. Units
              // here take a space before "s", which the English text does not.
              AddSpanish(token + "PASSIVE_DESCRIPTION",
                  "El remate de tu combo deja un <style=cIsUtility>clon de sombra</style> (hasta " + 4 + "): copia tus objetos, con el <style=cIsHealth>" + P(0.4f) + "% de tu vida</style> y el <style=cIsDamage>" + P(0.35f) + "% de tu daño</style>. "
                  + "<style=cIsUtility>Experiencia</style>: cada clon que se deshace da <style=cIsDamage>+" + P(0.06f) + "% de velocidad de ataque</style> (" + 8f.ToString("0") + " s, hasta " + 10 + ") y <style=cIsDamage>1 punto por cada golpe que acertó</style>, que gastan tu Rasengan y tu Rasen-Shuriken.");

              AddSpanish(token + "PRIMARY_COMBO_NAME", "Combo Uzumaki");
              AddSpanish(token + "PRIMARY_COMBO_DESCRIPTION",
                  "<style=cIsUtility>Ágil.</style> Cuatro golpes de <style=cIsDamage>" + P(1.5f) + "%</style> (un clon se suma al 2.º y al 3.º con <style=cIsDamage>" + P(0.8f) + "%</style>) y un remate de <style=cIsDamage>" + P(3.2f) + "%</style> que empuja y deja un clon. Tus clones rematan contigo. "
                  + "En el aire, golpes de <style=cIsDamage>" + P(1.5f) + "%</style>; mirando abajo, una patada en picado: <style=cIsDamage>" + P(3f) + "%</style> en " + 5f.ToString("0") + " m.");

              AddSpanish(token + "SECONDARY_RASENGAN_NAME", "Rasengan");
              // Same values as the English Rasengan text: 12 m, 4 hits, "75", "450", "5.5" and
              // "40". Spanish units are written with a space, as in "12 m".
              AddSpanish(token + "SECONDARY_RASENGAN_DESCRIPTION",
                  "Embistes hasta " + 12f.ToString("0") + " m: <style=cIsDamage>taladra</style> " + 4 + " veces con <style=cIsDamage>" + P(0.75f) + "%</style> y estalla con <style=cIsDamage>" + P(4.5f) + "%</style> en " + 5.5f.ToString("0.#") + " m, <style=cIsDamage>aturde</style>. "
                  + "Gasta tu experiencia: <style=cIsDamage>+" + P(0.4f) + "% por punto</style>. Cada clon tuyo embiste al mismo enemigo con el suyo.");

              AddSpanish(token + "UTILITY_FUMA_NAME", "Henge: shuriken Fūma");
              AddSpanish(token + "UTILITY_FUMA_DESCRIPTION",
                  "Te conviertes en un shuriken Fūma gigante y vuelas hasta " + 1.6f.ToString("0.#") + " s, <style=cIsUtility>invulnerable</style>: <style=cIsDamage>" + P(2.5f) + "%</style> a cada enemigo que atraviesas. Pulsa otra vez para salir.");

              AddSpanish(token + "SPECIAL_RASENSHURIKEN_NAME", "Fūton: Rasen-Shuriken");
              // Keeps both meanings of the literal 2 from the English text: clones used to form
              // the sphere, and extra cuts per clone.
              AddSpanish(token + "SPECIAL_RASENSHURIKEN_DESCRIPTION",
                  "Lo formas con <style=cIsUtility>" + 2 + " de tus clones</style> y embistes hasta " + 20f.ToString("0") + " m: una esfera de " + 7f.ToString("0") + " m atrae a los enemigos, <style=cIsDamage>corta " + 8 + " veces con " + P(0.8f) + "%</style> (+" + 2 + " por clon) y estalla con <style=cIsDamage>" + P(8f) + "%</style>. "
                  + "Gasta tu experiencia: <style=cIsDamage>+" + P(0.7f) + "% por punto</style>. Cada corte da 1 punto. <style=cIsHealth>Te lanza hacia atrás y te cuesta el " + P(0.1f) + "% de tu vida máxima.</style>");

              AddSpanish(token + "SPECIAL_RENDAN_NAME", "Uzumaki Naruto Rendan");
              AddSpanish(token + "SPECIAL_RENDAN_DESCRIPTION",
                  "Te lanzas al enemigo más cercano a la mira: " + 4 + " clones lo patean hacia arriba con <style=cIsDamage>" + P(1.5f) + "%</style> cada uno (+1 patada por cada clon real tuyo), "
                  + "y rematas con un talonazo de <style=cIsDamage>" + P(8f) + "%</style> y una onda de <style=cIsDamage>" + P(6f) + "%</style> en " + 8f.ToString("0") + " m, y aterrizas rodeado de <style=cIsUtility>" + 4 + " clones de sombra nuevos</style> (los que tenías te pasan lo que aprendieron). A los jefes no los levanta.");

              AddSpanish(token + "UTILITY_TALK_NAME", "Talk no Jutsu");
              // "0.0" prints 0.5f as "0.5" here as in English.
              AddSpanish(token + "UTILITY_TALK_DESCRIPTION",
                  "Tiendes la mano y hablas " + 3f.ToString("0") + " s, <style=cIsUtility>invulnerable</style>: los enemigos a " + 50f.ToString("0") + " m quedan <style=cIsUtility>aturdidos</style>, escuchándote (salvo los jefes). Tus clones siguen pegándoles. "
                  + "Salta o vuelve a pulsar para parar; pasados " + 0.5f.ToString("0.0") + " s, también al moverte o usar otra habilidad.");
        }

        /// <summary>
        /// "es-419" and "es-ES" are the standard tags for Latin American and European Spanish.
        /// Adding a tag to this array registers every Spanish string under it as well, with no
        /// other change. The static initializer has run by the time AddSpanish reads the array,
        /// even though it is declared after the methods that use it.
        /// </summary>
        private static readonly string[] spanishLanguages = new[] { "es-419", "es-ES" };

        /// <summary>
        /// The parameterless AddSpanish and this two-argument one are told apart by their parameter
        /// counts. This one fans a single key and text out to every code in spanishLanguages.
        /// </summary>
        private static void AddSpanish(string token, string text)
        {
            foreach (var language in spanishLanguages)
            {
                // Called once per language code, in array order, with the same key and text each
                // time. An empty array would register no Spanish text at all.
                Modules.Language.Add(token, text, language);
            }
        }
    }
}
