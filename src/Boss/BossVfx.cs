/*
 * Builds a set of effect prefabs once from an asset bundle, then gives the server one static call
 * per effect. Each call packs its parameters into EffectData and spawns the effect with
 * transmission to clients. On every machine the matching MonoBehaviour reads that EffectData in
 * Start, builds its own meshes, materials, lights or particles, animates them in Update from
 * elapsed age, and frees what it made in OnDestroy. Shared helpers turn 2D outlines into ground
 * meshes, make chakra-shader materials, and compute seeded kunai landings and the fuma arc, and
 * they are public so the same positions can be computed outside the effects. Init must run before
 * any spawn call; until then each spawn call returns without doing anything.
 */
using System;
using System.Collections.Generic;
using KizunaMod;
using NarutoShippudenMod.Modules;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public static class BossVfx
    {
        /// <summary>
        /// Prefabs built by Init and null before it; each spawn method below returns early while
        /// its prefab is null.
        /// </summary>
        public static GameObject telegraph;
        public static GameObject kunaiVolley;
        public static GameObject fumaFlight;
        public static GameObject bijuuFlight;
        public static GameObject roarWave;
        public static GameObject puddle;
        public static GameObject chakraReturn;

        /// <summary>
        /// Taken from the bundle material in Init. Chakra returns null without it, and Telegraph,
        /// RoarWave and Puddle destroy themselves on Start when it is missing.
        /// </summary>
        internal static Shader chakraShader;
        /// <summary>
        /// Borrowed from the fuma prefab's renderer and shared by every kunai, so nothing here
        /// destroys it.
        /// </summary>
        internal static Material steel;
        /// <summary>
        /// Built once in Init and shared by every effect instance, so no instance destroys them.
        /// </summary>
        static Mesh kunaiMesh;
        static Mesh sphereMesh;
        internal static Mesh SphereMesh { get { return sphereMesh; } }

        public static readonly Color red = new Color(1f, 0.06f, 0.03f);
        public static readonly Color orange = new Color(1f, 0.42f, 0.04f);
        public static readonly Color blue = new Color(0.35f, 0.7f, 1f);

        /// <summary>
        /// Sent to clients as EffectData.genericUInt; Telegraph casts it back, and any value
        /// outside these four falls to the circle branch there.
        /// </summary>
        public enum Shape : uint
        {
            Circle = 0u,
            Ring = 1u,
            Strip = 2u,
            Sector = 3u
        }

        /// <summary>
        /// The shader, steel material and both meshes are set before the prefabs are built, because
        /// the effect components read those statics when they start. A missing shader is only
        /// logged; the warnings, roar and pool then destroy themselves when spawned.
        /// </summary>
        public static void Init(AssetBundle bundle)
        {
            Material chakra = bundle.LoadAsset<Material>("matShippudenWindHeart");
            chakraShader = chakra ? chakra.shader : null;
            if (!chakraShader) Log.Error("the rival: no chakra shader in the bundle (matShippudenWindHeart): his warnings won't show");

            // Passing true makes GetComponentInChildren search inactive children as well.
            MeshRenderer steelRenderer = ShippudenAssets.fumaShurikenPrefab ? ShippudenAssets.fumaShurikenPrefab.GetComponentInChildren<MeshRenderer>(true) : null;
            steel = steelRenderer ? steelRenderer.sharedMaterial : null;
            kunaiMesh = KunaiMesh();
            sphereMesh = BuiltInSphere();

            // These lifetimes go to DestroyOnTimer and act as upper bounds; each component usually
            // destroys itself sooner from its own timing. A Telegraph lasts its time plus 0.25 s,
            // but is cut at 12 s regardless.
            telegraph = Effect<Telegraph>("NarutoBossTelegraph", 12f);
            kunaiVolley = Effect<KunaiVolley>("NarutoBossKunai", 8f);
            fumaFlight = Effect<FumaFlight>("NarutoBossFuma", 8f);
            bijuuFlight = Effect<BijuuFlight>("NarutoBossBijuu", 6f);
            roarWave = Effect<RoarWave>("NarutoBossRoarWave", 6f);
            puddle = Effect<Puddle>("NarutoBossPuddle", 12f);
            chakraReturn = Effect<ChakraReturn>("NarutoBossChakraReturn", 4f);
        }

        // a networked effect state: the client's copy builds the same thing
        static GameObject Effect<T>(string name, float lifetime) where T : MonoBehaviour
        {
            // The empty holder is cloned into a prefab through PrefabAPI and then discarded, so
            // only the clone remains. DoNotPool gives every spawn a fresh instance, so Start runs
            // once with that spawn's own data. applyScale and both referenced-transform flags are
            // off because scale and rootObject carry parameters such as a radius or a target body,
            // not placement. T is added after the EffectComponent it reads in Start.
            GameObject holder = new GameObject(name);
            GameObject effect = PrefabAPI.InstantiateClone(holder, name, false);
            UnityEngine.Object.Destroy(holder);
            effect.AddComponent<DestroyOnTimer>().duration = lifetime;
            effect.AddComponent<NetworkIdentity>();
            VFXAttributes attributes = effect.AddComponent<VFXAttributes>();
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            attributes.DoNotPool = true;
            EffectComponent effectComponent = effect.AddComponent<EffectComponent>();
            effectComponent.applyScale = false;
            effectComponent.parentToReferencedTransform = false;
            effectComponent.positionAtReferencedTransform = false;
            effect.AddComponent<T>();
            Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        // one warning anyone can start: lines tell it, then flash until it lands.
        // draws on the clients from the same EffectData the server spawns with
        public static void Warn(Shape shape, Vector3 at, Vector3 facing, float size, float time, Color color,
                                float width = 0f, GameObject follow = null, float lockBefore = 0f)
        {
            // Only the server spawns; transmit true sends the same EffectData to clients. Facing
            // is flattened so a target above or below only yaws the warning. For example, (3, 5,
            // 4) becomes (3, 0, 4) and faces (0.6, 0, 0.8). A straight-up facing flattens to zero
            // length and gets the identity rotation.
            if (!telegraph || !NetworkServer.active) return;
            facing.y = 0f;
            Quaternion rotation = facing.sqrMagnitude > 0.001f ? Quaternion.LookRotation(facing.normalized) : Quaternion.identity;
            // This field layout must match Telegraph.Start. time takes genericFloat, so width and
            // lockBefore ride in start.x and start.y. width is a half angle in degrees for Sector
            // and a distance for Ring and Strip.
            EffectManager.SpawnEffect(telegraph, new EffectData
            {
                origin = at,
                rotation = rotation,
                scale = size,
                genericFloat = time,
                genericUInt = (uint)shape,
                start = new Vector3(width, lockBefore, 0),
                color = color,
                rootObject = follow
            }, true);
        }

        public static void Kunai(Vector3 from, Vector3 center, float radius, float flight, uint seed)
        {
            // Only the center, radius and seed are sent. Each machine rebuilds the individual
            // landing points with KunaiPoint.
            if (!kunaiVolley || !NetworkServer.active) return;
            EffectManager.SpawnEffect(kunaiVolley, new EffectData
            {
                start = from,
                origin = center,
                scale = radius,
                genericFloat = flight,
                genericUInt = seed
            }, true);
        }

        // the exact same picture on both ends: landing points come from the seed
        public static Vector3 KunaiPoint(Vector3 center, float radius, uint seed, int index)
        {
            // Seed and index are mixed with wrapping uint arithmetic: seed 5 and index 2 give 155
            // + 15838 = 15993. A new Random per point lets any single point be computed on its
            // own. Taking the square root of the uniform draw spreads points evenly over the
            // disc's area rather than bunching them at the center; a draw of 0.25 lands at half
            // the radius.
            System.Random random = new System.Random(unchecked((int)(seed * 31u + (uint)index * 7919u)));
            float angle = (float)random.NextDouble() * Mathf.PI * 2f;
            float distance = radius * Mathf.Sqrt((float)random.NextDouble());
            return center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;
        }

        // past from to far, bowed toward one side: the arc is visibly the damaging curve
        public static Vector3 FumaPath(Vector3 from, Vector3 far, bool right, float t)
        {
            // The offset is flattened so the bow stays horizontal. When from and far nearly
            // coincide, world forward stands in for the direction. Cross(up, dir) gives the
            // horizontal perpendicular, and right picks its sign.
            Vector3 flat = far - from;
            flat.y = 0f;
            Vector3 side = Vector3.Cross(Vector3.up, flat.sqrMagnitude > 0.01f ? flat.normalized : Vector3.forward) * (right ? 1f : -1f);
            // The whole t range is one loop out and back. At t = 0 the point is at from. At t =
            // 0.25 it is halfway out and bowed sideways by 0.35 of the distance. At t = 0.5 it is
            // exactly at far. At t = 0.75 it is halfway back on the opposite side, and at t = 1 it
            // is at from again. Height eases between the two ends with the same fraction.
            float curve = Mathf.Clamp01(t) * 2f * Mathf.PI;
            Vector3 onLine = from + flat * (1f - Mathf.Cos(curve)) * 0.5f + side * flat.magnitude * 0.35f * Mathf.Sin(curve);
            onLine.y = Mathf.Lerp(from.y, far.y, (1f - Mathf.Cos(curve)) * 0.5f);
            return onLine;
        }

        public static void Fuma(Vector3 from, Vector3 far, bool right, float duration)
        {
            // Scale is fixed at 4, and FumaFlight multiplies it by 1.4, giving the shuriken a
            // scale of 5.6.
            if (!fumaFlight || !NetworkServer.active) return;
            EffectManager.SpawnEffect(fumaFlight, new EffectData
            {
                start = from,
                origin = far,
                genericBool = right,
                genericFloat = duration,
                scale = 4f
            }, true);
        }

        public static void Bijuu(Vector3 from, Vector3 to, float flight, float size)
        {
            // size becomes the radius passed to BijuuBall on each machine.
            if (!bijuuFlight || !NetworkServer.active) return;
            EffectManager.SpawnEffect(bijuuFlight, new EffectData
            {
                start = from,
                origin = to,
                genericFloat = flight,
                scale = size
            }, true);
        }

        public static void Wave(Vector3 center, float reach, float speed)
        {
            // The wave lives reach / speed seconds on the clients, e.g. a reach of 40 at speed 20
            // lasts 2 s.
            if (!roarWave || !NetworkServer.active) return;
            EffectManager.SpawnEffect(roarWave, new EffectData
            {
                origin = center,
                scale = reach,
                genericFloat = speed
            }, true);
        }

        public static void Pool(Vector3 at, float radius, float time)
        {
            // time is how long the pool burns before its fade and removal.
            if (!puddle || !NetworkServer.active) return;
            EffectManager.SpawnEffect(puddle, new EffectData
            {
                origin = at,
                scale = radius,
                genericFloat = time
            }, true);
        }

        public static void Return(Vector3 from, GameObject to, float flight)
        {
            // A live target is required here as well, because the client effect follows that
            // object's transform.
            if (!chakraReturn || !NetworkServer.active || !to) return;
            EffectManager.SpawnEffect(chakraReturn, new EffectData
            {
                origin = from,
                rootObject = to,
                genericFloat = flight
            }, true);
        }

        // a material on the bundle's chakra shader: Color fills the face and the rim,
        // Flow runs the noise along it, alpha fades both surfaces together, and glow
        // blends additively instead of over what is behind
        internal static Material Chakra(Color color, float alpha, bool glow, float noise = 0.25f, float noiseScale = 0.3f)
        {
            // Each call creates a new Material that the caller owns; every component in this file
            // destroys its materials in OnDestroy, directly or through OwnedMaterials.
            if (!chakraShader) return null;
            Material material = new Material(chakraShader);
            material.SetColor("_Color", color);
            material.SetColor("_RimColor", color);
            material.SetFloat("_RimPower", 2f);
            material.SetFloat("_CoreAlpha", alpha);
            material.SetFloat("_RimAlpha", alpha);
            material.SetFloat("_NoiseScale", noiseScale);
            material.SetFloat("_NoiseAmount", noise);
            material.SetFloat("_NoiseSharp", 1.2f);
            material.SetVector("_Flow", new Vector4(0.2f, 0f, 0.6f, 0f));
            material.SetFloat("_VertexColor", 1f);
            // SrcAlpha with One adds light onto the scene for glow; SrcAlpha with OneMinusSrcAlpha
            // is ordinary transparency. Cull Off draws both faces. No depth writes plus queue
            // 3000, Unity's Transparent queue, let overlapping effects blend instead of hiding one
            // another.
            material.SetFloat("_SrcBlend", (float)BlendMode.SrcAlpha);
            material.SetFloat("_DstBlend", glow ? (float)BlendMode.One : (float)BlendMode.OneMinusSrcAlpha);
            material.SetFloat("_Cull", (float)CullMode.Off);
            material.SetFloat("_ZWrite", 0f);
            material.renderQueue = 3000;
            return material;
        }

        // the same shader seen only from above, for surfaces lying on the ground:
        // from below they do nothing rather than being hidden
        internal static Material FromAbove(Material material)
        {
            // Changes the given instance in place and returns it; a null material passes straight
            // through.
            if (material) material.SetFloat("_Cull", (float)CullMode.Back);
            return material;
        }

        // a closed surface seen from outside: the face is faint, the rim carries its
        // own color and alpha, and the noise follows the surface normal
        internal static Material Shell(Color facing, Color rim, float facingAlpha, float rimAlpha, bool glow)
        {
            // A higher noise scale than the flat default (2 versus 0.3), with the rim overridden
            // separately. Back culling keeps only the outer side of a closed mesh.
            Material material = Chakra(facing, facingAlpha, glow, 0.35f, 2f);
            if (!material) return null;
            material.SetColor("_RimColor", rim);
            material.SetFloat("_RimAlpha", rimAlpha);
            material.SetFloat("_RimPower", 2.5f);
            material.SetFloat("_NoiseByNormal", 1f);
            material.SetFloat("_Cull", (float)CullMode.Back);
            return material;
        }

        // an object drawing one mesh with one material, casting and receiving no shadows
        internal static GameObject MeshObject(string name, Transform parent, Mesh mesh, Material material)
        {
            // With a null parent the object sits at the scene root, and the caller must destroy it
            // itself, as KunaiVolley and ChakraReturn do. SetParent with false keeps the local
            // transform at zero under the parent.
            GameObject host = new GameObject(name);
            if (parent) host.transform.SetParent(parent, false);
            host.AddComponent<MeshFilter>().sharedMesh = mesh;
            MeshRenderer renderer = host.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            return renderer.gameObject;
        }

        // a flat shape on the ground plane (y is up in the shaders): vertices run along
        // an outline, with coverage colors from fill at the inside edge out to edge at
        // the outline; uv is the vertex's own ground position, so the shader's Flow runs
        // outward/along rather than spinning. rim is how far in from the outline the
        // edge color lasts.
        internal static Mesh Flat(List<Vector2> outline, Vector2 inside, float rim, Color fill, Color edge)
        {
            // Layout: vertex 0 is the inside point, vertices 1..ring form an inner ring, and
            // ring+1..2·ring are the outline itself, 1 + 2·ring in all. Each inner vertex sits rim
            // units in from its outline point toward the inside point. For example, a circle of
            // radius 5 with rim 0.6 gets an inner ring at 4.4, so the color ramps from fill to
            // edge across the last 0.6 units.
            int ring = outline.Count;
            Vector3[] vertices = new Vector3[1 + ring * 2];
            Color[] colors = new Color[vertices.Length];
            Vector2[] uvs = new Vector2[vertices.Length];
            vertices[0] = new Vector3(inside.x, 0f, inside.y);
            colors[0] = fill;
            for (int i = 0; i < ring; i++)
            {
                Vector2 at = outline[i];
                Vector2 toward = inside - at;
                float depth = toward.magnitude;
                // An outline point closer to the inside than rim would overshoot, so its inner
                // vertex collapses onto the inside point.
                Vector2 between = depth > rim ? at + toward / depth * rim : inside;
                vertices[1 + i] = new Vector3(between.x, 0f, between.y);
                colors[1 + i] = fill;
                vertices[1 + ring + i] = new Vector3(at.x, 0f, at.y);
                colors[1 + ring + i] = edge;
            }
            // Uv is each vertex's own ground x and z, so the shader's noise and Flow are measured
            // in the mesh's local units.
            for (int v = 0; v < vertices.Length; v++) uvs[v] = new Vector2(vertices[v].x, vertices[v].z);

            List<int> triangles = new List<int>();
            // Each outline point adds three triangles: a fan triangle from the center to the inner
            // ring and two closing the quad out to the outline. The modulo wraps the last point to
            // the first. A 72-point circle gives 145 vertices and 216 triangles.
            for (int i = 0; i < ring; i++)
            {
                int next = (i + 1) % ring;
                triangles.Add(0); triangles.Add(1 + next); triangles.Add(1 + i);
                triangles.Add(1 + i); triangles.Add(1 + next); triangles.Add(1 + ring + next);
                triangles.Add(1 + i); triangles.Add(1 + ring + next); triangles.Add(1 + ring + i);
            }
            Mesh mesh = new Mesh { vertices = vertices, colors = colors, uv = uvs, triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        // a flat band between two radii, uv set in world units so the shader's Flow
        // runs along the ring world-locked
        internal static Mesh Annulus(float from, float to, int segments, Color inner, Color outer)
        {
            // Vertex 2i is the inner point and 2i+1 the outer point at angle i. Two triangles per
            // segment join each pair to the next, wrapping by modulo. 96 segments give 192
            // vertices and 576 indices. A from of 0 collapses the inner ring onto the center,
            // turning the band into a disc.
            Vector3[] vertices = new Vector3[segments * 2];
            Color[] colors = new Color[vertices.Length];
            Vector2[] uvs = new Vector2[vertices.Length];
            int[] triangles = new int[segments * 6];
            for (int i = 0; i < segments; i++)
            {
                float angle = i * Mathf.PI * 2f / segments;
                Vector3 around = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                vertices[i * 2] = around * from;
                vertices[i * 2 + 1] = around * to;
                colors[i * 2] = inner;
                colors[i * 2 + 1] = outer;
                uvs[i * 2] = new Vector2(vertices[i * 2].x, vertices[i * 2].z);
                uvs[i * 2 + 1] = new Vector2(vertices[i * 2 + 1].x, vertices[i * 2 + 1].z);
                int next = (i + 1) % segments;
                triangles[i * 6 + 0] = i * 2;
                triangles[i * 6 + 1] = next * 2;
                triangles[i * 6 + 2] = i * 2 + 1;
                triangles[i * 6 + 3] = i * 2 + 1;
                triangles[i * 6 + 4] = next * 2;
                triangles[i * 6 + 5] = next * 2 + 1;
            }
            Mesh mesh = new Mesh { vertices = vertices, colors = colors, uv = uvs, triangles = triangles };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        // how the rival's own meshes are walked: a circle around the feet, a fan from
        // in front, a strip straight ahead
        internal static List<Vector2> CircleOutline(float radius, int segments)
        {
            // Points run counterclockwise from +x, and the first is not repeated at the end,
            // because Flat closes the loop itself.
            List<Vector2> outline = new List<Vector2>(segments);
            for (int i = 0; i < segments; i++)
            {
                float angle = i * Mathf.PI * 2f / segments;
                outline.Add(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
            }
            return outline;
        }

        // x right of facing, y ahead
        internal static List<Vector2> SectorOutline(float radius, float halfAngle, int segments)
        {
            // The apex at the origin comes first, then segments + 1 arc points from -halfAngle to
            // +halfAngle degrees. Angle 0 maps to (0, radius), straight ahead, and negative angles
            // to positive x, on the right. For example, half angle 30 with 48 segments gives 50
            // points spanning a 60° fan.
            List<Vector2> outline = new List<Vector2> { Vector2.zero };
            for (int i = 0; i <= segments; i++)
            {
                float angle = (-halfAngle + halfAngle * 2f * i / segments) * Mathf.Deg2Rad;
                outline.Add(new Vector2(-Mathf.Sin(angle), Mathf.Cos(angle)) * radius);
            }
            return outline;
        }

        internal static List<Vector2> StripOutline(float length, float width)
        {
            // A rectangle from its near edge at y = 0 out to length. Flat maps y to z, so the
            // strip runs along the facing, e.g. width 4 spans x from -2 to 2.
            float half = width * 0.5f;
            return new List<Vector2>
            {
                new Vector2(-half,0),
                new Vector2(half,0),
                new Vector2(half,length),
                new Vector2(-half,length)
            };
        }

        // a small kunai built by hand: a flat blade and a square grip, every uv at the center
        static Mesh KunaiMesh()
        {
            // Points 0 to 5 are the blade: the tip 0.62 ahead on +z, wings at ±0.09, the base at
            // the origin, and a ridge 0.025 above and below. Points 6 to 13 are a square grip 0.05
            // wide running from z 0 back to -0.3. The blade has 8 triangles and the grip 10, its
            // four sides and the back cap. Because the point lies on +z, LookRotation aims the
            // blade along a heading.
            List<Vector3> points = new List<Vector3>
            {
                new Vector3(0f, 0f, 0.62f),
                new Vector3(0.09f, 0f, 0.08f),
                new Vector3(-0.09f, 0f, 0.08f),
                new Vector3(0f, 0f, 0f),
                new Vector3(0f, 0.025f, 0.2f),
                new Vector3(0f, -0.025f, 0.2f),
                new Vector3(0.025f, 0.025f, 0f),
                new Vector3(-0.025f, 0.025f, 0f),
                new Vector3(-0.025f, -0.025f, 0f),
                new Vector3(0.025f, -0.025f, 0f),
                new Vector3(0.025f, 0.025f, -0.3f),
                new Vector3(-0.025f, 0.025f, -0.3f),
                new Vector3(-0.025f, -0.025f, -0.3f),
                new Vector3(0.025f, -0.025f, -0.3f)
            };
            int[] triangles =
            {
                0,1,4, 0,4,2, 1,3,4, 4,3,2,
                0,5,1, 0,2,5, 1,5,3, 5,2,3,
                6,7,11, 6,11,10, 7,8,12, 7,12,11, 8,9,13, 8,13,12, 9,6,10, 9,10,13,
                10,11,12, 10,12,13
            };
            Mesh mesh = new Mesh { vertices = points.ToArray(), triangles = triangles };
            Vector2[] corners = new Vector2[points.Count];
            // Every uv is the texture's center, so the steel material is sampled at that one spot.
            for (int i = 0; i < corners.Length; i++) corners[i] = new Vector2(0.5f, 0.5f);
            mesh.uv = corners;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        // Unity's own unit sphere, borrowed once and thrown away
        static Mesh BuiltInSphere()
        {
            // The sharedMesh is Unity's built-in sphere asset, not owned by the temporary object,
            // so it outlives the Destroy. Unity's primitive sphere is 1 unit across, and the
            // scales in BijuuBall and ChakraReturn are diameters on that basis.
            GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            Mesh mesh = sphere.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.Destroy(sphere);
            return mesh;
        }

        // the ground under a point: cast down from a little above it, or the point
        // itself when nothing is hit
        internal static Vector3 Ground(Vector3 at, float above = 3f, float below = 25f)
        {
            RaycastHit hit;
            // Casting from above finds a surface even when the point sits slightly under it. The
            // ray length is above + below, 28 by default and 42 for a following Telegraph (2 +
            // 40). Only the world layer is hit, and triggers are ignored.
            if (Physics.Raycast(at + Vector3.up * above, Vector3.down, out hit, above + below, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) return hit.point;
            return at;
        }

        // the Biju Bomb: a dark core, a spinning glowing shell around it and a light,
        // its materials freed with it
        public static GameObject BijuuBall(Transform parent, float radius)
        {
            // The parent may be null, leaving the ball at the scene root. Its two materials are
            // freed together with the root through OwnedMaterials.
            GameObject root = new GameObject("NarutoBossBijuuBall");
            if (parent) root.transform.SetParent(parent, false);

            // Colors multiplied past 1 push the glow beyond the plain color range.
            Material core = Shell(new Color(0.03f, 0f, 0.05f), new Color(0.35f, 0.05f, 0.4f), 0.97f, 1f, false);
            Material glow = Shell(new Color(0.9f, 0.12f, 0.2f) * 1.4f, new Color(0.6f, 0.2f, 1f) * 2f, 0.12f, 0.9f, true);

            GameObject body = MeshObject("Core", root.transform, sphereMesh, core);
            // On the 1-unit sphere, a 1.7·radius scale gives a core of radius 0.85·radius. The
            // shell at 2.2·radius has radius 1.1·radius, enclosing the core by 0.25·radius.
            body.transform.localScale = Vector3.one * radius * 1.7f;
            GameObject halo = MeshObject("Shell", root.transform, sphereMesh, glow);
            halo.transform.localScale = Vector3.one * radius * 2.2f;
            // Speeds are degrees per second about the shell's local axes.
            halo.AddComponent<Spin>().speed = new Vector3(40f, 90f, 25f);

            Light light = new GameObject("Light").AddComponent<Light>();
            light.transform.SetParent(root.transform, false);
            light.color = new Color(1f, 0.25f, 0.5f);
            // The light reaches eight ball radii.
            light.range = radius * 8f;
            light.intensity = 3f;

            root.AddComponent<OwnedMaterials>().materials = new Material[] { core, glow };
            return root;
        }

        // the warning on the ground: an outline that pulses faster as the hit nears and
        // a fill that grows to it, optionally following a body until it locks in place
        public class Telegraph : MonoBehaviour
        {
            /// <summary>
            /// lift raises the whole warning above the ground it was placed on. flash is both the
            /// pulse depth and the length of the final fade.
            /// </summary>
            const float lift = 0.12f;
            const float flash = 0.25f;

            Shape shape;
            float time;
            float size;
            float width;
            float lockBefore;
            float age;
            Transform outline;
            Transform fill;
            Material outlineMaterial;
            Material fillMaterial;
            /// <summary>
            /// Only set when the referenced object has a CharacterBody; otherwise the warning stays
            /// where it was placed.
            /// </summary>
            CharacterBody follow;
            Color color;

            void Start()
            {
                // Reverses Warn's packing field by field. time is clamped to at least 0.05 s so
                // age / time never divides by zero.
                EffectData data = GetComponent<EffectComponent>().effectData;
                if (data == null || !chakraShader) { Destroy(gameObject); return; }
                shape = (Shape)data.genericUInt;
                time = Mathf.Max(0.05f, data.genericFloat);
                size = data.scale;
                width = data.start.x;
                lockBefore = data.start.y;
                color = data.color;
                follow = data.rootObject ? data.rootObject.GetComponent<CharacterBody>() : null;
                transform.position = Ground(data.origin) + Vector3.up * lift;
                transform.rotation = data.rotation;

                // Both layers share one brightened color and differ only in noise amount.
                Color hot = color * 1.1f;
                outlineMaterial = FromAbove(Chakra(hot, 1f, false, 0.25f, 0.3f));
                fillMaterial = FromAbove(Chakra(hot, 1f, false, 0.1f, 0.3f));

                // The vertex colors are white and vary only in alpha, so the hue comes from the
                // material. The outline's alpha climbs to 0.95 at its edge, and the fill stays
                // fainter.
                Color inside = new Color(1f, 1f, 1f, 0.1f);
                Color edge = new Color(1f, 1f, 1f, 0.95f);
                Color insideFaint = new Color(1f, 1f, 1f, 0.2f);
                Color edgeFaint = new Color(1f, 1f, 1f, 0.45f);
                Mesh fillMesh;
                Mesh outlineMesh;
                switch (shape)
                {
                    // Here size is the outer radius and width the band's thickness. With size 10
                    // and width 2, the band spans radius 8 to 10 and the fill covers 0 to 8.
                    case Shape.Ring:
                        // the outline is the band itself, the fill the faint inside of the ring
                        outlineMesh = Annulus(Mathf.Max(0f, size - width), size, 96, edge, edge);
                        fillMesh = Annulus(0f, size - width, 96, new Color(1f, 1f, 1f, 0.05f), insideFaint);
                        break;
                    case Shape.Strip:
                        // The inside point sits at mid-length, so the edge color fades toward the
                        // center line.
                        outlineMesh = Flat(StripOutline(size, width), new Vector2(0f, size * 0.5f), 0.45f, inside, edge);
                        fillMesh = Flat(StripOutline(size, width), new Vector2(0f, size * 0.5f), 0.3f, insideFaint, edgeFaint);
                        break;
                    case Shape.Sector:
                        // width is the half angle in degrees, and the inside point sits 0.4 of the
                        // radius ahead of the apex.
                        outlineMesh = Flat(SectorOutline(size, width, 48), new Vector2(0f, size * 0.4f), 0.6f, inside, edge);
                        fillMesh = Flat(SectorOutline(size, width, 48), new Vector2(0f, size * 0.4f), 0.4f, insideFaint, edgeFaint);
                        break;
                    default:
                        // The rim is 0.12 of the size, capped at 0.6: size 3 gives 0.36, while
                        // size 10 hits the cap.
                        outlineMesh = Flat(CircleOutline(size, 72), Vector2.zero, Mathf.Min(0.6f, size * 0.12f), inside, edge);
                        fillMesh = Flat(CircleOutline(size, 72), Vector2.zero, Mathf.Min(0.4f, size * 0.08f), insideFaint, edgeFaint);
                        break;
                }
                outline = MeshObject("Outline", transform, outlineMesh, outlineMaterial).transform;
                fill = MeshObject("Fill", transform, fillMesh, fillMaterial).transform;
                fill.localPosition = Vector3.up * 0.02f;
                // The fill starts at its minimum scale and grows from there.
                Grow(0f);
            }

            void Grow(float share)
            {
                if (!fill) return;
                // share is the fraction of the warning time elapsed. A strip scales only local z,
                // so its fill grows forward from the near edge at the origin. The other shapes
                // scale x and z, growing from the origin: the center of a circle or ring, or the
                // apex of a sector. The 0.001 floor keeps the scale from reaching zero.
                share = Mathf.Clamp01(share);
                if (shape == Shape.Strip)
                    fill.localScale = new Vector3(1f, 1f, Mathf.Max(0.001f, share));
                else
                    fill.localScale = new Vector3(Mathf.Max(0.001f, share), 1f, Mathf.Max(0.001f, share));
            }

            void Update()
            {
                if (!outline) return;
                age += Time.deltaTime;
                // The warning tracks the body's feet until lockBefore seconds remain. For example,
                // time 2 and lockBefore 0.5 follow for 1.5 s, then hold still while the last part
                // plays out.
                if (follow && age < time - lockBefore) transform.position = Ground(follow.footPosition, 2f, 40f) + Vector3.up * lift;

                Grow(age / time);
                // The pulse angular speed climbs from 8 to 30 rad/s as age/time runs from 0 to 1,
                // and Lerp holds it at 30 afterward. pulse swings between 0.75 and 1.25, so the
                // outline intensity of 0.85·pulse ranges from about 0.64 up to a clamp of 1.
                float pulse = 1f + flash * Mathf.Sin(age * Mathf.Lerp(8f, 30f, age / time));
                // After landing, alpha starts at 2 and falls linearly to 0 over flash. 0.125 s
                // past the hit it is 1, leaving the outline at 0.85 and the fill at 1. Before
                // landing the fill holds at 0.9.
                float alpha = age < time ? pulse : Mathf.Max(0, 1f - (age - time) / flash) * 2f;
                outlineMaterial.SetFloat("_Intensity", Mathf.Clamp01(0.85f * alpha));
                fillMaterial.SetFloat("_Intensity", Mathf.Clamp01(age < time ? 0.9f : alpha));
                // The warning removes itself 0.25 s after the hit time.
                if (age >= time + flash) Destroy(gameObject);
            }

            void OnDestroy()
            {
                // Both materials were created per instance in Start, so they are freed here.
                if (outlineMaterial) Destroy(outlineMaterial);
                if (fillMaterial) Destroy(fillMaterial);
            }
        }

        // the volley: six kunai thrown in arcs to the landing points drawn from the
        // seed, so every client sees the same points
        public class KunaiVolley : MonoBehaviour
        {
            /// <summary>
            /// arc is the height added at mid-flight, size the kunai's scale, and stuck how many
            /// seconds the kunai stay after landing.
            /// </summary>
            const float arc = 26f;
            const float size = 2.6f;
            const float stuck = 1.4f;

            Vector3 from;
            Vector3 center;
            float radius;
            float flight;
            float age;
            uint seed;
            bool landed;
            Material trailMaterial;
            readonly List<Transform> kunai = new List<Transform>();
            readonly List<Vector3> landing = new List<Vector3>();

            void Start()
            {
                EffectData data = GetComponent<EffectComponent>().effectData;
                // The hand-built mesh is required; a missing steel material does not stop the
                // volley.
                if (data == null || !kunaiMesh) { Destroy(gameObject); return; }
                from = data.start;
                center = data.origin;
                radius = data.scale;
                flight = Mathf.Max(0.2f, data.genericFloat);
                seed = data.genericUInt;

                trailMaterial = Chakra(new Color(0.9f, 0.95f, 1f) * 1.5f, 0.8f, true, 0f, 0.3f);
                // Landing i comes from KunaiPoint with the same index i, so a given kunai lands on
                // the same point everywhere. The kunai are created at the scene root and are
                // removed explicitly in OnDestroy.
                for (int i = 0; i < NarutoBossValues.kunaiPerVolley; i++)
                {
                    GameObject thrown = MeshObject("Kunai", null, kunaiMesh, BossVfx.steel);
                    thrown.transform.localScale = Vector3.one * size;
                    thrown.transform.position = from;
                    TrailRenderer trail = thrown.AddComponent<TrailRenderer>();
                    trail.sharedMaterial = trailMaterial;
                    trail.time = 0.5f;
                    trail.widthMultiplier = 0.7f;
                    trail.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
                    trail.shadowCastingMode = ShadowCastingMode.Off;
                    kunai.Add(thrown.transform);
                    landing.Add(KunaiPoint(center, radius, seed, i));
                }
            }

            /// <summary>
            /// The path is the straight line plus a parabola 4·arc·t·(1−t), which is zero at both
            /// ends, 26 at t = 0.5, and 19.5 at t = 0.25.
            /// </summary>
            Vector3 At(int i, float t)
            {
                Vector3 to = landing[i];
                Vector3 point = Vector3.Lerp(from, to, t);
                point.y += 4f * arc * t * (1f - t);
                return point;
            }

            void Update()
            {
                age += Time.deltaTime;
                for (int i = 0; i < kunai.Count; i++)
                {
                    Transform thrown = kunai[i];
                    if (!thrown) continue;
                    // Every kunai shares the same t, so they all land together at age = flight.
                    float t = Mathf.Clamp01(age / flight);
                    Vector3 point = At(i, t);
                    // A small look-ahead of 0.02 along the curve gives the heading. Rotation stops
                    // updating at t = 1, leaving the last, downward heading. The kunai is then
                    // pulled back 0.6 along it; at scale 2.6 the tip is about 1.6 ahead of the
                    // pivot, so it ends about 1 unit past the landing point.
                    Vector3 heading = At(i, Mathf.Min(1f, t + 0.02f)) - point;
                    if (heading.sqrMagnitude > 0.0001f && t < 1f) thrown.rotation = Quaternion.LookRotation(heading);
                    thrown.position = t < 1f ? point : landing[i] + thrown.forward * -0.6f;
                }
                // landed makes the spark fire once. It is spawned locally with transmit false:
                // each machine running this component makes its own spark.
                if (!landed && age >= flight)
                {
                    landed = true;
                    if (ShippudenAssets.hitSparkEffect) EffectManager.SpawnEffect(ShippudenAssets.hitSparkEffect, new EffectData { origin = center, scale = 2f }, false);
                }
                // The volley goes 1.4 s after landing, well inside the prefab's 8 s timer.
                if (age >= flight + stuck) Destroy(gameObject);
            }

            void OnDestroy()
            {
                foreach (Transform thrown in kunai) if (thrown) Destroy(thrown.gameObject);
                if (trailMaterial) Destroy(trailMaterial);
            }
        }

        // the fuma in flight: the shuriken prefab flown along the damaging arc, spun,
        // and puffed away near the end of its path
        public class FumaFlight : MonoBehaviour
        {
            Vector3 from;
            Vector3 far;
            bool right;
            float duration;
            float age;
            GameObject fuma;
            Transform spin;
            bool gone;

            void Start()
            {
                EffectData data = GetComponent<EffectComponent>().effectData;
                if (data == null || !ShippudenAssets.fumaShurikenPrefab) { Destroy(gameObject); return; }
                from = data.start;
                far = data.origin;
                right = data.genericBool;
                // The flight lasts at least 0.3 s.
                duration = Mathf.Max(0.3f, data.genericFloat);
                fuma = Instantiate(ShippudenAssets.fumaShurikenPrefab, from, Quaternion.identity);
                fuma.transform.localScale = Vector3.one * 1.4f * data.scale;
                // The "Spin" child is optional; without it the shuriken only travels.
                spin = fuma.transform.Find("Spin");
            }

            void Update()
            {
                if (gone || !fuma) return;
                age += Time.deltaTime;
                // t is not clamped here; FumaPath clamps it.
                float t = age / duration;
                fuma.transform.position = FumaPath(from, far, right, t);
                // A fixed 12° tilt about world x is reapplied each frame. The child spins about
                // its local y at 1800°/s, five turns per second.
                fuma.transform.rotation = Quaternion.Euler(12f, 0f, 0f);
                if (spin) spin.Rotate(0f, 1800f * Time.deltaTime, 0f, Space.Self);

                // At t = 0.8 the curve angle is 1.6π, so the shuriken is about 0.35 of the way
                // from from toward far. It sits on the return side, offset by about a third of the
                // distance. The puff fires there. gone stops further updates during the 0.1 s
                // before the effect object is removed.
                if (t >= 0.8f)
                {
                    gone = true;
                    if (ShippudenAssets.clonePuffEffect) EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = fuma.transform.position, scale = 3f, genericBool = true }, false);
                    Destroy(fuma);
                    Destroy(gameObject, 0.1f);
                }
            }

            void OnDestroy()
            {
                if (fuma) Destroy(fuma);
            }
        }

        // the ball on its way in, arcing to the target and gone when it arrives
        public class BijuuFlight : MonoBehaviour
        {
            Vector3 from;
            Vector3 to;
            float flight;
            float age;
            GameObject ball;

            void Start()
            {
                EffectData data = GetComponent<EffectComponent>().effectData;
                if (data == null) { Destroy(gameObject); return; }
                from = data.start;
                to = data.origin;
                // The flight lasts at least 0.2 s.
                flight = Mathf.Max(0.2f, data.genericFloat);
                ball = BijuuBall(null, data.scale);
                ball.transform.position = from;
            }

            void Update()
            {
                if (!ball) return;
                age += Time.deltaTime;
                float t = Mathf.Clamp01(age / flight);
                Vector3 point = Vector3.Lerp(from, to, t);
                // 5·8 = 40 times t(1−t) adds a hump that peaks at 10 units above the line at t =
                // 0.5.
                point.y += 5f * 8f * t * (1f - t);
                ball.transform.position = point;
                // Clamping lets t reach exactly 1, so the ball ends on its target before it and
                // the effect go. The ball's materials are freed by its OwnedMaterials.
                if (t >= 1f) { Destroy(ball); Destroy(gameObject); }
            }

            void OnDestroy()
            {
                if (ball) Destroy(ball);
            }
        }

        /// <summary>
        /// Holds materials created for one object and destroys them with it; a null array or null
        /// entries are skipped.
        /// </summary>
        public class OwnedMaterials : MonoBehaviour
        {
            public Material[] materials;

            void OnDestroy()
            {
                if (materials == null) return;
                foreach (Material material in materials) if (material) Destroy(material);
            }
        }

        /// <summary>
        /// Turns its object each frame by speed, in degrees per second, about local axes.
        /// </summary>
        public class Spin : MonoBehaviour
        {
            public Vector3 speed;
            void Update() { transform.Rotate(speed * Time.deltaTime, Space.Self); }
        }

        // the roar: a low glowing wall at the radius it has reached so far, with a flat
        // trace behind it, both following the ground around the caster and fading out
        // as it nears its reach
        public class RoarWave : MonoBehaviour
        {
            /// <summary>
            /// height is the wall's height, segments the points around the ring, and band the
            /// trace's length behind the front.
            /// </summary>
            const float height = 1.6f;
            const int segments = 64;
            const float band = 3f;

            float reach;
            float speed;
            float age;

            Mesh wall;
            Mesh trace;
            Vector3[] wallVertices;
            Vector3[] traceVertices;
            Color[] wallColors;
            Color[] traceColors;
            Material wallMaterial;
            Material traceMaterial;

            /// <summary>
            /// The wave sits on the ground under the origin with no extra lift. Identity rotation
            /// makes local x and z match world directions. Place runs once here so the first frame
            /// already shows the ring.
            /// </summary>
            void Start()
            {
                EffectData data = GetComponent<EffectComponent>().effectData;
                if (data == null || !chakraShader) { Destroy(gameObject); return; }
                reach = data.scale;
                // Speed is floored at 1, so the wave always advances and eventually ends.
                speed = Mathf.Max(1f, data.genericFloat);
                transform.position = Ground(data.origin);
                transform.rotation = Quaternion.identity;

                wallMaterial = Chakra(new Color(1f, 0.35f, 0.1f) * 2f, 0.9f, true, 0.45f, 0.5f);
                traceMaterial = Chakra(red * 1.5f, 0.7f, false, 0.3f, 0.3f);
                // The vertex and color arrays are kept as fields so Place can rewrite them in
                // place every frame.
                wall = Strip("RoarWall", false, out wallVertices, out wallColors);
                trace = Strip("RoarTrace", true, out traceVertices, out traceColors);
                MeshObject("Wall", transform, wall, wallMaterial);
                MeshObject("Trace", transform, trace, traceMaterial);
                Place();
            }

            // a closed strip around the caster, its triangles wound for a flat band or
            // for an upright wall
            static Mesh Strip(string name, bool flat, out Vector3[] vertices, out Color[] colors)
            {
                // Vertices 2i and 2i+1 are the pair at angle i, left at zero until Place fills
                // them. The two branches wind the same quad in opposite orders, which sets the
                // side RecalculateNormals faces. Chakra's Cull Off still draws both sides.
                vertices = new Vector3[segments * 2];
                colors = new Color[vertices.Length];
                Vector2[] uvs = new Vector2[vertices.Length];
                int[] triangles = new int[segments * 6];
                for (int i = 0; i < segments; i++)
                {
                    int next = (i + 1) % segments;
                    if (flat)
                    {
                        triangles[i * 6 + 0] = i * 2;
                        triangles[i * 6 + 1] = next * 2;
                        triangles[i * 6 + 2] = i * 2 + 1;
                        triangles[i * 6 + 3] = i * 2 + 1;
                        triangles[i * 6 + 4] = next * 2;
                        triangles[i * 6 + 5] = next * 2 + 1;
                    }
                    else
                    {
                        triangles[i * 6 + 0] = i * 2;
                        triangles[i * 6 + 1] = i * 2 + 1;
                        triangles[i * 6 + 2] = next * 2;
                        triangles[i * 6 + 3] = next * 2;
                        triangles[i * 6 + 4] = i * 2 + 1;
                        triangles[i * 6 + 5] = next * 2 + 1;
                    }
                }
                Mesh mesh = new Mesh { name = name };
                mesh.vertices = vertices;
                mesh.colors = colors;
                mesh.uv = uvs;
                mesh.triangles = triangles;
                // positions are rewritten and handed over every frame while it runs
                mesh.MarkDynamic();
                return mesh;
            }

            void Place()
            {
                // With speed 20 at age 0.5, front is 10 and the trace starts at 7. The 0.5 floor
                // keeps the ring from starting at zero radius.
                float front = Mathf.Max(0.5f, speed * age);
                float tailStart = Mathf.Max(0f, front - band);
                Vector3 center = transform.position;
                Vector2[] uvs = new Vector2[segments * 2];
                for (int i = 0; i < segments; i++)
                {
                    float angle = i * Mathf.PI * 2f / segments;
                    Vector3 around = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                    RaycastHit hit;
                    // The ray starts 12 above the point on the front and runs 22 down, reaching 10
                    // below the center's height. rise is the hit height relative to the center. A
                    // miss gives cover 0, which fades that segment out and leaves it at the
                    // center's height.
                    bool grounded = Physics.Raycast(center + around * front + Vector3.up * 12f, Vector3.down, out hit, 22f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
                    float rise = grounded ? hit.point.y - center.y : 0f;
                    float cover = grounded ? 1f : 0f;

                    // The wall's bottom sits 0.05 above the ground and its top 1.6 higher, fading
                    // from cover at the bottom to 0 at the top. The trace lies 0.08 up, fading
                    // from 0 at its tail to 0.8·cover at the front. Both trace edges use the
                    // ground height found at the front.
                    wallVertices[i * 2] = around * front + Vector3.up * (rise + 0.05f);
                    wallVertices[i * 2 + 1] = around * front + Vector3.up * (rise + height);
                    wallColors[i * 2] = new Color(1f, 1f, 1f, cover);
                    wallColors[i * 2 + 1] = new Color(1f, 1f, 1f, 0f);
                    traceVertices[i * 2] = around * tailStart + Vector3.up * (rise + 0.08f);
                    traceVertices[i * 2 + 1] = around * front + Vector3.up * (rise + 0.08f);
                    traceColors[i * 2] = new Color(1f, 1f, 1f, 0f);
                    traceColors[i * 2 + 1] = new Color(1f, 1f, 1f, 0.8f * cover);
                    // Uvs are ground positions in world units from the center, shared by both
                    // meshes, so the noise stays world-locked as the ring grows.
                    uvs[i * 2] = new Vector2(around.x, around.z) * tailStart;
                    uvs[i * 2 + 1] = new Vector2(around.x, around.z) * front;
                }
                wall.vertices = wallVertices;
                wall.colors = wallColors;
                wall.uv = uvs;
                wall.RecalculateNormals();
                wall.RecalculateBounds();
                trace.vertices = traceVertices;
                trace.colors = traceColors;
                trace.uv = uvs;
                trace.RecalculateNormals();
                trace.RecalculateBounds();

                // it thins to nothing over the last fifth of its reach
                float thinned = 1f - Mathf.Clamp01((front - reach * 0.8f) / (reach * 0.2f));
                wallMaterial.SetFloat("_Intensity", thinned);
                traceMaterial.SetFloat("_Intensity", thinned);
            }

            void Update()
            {
                if (!wall) return;
                age += Time.deltaTime;
                Place();
                // The wave lives reach / speed seconds.
                if (speed * age >= reach) Destroy(gameObject);
            }

            void OnDestroy()
            {
                if (wallMaterial) Destroy(wallMaterial);
                if (traceMaterial) Destroy(traceMaterial);
                // Both meshes were built by this instance, so they are destroyed with its
                // materials.
                if (wall) Destroy(wall);
                if (trace) Destroy(trace);
            }
        }

        // the burning pool: a chakra disc on the ground with flames drawn with the
        // four tails aura's flame material, fading out when its time runs out
        public class Puddle : MonoBehaviour
        {
            float time;
            float age;
            Material material;
            ParticleSystem flames;

            void Start()
            {
                EffectData data = GetComponent<EffectComponent>().effectData;
                if (data == null || !chakraShader) { Destroy(gameObject); return; }
                // time is used unclamped, as the seconds before the pool fades.
                time = data.genericFloat;
                float radius = data.scale;
                transform.position = Ground(data.origin) + Vector3.up * 0.08f;

                // The 48-point disc has a rim of half its radius. With radius 4, alpha holds at
                // 0.7 out to 2 and fades to 0 at 4.
                material = FromAbove(Chakra(new Color(1f, 0.25f, 0.06f) * 1.3f, 1f, false, 0.6f, 0.5f));
                MeshObject("Pool", transform, Flat(CircleOutline(radius, 48), Vector2.zero, radius * 0.5f,
                    new Color(1f, 1f, 1f, 0.7f), new Color(1f, 1f, 1f, 0f)), material);
                flames = Flames(transform, radius);
            }

            void Update()
            {
                if (!material) return;
                age += Time.deltaTime;
                // appear ramps from 0 to 1 over the first 0.3 s. wear stays at 1 until the last
                // second, then falls: time 5 at age 4.5 gives 0.5. Their product drives the
                // intensity.
                float appear = Mathf.Clamp01(age / 0.3f);
                float wear = Mathf.Clamp01((time - age) / 1f);
                material.SetFloat("_Intensity", appear * wear);
                // Past its time the pool stops emitting flames but lets live particles finish, and
                // removes itself 0.8 s later. Disabling the component makes this block run once.
                if (age >= time)
                {
                    if (flames) flames.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    Destroy(gameObject, 0.8f);
                    enabled = false;
                }
            }

            void OnDestroy()
            {
                if (material) Destroy(material);
            }

            static ParticleSystem Flames(Transform parent, float radius)
            {
                // The flame material is borrowed from the aura prefab's "Flames" child. When it is
                // missing this returns null and the pool burns without flames.
                Transform source = FourTails.FourTailsContent.auraPrefab ? FourTails.FourTailsContent.auraPrefab.transform.Find("Flames") : null;
                ParticleSystemRenderer sourceRenderer = source ? source.GetComponent<ParticleSystemRenderer>() : null;
                if (!sourceRenderer || !sourceRenderer.sharedMaterial) return null;

                GameObject host = new GameObject("Flames");
                host.transform.SetParent(parent, false);
                // Rotating −90° about x turns the Circle shape, which lies in the local x-y plane,
                // onto the ground.
                host.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                ParticleSystem system = host.AddComponent<ParticleSystem>();
                // A ParticleSystem added in code starts playing at once, and Unity refuses to
                // change main.duration while it plays. So it is stopped and cleared before setup
                // and started again with Play at the end.
                system.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                ParticleSystem.MainModule main = system.main;
                main.loop = true;
                main.duration = 1f;
                main.maxParticles = 300;
                main.startLifetime = new ParticleSystem.MinMaxCurve(0.4f, 0.8f);
                main.startSpeed = new ParticleSystem.MinMaxCurve(1f, 3f);
                main.startSize = new ParticleSystem.MinMaxCurve(0.6f, 1.4f);
                main.startColor = new Color(1f, 0.5f, 0.25f, 0.85f);
                main.simulationSpace = ParticleSystemSimulationSpace.World;
                ParticleSystem.EmissionModule emission = system.emission;
                // Emission scales with size: radius 4 gives 56 per second, and with 0.4–0.8 s
                // lifetimes about 22 to 45 particles are alive, under the 300 cap.
                emission.rateOverTime = 14f * radius;
                ParticleSystem.ShapeModule shape = system.shape;
                shape.shapeType = ParticleSystemShapeType.Circle;
                shape.radius = radius * 0.9f;
                ParticleSystem.ColorOverLifetimeModule colorOverLife = system.colorOverLifetime;
                colorOverLife.enabled = true;
                Gradient gradient = new Gradient();
                // Each particle fades in over the first 20% of its life and out by its end,
                // shifting from white to orange.
                gradient.SetKeys(
                    new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(1f, 0.4f, 0.2f), 1f) },
                    new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.2f), new GradientAlphaKey(0f, 1f) });
                colorOverLife.color = gradient;
                ParticleSystemRenderer renderer = host.GetComponent<ParticleSystemRenderer>();
                // The aura's material is shared rather than copied, so OnDestroy leaves it alone.
                renderer.sharedMaterial = sourceRenderer.sharedMaterial;
                renderer.maxParticleSize = 2f;
                renderer.shadowCastingMode = ShadowCastingMode.Off;
                system.Play();
                return system;
            }
        }

        // a blue light flying back to a body, accelerating on an arc, and the
        // experience effect where it arrives
        public class ChakraReturn : MonoBehaviour
        {
            Vector3 from;
            Transform to;
            float flight;
            float age;
            GameObject light;
            Material material;

            void Start()
            {
                EffectData data = GetComponent<EffectComponent>().effectData;
                if (data == null || !data.rootObject) { Destroy(gameObject); return; }
                from = data.origin;
                CharacterBody body = data.rootObject.GetComponent<CharacterBody>();
                // The light aims at the body's core transform when there is one, otherwise at the
                // referenced object itself.
                to = body && body.coreTransform ? body.coreTransform : data.rootObject.transform;
                flight = Mathf.Max(0.2f, data.genericFloat);

                // One material serves both the sphere and its trail, and it is destroyed in
                // OnDestroy.
                material = Chakra(blue * 2f, 1f, true, 0.2f, 2f);
                light = MeshObject("Light", null, sphereMesh, material);
                // On the 1-unit sphere, a scale of 0.7 gives a radius of 0.35.
                light.transform.localScale = Vector3.one * 0.7f;
                light.transform.position = from;
                TrailRenderer trail = light.AddComponent<TrailRenderer>();
                trail.sharedMaterial = material;
                trail.time = 0.35f;
                trail.widthMultiplier = 0.5f;
                trail.widthCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
            }

            void Update()
            {
                if (!light) return;
                age += Time.deltaTime;
                // Squaring t starts slow and speeds up: at half time the light is 25% of the way.
                // The 4·sin(tπ) term lifts it up to 4 units at mid-flight and back to 0 at both
                // ends.
                float t = Mathf.Clamp01(age / flight);
                float accelerated = t * t;
                // The target's position is read every frame, so the light homes on a moving body.
                // If the target is gone, the end point becomes from and the light drifts back
                // there.
                Vector3 here = to ? to.position : from;
                Vector3 between = Vector3.Lerp(from, here, accelerated);
                between.y += 4f * Mathf.Sin(t * Mathf.PI);
                light.transform.position = between;
                if (t >= 1f)
                {
                    // The arrival effect is spawned locally and only while the target still
                    // exists.
                    if (ShippudenAssets.experienceEffect && to) EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, new EffectData { origin = here }, false);
                    Destroy(gameObject);
                }
            }

            void OnDestroy()
            {
                if (light) Destroy(light);
                if (material) Destroy(material);
            }
        }
    }
}
