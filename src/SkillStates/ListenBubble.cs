/*
 * Marks characters that carry the listening buff. Each one gets a "..." label above its head,
 * turned toward the first camera, and two tear particle emitters at eye height, all moved to
 * follow the body every LateUpdate. Show is called repeatedly and adds the component only to
 * buffed bodies in range that don't already have one. The component removes itself once its body
 * has been gone, dead or unbuffed for more than 0.2 s. OnDestroy then deletes the label and lets
 * the tears stop emitting and fade.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

public class ListenBubble : MonoBehaviour
{
    /// <summary>
    /// These multiply the prefab's own particle values. Size and speed are also scaled by the
    /// clamped body radius, and tearRate is drops per second.
    /// </summary>
    private const float tearSize = 1.5f;
    private const float tearSpeed = .3f;
    private const float tearRate = 6f;

    /// <summary>
    /// Offset from the top of the head in facing space: x is sideways, mirrored per side; y is
    /// downward; z is forward. It is scaled by body radius.
    /// </summary>
    private static readonly Vector3 eyeAt = new(.28f, .3f, .5f);
    /// <summary>
    /// Emission direction in facing space, with x mirrored per side like eyeAt.
    /// </summary>
    private static readonly Vector3 tearsWay = new(.6f, .25f, .5f);
    private static readonly Color tearColor = new(.25f, .6f, 1, 1);
    /// <summary>
    /// Shared by all bubbles and loaded once on first use.
    /// </summary>
    private static Font font;

    private CharacterBody body;
    private Transform text;
    private GameObject tearsLeft;
    private GameObject tearsRight;
    /// <summary>
    /// Seconds in a row that the body has failed the alive-and-buffed check. It resets to 0
    /// whenever the check passes.
    /// </summary>
    private float missing;

    public static void Show(Vector3 center, float radius)
    {
        if (!ShippudenBuffs.listeningBuff) return;
        // Squared distances are compared to avoid a square root. For example, radius 60 gives
        // 3600.
        var rangeSq = radius * radius;
        foreach (var body in CharacterBody.readOnlyInstancesList)
        {
            if (!body || !body.HasBuff(ShippudenBuffs.listeningBuff)) continue;
            if ((body.corePosition - center).sqrMagnitude > rangeSq) continue;
            // Repeated scans find the existing component, so a body never gets a second bubble.
            if (body.GetComponent<ListenBubble>()) continue;
            body.gameObject.AddComponent<ListenBubble>();
        }
    }

    private void Start()
    {
        body = GetComponent<CharacterBody>();
        if (!font) font = Resources.GetBuiltinResource<Font>("Arial.ttf");

        var go = new GameObject("NarutoListenBubble");
        text = go.transform;
        var mesh = go.AddComponent<TextMesh>();
        mesh.text = "...";
        mesh.font = font;
        mesh.fontSize = 96;
        mesh.characterSize = .1f;
        mesh.anchor = TextAnchor.LowerCenter;
        mesh.alignment = TextAlignment.Center;
        mesh.fontStyle = FontStyle.Bold;
        mesh.color = Color.white;
        var renderer = go.GetComponent<MeshRenderer>();
        // The text mesh needs the font's material to draw its glyphs. This step is skipped if the
        // font failed to load.
        if (font) renderer.sharedMaterial = font.material;

        tearsLeft = Tears();
        tearsRight = Tears();
        // The text object is placed straight away, because it is created at the world origin.
        Place();
    }

    private GameObject Tears()
    {
        // Returns null when the prefab or body is missing. Place and OnDestroy skip null emitters.
        if (!ShippudenAssets.talkTearsPrefab || !body) return null;
        // Radius 0.5 becomes 1 and radius 5 becomes 3, so the tears never shrink below prefab
        // scale or grow past three times it.
        var size = Mathf.Clamp(body.radius, 1f, 3f);
        var tears = Object.Instantiate(ShippudenAssets.talkTearsPrefab);
        foreach (var particle in tears.GetComponentsInChildren<ParticleSystem>(true))
        {
            // Only children named "Drops" are kept; every other particle system is switched off.
            if (particle.gameObject.name != "Drops")
            {
                particle.gameObject.SetActive(false);
                continue;
            }
            var main = particle.main;
            main.startSizeMultiplier *= tearSize * size;
            main.startSpeedMultiplier *= tearSpeed * size;
            main.startColor = tearColor;
            var emission = particle.emission;
            emission.rateOverTime = tearRate;
        }
        return tears;
    }

    private void Place()
    {
        if (!text || !body) return;
        // The top is the main hurtbox collider's highest point, or core height plus radius when
        // there is no hurtbox.
        var top = body.mainHurtBox ? body.mainHurtBox.collider.bounds.max.y : body.corePosition.y + body.radius;
        text.position = new Vector3(body.corePosition.x, top + .5f, body.corePosition.z);
        var cam = CameraRigController.readOnlyInstancesList.Count > 0 ? CameraRigController.readOnlyInstancesList[0].sceneCam : null;
        // The rotation points from the camera toward the text, so the text's readable face is
        // turned to the camera.
        if (cam) text.rotation = Quaternion.LookRotation(text.position - cam.transform.position);
        text.localScale = Vector3.one * Mathf.Clamp(body.radius, 1f, 3f);

        var model = body.modelLocator ? body.modelLocator.modelTransform : null;
        var facing = model ? model.forward : body.transform.forward;
        // Facing is flattened so the eyes stay level. A nearly vertical facing falls back to
        // identity below.
        facing.y = 0;
        var rotation = facing.sqrMagnitude > .001f ? Quaternion.LookRotation(facing.normalized) : Quaternion.identity;
        // The floor here is 0.3, unlike the 1..3 clamp used for the label and particle scale.
        var size = Mathf.Max(body.radius, .3f);
        for (var i = 0; i < 2; i++)
        {
            var tears = i == 0 ? tearsLeft : tearsRight;
            if (!tears) continue;
            var side = i == 0 ? -1f : 1f;
            var origin = new Vector3(body.corePosition.x, top, body.corePosition.z)
                         + rotation * new Vector3(eyeAt.x * side, -eyeAt.y, eyeAt.z) * size;
            var direction = rotation * new Vector3(tearsWay.x * side, tearsWay.y, tearsWay.z);
            tears.transform.SetPositionAndRotation(origin, Quaternion.LookRotation(direction));
        }
    }

    private void LateUpdate()
    {
        var alive = body && body.healthComponent && body.healthComponent.alive && body.HasBuff(ShippudenBuffs.listeningBuff);
        missing = alive ? 0 : missing + Time.deltaTime;
        // A lapse shorter than 0.2 s keeps the bubble alive.
        if (missing > .2f)
        {
            // Only this component is removed, which triggers OnDestroy for the cleanup.
            Destroy(this);
            return;
        }
        Place();
    }

    private void OnDestroy()
    {
        if (text) Destroy(text.gameObject);
        foreach (var tears in new[] { tearsLeft, tearsRight })
        {
            if (!tears) continue;
            foreach (var particle in tears.GetComponentsInChildren<ParticleSystem>())
                particle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            Destroy(tears, 1f);
        }
    }
}
