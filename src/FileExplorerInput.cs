/*
 * Handles file explorer buttons. It reads the trimmed file name from the view's input field and
 * acts by button: loads a map, scenario or match, creates a match, passes a chosen scenario back
 * to the offline or online screen, or reads, writes or saves logs and matches. SetInputManager and
 * SetFileExplorerView must be called before any click. Engine and log actions go through WW2T.Do
 * with network sending turned off.
 */
using UnityEngine;

public class FileExplorerInput : MonoBehaviour, InputInterface {

    private InputManager iM;
    private FileExplorerView fileExplorerView;

    public void SetInputManager(InputManager iM_) {
        iM = iM_;
    }

    public void SetFileExplorerView(FileExplorerView fileExplorerView_) {
        fileExplorerView = fileExplorerView_;
    }

    /// <summary>
    /// Passes a list selection to the view by index.
    /// </summary>
    public void Selected(int ix) {
        fileExplorerView.SelectFile(ix);
    }

    public void Clicked(string item) {
        WW2T ww2t = iM.ww2t;
        ViewManager vM = ww2t.game.vM;
        string filename = fileExplorerView.inputField.text.Trim();
        switch (item) {
            case FileExplorerView.BUTTON_LOAD:
            case FileExplorerView.BUTTON_LOAD_AUTOSAVE:
                // Passed to the engine as the text "true" or "false", not as a bool.
                string fromAutosave = item == FileExplorerView.BUTTON_LOAD_AUTOSAVE ? "true" : "false";
                // Checked in order: map editor, then scenario editor, then LAN play, then local
                // play. The first match decides which engine command loads the file.
                if (ww2t.mapEditor != null) {
                    ww2t.Do(WW2T.ACTOR_ENGINE, "LoadMap", new object[] { filename }, false, Net.DONT_SEND_OVER_NETWORK, true);
                } else if (ww2t.scenarioEditor != null) {
                    ww2t.Do(WW2T.ACTOR_ENGINE, "LoadScenario", new object[] { filename }, false, Net.DONT_SEND_OVER_NETWORK, true);
                } else if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN) {
                    // Starts as LAN master with the file; the empty first argument and the final
                    // "false" are passed as they stand.
                    ww2t.Do(WW2T.ACTOR_ENGINE, "PlayLANClientOrMaster", new object[] { string.Empty, ScenarioPlayer.MULTIPLAYER_ROLE_MASTER, filename, fromAutosave, "false" }, false, Net.DONT_SEND_OVER_NETWORK, true);
                } else {
                    ww2t.Do(WW2T.ACTOR_ENGINE, "Play", new object[] { filename, fromAutosave }, false, Net.DONT_SEND_OVER_NETWORK, true);
                }
                break;
            case FileExplorerView.BUTTON_CREATE:
                ww2t.scenarioPlayer.CreateMatch();
                break;
            case FileExplorerView.BUTTON_SELECT_SCENARIO_OFFLINE:
            // Selecting or cancelling both return to the create-match screen; only selecting sends
            // the file name.
            case FileExplorerView.BUTTON_CANCEL_SELECT_SCENARIO_OFFLINE:
                vM.HideFileExplorer();
                vM.createMatch.SetActive(true);
                if (item == FileExplorerView.BUTTON_SELECT_SCENARIO_OFFLINE) {
                    vM.Display("FileSelected", new object[] { filename });
                }
                break;
            case FileExplorerView.BUTTON_SELECT_SCENARIO_ONLINE:
            // Same pattern for the online screen; cancelling sends no file name.
            case FileExplorerView.BUTTON_CANCEL_SELECT_SCENARIO_ONLINE:
                vM.HideFileExplorer();
                vM.webService.SetActive(true);
                if (item == FileExplorerView.BUTTON_SELECT_SCENARIO_ONLINE) {
                    vM.Display("FileSelectedOnline", new object[] { filename });
                }
                break;
            case FileExplorerView.BUTTON_LOAD_LOG:
                vM.HideFileExplorer();
                // Log reading runs as the GUI actor rather than the engine actor.
                ww2t.Do(ww2t.guiActor, "ReadLogFile", new object[] { filename }, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case FileExplorerView.BUTTON_WRITE_LOG:
                vM.HideFileExplorer();
                ww2t.Do(ww2t.guiActor, "WriteLogFile", new object[] { filename }, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            case FileExplorerView.BUTTON_SAVE_MATCH_AS:
                vM.HideFileExplorer();
                ww2t.Do(ww2t.guiActor, "SaveMatchAs", new object[] { filename }, false, Net.DONT_SEND_OVER_NETWORK, true);
                break;
            // Any other button just closes the explorer.
            default:
                vM.HideFileExplorer();
                break;
        }
    }

    /// <summary>
    /// Hover events are ignored here.
    /// </summary>
    public void OnPointerEnter(string item) { }
    public void OnPointerExit(string item) { }
}
