/*
 * Fills one shop row for a coin pack and keeps its id for the purchase button, which hands it to
 * the scene's UIPopupShop. On iOS the price string is shown as given; on other platforms it is
 * reformatted when it parses as a number.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class ListItemCoin : MonoBehaviour
{
    // PRIVATE
    private string coinId;

    // PRIVATE INSPECTOR
    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    private Text descImageText;

    [SerializeField]
    private Text descText;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Image thumbnailImage;

    public void UpdateEntity(int index, string id, int givingAmount, string priceInRealMoney, bool isRemovingAds)
    {
        coinId = id;

        itemNameText.text = LanguageManager.Instance.GetTextValue("UI.Shop.Coinpack") + " #" + index;
        // Integer division truncates, so 2500 coins read as x 2k and 500 as x 0k.
        descImageText.text = "x " + (givingAmount / 1000).ToString() + "k";

        // The ads wording is used only while ads are still active and this pack removes them.
        if (!ServerNetworkManager.Instance.IsAdsRemoved && isRemovingAds)
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Coin.NoAds"), string.Format("{0:#,###0.#}", givingAmount));
        }
        else
        {
            descText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Shop.Coin"), string.Format("{0:#,###0.#}", givingAmount));
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            priceText.text = priceInRealMoney;
        }
        else
        {
            float number = 0;

            // E.g. "1200" becomes ￥1,200.00 under a comma-grouping culture with two default
            // decimals; a string that does not parse is shown unchanged.
            if (float.TryParse(priceInRealMoney, out number))
            {
                priceText.text = "￥" + string.Format("{0:N}", number);
            }
            else
            {
                priceText.text = priceInRealMoney;
            }
        }
    }

    public void OnPurchaseButton()
    {
        FindObjectOfType<UIPopupShop>().OnPurchaseCoin(coinId);
    }
}
