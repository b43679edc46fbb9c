/*
 * Shows game events as panels in a scrolling list, building each panel from rows of coloured text
 * columns. Each panel is stored under a running integer key. Its Dismiss and Show buttons pass
 * that key to EventPanelInput, and RemoveEvent and LocateEvent look panels up by the same key.
 * Because the dictionary is sorted, RemoveTopMostEvent removes the lowest key, which is the oldest
 * event still shown. The event sound plays at most once per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The text of one column in an event row, with its colour.
/// </summary>
public class DisplayEventValue {
    public string value;
    public Color color;

    public DisplayEventValue(string value_, Color color_) {
        value = value_;
        color = color_;
    }
}

public class EventPanelView : AbstractView {

    public GameObject eventDetailPrefab;
    public GameObject eventDetailLinePrefab;
    public GameObject eventDetailColumnPrefab;

    private Transform eventPanelContent;

    private EventPanelInput eventPanelInput;

    private InputManager inputManager;

    private SortedDictionary<int, ViewEvent> viewEvents;
    /// <summary>
    /// The next key to assign. It only grows, even across ResetEvents, so a key is never reused.
    /// </summary>
    private int last;

    /// <summary>
    /// The frame in which the event sound last played.
    /// </summary>
    private int frameOfLastEventSound;

    private void Awake() {
        string path = "/Canvas/Layout/Center/Center/Event Panel";
        eventPanelContent = GameObject.Find(path + "/Event Content").transform;

        viewEvents = new SortedDictionary<int, ViewEvent>();
        last = 0;

        frameOfLastEventSound = 0;
    }

    public void SetEventPanelInput(EventPanelInput eventPanelInput_) {
        eventPanelInput = eventPanelInput_;
    }

    public void ShowEventColored(ViewEvent vE, Color color) {
        ShowEvent(vE, color);
    }

    public void ShowEvent(ViewEvent vE) {
        ShowEvent(vE, Color.white);
    }

    private void ShowEvent(ViewEvent vE, Color color) {
        // The transform is kept on the event so that RemoveEvent, RemoveTopMostEvent and
        // ResetEvents can destroy the panel.
        vE.eventTransform = Instantiate(eventDetailPrefab).transform;
        vE.eventTransform.GetComponent<Image>().color = color;

        UnityEngine.UI.Button buttonDismiss = vE.eventTransform.FindChild("Event Detail Dismiss").gameObject.GetComponent<UnityEngine.UI.Button>();
        // This captures the current value of last, which becomes the event's dictionary key
        // further down, so the listener's index matches the stored entry.
        int l = last;
        buttonDismiss.onClick.AddListener(() => { eventPanelInput.Dismissed(l); });

        UnityEngine.UI.Button buttonShow = vE.eventTransform.FindChild("Event Detail Show").gameObject.GetComponent<UnityEngine.UI.Button>();
        if (vE.locations.Count > 0) {
            l = last;
            buttonShow.onClick.AddListener(() => { eventPanelInput.Showed(l); });

        } else {
            // With no locations, LocateEvent would have no hexes to centre on, so the Show button
            // component is switched off.
            buttonShow.enabled = false;
        }

        foreach (List<DisplayEventValue> entry in vE.entries) {
            GameObject detailItem = Instantiate(eventDetailLinePrefab);

            // The row's column texts are joined with a trailing space each and logged through vM.
            // For example, "Unit" and "moved" give "Unit moved ". A row with no columns gives an
            // empty string and is not logged.
            string debugLine = string.Empty;
            foreach (DisplayEventValue value in entry) {
                GameObject detailLine = Instantiate(eventDetailColumnPrefab);
                UnityEngine.UI.Text itemText = detailLine.GetComponent<UnityEngine.UI.Text>();
                itemText.text = value.value;
                debugLine += value.value + " ";
                itemText.color = value.color;
                detailLine.transform.SetParent(detailItem.transform, false);
            }
            detailItem.transform.SetParent(vE.eventTransform, false);
            if (debugLine != string.Empty) {
                vM.Log(debugLine);
            }
        }

        vE.eventTransform.SetParent(eventPanelContent, false);
        viewEvents.Add(last, vE);
        last += 1;

        // If several events arrive in the same frame, for example three in frame 120, only the
        // first plays the sound.
        if (Time.frameCount > frameOfLastEventSound) {
            vM.game.PlaySound(1);
            frameOfLastEventSound = Time.frameCount;
        }
    }

    public void ResetEvents() {
        // The null check covers a call made before Awake has created the dictionary.
        if (viewEvents != null) {
            foreach (KeyValuePair<int, ViewEvent> viewEvent in viewEvents) {
                Object.Destroy(viewEvent.Value.eventTransform.gameObject);
            }
            viewEvents.Clear();
        }
    }

    public void RemoveEvent(int ix) {
        // The key must still be present. The indexer throws for a key that has been dismissed or
        // reset.
        Object.Destroy(viewEvents[ix].eventTransform.gameObject);
        viewEvents.Remove(ix);
    }

    public void RemoveTopMostEvent() {
        // The first pair from a sorted enumeration holds the smallest key, which is the earliest
        // remaining event. An empty dictionary does nothing.
        var enumerator = viewEvents.GetEnumerator();

        if (enumerator.MoveNext()) {
            Object.Destroy(enumerator.Current.Value.eventTransform.gameObject);
            viewEvents.Remove(enumerator.Current.Key);
        }
    }

    public void LocateEvent(int ix) {
        // These sentinels are far outside any hex centre, so the first location replaces both of
        // them.
        Vector2 min = new Vector2(10000000, 10000000);
        Vector2 max = new Vector2(-10000000, -10000000);
        foreach (Location location in viewEvents[ix].locations) {
            if (location.hex.xCenter < min.x) {
                min.x = location.hex.xCenter;
            }
            if (location.hex.xCenter > max.x) {
                max.x = location.hex.xCenter;
            }
            if (location.hex.yCenter < min.y) {
                min.y = location.hex.yCenter;
            }
            if (location.hex.yCenter > max.y) {
                max.y = location.hex.yCenter;
            }
        }
        // Lerp at 0.5 gives the midpoint of the bounding box. For example, centres with x 2 and 6
        // and y 1 and 3 give (4, 2), scaled by Map.SCALE.
        vM.Display("MoveCameraTo", new object[] { Vector2.Lerp(min * Map.SCALE, max * Map.SCALE, 0.5f) });
    }

    public override void Log(string output) { }
    public override void Log(string output, int logType) { }
}
