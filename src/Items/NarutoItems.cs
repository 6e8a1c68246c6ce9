/*
 * Registers three items at load. Each item's own setup runs first. An ItemDef is then built and
 * registered for each, with an icon from the asset bundle and a pickup model, and two drop tables
 * each pair the Rasengan item with one of the other two. English and Spanish texts are added last.
 * Pickup models come from Pickup, which copies a source model into an inactive holder, strips its
 * colliders, fits it to a fixed size and adds panel framing before cloning it into a prefab. After
 * Init, a global inventory hook keeps every body's three item behaviors matched to its item
 * counts.
 */
using System;
using UnityEngine;
using RoR2;
using R2API;
using NarutoShippudenMod.Modules;
using Language = NarutoShippudenMod.Modules.Language;
namespace NarutoShippudenMod.Survivors.NarutoShippuden.Items {
  public static class NarutoItems {
    /// <summary>
    /// Prefix of every item token. CreateItem appends the item key and a suffix, so RASENGAN
    /// becomes this prefix plus RASENGAN_NAME, which is the same key AddTokens writes with R +
    /// "NAME".
    /// </summary>
    public const string TOKEN = "QUANENIA_NARUTOSHIPPUDEN_ITEM_";

    /// <summary>
    /// These are assigned by Init and are null until then. OnInventoryChanged reads all three on
    /// every inventory change.
    /// </summary>
    public static ItemDef rasengan;
    public static ItemDef redCloak;
    public static ItemDef sharedChakra;

    /// <summary>
    /// Rasengan or Red Cloak, with equal weight.
    /// </summary>
    public static ExplicitPickupDropTable dropTable;

    /// <summary>
    /// Rasengan or Shared Chakra, with equal weight.
    /// </summary>
    public static ExplicitPickupDropTable kcmDropTable;

    /// <summary>
    /// The items' own content first, then their defs with pickup models, the rival's two drop
    /// tables (Red Cloak for the Four-Tails branch, Shared Chakra for the Kurama branch), the texts,
    /// and the hook that keeps each body's behaviors in step with its inventory.
    /// </summary>
    public static void Init(AssetBundle bundle) {
      // Each item class sets itself up from the bundle here, before its PickupModel is called on
      // the lines below.
      RasenganItem.Init(bundle);
      RedCloakItem.Init(bundle);
      SharedChakraItem.Init(bundle);
      // Icons are loaded by asset name. A name missing from the bundle yields a null sprite, which
      // CreateItem only warns about.
      rasengan = CreateItem("NarutoShippudenRasengan", "RASENGAN", bundle.LoadAsset<Sprite>("texNarutoShippudenRasenganReadyBuffIcon"), RasenganItem.PickupModel());
      redCloak = CreateItem("NarutoShippudenRedCloak", "REDCLOAK", bundle.LoadAsset<Sprite>("texNarutoShippudenRedCloakBuffIcon"), RedCloakItem.PickupModel());
      sharedChakra = CreateItem("NarutoShippudenSharedChakra", "SHAREDCHAKRA", bundle.LoadAsset<Sprite>("texNarutoShippudenSharedChakraBuffIcon"), SharedChakraItem.PickupModel());
      dropTable = Table("NarutoShippudenBossDropTable", rasengan, redCloak);
      kcmDropTable = Table("NarutoShippudenKcmDropTable", rasengan, sharedChakra);
      AddTokens();
      // From here on, every inventory change on any body runs OnInventoryChanged, which reads the
      // three defs assigned above.
      CharacterBody.onBodyInventoryChangedGlobal += OnInventoryChanged;
    }

    static ExplicitPickupDropTable Table(string name, ItemDef one, ItemDef other) {
      // The table is created at runtime rather than loaded. DontUnloadUnusedAsset keeps Unity's
      // unused-asset unload from removing it while nothing else references it.
      var table = ScriptableObject.CreateInstance<ExplicitPickupDropTable>();
      table.name = name;
      table.hideFlags = HideFlags.DontUnloadUnusedAsset;
      table.canDropBeReplaced = false;
      // With both weights at 1f, a roll gives each item half the time.
      table.pickupEntries = new ExplicitPickupDropTable.PickupDefEntry[] {
        new ExplicitPickupDropTable.PickupDefEntry { pickupDef = one, pickupWeight = 1f },
        new ExplicitPickupDropTable.PickupDefEntry { pickupDef = other, pickupWeight = 1f }
      };
      return table;
    }

    static void OnInventoryChanged(CharacterBody body) {
      // Null or destroyed bodies and bodies without an inventory are skipped, since Unity's bool
      // conversion covers both.
      if (!body || !body.inventory) return;
      // Every change passes the effective count of all three items, zero included, so each
      // behavior follows its item whichever one actually changed.
      body.AddItemBehavior<RasenganItem.Behavior>(body.inventory.GetItemCountEffective(rasengan));
      body.AddItemBehavior<RedCloakItem.Behavior>(body.inventory.GetItemCountEffective(redCloak));
      body.AddItemBehavior<SharedChakraItem.Behavior>(body.inventory.GetItemCountEffective(sharedChakra));
    }
    /// <summary>
    /// When no tags are given, params supplies an empty array, so the three items built by Init
    /// carry no tags.
    /// </summary>
    static ItemDef CreateItem(string name, string token, Sprite icon, GameObject model, params ItemTag[] tags) {
      var def = ScriptableObject.CreateInstance<ItemDef>();
      def.name = name;
      // All four tokens follow one pattern. For example, REDCLOAK gives ..._ITEM_REDCLOAK_NAME,
      // _PICKUP, _DESC and _LORE, matching the F prefix in AddTokens.
      def.nameToken = TOKEN + token + "_NAME";
      def.pickupToken = TOKEN + token + "_PICKUP";
      def.descriptionToken = TOKEN + token + "_DESC";
      def.loreToken = TOKEN + token + "_LORE";
      KizunaMod.Ichiraku.KizunaTier.Assign(def);
      def.pickupIconSprite = icon;
      def.pickupModelPrefab = model;
      def.canRemove = true;
      def.hidden = false;
      def.tags = tags;
      def.requiredExpansion = KizunaMod.KizunaExpansion.def;

      // A missing icon only logs a warning, and the item is still registered below.
      if (!icon) Log.Warning("item " + name + ": no icon in the bundle");

      Content.AddItemDef(def);
      return def;
    }

    // Builds the pickup prefab: the model sits inside a holder, stripped of colliders,
    // scaled to the given size and framed for the model panel.
    internal static GameObject Pickup(string name, GameObject source, float size, Action<Transform, float> add = null) {
      // The holder starts inactive, so everything parented under it, including the instantiated
      // source, stays inactive and its components do not wake while the copy is edited.
      var holder = new GameObject(name + "Holder");
      holder.SetActive(false);

      var spin = new GameObject(name);
      spin.transform.SetParent(holder.transform, false);

      if (source) {
        // Instantiated in spin's local space. Position and rotation are then zeroed, so any offset
        // on the source root is dropped.
        var model = UnityEngine.Object.Instantiate(source, spin.transform, false);
        model.name = "Model";
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;

        foreach (var collider in model.GetComponentsInChildren<Collider>(true)) {
          // DestroyImmediate is used rather than Destroy, because a deferred destroy would leave
          // the colliders in place for the clone made below.
          UnityEngine.Object.DestroyImmediate(collider);
        }
        // particles follow the model's scale
        foreach (var system in model.GetComponentsInChildren<ParticleSystem>(true)) {
          var main = system.main;
          main.scalingMode = ParticleSystemScalingMode.Hierarchy;
        }
        // The callback receives the model and its unscaled extent. Anything it adds is then
        // measured and scaled together with the model.
        if (add != null) add(model.transform, Across(model));
        Lead(model.transform);

        // every source is fitted to the same footprint
        float across = Across(model);
        // An extent at or below 0.001, including 0 when no mesh was found, leaves the scale
        // untouched instead of dividing by almost nothing.
        if (across > 0.001f) model.transform.localScale = Vector3.one * (size / across);
      }

      // Framing is added even without a source, so every prefab built here has panel parameters.
      Frame(spin, size);

      // The clone becomes the returned prefab. Destroying the holder then removes the working
      // copy, with spin and model under it.
      var result = PrefabAPI.InstantiateClone(spin, name, false);
      UnityEngine.Object.Destroy(holder);
      return result;
    }

    // camera framing for the model panel
    internal static void Frame(GameObject root, float size) {
      // The focus sits at the root origin, and the camera sits above and behind it in proportion
      // to size. For example, size 2 puts the camera at (0, 0.7, -4.4) with distance limits of 2.4
      // to 8.
      var focus = new GameObject("FocusPoint");
      focus.transform.SetParent(root.transform, false);
      var position = new GameObject("CameraPosition");
      position.transform.SetParent(root.transform, false);
      position.transform.localPosition = new Vector3(0, size * 0.35f, -size * 2.2f);

      var panel = root.AddComponent<ModelPanelParameters>();
      panel.focusPointTransform = focus.transform;
      panel.cameraPositionTransform = position.transform;
      panel.modelRotation = Quaternion.identity;
      panel.minDistance = size * 1.2f;
      panel.maxDistance = size * 4f;
    }

    // the largest rendered mesh, and each of its parents up to the model, goes first among its siblings
    static void Lead(Transform model) {
      // Volume is taken from mesh bounds times lossy scale, so a mesh scaled up in the hierarchy
      // can outrank a bigger one that is scaled down. Filters without a MeshRenderer are ignored,
      // and a tie keeps the first one found.
      MeshFilter largest = null;
      float largestVolume = 0f;
      foreach (var filter in model.GetComponentsInChildren<MeshFilter>(true)) {
        if (!filter.sharedMesh || !filter.GetComponent<MeshRenderer>()) continue;
        var extent = Vector3.Scale(filter.sharedMesh.bounds.size, filter.transform.lossyScale);
        float volume = Mathf.Abs(extent.x * extent.y * extent.z);
        if (volume > largestVolume) {
          largestVolume = volume;
          largest = filter;
        }
      }
      // Walks from the chosen mesh up to the model, but not including it. If no mesh qualifies,
      // nothing is reordered.
      for (Transform t = largest ? largest.transform : null; t && t != model; t = t.parent) {
        t.SetAsFirstSibling();
      }
    }

    // largest extent of all meshes in the model's own space, from the mesh bounds
    static float Across(GameObject model) {
      // Each mesh's corners are carried from mesh space through world space into the model's local
      // space, so the model's own transform, scale included, drops out of the result.
      var toLocal = model.transform.worldToLocalMatrix;
      var bounds = new Bounds();
      // A new Bounds is centered on the origin and would wrongly include it. That is why the first
      // corner replaces it rather than being encapsulated.
      bool first = false;
      foreach (var filter in model.GetComponentsInChildren<MeshFilter>(true)) {
        // Unlike Lead, this counts meshes that have no renderer.
        if (!filter.sharedMesh) continue;
        var local = filter.sharedMesh.bounds;
        var toMesh = toLocal * filter.transform.localToWorldMatrix;
        // The three low bits of i choose minus or plus extent on x, y and z, giving all eight
        // corners of the box.
        for (int i = 0; i < 8; i++) {
          var corner = local.center + Vector3.Scale(local.extents,
            new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
          var point = toMesh.MultiplyPoint3x4(corner);
          if (!first) { bounds = new Bounds(point, Vector3.zero); first = true; }
          else bounds.Encapsulate(point);
        }
      }
      // With no mesh at all this returns 0, which Pickup treats as nothing to scale.
      if (!first) return 0f;
      // Returns the longest side of the combined box. For example, sizes 1.2, 3 and 0.5 return 3.
      return Mathf.Max(bounds.size.x, Mathf.Max(bounds.size.y, bounds.size.z));
    }

    /// <summary>
    /// Each item's four texts are added once without a language code and again for es-419 and
    /// es-ES. The keys must match the tokens CreateItem built.
    /// </summary>
    static void AddTokens() {
      string sc = TOKEN + "SHAREDCHAKRA_";
      Language.Add(sc + "NAME", "Shared Chakra");
      Language.Add(sc + "PICKUP", "Using your Utility skill covers you and nearby allies in Kurama's golden cloak.");
      Language.Add(sc + "DESC", "Using your <style=cIsUtility>Utility skill</style> covers you and every ally within <style=cIsUtility>25m</style> (drones and turrets too) in the <style=cIsUtility>golden cloak</style> for <style=cIsUtility>5s</style>: <style=cIsUtility>+30 armor</style>, <style=cIsUtility>+20% movement speed</style> and <style=cIsHealing>2% health regenerated</style> per second. Recharges in <style=cIsUtility>10s</style>.\n<style=cStack>Level II:</style> <style=cIsUtility>8s</style> and <style=cIsUtility>+50 armor</style>.\n<style=cStack>Level III:</style> also <style=cIsDamage>+25% damage</style> while it lasts.");
      Language.Add(sc + "LORE", "In the war he gave the fox's chakra away by the handful, a golden cloak on every shinobi of the Alliance, and none of them was alone again. Kurama grumbled about it the whole time.");
      foreach (string l in new[] { "es-419", "es-ES" }) {
        Language.Add(sc + "NAME", "Chakra compartido", l);
        Language.Add(sc + "PICKUP", "Usar tu habilidad de utilidad os cubre a ti y a los aliados cercanos con el manto dorado de Kurama.", l);
        Language.Add(sc + "DESC", "Usar tu <style=cIsUtility>habilidad de utilidad</style> os cubre a ti y a todos los aliados a <style=cIsUtility>25 m</style> (drones y torretas incluidos) con el <style=cIsUtility>manto dorado</style> durante <style=cIsUtility>5 s</style>: <style=cIsUtility>+30 de armadura</style>, <style=cIsUtility>+20 % de velocidad de movimiento</style> y <style=cIsHealing>regeneráis un 2 % de vida</style> por segundo. Se recarga en <style=cIsUtility>10 s</style>.\n<style=cStack>Nivel II:</style> <style=cIsUtility>8 s</style> y <style=cIsUtility>+50 de armadura</style>.\n<style=cStack>Nivel III:</style> además <style=cIsDamage>+25 % de daño</style> mientras dura.", l);
        Language.Add(sc + "LORE", "En la guerra repartió el chakra del zorro a manos llenas, un manto dorado sobre cada shinobi de la Alianza, y ninguno volvió a estar solo. Kurama refunfuñó todo el rato.", l);
      }
      string R = TOKEN + "RASENGAN_", F = TOKEN + "REDCLOAK_";
      Language.Add(R + "NAME", "Rasengan");
      Language.Add(R + "PICKUP", "Activating your Primary skill also throws a Rasengan. A second and a third copy make it far greater.");
      Language.Add(R + "DESC",
        "Every <style=cIsUtility>4s</style>, activating your <style=cIsUtility>Primary skill</style> also throws a <style=cIsDamage>Rasengan</style>: <style=cIsDamage>1600%</style> base damage in a <style=cIsDamage>7m</style> radius.\n<style=cStack>Level II:</style> <style=cIsUtility>Big Ball Rasengan</style>: <style=cIsDamage>2400%</style> in <style=cIsDamage>12m</style>, dragging enemies in.\n<style=cStack>Level III:</style> <style=cIsUtility>Rasen-Shuriken</style>: <style=cIsDamage>3600%</style>, and a storm of blades stays for <style=cIsUtility>3s</style>, cutting for <style=cIsDamage>100%</style> every <style=cIsUtility>0.3s</style>.");
      Language.Add(R + "LORE", "A ball of chakra spun every way at once and held in the palm: no seals, no element, only control. The Fourth Hokage never finished it; his son made it his own, and it was still turning in his hand at the Valley of the End.");
      Language.Add(F + "NAME", "Red Cloak's Fury");
      Language.Add(F + "PICKUP", "Taking damage and killing fill your fury. Full, the Kyuubi's cloak quickens and heals you.");
      Language.Add(F + "DESC",
        "Losing health (<style=cIsDamage>5%</style> = <style=cIsDamage>10%</style> fury) and kills (<style=cIsDamage>5%</style>) fill your <style=cIsDamage>fury</style>. Full, the <style=cIsDamage>red cloak</style> covers you for <style=cIsUtility>10s</style>: <style=cIsDamage>+40% attack speed</style>, <style=cIsUtility>+40% movement speed</style>, <style=cIsHealing>3% health regenerated</style> per second.\n<style=cStack>Level II:</style> <style=cIsUtility>Four Tails</style>: <style=cIsUtility>14s</style>, burning everything within <style=cIsDamage>8m</style> for <style=cIsDamage>300%</style> per second.\n<style=cStack>Level III:</style> <style=cIsUtility>Kurama</style>: kills add <style=cIsUtility>1s</style>, and <style=cIsHealing>one lethal blow per cloak doesn't kill you</style>.");
      Language.Add(F + "LORE", "The fox's chakra seeps out when the boy is hurt, and it does not ask. First a red haze, then a cloak that boils on his skin and a tail at his back; the deeper the wound, the faster it comes. Whoever carries this has felt a little of that anger, and it heals them as it burns.");
      foreach (string l in new[] { "es-419", "es-ES" }) {
        Language.Add(R + "NAME", "Rasengan", l);
        Language.Add(R + "PICKUP", "Activar tu habilidad principal también lanza un Rasengan. Una segunda y una tercera copia lo hacen mucho mayor.", l);
        Language.Add(R + "DESC",
          "Cada <style=cIsUtility>4 s</style>, activar tu <style=cIsUtility>habilidad principal</style> lanza además un <style=cIsDamage>Rasengan</style>: <style=cIsDamage>1600 %</style> de daño base en <style=cIsDamage>7 m</style>.\n<style=cStack>Nivel II:</style> <style=cIsUtility>Ōdama Rasengan</style>: <style=cIsDamage>2400 %</style> en <style=cIsDamage>12 m</style>, y arrastra a los enemigos.\n<style=cStack>Nivel III:</style> <style=cIsUtility>Rasen-Shuriken</style>: <style=cIsDamage>3600 %</style>, y una tormenta de cuchillas permanece <style=cIsUtility>3 s</style> cortando un <style=cIsDamage>100 %</style> cada <style=cIsUtility>0,3 s</style>.", l);
        Language.Add(R + "LORE", "Una esfera de chakra que gira en todas direcciones a la vez, sujeta en la palma: sin sellos ni elemento, solo control. El Cuarto Hokage nunca la terminó; su hijo la hizo suya, y aún giraba en su mano en el Valle del Fin.", l);
        Language.Add(F + "NAME", "Furia del manto rojo", l);
        Language.Add(F + "PICKUP", "Recibir daño y matar llenan tu furia. Llena, el manto del Kyuubi te acelera y te cura.", l);
        Language.Add(F + "DESC",
          "Perder vida (<style=cIsDamage>5 %</style> = <style=cIsDamage>10 %</style> de furia) y matar (<style=cIsDamage>5 %</style>) llenan tu <style=cIsDamage>furia</style>. Llena, el <style=cIsDamage>manto rojo</style> te cubre <style=cIsUtility>10 s</style>: <style=cIsDamage>+40 % de velocidad de ataque</style>, <style=cIsUtility>+40 % de velocidad de movimiento</style>, <style=cIsHealing>regeneras un 3 % de vida</style> por segundo.\n<style=cStack>Nivel II:</style> <style=cIsUtility>Cuatro Colas</style>: <style=cIsUtility>14 s</style>, y quema todo en <style=cIsDamage>8 m</style> con un <style=cIsDamage>300 %</style> por segundo.\n<style=cStack>Nivel III:</style> <style=cIsUtility>Kurama</style>: matar añade <style=cIsUtility>1 s</style>, y <style=cIsHealing>un golpe mortal por manto no te mata</style>.", l);
        Language.Add(F + "LORE", "El chakra del zorro brota cuando el chico está herido, y no pide permiso. Primero una neblina roja, luego un manto que hierve sobre su piel y una cola a su espalda; cuanto más honda la herida, antes llega. Quien lleve esto ha sentido un poco de esa ira, y le cura mientras le quema.", l);
      }
    }
  }
}
