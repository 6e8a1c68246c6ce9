using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>
    /// Makes fourtails body wear its mode - a slow chakra smear flowing down it (a UV scroll) with a
    /// breathing glow.
    /// </summary>
    public class FourTailsChakra : MonoBehaviour
    {
        const string rendererName = "FourTailsBody";
        /// <summary>
        /// At -0.35 UV per second the texture repeats roughly every 2.9 seconds.
        /// </summary>
        static readonly Vector2 flow = new Vector2(0.06f, -0.35f);//uv units / second, downward

        //two sines so the beat never reads as a metronome
        const float pulseRate = 4.2f;
        /// <summary>
        /// Example: pulse spans -1 to 1, so glow runs from 0.65x to 1.35x of the base emission.
        /// </summary>
        const float pulseDepth = 0.35f;//fraction of base glow either side

        static readonly int mainTex = Shader.PropertyToID("_MainTex");
        static readonly int mainTexST = Shader.PropertyToID("_MainTex_ST");
        static readonly int emColor = Shader.PropertyToID("_EmColor");

        Renderer body;
        MaterialPropertyBlock block;

        //baseline read through the sharedMaterial on the first frame the renderer shows a new material
        Vector4 baseST;
        Color baseGlow;
        Material material;

        void Start()
        {
            var locator = GetComponent<ChildLocator>();
            var t = locator ? locator.FindChild(rendererName) : null;
            body = t ? t.GetComponent<Renderer>() : null;
            block = new MaterialPropertyBlock();
        }

        void LateUpdate()
        {
            // Skips work while the body is hidden, and keeps the cached baseline until it shows
            // again.
            if (!body || !body.gameObject.activeInHierarchy || !body.enabled) return;
            var mat = body.sharedMaterial;
            if (!mat) return;

            // Baseline is reread whenever the renderer's material is swapped, so the scroll and
            // glow follow the new material's own values.
            if (mat != material)
            {
                //only take a material that has the properties this effect drives
                if (!mat.HasProperty(mainTex) || !mat.HasProperty(emColor)) return;
                material = mat;
                var scale = mat.GetTextureScale(mainTex);
                var off = mat.GetTextureOffset(mainTex);
                baseST = new Vector4(scale.x, scale.y, off.x, off.y);
                baseGlow = mat.GetColor(emColor);
            }

            float t = Time.time;

            //flow is UV units per second
            var st = baseST;
            // Repeat keeps the offset in 0 to 1, avoiding float precision loss as Time.time grows.
            st.z = Mathf.Repeat(baseST.z + flow.x * t, 1f);
            st.w = Mathf.Repeat(baseST.w + flow.y * t, 1f);

            // Rates 4.2 and 11.34 have no simple ratio, so the combined wave doesn't settle into
            // an even beat.
            float pulse = 0.6f * Mathf.Sin(t * pulseRate) + 0.4f * Mathf.Sin(t * pulseRate * 2.7f + 1.3f);
            float glow = 1f + pulseDepth * pulse;

            // Reads the existing block first so other per-renderer overrides on this body are
            // kept.
            body.GetPropertyBlock(block);
            block.SetVector(mainTexST, st);
            block.SetColor(emColor, new Color(baseGlow.r * glow, baseGlow.g * glow, baseGlow.b * glow, baseGlow.a));
            body.SetPropertyBlock(block);
        }
    }
}
