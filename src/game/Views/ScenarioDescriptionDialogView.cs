using UnityEngine.UI;

public class ScenarioDescriptionDialogView : AbstractView
{
    public Text descriptionText;
    public Text victoryConditionsText;

    private ScenarioDescriptionDialogInput input;

    public void SetInput(ScenarioDescriptionDialogInput input_)
    {
        input = input_;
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
