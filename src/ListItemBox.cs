/*
 * Fills one shop row for a box pack from the values passed in, using localized templates. It keeps
 * the pack id so the purchase button can hand it to the scene's UIPopupShop.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class ListItemBox : MonoBehaviour
{
    // PRIVATE
    private string boxId;

    // PRIVATE INSPECTOR
    [SerializeField]
    private Text descImageText;

    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    private Text descText;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Image thumbnailImage;

    public void UpdateEntity(int index, string id, int givingAmount, int bonusAmount, int price)
    {
        boxId = id;

        itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Boxpack") + " #" + index;
        descImageText.text = "x " + givingAmount.ToString();

        // Templates get the base amount and the bonus separately, e.g. givingAmount 11 with
        // bonusAmount 1 gives 10 and 1; a bonus of exactly one picks the singular key.
        if (bonusAmount == 1)
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Box.Bonus.Singular"), givingAmount - bonusAmount, bonusAmount);
        }
        else if (bonusAmount != 0)
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Box.Bonus"), givingAmount - bonusAmount, bonusAmount);
        }
        else
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Box"), givingAmount);
        }

        // The custom format groups thousands, so a price of 12000 shows as 12,000 under a
        // comma-grouping culture, and 0 shows as 0.
        priceText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Coin"), string.Format("{0:#,###0.#}", price));
    }

    public void OnPurchaseButton()
    {
        // Uses the id from the latest UpdateEntity; before any call it passes null.
        FindObjectOfType<UIPopupShop>().OnPurchaseBox(boxId);
    }
}
