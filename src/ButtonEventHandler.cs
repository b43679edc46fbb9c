/*
 * Forwards Unity pointer enter and exit events on a UI element to an input handler, tagged with
 * the item name. Initialize must be called before any pointer event, or the input reference is
 * still unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonEventHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private InputInterface input;
    private string item;

    public void Initialize(InputInterface input_, string item_)
    {
        input = input_;
        item = item_;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        input.OnPointerEnter(item);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        input.OnPointerExit(item);
    }
}
