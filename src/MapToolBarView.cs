/*
 * Builds the map tool bar with one button per ITEMS label and shows a tooltip beside a hovered
 * button. SetMapToolBarInput creates the button dictionary and must run before ShowMapToolBar.
 * ShowMapToolBar destroys the previous buttons and recreates them, routing their click and hover
 * events to MapToolBarInput.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapToolBarView : AbstractView
{
    private static string[] ITEMS = { "Show/Hide Counters [H]", "Show/Hide Objectives [V]", "Watch opponent [F]", "Show Scenario Description" };

    private MapToolBarInput mapToolBarInput;
    private Image tooltip;
    private Text tooltipText;
    private Dictionary<string, Button> buttons;

    void Awake()
    {
        // The tooltip is found by its scene path Canvas/Tooltip.
        tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
        tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
    }

    public void SetMapToolBarInput(MapToolBarInput mapToolBarInput_)
    {
        mapToolBarInput = mapToolBarInput_;
        buttons = new Dictionary<string, Button>();
    }

    public void ShowMapToolBar()
    {
        foreach (KeyValuePair<string, Button> pair in buttons)
        {
            Destroy(pair.Value.gameObject);
        }
        buttons.Clear();

        foreach (string s in ITEMS)
        {
            GameObject instance = vM.game.CreateButton();
            Button button = instance.GetComponent<Button>();
            buttons.Add(s, button);
            instance.transform.SetParent(transform, false);
            instance.GetComponentInChildren<Text>().text = s;
            string item = s;
            button.onClick.AddListener(() => mapToolBarInput.Clicked(item));
            instance.GetComponent<ButtonEventHandler>().Initialize(mapToolBarInput, item);
        }
    }

    public void ShowMapToolBarTooltip(string item)
    {
        // Unknown items are ignored. GetWorldCorners returns corners as bottom-left, top-left,
        // top-right and bottom-right, so index 2 anchors the tooltip at the button's top-right
        // corner, with the label itself as its text.
        if (buttons.ContainsKey(item))
        {
            Vector3[] corners = new Vector3[4];
            buttons[item].GetComponent<RectTransform>().GetWorldCorners(corners);
            tooltip.GetComponent<RectTransform>().position = corners[2];
            tooltip.enabled = true;
            tooltipText.text = item;
        }
    }
}
