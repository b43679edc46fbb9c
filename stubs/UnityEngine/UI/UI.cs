// Stand-in for Unity's UI components (Text, Button, InputField, Image...): plain components that hold their state and fire their events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	public class Graphic : UIBehaviour {
		public Color color = Color.white;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
	}

	public class Image : MaskableGraphic {
		public Sprite sprite, overrideSprite;
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable {
		string content = "";
		public string text { get { return content; } set { content = value ?? ""; } }
		public void ActivateInputField() { Select(); }
		public void DeactivateInputField() {
			if (EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
		}
		/// <summary>
		/// The empty body here moves no caret, while Unity puts the caret at the end of the text.
		/// </summary>
		public void MoveTextEnd(bool shift) { }
	}

	public class AspectRatioFitter : UIBehaviour {
		public float aspectRatio = 1;
	}
}
