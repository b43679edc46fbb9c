/*
 * Closes the scenario description dialog through the view manager when its CLOSE button is
 * clicked; hover, SetView and Reset do nothing.
 */
using UnityEngine;

public class ScenarioDescriptionDialogInput : MonoBehaviour, InputInterface {

    private InputManager iM;

    public void SetInputManager(InputManager iM_) { this.iM = iM_; }
    public void OnPointerEnter(string item) { }
    public void OnPointerExit(string item) { }
    public void SetView(ScenarioDescriptionDialogView view_) { }

    public void Clicked(string item)
    {
        Command item_clicked_command = null;

        // Only "CLOSE" is handled; any other item is ignored.
        switch(item) {
        case "CLOSE":
            this.iM.ww2t.game.vM.DestroyScenarioDescriptionDialog();
            break;
        }

        if (item_clicked_command != null) { this.iM.ExecuteCommand(item_clicked_command); }
    }

    public void Reset() { }
}
