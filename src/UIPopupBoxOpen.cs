/*
 * Shows the hero obtained from a box; it opens only through OpenWithValues.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupBoxOpen : UIPopup
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private ListItemHero heroItem;

    [SerializeField]
    private Text infoText;

    [SerializeField]
    private RectTransform compensationBackground;

    [SerializeField]
    private Text compensationAmountText;

    // PUBLIC METHOD

    public override void Open()
    {
        Debug.LogWarning("UIPopupBoxOpen shouldn't be open without parameters");
    }

    public void OpenWithValues(HeroModel newHeroModel, bool isNew, int compensationAmount)
    {
        base.Open();

        // Passing false skips RefreshButton, so the card's alert and buttons keep their current
        // state.
        heroItem.UpdateEntity(newHeroModel, false, false);

        // A new hero hides the compensation panel; a duplicate shows it, with the coin amount
        // formatted into the localized text.
        if (isNew)
        {
            infoText.text = LanguageManager.Instance.GetTextValue("UI.Message.character_new");
            compensationBackground.gameObject.SetActive(false);
        }
        else
        {
            infoText.text = LanguageManager.Instance.GetTextValue("UI.Message.character_possessed");
            compensationAmountText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Message.coin_compensation"), compensationAmount);
            compensationBackground.gameObject.SetActive(true);
        }
    }
}
