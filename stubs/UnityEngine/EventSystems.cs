// Stand-in for Unity's EventSystem: which object is selected, and whether the pointer is over the UI (never, unless a test sets it).
namespace UnityEngine.EventSystems {

	public class UIBehaviour : MonoBehaviour { }

	public class PointerEventData { }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

	public class EventSystem : UIBehaviour {
		static EventSystem active;
		public static bool pointerOverGameObject;
		GameObject selected;
		public static EventSystem current { get { return active ?? (active = new EventSystem()); } set { active = value; } }
		void OnEnable() { active = this; }
		public GameObject currentSelectedGameObject { get { return selected; } }
		public void SetSelectedGameObject(GameObject go) { selected = go; }
		public bool IsPointerOverGameObject() { return pointerOverGameObject; }
	}
}
