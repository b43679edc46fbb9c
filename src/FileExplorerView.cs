/*
 * One file-browser panel serves several dialogs: loading or saving matches, loading or selecting
 * scenarios, and reading or writing logs. Each Enable...Menu method hides the close-combat
 * inspector and clears the previous listing, selection and buttons. It then adds that mode's
 * navigation buttons and lists the directory's files as rows showing name and last-write time.
 * Clicking a row passes its index to FileExplorerInput.Selected, and SelectFile maps the index
 * back to a filename and enables the load and select buttons. SetFileExplorerInput must run before
 * any menu, because it creates the button dictionary and row list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class FileExplorerView : AbstractView {

    public const string BUTTON_LOAD = "Load";
    public const string BUTTON_LOAD_AUTOSAVE = "Load from Autosave";
    public const string BUTTON_CREATE = "Create";
    public const string BUTTON_SELECT_SCENARIO_OFFLINE = "Select Scenario";
    /// <summary>
    /// The trailing space keeps the online label distinct from the offline one as both a dictionary
    /// key and a Clicked value, while the displayed text looks the same.
    /// </summary>
    public const string BUTTON_SELECT_SCENARIO_ONLINE = "Select Scenario ";
    public const string BUTTON_CANCEL_LOAD_MATCH = "Cancel Load Match";
    public const string BUTTON_CANCEL_LOAD_SCENARIO = "Cancel Load Scenario";
    public const string BUTTON_CANCEL_SELECT_SCENARIO_OFFLINE = "Cancel";
    /// <summary>
    /// The trailing space keeps this distinct from BUTTON_CANCEL_SELECT_SCENARIO_OFFLINE in the
    /// same way.
    /// </summary>
    public const string BUTTON_CANCEL_SELECT_SCENARIO_ONLINE = "Cancel ";
    public const string BUTTON_CANCEL_LOAD_LOG = "Cancel Load Log";
    public const string BUTTON_CANCEL_WRITE_LOG = "Cancel Write Log";
    public const string BUTTON_CANCEL_SAVE_MATCH = "Cancel Save Match";
    public const string BUTTON_LOAD_LOG = "Load Log";
    public const string BUTTON_WRITE_LOG = "Start Log";
    public const string BUTTON_SAVE_MATCH_AS = "Save Match As";

    /// <summary>
    /// Each array gives one mode's buttons in creation order, with Cancel first.
    /// </summary>
    private static string[] ITEMS_LOAD_MATCH = new string[] { BUTTON_CANCEL_LOAD_MATCH, BUTTON_LOAD, BUTTON_LOAD_AUTOSAVE, BUTTON_CREATE };
    private static string[] ITEMS_LOAD_SCENARIO = new string[] { BUTTON_CANCEL_LOAD_SCENARIO, BUTTON_LOAD };
    private static string[] ITEMS_SELECT_SCENARIO_OFFLINE = new string[] { BUTTON_CANCEL_SELECT_SCENARIO_OFFLINE, BUTTON_SELECT_SCENARIO_OFFLINE };
    private static string[] ITEMS_SELECT_SCENARIO_ONLINE = new string[] { BUTTON_CANCEL_SELECT_SCENARIO_ONLINE, BUTTON_SELECT_SCENARIO_ONLINE };
    private static string[] ITEMS_LOAD_LOG = new string[] { BUTTON_CANCEL_LOAD_LOG, BUTTON_LOAD_LOG };
    private static string[] ITEMS_WRITE_LOG = new string[] { BUTTON_CANCEL_WRITE_LOG, BUTTON_WRITE_LOG };
    private static string[] ITEMS_SAVE_MATCH_AS = new string[] { BUTTON_CANCEL_SAVE_MATCH, BUTTON_SAVE_MATCH_AS };

    public GameObject fileExplorerLinePrefab;
    public GameObject fileExplorerColumnPrefab;

    private FileExplorerInput fileExplorerInput; 

    private Dictionary<string, UnityEngine.UI.Button> buttons;
    private InputManager inputManager;
    private Transform navigationBar;
    private Transform scrollRect;
    private string directoryPath;
    /// <summary>
    /// File names in row order, so a row's index in this list is the value its listener passes to
    /// Selected.
    /// </summary>
    private List<string> filesOfDirectory;
    /// <summary>
    /// Row objects, destroyed on the next Reset.
    /// </summary>
    private List<GameObject> lines;

    public string fileSelected;

    public InputField inputField;

    private void Awake() {
        string path = "/Canvas/Layout/Center/Center/Spacer/File Inspector";
        navigationBar = GameObject.Find(path+"/File Inspector Navigation").transform;
        scrollRect = GameObject.Find(path+"/File Inspector Background/Scroll Rect File Inspector/Scroll Rect Content").transform;
        inputField = GameObject.Find(path+"/File Inspector Input").GetComponent<InputField>();
    }

    public void SetFileExplorerInput(FileExplorerInput fileExplorerInput_) {
        fileExplorerInput = fileExplorerInput_;
        buttons = new Dictionary<string, UnityEngine.UI.Button>();
        lines = new List<GameObject>();
    }

    public void EnableMatchLoadMenu(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_LOAD_MATCH);
        // Load and Load from Autosave start disabled until SelectFile enables them after a row is
        // clicked.
        vM.Display("DisableButton", new object[] { FileExplorerView.BUTTON_LOAD });
        vM.Display("DisableButton", new object[] { FileExplorerView.BUTTON_LOAD_AUTOSAVE });

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    public void EnableLogLoadMenu(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_LOAD_LOG);
        vM.Display("DisableButton", new object[] { FileExplorerView.BUTTON_LOAD });

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    public void EnableLogWriteMenu(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_WRITE_LOG);

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    public void EnableSaveMatchAsMenu(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_SAVE_MATCH_AS);

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    public void EnableScenarioLoadMenu(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_LOAD_SCENARIO);

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    /// <summary>
    /// Unlike the match and log load menus, this mode does not disable its Select button, so it is
    /// usable before any file is picked.
    /// </summary>
    public void EnableScenarioSelectMenuOffline(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_SELECT_SCENARIO_OFFLINE);

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    public void EnableScenarioSelectMenuOnline(string directoryPath_) {
        vM.closeCombatInspector.SetActive(false);
        Reset();
        AddButtons(ITEMS_SELECT_SCENARIO_ONLINE);

        directoryPath = directoryPath_;
        DisplayDirectory();
    }

    private void DisplayDirectory() {
        // GetFiles returns files only, not subdirectories, and throws if the directory does not
        // exist.
        string[] files = System.IO.Directory.GetFiles(directoryPath);

        foreach (string path in files) {
            Transform line = Instantiate(fileExplorerLinePrefab).transform;
            lines.Add(line.gameObject);
            line.SetParent(scrollRect, false);

            Transform file = Instantiate(fileExplorerColumnPrefab).transform;
            string fileName = Path.GetFileName(path);
            filesOfDirectory.Add(fileName);
            file.GetComponent<Text>().text = fileName;
            file.SetParent(line, false);

            System.DateTime dateTime = System.IO.File.GetLastWriteTime(path);
            Transform lastWriteTime = Instantiate(fileExplorerColumnPrefab).transform;
            // GetLastWriteTime returns local time, and ToString formats it with the current
            // culture.
            lastWriteTime.GetComponent<Text>().text = dateTime.ToString();
            lastWriteTime.SetParent(line, false);

            UnityEngine.UI.Button button = line.GetComponent<UnityEngine.UI.Button>();
            // This is the index of the name just added. For example, the third file gives 2, which
            // SelectFile reads back from filesOfDirectory.
            int i = filesOfDirectory.Count - 1;
            button.onClick.AddListener(() => { fileExplorerInput.Selected(i); });
        }
    }

    private void Reset() {
        RemoveButtons();
        // A new list is made, so row indices start again from 0 for the next listing.
        filesOfDirectory = new List<string>();

        foreach (GameObject line in lines) {
            Object.Destroy(line);
        }

        // Any earlier selection and typed name are cleared, so a new mode starts blank.
        fileSelected = string.Empty;
        inputField.text = string.Empty;
    }

    private void AddButtons(string[] items) {
        foreach (string item in items) {
            GameObject buttonGo = vM.game.CreateButton();
            UnityEngine.UI.Button button = buttonGo.GetComponent<UnityEngine.UI.Button>();
            // Add throws on a duplicate label. This is why the online and offline constants differ
            // by a trailing space.
            buttons.Add(item, button);

            buttonGo.transform.SetParent(navigationBar, false);
            buttonGo.GetComponentInChildren<Text>().text = item;
            string l = item;
            button.onClick.AddListener(() => { fileExplorerInput.Clicked(l); });

            buttonGo.GetComponent<ButtonEventHandler>().Initialize(fileExplorerInput, item);
        }
    }

    public void SelectFile(int ix) {
        // ix comes from a row listener, so filesOfDirectory must still be the list that the row
        // was built from.
        fileSelected = filesOfDirectory[ix];
        inputField.text = fileSelected;

        // These three labels are enabled whatever the mode. Labels with no button in the current
        // mode are ignored by EnableButton, and the online Select button is not touched here.
        vM.Display("EnableButton", new object[] { FileExplorerView.BUTTON_LOAD });
        vM.Display("EnableButton", new object[] { FileExplorerView.BUTTON_LOAD_AUTOSAVE });
        vM.Display("EnableButton", new object[] { FileExplorerView.BUTTON_SELECT_SCENARIO_OFFLINE });
    }

    private void RemoveButtons() {
        foreach (KeyValuePair<string, UnityEngine.UI.Button> item in buttons) {
            Object.Destroy(item.Value.gameObject);
        }
        buttons.Clear();
    }

    /// <summary>
    /// A label with no button in the current mode is ignored.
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
