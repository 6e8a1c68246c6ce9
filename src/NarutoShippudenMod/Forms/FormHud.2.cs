using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NarutoShippudenMod.Forms
{
    // One extra transformation slot next to the skill row. Cloned from the row's own fourth icon so it follows any HUD scaling.
    public class FormHud : MonoBehaviour
    {
        /// <summary>
        /// Picture tint while the form is neither active nor usable.
        /// </summary>
        static readonly Color unusableColor = new Color(0.45f, 0.45f, 0.45f);
        /// <summary>
        /// Gap above the icons' top edge, in icon heights. A 100-unit-high icon puts the slot 75
        /// units above the top edge.
        /// </summary>
        const float slotGap = 0.75f;
        /// <summary>
        /// Each side of the glow grows by this share of the picture height. A 100-high picture gets
        /// a 124-high backdrop.
        /// </summary>
        const float glowMargin = 0.12f;

        HUD hud;
        Transform panel;
        bool built;

        GameObject lastTarget;
        CharacterBody targetBody;
        FormDefinition definition;

        RectTransform root;
        SkillIcon source;
        Image picture;
        RawImage sweep;
        TextMeshProUGUI cooldownText;
        TextMeshProUGUI keyText;
        GameObject readyPanel;
        GameObject flashPanel;
        TooltipProvider tooltip;
        Image glow;
        bool wasUsable;
        bool primed;
        /// <summary>
        /// Reused buffer for GetWorldCorners, so PictureBounds allocates nothing each frame.
        /// </summary>
        readonly Vector3[] corners = new Vector3[4];

        public static void Init()
        {
            On.RoR2.UI.HUD.Awake += HUD_Awake;
        }

        private static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, HUD self)
        {
            orig(self);
            // orig runs first so the HUD finishes its own Awake before this component attaches to
            // it.
            self.gameObject.AddComponent<FormHud>().hud = self;
        }

        void Update()
        {
            GameObject target = hud ? hud.targetBodyObject : null;
            // Body and definition are looked up only when the target changes. Clearing primed
            // stops a new target's first frame from counting as the form becoming usable.
            if (target != lastTarget)
            {
                lastTarget = target;
                targetBody = target ? target.GetComponent<CharacterBody>() : null;
                definition = FormController.DefinitionOf(targetBody);
                primed = false;
            }

            // Bodies without a transformation definition get no slot.
            if (definition == null)
            {
                if (root) root.gameObject.SetActive(false);
                return;
            }
            // Build keeps returning false until the skill icons exist, so it is retried every
            // frame.
            if (!built && !Build()) return;

            root.gameObject.SetActive(true);
            // Place fails while no active icon has a height. The slot is then shown but not moved
            // this frame.
            if (!Place()) return;

            // Progress is the gauge buff's stack count.
            int gauge = targetBody.GetBuffCount(definition.gaugeBuff);
            // Clamped so extra stacks never push progress past 1. For example, 30 stacks of 60
            // gives 0.5.
            float progress = Mathf.Clamp01((float)gauge / definition.gaugeMax);
            bool transformed = targetBody.HasBuff(definition.formBuff);
            bool usable = !transformed && gauge >= definition.enterThreshold;
            bool full = gauge >= definition.gaugeMax;
            // Runs from 0 to 1 about every 0.79 s (2π/8). Unscaled time keeps it pulsing while
            // game time is slowed or paused.
            float pulse = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 8f);

            // Refresh sound and flash play when the form becomes usable.
            if (!primed)
            {
                // The first frame for a target only records the state, so a form that is already
                // usable does not flash.
                primed = true;
                wasUsable = usable;
            }
            // Only the change from not usable to usable triggers this.
            if (usable && !wasUsable)
            {
                if (flashPanel) flashPanel.SetActive(true);
                Util.PlaySound("Play_UI_cooldownRefresh", RoR2Application.instance.gameObject);
            }
            wasUsable = usable;

            // The configured key, read live.
            SetKey(Config.KeyLabel(definition.key != null ? definition.key.Value.ToString() : "X", true) + FormMastery.HudSuffix(targetBody));

            // Tooltip body shows the description followed by the mastery line.
            if (tooltip) tooltip.overrideBodyText = FormMastery.Tooltip(targetBody, definition);

            picture.enabled = true;
            picture.sprite = definition.icon;
            picture.color = transformed || usable ? Color.white : unusableColor;

            if (readyPanel) readyPanel.SetActive(usable);
            if (sweep)
            {
                // The sweep is hidden once full, and its alpha follows progress.
                sweep.enabled = progress < 1f;
                sweep.color = new Color(1f, 1f, 1f, progress);
            }
            // Blank when full and not transformed. Otherwise a percentage: progress 0.5 shows
            // "50".
            if (cooldownText) cooldownText.text = full && !transformed ? "" : Mathf.RoundToInt(100f * progress).ToString();

            if (glow)
            {
                Color lit = definition.color;
                // Steady 0.6 while transformed, pulsing between 0.3 and 0.85 while full, otherwise
                // invisible.
                lit.a = transformed ? 0.6f : full ? Mathf.Lerp(0.3f, 0.85f, pulse) : 0f;
                glow.color = lit;
                glow.enabled = lit.a > 0f;
            }
        }

        void SetKey(string text)
        {
            // Text is written only when it changes, so the mesh is not rebuilt every frame.
            if (keyText && text != key)
            {
                key = text;
                keyText.text = text;
            }
        }
        string key;

        // Built once, cloning the row's fourth skill icon.
        bool Build()
        {
            SkillIcon[] icons = hud ? hud.skillIcons : null;
            // The first and fourth icons are both required. Returning false means another try next
            // frame.
            if (icons == null || icons.Length < 4 || !icons[0] || !icons[3]) return false;

            // The panel holding every icon is the space the slot is placed in.
            panel = IconsPanel(icons);
            if (!panel) return false;
            source = icons[3];

            // Parented beside the source icon. worldPositionStays false keeps the source's local
            // values.
            GameObject slot = Instantiate(source.gameObject, source.transform.parent, false);
            slot.name = "FormSlot";
            LayoutElement position = slot.GetComponent<LayoutElement>();
            if (!position) position = slot.AddComponent<LayoutElement>();
            // Kept out of the row's layout group so only Place sets its position.
            position.ignoreLayout = true;

            SkillIcon clone = slot.GetComponent<SkillIcon>();
            if (!clone)
            {
                Destroy(slot);
                return false;
            }
            root = slot.transform as RectTransform;
            picture = clone.iconImage;
            sweep = clone.cooldownRemapPanel;
            cooldownText = clone.cooldownText;
            readyPanel = clone.isReadyPanelObject;
            flashPanel = clone.flashPanelObject;
            tooltip = clone.tooltipProvider ? clone.tooltipProvider : slot.GetComponentInChildren<TooltipProvider>(true);

            if (clone.stockText) clone.stockText.gameObject.SetActive(false);
            // The parts it referenced are kept above. The SkillIcon itself goes so that no skill
            // drives the copied parts.
            clone.targetSkill = null;
            Destroy(clone);

            // Key label taken from the binding display, which is removed so it no longer writes into it.
            foreach (InputBindingDisplayController display in slot.GetComponentsInChildren<InputBindingDisplayController>(true))
            {
                // Only the first binding display's text becomes the key label.
                if (!keyText) keyText = display.GetComponent<TextMeshProUGUI>();
                Destroy(display);
            }

            // Update writes to the picture every frame, so the build fails without one.
            if (!picture) return false;
            // Tooltip title and colour are the transformation's own.
            if (tooltip)
            {
                // Build only runs after Update has found a definition, so it is set here.
                tooltip.titleToken = definition.nameToken;
                tooltip.bodyToken = definition.descriptionToken;
                tooltip.titleColor = definition.color;
            }

            glow = Glow(picture);
            built = true;
            return true;
        }

        // A slightly larger backdrop behind the picture, tinted by form colour. Full gauge makes it pulse, transformed keeps it steady.
        static Image Glow(Image picture)
        {
            RectTransform pivot = picture.rectTransform;
            GameObject backdrop = new GameObject("FormGlow", typeof(RectTransform));
            RectTransform rect = backdrop.GetComponent<RectTransform>();
            rect.SetParent(pivot.parent, false);

            // The row sits in an auto layout; left in it, the group positions and stretches this box.
            LayoutElement position = backdrop.AddComponent<LayoutElement>();
            position.ignoreLayout = true;

            // The backdrop takes the picture's sibling index, which moves the picture after it so
            // the glow draws behind.
            rect.SetSiblingIndex(pivot.GetSiblingIndex());
            rect.anchorMin = pivot.anchorMin;
            rect.anchorMax = pivot.anchorMax;
            rect.pivot = pivot.pivot;
            rect.anchoredPosition = pivot.anchoredPosition;
            float grow = pivot.rect.height * glowMargin;
            rect.sizeDelta = pivot.sizeDelta + new Vector2(grow, grow) * 2f;
            rect.localRotation = pivot.localRotation;
            rect.localScale = pivot.localScale;

            Image image = backdrop.AddComponent<Image>();
            // Not a raycast target, so it never takes pointer hits meant for the tooltip.
            image.raycastTarget = false;
            // Stays hidden until Update gives it a visible alpha.
            image.enabled = false;
            return image;
        }

        // The nearest ancestor holding every skill icon, going up from the first icon's parent.
        static Transform IconsPanel(SkillIcon[] icons)
        {
            Transform found = icons[0].transform.parent;
            // Null icons count as contained. Returns null if no ancestor holds them all, and Build
            // then fails.
            while (found && !System.Array.TrueForAll(icons, icon => !icon || icon.transform.IsChildOf(found)))
                found = found.parent;
            return found;
        }

        // The clone sits offset from the active icons' top edge by slotGap of an icon height, aligned with the fourth icon's picture.
        bool Place()
        {
            SkillIcon[] icons = hud.skillIcons;
            // Ends up holding the highest top edge among the active icons, in panel space.
            float lowest = float.MinValue;
            float height = 0f;
            foreach (SkillIcon icon in icons)
            {
                if (!icon || !icon.gameObject.activeInHierarchy) continue;
                PictureBounds(icon, panel, out Vector3 low, out Vector3 high);
                lowest = Mathf.Max(lowest, high.y);
                height = Mathf.Max(height, high.y - low.y);
            }
            if (height <= 0f) return false;

            float target = lowest + height * slotGap;

            Transform value = source.transform;
            Transform space = value.parent;
            PictureBounds(source, panel, out Vector3 pictureLow, out _);
            // Both points are converted into the clone's parent space, so their difference can be
            // added to a local position.
            Vector3 at = space.InverseTransformPoint(panel.TransformPoint(pictureLow));
            Vector3 want = space.InverseTransformPoint(panel.TransformPoint(new Vector3(pictureLow.x, target, pictureLow.z)));

            root.localRotation = value.localRotation;
            root.localScale = value.localScale;
            // The clone copies the source's local transform, shifted only by the vertical
            // difference.
            root.localPosition = value.localPosition + (want - at);
            return true;
        }

        // Bottom-left and top-right corners of a slot's picture, in the given space.
        void PictureBounds(SkillIcon icon, Transform space, out Vector3 bottomLeft, out Vector3 topRight)
        {
            (icon.iconImage ? icon.iconImage.rectTransform : icon.transform as RectTransform).GetWorldCorners(corners);
            // GetWorldCorners orders corners from bottom-left, so index 0 is bottom-left and index
            // 2 is top-right.
            bottomLeft = space.InverseTransformPoint(corners[0]);
            topRight = space.InverseTransformPoint(corners[2]);
        }
    }
}
