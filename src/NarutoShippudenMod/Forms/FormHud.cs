using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NarutoShippudenMod.Forms
{
	// The form's own skill icon on the HUD: a copy of the fourth skill slot, stripped of its
	// skill and its input binding, placed above the skill row. The gauge sweeps it like a
	// cooldown, the form's key labels it, and it lights up when the form can be entered.
	public class FormHud : MonoBehaviour
	{
		private const float slotGap = 0.75f;
		private const float glowMargin = 0.12f;

		private RoR2.UI.HUD hud;
		private Transform panel;
		private bool built;

		private GameObject lastTarget;
		private CharacterBody targetBody;
		private FormDefinition definition;

		// The chip's pieces: the copied slot minus everything that belonged to its skill —
		// link and input display — so only the picture, sweep, texts and panels remain.
		private RectTransform root;
		private SkillIcon source;
		private Image picture;
		private RawImage sweep;
		private TextMeshProUGUI cooldownText;
		private TextMeshProUGUI keyText;
		private GameObject readyPanel;
		private GameObject flashPanel;
		private TooltipProvider tooltip;

		// A halo behind the picture in the form's colour: steady while the form is up,
		// pulsing while the gauge is full.
		private Image glow;

		// last frame's verdict on whether the gauge was enough to enter, so the moment it turns
		// true gets the refresh flash
		private bool wasUsable, primed;
		private string key;

		private static readonly Color unusableColor = new Color(0.45f, 0.45f, 0.45f);

		public static void Init()
		{
			// Every HUD gets its own FormHud, which follows that HUD's target body.
			On.RoR2.UI.HUD.Awake += HUD_Awake;
		}

		private static void HUD_Awake(On.RoR2.UI.HUD.orig_Awake orig, RoR2.UI.HUD self)
		{
			orig(self);
			self.gameObject.AddComponent<FormHud>().hud = self;
		}

		private void Update()
		{
			var target = hud ? hud.targetBodyObject : null;
			// A new target drops the last verdict, so switching bodies sets a starting point
			// instead of flashing.
			if (target != lastTarget)
			{
				lastTarget = target;
				targetBody = target ? target.GetComponent<CharacterBody>() : null;
				definition = FormController.DefinitionOf(targetBody);
				primed = false;
			}

			// A body without a form hides the chip but keeps it, so returning to a form body
			// reuses it.
			if (definition == null)
			{
				if (root)
					root.gameObject.SetActive(false);
				return;
			}

			// Build fails quietly until the HUD has its four skill icons, and it is tried again
			// each frame.
			if (!built && !Build())
				return;

			root.gameObject.SetActive(true);

			if (!Place())
				return;

			var charge = targetBody.GetBuffCount(definition.gaugeBuff);
			// Charge is a buff count, so the fraction moves in whole steps. For example, 30 of a
			// 100 gauge sweeps 0.3 and prints 30.
			var gauge = Mathf.Clamp01((float)charge / definition.gaugeMax);

			// Lit and ready while the gauge holds enough to enter, dimmed otherwise; the form
			// itself stays lit while it is up.
			var occupied = targetBody.HasBuff(definition.formBuff);
			var usable = !occupied && charge >= definition.enterThreshold;
			var full = charge >= definition.gaugeMax;
			// Unscaled time keeps the pulse running while the time scale is 0. At 8 rad/s one
			// cycle takes about 0.79 s.
			var pulse = 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * 8);
			SetKey(Modules.Config.KeyLabel(definition.key?.Value.ToString() ?? "X", true) + FormMastery.HudSuffix(targetBody));
			if (tooltip)
			{
				tooltip.titleToken = definition.NameToken(targetBody);
				tooltip.overrideBodyText = FormMastery.Tooltip(targetBody, definition);
			}
			picture.enabled = true;
			picture.sprite = definition.Icon(targetBody);
			picture.color = occupied || usable ? Color.white : unusableColor;
			if (readyPanel)
				readyPanel.SetActive(usable);
			if (sweep)
			{
				sweep.enabled = gauge < 1;
				sweep.color = new Color(1, 1, 1, gauge);
			}
			// A full gauge outside the form shows no number. Inside the form the number stays.
			if (cooldownText)
				cooldownText.text = charge >= definition.gaugeMax && !occupied ? "" : Mathf.RoundToInt(100 * gauge).ToString();

			// the overlay flashes a refresh tick the moment the gauge first holds enough to
			// enter; a fresh target only sets the starting point
			if (!primed)
			{
				primed = true;
				wasUsable = usable;
			}
			if (usable && !wasUsable)
			{
				if (flashPanel)
					flashPanel.SetActive(true);
				Util.PlaySound("Play_UI_cooldownRefresh", RoR2Application.instance.gameObject);
			}
			wasUsable = usable;

			if (glow)
			{
				var glowColor = definition.color;
				glowColor.a = occupied ? 0.6f : full ? Mathf.Lerp(0.3f, 0.85f, pulse) : 0;
				glow.color = glowColor;
				glow.enabled = glowColor.a > 0;
			}
		}

		private void SetKey(string text)
		{
			// The label is assigned only when it changes, not every frame.
			if (keyText && text != key)
			{
				key = text;
				keyText.text = text;
			}
		}

		private bool Build()
		{
			var icons = hud ? hud.skillIcons : null;
			// Slot four is the template and slot one starts the ancestor search, so both must
			// exist.
			if (icons == null || icons.Length < 4 || !icons[0] || !icons[3])
				return false;

			panel = IconsPanel(icons);
			if (!panel)
				return false;

			// clone the fourth slot's chip and strip what belonged to its skill: the link and
			// the input display
			source = icons[3];
			var clone = Instantiate(source.gameObject, source.transform.parent, false);
			clone.name = "FormSlot";

			var layout = clone.GetComponent<LayoutElement>();
			if (!layout)
				layout = clone.AddComponent<LayoutElement>();
			// Kept out of the layout so the row's layout group neither moves the clone nor makes
			// room for it. Place sets its position.
			layout.ignoreLayout = true;

			var skeleton = clone.GetComponent<SkillIcon>();
			if (!skeleton)
			{
				Destroy(clone);
				return false;
			}
			root = (RectTransform)clone.transform;
			picture = skeleton.iconImage;
			sweep = skeleton.cooldownRemapPanel;
			cooldownText = skeleton.cooldownText;
			readyPanel = skeleton.isReadyPanelObject;
			flashPanel = skeleton.flashPanelObject;
			tooltip = skeleton.tooltipProvider ? skeleton.tooltipProvider : clone.GetComponentInChildren<TooltipProvider>(true);
			if (skeleton.stockText)
				skeleton.stockText.gameObject.SetActive(false);

			// the form's own key label replaces slot four's display wherever that label sits
			// in the chip's hierarchy
			skeleton.targetSkill = null;
			// Destroy only takes effect at the end of the frame. Until then the component stays,
			// but with no skill to show.
			Destroy(skeleton);
			var displays = clone.GetComponentsInChildren<InputBindingDisplayController>(true);
			foreach (var display in displays)
			{
				// The first display's text becomes the key label. Every display is removed, and
				// the rest keep no role.
				if (!keyText)
					keyText = display.GetComponent<TextMeshProUGUI>();
				Destroy(display);
			}
			if (!picture)
				return false;

			if (tooltip)
			{
				tooltip.titleToken = definition.nameToken;
				tooltip.bodyToken = definition.descriptionToken;
				tooltip.titleColor = definition.color;
			}
			glow = Glow(picture);

			built = true;
			return true;
		}

		// A halo a little larger than the picture, drawn behind it and kept out of the layout.
		private static Image Glow(Image picture)
		{
			var place = picture.rectTransform;
			var glowObject = new GameObject("FormGlow", typeof(RectTransform));
			var rect = glowObject.GetComponent<RectTransform>();
			rect.SetParent(place.parent, false);
			glowObject.AddComponent<LayoutElement>().ignoreLayout = true;
			// Taking the picture's sibling index moves the picture one later, so the halo draws
			// behind it.
			rect.SetSiblingIndex(place.GetSiblingIndex());
			rect.anchorMin = place.anchorMin;
			rect.anchorMax = place.anchorMax;
			rect.pivot = place.pivot;
			rect.anchoredPosition = place.anchoredPosition;
			// For example, a 64-unit picture gets a margin of 7.68 on each side, so it grows 15.36
			// wider and taller in all.
			var margin = place.rect.height * glowMargin;
			rect.sizeDelta = place.sizeDelta + new Vector2(margin, margin) * 2;
			rect.localRotation = place.localRotation;
			rect.localScale = place.localScale;

			var image = glowObject.AddComponent<Image>();
			image.raycastTarget = false;
			image.enabled = false;
			return image;
		}

		// The row the skill icons sit in: the nearest common ancestor of all of them.
		private static Transform IconsPanel(SkillIcon[] icons)
		{
			Transform found = icons[0].transform.parent;
			// Null icons are skipped. If no ancestor holds them all, the walk ends at null and
			// Build gives up.
			while (found && !Array.TrueForAll(icons, icon => !icon || icon.transform.IsChildOf(found)))
				found = found.parent;
			return found;
		}

		private bool Place()
		{
			// read off the icons themselves, never the holders: a group's rect is 0 when it's set
			// to control child size
			var topEdge = float.MinValue;
			// Starts below any real edge, so the first active icon sets it.
			var height = 0f;
			foreach (var icon in hud.skillIcons)
			{
				if (!icon || !icon.gameObject.activeInHierarchy)
					continue;
				PictureBounds(icon, panel, out var bottomLeft, out var topRight);
				topEdge = Mathf.Max(topEdge, topRight.y);
				height = Mathf.Max(height, topRight.y - bottomLeft.y);
			}
			// If no active icon has height, the chip stays where it was.
			if (height <= 0)
				return false;
			// For example, a top edge of 40 and a height of 64 put the chip's picture bottom at 40
			// + 48 = 88 in the panel's space.
			var offset = topEdge + height * slotGap;

			var place = source.transform;
			var parent = place.parent;
			PictureBounds(source, panel, out var from, out _);
			// The shift is measured in the panel and turned into slot four's parent space, which
			// the clone shares, so scaled or nested holders still line up.
			var fromSkill = parent.InverseTransformPoint(panel.TransformPoint(from));
			var toSkill = parent.InverseTransformPoint(panel.TransformPoint(new Vector3(from.x, offset, from.z)));
			root.localRotation = place.localRotation;
			root.localScale = place.localScale;
			root.localPosition = place.localPosition + (toSkill - fromSkill);
			return true;
		}

		/// <summary>
		/// Reused by PictureBounds, so no array is made per icon per frame.
		/// </summary>
		private readonly Vector3[] corners = new Vector3[4];

		private void PictureBounds(SkillIcon icon, Transform parent, out Vector3 bottomLeft, out Vector3 topRight)
		{
			(icon.iconImage ? icon.iconImage.rectTransform : (RectTransform)icon.transform).GetWorldCorners(corners);
			// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so 0 and 2
			// are opposite corners.
			bottomLeft = parent.InverseTransformPoint(corners[0]);
			topRight = parent.InverseTransformPoint(corners[2]);
		}
	}
}
