using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    // Four Tails' chakra, kept in motion: this flows the drawn body's own texture
    // and brightens and dims the glow over a two-wave beat.
    //
    // It rides on the body renderer only, and the property block is written per
    // frame rather than once per material.
    public class FourTailsChakra : MonoBehaviour
    {
        private static readonly int mainTex = Shader.PropertyToID("_MainTex");
        /// <summary>
        /// Packs texture scale in xy and offset in zw.
        /// </summary>
        private static readonly int mainTexST = Shader.PropertyToID("_MainTex_ST");
        private static readonly int emColor = Shader.PropertyToID("_EmColor");

        // Texture offset per second.
        private static readonly Vector2 flow = new Vector2(0.06f, -0.35f);

        /// <summary>
        /// Found through the ChildLocator. If it is missing, nothing is animated.
        /// </summary>
        private const string rendererName = "FourTailsBody";
        private const float pulseRate = 4.2f;
        private const float pulseDepth = 0.35f;

        private Renderer body;
        private MaterialPropertyBlock block;
        private Vector4 baseST;
        private Color baseGlow;
        private Material material;

        private void Start()
        {
            ChildLocator loc = GetComponent<ChildLocator>();
            Transform t = loc ? loc.FindChild(rendererName) : null;
            body = t ? t.GetComponent<Renderer>() : null;
            block = new MaterialPropertyBlock();
        }

        private void LateUpdate()
        {
            if (!body || !body.gameObject.activeInHierarchy || !body.enabled)
            {
                return;
            }
            // Reads the shared material without instancing it, so per-renderer changes go only
            // through the property block.
            Material m = body.sharedMaterial;
            if (!m)
            {
                return;
            }
            // The baseline is re-read only when the material changes. A material lacking either
            // property is not cached, so it is checked again each frame.
            if (m != material)
            {
                if (!m.HasProperty(mainTex) || !m.HasProperty(emColor))
                {
                    return;
                }
                material = m;
                Vector2 st = m.GetTextureScale(mainTex);
                Vector2 off = m.GetTextureOffset(mainTex);
                baseST = new Vector4(st.x, st.y, off.x, off.y);
                baseGlow = m.GetColor(emColor);
            }

            float t = Time.time;
            Vector4 scroll = baseST;
            // Computed from the base offset at absolute time rather than accumulated. Repeat keeps
            // the offset in 0–1.
            scroll.z = Mathf.Repeat(baseST.z + flow.x * t, 1f);
            scroll.w = Mathf.Repeat(baseST.w + flow.y * t, 1f);

            // Two overlapping waves, so the beat doesn't read as one sine sweep
            // breathing the whole body at once.
            float beat = 0.6f * Mathf.Sin(t * pulseRate) + 0.4f * Mathf.Sin(t * pulseRate * 2.7f + 1.3f);
            // beat stays within −1 to 1, so the glow swings between 0.65 and 1.35 of its base.
            // Alpha is left as is.
            float scale = 1f + pulseDepth * beat;

            // Read first, so other values already in the block survive.
            body.GetPropertyBlock(block);
            block.SetVector(mainTexST, scroll);
            block.SetColor(emColor, new Color(baseGlow.r * scale, baseGlow.g * scale, baseGlow.b * scale, baseGlow.a));
            body.SetPropertyBlock(block);
        }
    }
}
