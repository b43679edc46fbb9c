/*
 * Shows a scenario description and its victory conditions in two Text fields and routes the close
 * button to the dialog's input handler.
 */
using UnityEngine.UI;

public class ScenarioDescriptionDialogView : AbstractView
{
    public Text descriptionText;
    public Text victoryConditionsText;
    public Button closeButton;

    private ScenarioDescriptionDialogInput input;

    public void SetInput(ScenarioDescriptionDialogInput input_)
    {
        input = input_;
        // The listener reads the input field at click time, so it reaches whichever handler was
        // stored last.
        closeButton.onClick.AddListener(() => input.Clicked("CLOSE"));
    }

    public void EnableScenarioDescriptionDialogView(string description, string descriptionVictoryConditions)
    {
        descriptionText.text = description;
        victoryConditionsText.text = descriptionVictoryConditions;
    }

    public void ShowHideVictoryConditions(string item)
    {
        victoryConditionsText.gameObject.SetActive(!victoryConditionsText.gameObject.activeSelf);
    }
}
