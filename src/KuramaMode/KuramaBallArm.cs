/*
 * draws the line for a grab as an effect, reading its hold time from genericFloat, the owner's
 * network id from genericUInt and the victim from the effect's networked object reference. Start
 * resolves both bodies and creates a ChakraArmLine at the owner's arm root. Update eases the tip
 * out to the victim's core, follows it while the victim lives, and on release pulls the tip back
 * to the hand and destroys the effect. OnDestroy removes the line's own object.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

// The one line the ball's grab is shown with: hand to victim while it is held, then pulled
// back to the hand.
public class KuramaBallArm : MonoBehaviour
{
    private CharacterBody owner, victim;
    private Transform root;
    private ChakraArmLine arm;
    private float age, hold = 4f;
    private float letGoAt = -1f;

    private const float pullBack = 0.2f;

    /// <summary>
    /// builds the effect from an empty object that is cloned and then discarded; the
    /// EffectComponent is set not to scale, move or parent to the referenced transform, which here
    /// is the victim.
    /// </summary>
    public static GameObject CreatePrefab()
    {
        var prefab = new GameObject("KuramaBallArm");
        var owned = R2API.PrefabAPI.InstantiateClone(prefab, "KuramaBallArm", false);
        Object.DestroyImmediate(prefab);

        owned.AddComponent<EffectComponent>().applyScale = false;
        owned.GetComponent<EffectComponent>().positionAtReferencedTransform = false;
        owned.GetComponent<EffectComponent>().parentToReferencedTransform = false;
        var attributes = owned.AddComponent<VFXAttributes>();
        attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
        attributes.DoNotPool = true;
        // the confine can end without anyone making it end here (the victim left another way)
        owned.AddComponent<DestroyOnTimer>().duration = 8f;
        owned.AddComponent<KuramaBallArm>();

        Content.CreateAndAddEffectDef(owned);
        return owned;
    }

    void Start()
    {
        var effectComponent = GetComponent<EffectComponent>();
        var data = effectComponent ? effectComponent.effectData : null;
        // with no effect data there is no owner or victim to resolve.
        if (data == null) { Destroy(gameObject); return; }

        // only values above 0.05 replace the default hold of 4 s, so zero keeps 4 s.
        if (data.genericFloat > 0.05f) hold = data.genericFloat;
        var ownerObject = Util.FindNetworkObject(new NetworkInstanceId(data.genericUInt));
        owner = ownerObject ? ownerObject.GetComponent<CharacterBody>() : null;
        var victimObject = data.ResolveNetworkedObjectReference();
        victim = victimObject ? victimObject.GetComponent<CharacterBody>() : null;

        root = owner ? KuramaOrbs.ArmRoot(owner) : null;
        if (!root || !victim) { Destroy(gameObject); return; }

        arm = ChakraArmLine.Create(root, true);
        if (arm)
        {
            arm.thickness = 0.5f;
            arm.tip = root.position;
        }
        // seeds the target point so the first Update already has somewhere to reach.
        lastTip = victim.corePosition;
        Util.PlaySound(KuramaSounds.orbThrow, owner.gameObject);
    }

    private Vector3 lastTip;

    void Update()
    {
        if (!arm) return;
        age += Time.deltaTime;

        // if the root is gone, the hand stays at the current tip instead of jumping.
        var handAt = root ? root.position : arm.tip;
        var holding = victim && victim.healthComponent && victim.healthComponent.alive;
        if (holding) lastTip = victim.corePosition;

        // for the first 0.3 s a missing ball slow buff does not end the hold; after that, losing
        // the owner or that buff does.
        var confineEnded = age > 0.3f
                           && (!owner || !KuramaContent.ballSlowBuff || !owner.HasBuff(KuramaContent.ballSlowBuff));
        // letGoAt below zero means still holding; it is set only once, at the first frame any
        // release condition is met.
        if (letGoAt < 0f && (!holding || confineEnded || age >= hold)) letGoAt = age;

        if (letGoAt >= 0f)
        {
            // the tip comes back from where the victim was last held to the hand, speeding up
            var back = Mathf.Clamp01((age - letGoAt) / pullBack);
            arm.tip = Vector3.Lerp(lastTip, handAt, back * back);
            // the effect ends once the pull back completes, 0.2 s after release.
            if (back >= 1f) Destroy(gameObject);
        }
        else
        {
            // the line reaches out to the target while it is held
            var now = Mathf.Clamp01(age / KuramaStaticValues.ballArmReachTime);
            // eases out: at half of ballArmReachTime the tip is already 1 - 0.5 * 0.5 = 75 % of
            // the way.
            arm.tip = Vector3.Lerp(handAt, lastTip, 1f - (1f - now) * (1f - now));
        }
    }

    void OnDestroy()
    {
        // the line lives on its own object, which has to be destroyed along with this effect.
        if (arm) Destroy(arm.gameObject);
    }
}
