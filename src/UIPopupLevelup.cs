/*
 * Announces a new level and its box reward; it opens only through OpenWithValues.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupLevelup : UIPopup
{
    [SerializeField]
    private Text newLevelText;

    [SerializeField]
    private Text rewardDescText;

    public override void Open()
    {
        Debug.LogWarning("UIPopupLevelup shouldn't be open without parameters");
    }

    public void OpenWithValues(int level, int rewardBoxCount)
    {
        base.Open();

        // The LEVEL prefix is fixed text, while the reward line uses a localized template.
        newLevelText.text = "LEVEL " + level.ToString();
        rewardDescText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Levelup.Reward"), rewardBoxCount);
    }
}
