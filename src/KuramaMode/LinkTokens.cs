/*
 * Registers the link mode's names and descriptions in English and in two Spanish locales. Each
 * description is built by concatenating values from LinkStaticValues, so the printed numbers
 * follow the constants. Coefficients pass through P to become whole percentages, and other numbers
 * are formatted with "0" or "0.#".
 */
using NarutoShippudenMod.Modules;
namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
  public static class LinkTokens {
    // coefficient as a whole percentage
    static string P(float coefficient) => (100f * coefficient).ToString("0");
    // both Spanish variants get the same text
    static readonly string[] spanishLanguages = { "es-419", "es-ES" };
    /// <summary>
    /// The same text goes to every locale in the array, so another Spanish variant only needs
    /// adding there.
    /// </summary>
    static void AddSpanish(string token, string text) {
      foreach (string language in spanishLanguages) {
        Language.Add(token, text, language);
      }
    }
    public static void Init() {
      // The link tokens use this prefix without the ITEM_ segment that the item tokens carry.
      string prefix = "QUANENIA_NARUTOSHIPPUDEN_";

      Language.Add(prefix + "LINK_NAME", "Kurama Link Mode");
      // allyCloakLinger is printed with "0.#" as a percent per second, so 1 shows as "1%" and 1.5
      // would show as "1.5%".
      Language.Add(prefix + "LINK_DESCRIPTION",
        "From <style=cIsUtility>mastery " + LinkStaticValues.linkLevel + "</style> the Kurama Chakra Mode becomes this. Everything the first stage gives, <style=cIsUtility>+" +
        LinkStaticValues.linkArmor.ToString("0") + " armor</style>, " +
        "and your cloak on every ally within " + LinkStaticValues.allyCloakRadius.ToString("0") + "m (their minions and your clones too): " +
        "<style=cIsUtility>+" + LinkStaticValues.allyCloakArmor.ToString("0") + " armor</style> and <style=cIsHealing>" +
        LinkStaticValues.allyCloakLinger.ToString("0.#") + "% health a second</style>.");
      Language.Add(prefix + "LINK_COMBO_NAME", "Kurama Link Combo");
      // With five coefficients this reads 4 blows of 160% and arms for 400%. The blow count is the
      // array length minus one, and only the first blow's value is shown.
      Language.Add(prefix + "LINK_COMBO_DESCRIPTION",
        "<style=cIsUtility>Agile.</style> Lunge at your target: " + (LinkStaticValues.comboDamageCoefficients.Length - 1) + " blows of <style=cIsDamage>" +
        P(LinkStaticValues.comboDamageCoefficients[0]) + "%</style> and Kurama's arms for <style=cIsDamage>" +
        P(LinkStaticValues.comboDamageCoefficients[LinkStaticValues.comboDamageCoefficients.Length - 1]) +
        "%</style>, <style=cIsDamage>stunning</style>.");
      Language.Add(prefix + "LINK_MINI_NAME", "Mini Tailed Beast Ball");
      // The numbers come from the mini constants: a 15 m rush, a 10 m pull, 500% in 8 m, and 2
      // charges.
      Language.Add(prefix + "LINK_MINI_DESCRIPTION",
        "Rush up to " + LinkStaticValues.miniDashDistance.ToString("0") + "m with it in your hand, any direction. Where it lands it <style=cIsUtility>collapses</style>, pulling enemies within " +
        LinkStaticValues.miniPullRadius.ToString("0") + "m in, then bursts: <style=cIsDamage>" + P(LinkStaticValues.miniDamageCoefficient) + "%</style> in " +
        LinkStaticValues.miniBlastRadius.ToString("0") + "m. <style=cIsUtility>" + LinkStaticValues.miniCharges + " charges</style>.");
      Language.Add(prefix + "LINK_HEAD_NAME", "Kurama's Head");
      // headDuration and headTickInterval use "0.#", giving 1.5 s and 0.3 s. The two coefficients
      // give 100% and 400%.
      Language.Add(prefix + "LINK_HEAD_DESCRIPTION",
        "Kurama's whole head covers you for " + LinkStaticValues.headDuration.ToString("0.#") + "s: <style=cIsUtility>block all damage</style>. It shoves what's ahead (<style=cIsDamage>" +
        P(LinkStaticValues.headTickDamageCoefficient) + "%</style> each " + LinkStaticValues.headTickInterval.ToString("0.#") + "s) and bites at the end: <style=cIsDamage>" +
        P(LinkStaticValues.biteDamageCoefficient) + "%</style>, <style=cIsDamage>stunning</style>.");
      Language.Add(prefix + "LINK_BIJUU_NAME", "Tailed Beast Ball");
      // The half-damage wording is written out and not built from bijuuDamageTaken. The numbers
      // around it are built from constants and print 800%, 2 s, 2500%, 18 m and a 1 s comboWindow.
      Language.Add(prefix + "LINK_BIJUU_DESCRIPTION",
        "Hold to charge it in Kurama's mouth, <style=cIsUtility>taking half damage</style>. Quick: <style=cIsDamage>" +
        P(LinkStaticValues.bijuuQuickDamageCoefficient) + "%</style> on the first hit. Charged (" + LinkStaticValues.bijuuFullCharge.ToString("0") +
        "s): it drags everything along its path, then bursts for <style=cIsDamage>" + P(LinkStaticValues.bijuuChargedDamageCoefficient) + "%</style> in " +
        LinkStaticValues.bijuuChargedBlastRadius.ToString("0") + "m. " +
        "Used during Kurama's Head (or " + LinkStaticValues.comboWindow.ToString("0") + "s after): <style=cIsUtility>fully charged at once</style>.");

      // The Spanish texts rebuild the same numbers from the same constants, so they stay in step
      // with the English ones.
      AddSpanish(prefix + "LINK_NAME", "Modo Enlace con Kurama");
      AddSpanish(prefix + "LINK_DESCRIPTION",
        "Desde la <style=cIsUtility>maestría " + LinkStaticValues.linkLevel + "</style> el Modo Chakra de Kurama pasa a ser este. Todo lo de la primera fase, <style=cIsUtility>+" +
        LinkStaticValues.linkArmor.ToString("0") + " de armadura</style>, " +
        "y tu manto en cada aliado a " + LinkStaticValues.allyCloakRadius.ToString("0") + " m (sus esbirros y tus clones también): " +
        "<style=cIsUtility>+" + LinkStaticValues.allyCloakArmor.ToString("0") + " de armadura</style> y <style=cIsHealing>" +
        LinkStaticValues.allyCloakLinger.ToString("0.#") + " % de vida por segundo</style>.");
      AddSpanish(prefix + "LINK_COMBO_NAME", "Combo del Enlace");
      // Uses the same blow count and percentages as the English combo text.
      AddSpanish(prefix + "LINK_COMBO_DESCRIPTION",
        "<style=cIsUtility>Ágil.</style> Te lanzas a tu objetivo: " + (LinkStaticValues.comboDamageCoefficients.Length - 1) + " golpes de <style=cIsDamage>" +
        P(LinkStaticValues.comboDamageCoefficients[0]) + "%</style> y los brazos de Kurama de <style=cIsDamage>" +
        P(LinkStaticValues.comboDamageCoefficients[LinkStaticValues.comboDamageCoefficients.Length - 1]) +
        "%</style>, que <style=cIsDamage>aturden</style>.");
      AddSpanish(prefix + "LINK_MINI_NAME", "Mini Bijūdama");
      AddSpanish(prefix + "LINK_MINI_DESCRIPTION",
        "Embistes hasta " + LinkStaticValues.miniDashDistance.ToString("0") + " m con ella en la mano, en cualquier dirección. Donde impacta se <style=cIsUtility>colapsa</style> atrayendo a los enemigos a " +
        LinkStaticValues.miniPullRadius.ToString("0") + " m y luego estalla: <style=cIsDamage>" + P(LinkStaticValues.miniDamageCoefficient) + "%</style> en " +
        LinkStaticValues.miniBlastRadius.ToString("0") + " m. <style=cIsUtility>" + LinkStaticValues.miniCharges + " cargas</style>.");
      AddSpanish(prefix + "LINK_HEAD_NAME", "Cabeza de Kurama");
      AddSpanish(prefix + "LINK_HEAD_DESCRIPTION",
        "La cabeza entera de Kurama te cubre " + LinkStaticValues.headDuration.ToString("0.#") + " s: <style=cIsUtility>bloquea todo el daño</style>. Empuja lo que tiene delante (<style=cIsDamage>" +
        P(LinkStaticValues.headTickDamageCoefficient) + "%</style> cada " + LinkStaticValues.headTickInterval.ToString("0.#") + " s) y al final muerde: <style=cIsDamage>" +
        P(LinkStaticValues.biteDamageCoefficient) + "%</style>, <style=cIsDamage>aturde</style>.");
      AddSpanish(prefix + "LINK_BIJUU_NAME", "Bijūdama");
      AddSpanish(prefix + "LINK_BIJUU_DESCRIPTION",
        "Mantén para cargarla en la boca de Kurama, <style=cIsUtility>recibiendo la mitad de daño</style>. Rápida: <style=cIsDamage>" +
        P(LinkStaticValues.bijuuQuickDamageCoefficient) + "%</style> al primer impacto. Cargada (" + LinkStaticValues.bijuuFullCharge.ToString("0") +
        " s): arrastra todo lo que cruza y estalla con <style=cIsDamage>" + P(LinkStaticValues.bijuuChargedDamageCoefficient) + "%</style> en " +
        LinkStaticValues.bijuuChargedBlastRadius.ToString("0") + " m. " +
        "Usada con la Cabeza de Kurama (o " + LinkStaticValues.comboWindow.ToString("0") + " s después): <style=cIsUtility>sale cargada al instante</style>.");
    }
  }
}
