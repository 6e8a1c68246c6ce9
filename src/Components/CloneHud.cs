/*
 * Adds a row of four clone marks and a count label to each HUD by hooking HUD.Awake once Init has
 * run. Each frame, Update follows the HUD's target body and hides the row unless
 * ShadowClones.IsNaruto accepts that body and FormController.Shown is false. It builds the UI
 * lazily when first needed and lights as many marks as the body has clone-count buff stacks. When
 * the count changes, the marks crossing the boundary start a short flash that enlarges and
 * recolors them: white for regained marks, pale blue for spent ones. The mark sprite is generated
 * once in code and kept in a static field.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>The four orange shadow-clone marks below the HUD's center.</summary>
    public class CloneHud : MonoBehaviour
    {
        private static readonly Color lit = new Color(1f, 0.6f, 0.18f, 1f);
        private static readonly Color empty = new Color(0.08f, 0.05f, 0.03f, 0.5f);
        /// <summary>Flash color of a mark that was just spent.</summary>
        private static readonly Color gone = new Color(0.55f, 0.8f, 1f, 1f);
        private static readonly Vector2 offset = new Vector2(0f, -78f); // below center
        private const float markSize = 24f;
        private const float gap = 8f;
        private const float flashDuration = 0.35f;

        /// <summary>Shared so a rebuilt HUD reuses it.</summary>
        private static Sprite markSprite;

        private HUD hud;
        private RectTransform root;
        private Image[] marks;
        private TMPro.TextMeshProUGUI learnedLabel;
        private float[] flashes;
        private bool[] fading;
        private int lastCount = -1;
        private GameObject lastTarget;
        private CharacterBody targetBody;

        public static void Init()
        {
            // Call this once; each extra call adds another handler, and each handler adds another
            // CloneHud to every new HUD.
            On.RoR2.UI.HUD.Awake += HUD_Awake;
        }

        private static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, HUD self)
        {
            orig(self);
            self.gameObject.AddComponent<CloneHud>().hud = self;
        }

        private void Update()
        {
            GameObject target = hud ? hud.targetBodyObject : null;
            // A new target resets lastCount to -1, so the first frame on that body shows its count
            // without flashing every mark.
            if (target != lastTarget)
            {
                lastTarget = target;
                targetBody = target ? target.GetComponent<CharacterBody>() : null;
                lastCount = -1;
            }

            if (!ShadowClones.IsNaruto(targetBody) || Forms.FormController.Shown(targetBody))
            {
                if (root)
                {
                    root.gameObject.SetActive(false);
                }
                return;
            }

            // Build fails until the HUD has a main container, so it is retried on later frames.
            if (!root && !Build())
            {
                return;
            }
            root.gameObject.SetActive(true);

            // Capped at the number of marks, so stacks beyond four are not shown.
            int count = Mathf.Min(targetBody.GetBuffCount(ShippudenBuffs.cloneCountBuff), marks.Length);
            // When the count drops from 3 to 1, the loop covers indexes 1 and 2 and marks them
            // fading; a rise from 1 to 3 flashes the same two marks as regained.
            if (lastCount >= 0 && count != lastCount)
            {
                // Changed since last frame: spend or regain marks.
                for (int i = Mathf.Min(count, lastCount); i < Mathf.Max(count, lastCount) && i < marks.Length; i++)
                {
                    flashes[i] = flashDuration;
                    fading[i] = count < lastCount;
                }
            }

            lastCount = count;

            if (learnedLabel)
            {
                // The label is empty when nothing is known; at 255 or more on a client it gets a
                // trailing plus, as in ×255+, while the server shows the bare count.
                int known = Learned.Known(targetBody);
                learnedLabel.text = known <= 0 ? "" :
                    (known >= 255 && !NetworkServer.active ? "×" + known + "+" : "×" + known);
            }

            // Unscaled time, so flashes keep fading while the game is paused.
            for (int i = 0; i < marks.Length; i++)
            {
                // t runs from 1 down to 0 over flashDuration; at t=1 a mark is 1.35 times its size
                // and fully in the flash color, and at t=0 it is back to lit or empty.
                flashes[i] = Mathf.Max(0f, flashes[i] - Time.unscaledDeltaTime);
                float t = flashes[i] / flashDuration;
                Color color = i < count
                    ? Color.Lerp(lit, Color.white, t)
                    : Color.Lerp(empty, gone, fading[i] ? t : 0f);
                marks[i].color = color;
                marks[i].rectTransform.localScale = Vector3.one * (1f + 0.35f * t);
            }
        }

        private bool Build()
        {
            if (!hud || !hud.mainContainer)
            {
                return false;
            }

            if (!markSprite)
            {
                markSprite = MakeMarkSprite();
            }

            // Fixed at four; marks.Length then drives Update's loops and the count cap.
            int max = 4;
            GameObject rootObject = new GameObject("NarutoCloneHud", typeof(RectTransform));
            root = rootObject.GetComponent<RectTransform>();
            root.SetParent(hud.mainContainer.transform, false);
            root.anchorMax = root.anchorMin = new Vector2(0.5f, 0.5f);
            root.pivot = new Vector2(0.5f, 0.5f);
            root.anchoredPosition = offset;
            root.sizeDelta = new Vector2(max * markSize + (max - 1) * gap, markSize);

            marks = new Image[max];
            flashes = new float[max];
            fading = new bool[max];
            for (int i = 0; i < max; i++)
            {
                // One mark plus the gap per step.
                float x = -root.sizeDelta.x * 0.5f + markSize * 0.5f + i * (markSize + gap);

                // Centers step by markSize + gap from the left edge of the 120-unit row: x = -48,
                // -16, 16 and 48.
                GameObject markObject = new GameObject("Mark" + i, typeof(RectTransform));
                RectTransform rect = markObject.GetComponent<RectTransform>();
                rect.SetParent(root, false);
                rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0.5f);
                rect.pivot = new Vector2(0.5f, 0.5f);
                rect.anchoredPosition = new Vector2(x, 0f);
                rect.sizeDelta = new Vector2(markSize, markSize);

                Image image = markObject.AddComponent<Image>();
                image.sprite = markSprite;
                image.color = empty;
                image.raycastTarget = false;
                marks[i] = image;
            }

            // Borrows the font of the first text found under the HUD, inactive objects included;
            // if there is none, the label keeps the font it starts with.
            TMPro.TextMeshProUGUI hudText = hud.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
            GameObject labelObject = new GameObject("NarutoLearnedLabel", typeof(RectTransform));
            RectTransform labelRect = labelObject.GetComponent<RectTransform>();
            labelRect.SetParent(root, false);
            // Anchored at the row's right edge with a left pivot, so the label starts one gap to
            // the right of the last mark.
            labelRect.anchorMax = labelRect.anchorMin = new Vector2(1f, 0.5f);
            labelRect.pivot = new Vector2(0f, 0.5f);
            labelRect.anchoredPosition = new Vector2(gap, 0f);
            labelRect.sizeDelta = new Vector2(90f, markSize);

            learnedLabel = labelObject.AddComponent<TMPro.TextMeshProUGUI>();
            if (hudText)
            {
                learnedLabel.font = hudText.font;
            }
            learnedLabel.fontSize = 22f;
            learnedLabel.fontStyle = TMPro.FontStyles.Bold;
            learnedLabel.alignment = TMPro.TextAlignmentOptions.MidlineLeft;
            learnedLabel.color = new Color(0.55f, 0.82f, 1f);
            learnedLabel.raycastTarget = false;
            learnedLabel.enableWordWrapping = false;
            return true;
        }

        /// <summary>A white ring with a spiral inside it, tinted by the mark's color.</summary>
        private static Sprite MakeMarkSprite()
        {
            const int size = 64;
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.wrapMode = TextureWrapMode.Clamp;

            Color32[] pixels = new Color32[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Pixel centers map into -1..1, so r is the distance from the texture center
                    // in half-widths.
                    float nx = (x + 0.5f) / size * 2f - 1f;
                    float ny = (y + 0.5f) / size * 2f - 1f;
                    float r = Mathf.Sqrt(nx * nx + ny * ny);

                    const float band = 0.03125f; // one pixel of soft edge
                    // Ring alpha is full within about 0.089 of radius 0.82 and falls to zero at
                    // 0.12 away.
                    float ring = Mathf.Clamp01((0.12f - Mathf.Abs(r - 0.82f)) / band);

                    // A spiral inside the ring: one turn per 0.35 of radius.
                    float spiralOffset = (Mathf.Atan2(ny, nx) / (Mathf.PI * 2f) + 0.5f) * 0.35f;
                    // The angle shifts beam's 0.35 period, so its stripe traces a spiral; sweep
                    // keeps only the part near 0.175 and only inside r 0.78, clear of the ring.
                    float beam = Mathf.Repeat(r - spiralOffset, 0.35f);
                    float sweep = r < 0.78f ? Mathf.Clamp01((0.06f - Mathf.Abs(beam - 0.175f)) / band) : 0f;

                    // The last factor fades everything to zero at the texture's inscribed circle,
                    // where r is 1.
                    float alpha = Mathf.Max(ring, sweep) * Mathf.Clamp01((1f - r) / band);
                    pixels[y * size + x] = new Color32(255, 255, 255, (byte)(255f * Mathf.Clamp01(alpha)));
                }
            }

            // Apply uploads the pixels; without it the sprite would not show them.
            texture.SetPixels32(pixels);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        }
    }
}
