// Stand-in for Unity's UI components (Text, Button, InputField, Image...): plain components that hold their state and fire their events.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
		public int fontSize = 14;
		public FontStyle fontStyle;
		public bool supportRichText = true;
	}

	public class Image : MaskableGraphic {
		public Sprite sprite, overrideSprite;
		public float fillAmount = 1;
		public bool preserveAspect;
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
		public Graphic targetGraphic;
		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
		public bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	public class InputField : Selectable {
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit, caretPosition;
		public bool readOnly;
		string content = "";
		public bool isFocused { get; private set; }
		public string text {
			get { return content; }
			set { value = value ?? ""; if (content == value) return; content = value; if (textComponent != null) textComponent.text = value; onValueChanged.Invoke(value); }
		}
		public void ActivateInputField() { isFocused = true; Select(); }
		public void DeactivateInputField() {
			if (!isFocused) return;
			isFocused = false;
			if (EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
			onEndEdit.Invoke(content);
		}
		public void MoveTextEnd(bool shift) { caretPosition = content.Length; }
		public void MoveTextStart(bool shift) { caretPosition = 0; }
	}

	public class ScrollRect : UIBehaviour {
		public RectTransform content;
		public float verticalNormalizedPosition, horizontalNormalizedPosition;
	}

	public class AspectRatioFitter : UIBehaviour {
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		public AspectMode aspectMode;
		public float aspectRatio = 1;
	}

	public class Dropdown : Selectable {
		public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } }
		public class DropdownEvent : UnityEvent<int> { }
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		int index;
		public int value { get { return index; } set { if (index == value) return; index = value; onValueChanged.Invoke(value); } }
	}
}
