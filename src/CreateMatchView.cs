/*
 * Builds the create-match menu's navigation buttons and keeps them in a dictionary keyed by label,
 * so they can be enabled or disabled later. Each button sends its label to a CreateMatchInput when
 * clicked. SetCreateMatchInput must run first because it creates that dictionary.
 * EnableCreateMatchMenu then destroys the previous buttons, looks up the container once, adds
 * fresh buttons and resets the input. FileSelected copies a chosen filename into the input's
 * scenario field.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CreateMatchView : AbstractView {

    public const string BUTTON_CREATE_MATCH = "Create Match";
    public const string BUTTON_SELECT_SCENARIO = "Select Scenario";
    public const string BUTTON_CANCEL = "Cancel";

    public string playerTypeSelected;

    private CreateMatchInput createMatchInput;

    private Dictionary<string, UnityEngine.UI.Button> buttons;
    private InputManager inputManager;
    private Transform navigationSection;

    private bool isFirstTimeCalled;
    /// <summary>
    /// The buttons are created and parented in this order, so Cancel is added to the navigation
    /// container first.
    /// </summary>
    private static string[] BUTTONS = new string[] { BUTTON_CANCEL, BUTTON_SELECT_SCENARIO, BUTTON_CREATE_MATCH };

    private void Awake() { }

    public void SetCreateMatchInput(CreateMatchInput createMatchInput_) {
        createMatchInput = createMatchInput_;
        // RemoveButtons iterates this dictionary, so calling EnableCreateMatchMenu before this
        // method would throw a null reference.
        buttons = new Dictionary<string, UnityEngine.UI.Button>();
        isFirstTimeCalled = true;
    }

    public void EnableCreateMatchMenu() {
        Reset();

        // The container lookup and SetInputFields run once after each SetCreateMatchInput call.
        // Calling SetCreateMatchInput again makes them run on the next opening.
        if (isFirstTimeCalled) {
            string path = "/Canvas/Layout/Center/Center/Spacer/Create Match";
            navigationSection = GameObject.Find(path + "/Navigation").transform;
            createMatchInput.SetInputFields();
            isFirstTimeCalled = false;
        }

        // Reset must have emptied the dictionary first, because Add throws when a label is already
        // present.
        AddButtons(BUTTONS);

        createMatchInput.ResetCreateMatchInput();
    }

    public void FileSelected(string filename) {
        createMatchInput.inputFieldCreateMatchScenario.text = filename;
    }

    private void AddButtons(string[] items) {
        foreach (string item in items) {
            GameObject buttonGo = vM.game.CreateButton();
            UnityEngine.UI.Button button = buttonGo.GetComponent<UnityEngine.UI.Button>();
            buttons.Add(item, button);

            buttonGo.transform.SetParent(navigationSection, false);
            buttonGo.GetComponentInChildren<Text>().text = item;
            // A per-button copy is captured, so each listener reports its own label.
            string l = item;
            button.onClick.AddListener(() => { createMatchInput.Clicked(l); });

            buttonGo.GetComponent<ButtonEventHandler>().Initialize(createMatchInput, item);
        }
    }

    private void Reset() {
        RemoveButtons();
    }

    private void RemoveButtons() {
        foreach (KeyValuePair<string, UnityEngine.UI.Button> item in buttons) {
            Object.Destroy(item.Value.gameObject);
        }
        buttons.Clear();
    }

    /// <summary>
    /// A label with no button is ignored.
    /// </summary>
    public void DisableButton(string item) {
        if (buttons.ContainsKey(item)) {
            buttons[item].interactable = false;
        }
    }

    public void EnableButton(string item) {
        if (buttons.ContainsKey(item)) {
            buttons[item].interactable = true;
        }
    }

    public override void Log(string output) { }
    public override void Log(string output, int logType) { }
}
