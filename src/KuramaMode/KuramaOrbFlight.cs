/*
 * animates one thrown orb as an effect: data.origin is where it leaves, data.start where it lands,
 * genericFloat the flight time, genericUInt the slot it came from, and the networked reference the
 * thrower. Start spawns a copy of the rasengan orb and a ChakraArmLine from the thrower's arm
 * root. Update runs three phases: for orbReachTime the arm reaches from the chest to the orb,
 * which keeps following its slot; then the orb arcs to its mark with the arm tip riding on it;
 * then the tip returns to the hand over 0.18 s and the line is removed. The orb copy is destroyed
 * on arrival, and OnDestroy clears both if the effect ends early.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

public class KuramaOrbFlight : MonoBehaviour
{
    private Vector3 from, to;
    private float age, time = KuramaStaticValues.orbFlightTime;
    private GameObject orb;
    private ChakraArmLine arm;
    private Transform root;
    private const float pullBack = 0.18f;

    public static GameObject CreatePrefab()
    {
        var prefab = new GameObject("KuramaOrbFlight");
        var owned = R2API.PrefabAPI.InstantiateClone(prefab, "KuramaOrbFlight", false);
        Object.DestroyImmediate(prefab);

        owned.AddComponent<EffectComponent>().applyScale = false;
        owned.GetComponent<EffectComponent>().positionAtReferencedTransform = false;
        owned.GetComponent<EffectComponent>().parentToReferencedTransform = false;
        var attributes = owned.AddComponent<VFXAttributes>();
        attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
        attributes.DoNotPool = true;
        owned.AddComponent<DestroyOnTimer>().duration = 1f;
        owned.AddComponent<KuramaOrbFlight>();

        Content.CreateAndAddEffectDef(owned);
        return owned;
    }

    // which orb was thrown, so its start follows the place it is leaving
    int slot = -1;
    CharacterBody owner;

    void Start()
    {
        var effectComponent = GetComponent<EffectComponent>();
        var data = effectComponent ? effectComponent.effectData : null;
        from = data != null ? data.origin : transform.position;
        to = data != null ? data.start : transform.position;
        // only values above 0.01 replace the default orbFlightTime.
        if (data != null && data.genericFloat > 0.01f)
            time = data.genericFloat;

        if (ShippudenAssets.rasenganOrbPrefab)
        {
            orb = Instantiate(ShippudenAssets.rasenganOrbPrefab, from, Quaternion.identity);
            // uses the same scale as the orbs drawn waiting in their slots.
            orb.transform.localScale = ShippudenAssets.rasenganOrbPrefab.transform.localScale * KuramaOrbs.drawnScale;
        }

        var ownerObject = data != null ? data.ResolveNetworkedObjectReference() : null;
        owner = ownerObject ? ownerObject.GetComponent<CharacterBody>() : null;
        // the slot is read only when the thrower resolves; otherwise it stays -1 and the start
        // point stays fixed.
        if (owner && data != null) slot = (int)data.genericUInt;

        root = owner ? KuramaOrbs.ArmRoot(owner) : null;
        if (owner) Util.PlaySound(KuramaSounds.orbThrow, owner.gameObject);
        if (root)
        {
            arm = ChakraArmLine.Create(root, true);
            if (arm)
            {
                // the arm that threw it, carrying it along
                arm.thickness = 0.45f;
                arm.tip = root.position;
            }
        }
    }

    void Update()
    {
        age += Time.deltaTime;

        // the first stretch belongs to the arm and not to the orb: it reaches from the chest
        // to the orb, which stays in its place until the throw begins
        if (age < KuramaStaticValues.orbReachTime)
        {
            // SlotPoint bobs and turns with the body, so during the reach the start keeps pace
            // with the waiting orb.
            if (owner && slot >= 0) from = KuramaOrbs.SlotPoint(owner, slot);
            if (orb) orb.transform.position = from;
            if (arm)
            {
                var along = Mathf.Clamp01(age / KuramaStaticValues.orbReachTime);
                var start = root ? root.position : from;
                // eased out: at half the reach time the tip is 75 % of the way from the chest to
                // the orb.
                arm.tip = Vector3.Lerp(start, from, 1f - (1f - along) * (1f - along));
            }
            return;
        }

        // counts from the end of the reach; with a 0.5 s flight, 0.25 s after the reach progress
        // is 0.5.
        var progress = Mathf.Clamp01((age - KuramaStaticValues.orbReachTime) / time);
        // the arc adds sin(progress * PI) * 1.5, so the orb is 1.5 units above the straight line
        // at mid flight and exactly on it at both ends.
        var position = Vector3.Lerp(from, to, progress) + Vector3.up * Mathf.Sin(progress * Mathf.PI) * 1.5f;
        if (orb)
        {
            orb.transform.position = position;
            if (progress >= 1f) Destroy(orb);
        }

        // the hand comes back along the line the orb left, and the line goes out with the pull
        if (arm)
        {
            if (progress < 1f)
            {
                arm.tip = position;
            }
            else
            {
                // measured from arrival and linear: halfway through the 0.18 s the tip is half way
                // from the mark back to the hand.
                var back = Mathf.Clamp01((age - KuramaStaticValues.orbReachTime - time) / pullBack);
                var start = root ? root.position : from;
                arm.tip = Vector3.Lerp(to, start, back);
                if (back >= 1f)
                {
                    Destroy(arm.gameObject);
                    // clearing the field stops further tip updates and keeps OnDestroy from
                    // destroying it again.
                    arm = null;
                }
            }
        }
    }

    void OnDestroy()
    {
        if (orb) Destroy(orb);
        if (arm) Destroy(arm.gameObject);
    }
}
