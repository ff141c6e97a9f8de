// Stand-in for Unity's uGUI (UnityEngine.UI; not Unity's code): the components keep what is set on
// them (text, colour, sprite, texture, state); Button invokes onClick when a pointer click or a
// submit reaches it (ExecuteEvents); InputField and Toggle raise their events when their value is
// set. Nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum HorizontalWrapMode { Wrap = 0 }
	public enum VerticalWrapMode { Truncate = 0 }

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color selectedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color32(255, 255, 255, 255), highlightedColor = new Color32(245, 245, 245, 255),
					pressedColor = new Color32(200, 200, 200, 255), selectedColor = new Color32(245, 245, 245, 255),
					disabledColor = new Color32(200, 200, 200, 128), colorMultiplier = 1f, fadeDuration = 0.1f
				};
			}
		}
	}

	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode { None = 0, Vertical = 2, Automatic = 3, Explicit = 4 }
		public Mode mode { get; set; }
		public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
	}

	public interface ICanvasElement { Transform transform { get; } }

	public abstract class Graphic : UIBehaviour, ICanvasElement
	{
		Color m_Color = Color.white;
		Material m_Material;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material ?? defaultMaterial; } set { m_Material = value; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		static Material s_Default;
		public static Material defaultGraphicMaterial { get { if (s_Default == null) s_Default = new Material(Shader.Find("UI/Default")); return s_Default; } }
		public virtual Texture mainTexture { get { return null; } }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		/// <summary>
		/// This is the sibling index under the parent; Unity's depth is the graphic's draw depth
		/// within its canvas, or -1 when it is not drawn.
		/// </summary>
		public int depth { get { return transform.GetSiblingIndex(); } }
		/// <summary>
		/// The point and camera are ignored; Unity's Graphic also asks raycast filters on its
		/// parents, such as masks and CanvasGroup.blocksRaycasts, whether the point hits.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return raycastTarget && isActiveAndEnabled; }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Sliced = 1, Filled = 3 }

		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return m_Override ?? sprite; } set { m_Override = value; } }
		Sprite m_Override;
		public Type type { get; set; }
		public bool fillCenter { get; set; } = true;
		float m_Fill = 1f;
		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
		/// <summary>
		/// This divides by a fixed 100, while Unity divides by the canvas's referencePixelsPerUnit,
		/// which is 100 by default.
		/// </summary>
		public float pixelsPerUnit { get { return overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f; } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public override Texture mainTexture { get { return texture; } }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public TextAnchor alignment { get; set; }
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		public override Texture mainTexture { get { return font != null && font.material != null ? font.material.mainTexture : null; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, Animation = 3 }

		static readonly List<Selectable> s_List = new List<Selectable>();

		bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public Animator animator { get { return GetComponent<Animator>(); } }
		protected bool isPointerDown { get; private set; }
		protected bool isPointerInside { get; private set; }

		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) return false;
				if (g != null && g.ignoreParentGroups) break;
			}
			return true;
		}
		protected virtual void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
		protected virtual void OnEnable() { s_List.Add(this); }
		protected virtual void OnDisable() { s_List.Remove(this); }
		public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		/// <summary>
		/// Any button sets isPointerDown and nothing is selected; Unity ignores all but the left
		/// button and selects the object when it is interactable and navigable.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; }
		public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
		public virtual void OnSelect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public Graphic graphic { get; set; }
		public ToggleGroup group
		{
			get { return m_Group; }
			set { if (m_Group != null) m_Group.m_Toggles.Remove(this); m_Group = value; if (value != null) { value.m_Toggles.Add(this); if (m_IsOn) value.NotifyToggleOn(this); } }
		}
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		void Set(bool value, bool send)
		{
			if (m_IsOn == value) return;
			if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveCount() <= 1) return;
			m_IsOn = value;
			if (value && m_Group != null) m_Group.NotifyToggleOn(this);
			if (send) onValueChanged.Invoke(value);
		}
		/// <summary>
		/// Any button toggles here; Unity's Toggle reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> m_Toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		internal int ActiveCount() { int n = 0; foreach (var t in m_Toggles) if (t.isOn) n++; return n; }
		internal void NotifyToggleOn(Toggle toggle) { foreach (var t in m_Toggles.ToArray()) if (t != toggle && t.isOn) { t.isOn = false; } }
	}

	public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
	{
		public enum ContentType { Standard = 0, Name = 5, Password = 7, Pin = 8, Custom = 9 }
		public enum LineType { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public Text textComponent { get; set; }
		public Graphic placeholder { get; set; }
		public ContentType contentType { get; set; }
		public LineType lineType { get; set; }
		public TouchScreenKeyboardType keyboardType { get; set; }
		public int characterLimit { get; set; }
		public float caretBlinkRate { get; set; } = 0.85f;
		public Color selectionColor { get; set; } = new Color(0.66f, 0.81f, 1f, 0.75f);
		public bool shouldHideMobileInput { get; set; }
		public char asteriskChar { get; set; } = '*';
		public bool isFocused { get; private set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				// Only characterLimit trims the value; Unity's InputField also drops characters
				// that the content type rejects, such as letters in a Pin field.
				var v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string(asteriskChar, v.Length) : v;
				onValueChanged.Invoke(v);
			}
		}
		/// <summary>
		/// isFocused turns true at once and stays true; Unity's becomes true on a later frame and
		/// false when the field loses focus.
		/// </summary>
		public void ActivateInputField() { isFocused = true; }
		public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 m_Normalized;
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
	}

	public class Mask : UIBehaviour
	{
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }
	public class Shadow : BaseMeshEffect
	{
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera { get { var c = GetComponent<Canvas>(); return c != null ? c.worldCamera : null; } }
		/// <summary>
		/// This finds nothing, so no uGUI element is hit through this raycaster; Unity's returns
		/// the graphics under the pointer.
		/// </summary>
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}
}
