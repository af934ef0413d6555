/*
 * Lists box bundles and coin bundles from ServerNetworkManager in two tabs. OpenWithValues must be
 * used instead of Open: it opens the popup, turns off horizontal scrolling, shows the requested
 * tab and rebuilds both lists. OnOpen resets both scroll views to the left edge and turns
 * scrolling back on. Purchases go to OutgameController, flagged true for boxes and false for
 * coins, and Close refreshes the out-game main view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupShop : UIPopup
{
	#region member var

    [SerializeField] private UITab uiTab;

    [SerializeField] private RectTransform boxListParentTransform;
    [SerializeField] private Transform listItemBoxPrefab;

    [SerializeField] private RectTransform coinListParentTransform;
    [SerializeField] private Transform listItemCoinPrefab;

    [SerializeField] private ScrollRect coinRect;
    [SerializeField] private ScrollRect boxRect;

    [SerializeField] private Text noItemText;

	#endregion

	#region public method

	public UIPopupShop()
	{
	}

    public override void Open()
    {
        Debug.LogWarning("UIPopupAlert shouldn't be open without parameters");
    }

    public void OpenWithValues(int tabID)
    {
        base.Open();

        coinRect.horizontal = false;
        boxRect.horizontal = false;
        uiTab.OnTabButton(tabID);
        Refresh();
    }

    protected override void OnOpen()
    {
        coinRect.horizontalNormalizedPosition = 0.0f;
        boxRect.horizontalNormalizedPosition = 0.0f;
        coinRect.horizontal = true;
        boxRect.horizontal = true;
    }

    public override void Close()
    {
        base.Close();
        coinRect.horizontalNormalizedPosition = 0.0f;
        boxRect.horizontalNormalizedPosition = 0.0f;

        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

    public override void Refresh()
    {
        // Existing rows are destroyed before new ones are added so each Refresh lists every bundle
        // once; Destroy takes effect at the end of the frame.
        foreach (ListItemBox item in boxListParentTransform.GetComponentsInChildren<ListItemBox>())
        {
            Destroy(item.gameObject);
        }

        // Rows are numbered from 1 in list order, and SetParent with false keeps the prefab's
        // local layout rather than its world position.
        int index = 1;
        foreach(BoxBundleModel model in ServerNetworkManager.Instance.BoxBundleList)
        {
            Transform box = Instantiate(listItemBoxPrefab);
            box.GetComponent<ListItemBox>().UpdateEntity(index++, model.id, model.givingAmount, model.bonusAmount, model.price);
            box.SetParent(boxListParentTransform, false);
        }

        foreach (ListItemCoin item in coinListParentTransform.GetComponentsInChildren<ListItemCoin>())
        {
            Destroy(item.gameObject);
        }

        bool isValidPlatformToShopCoin = false;

        // Coin bundles are offered on iPhone only once PurchaseManager is initialized, and on
        // every other platform always.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            isValidPlatformToShopCoin = PurchaseManager.Instance.IsInited;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            isValidPlatformToShopCoin = true;
        }
        else
        {
            isValidPlatformToShopCoin = true;
        }

        if (isValidPlatformToShopCoin)
        {
            index = 1;
            foreach (CoinBundleModel model in ServerNetworkManager.Instance.CoinBundleList)
            {
                Transform coin = Instantiate(listItemCoinPrefab);
                coin.GetComponent<ListItemCoin>().UpdateEntity(index++, model.id, model.givingAmount, model.priceInRealMoney, model.isRemovingAds);
                coin.SetParent(coinListParentTransform, false);
            }

            noItemText.gameObject.SetActive(false);
        }
        else
        {
            // When coin bundles are not offered, the placeholder text is shown, and unless the
            // server manager reports beta an alert also reports it.
            noItemText.gameObject.SetActive(true);
            noItemText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.no_item_avail");
            if (!ServerNetworkManager.Instance.IsBeta)
            {
                UIManager.Instance.ShowAlert("Error. No item is available for this platform.");
            }
        }
    }

    public void OnPurchaseBox(string id)
    {
        FindObjectOfType<OutgameController>().PurchaseItem(id, true, string.Empty);
    }

    public void OnPurchaseCoin(string id)
    {
        FindObjectOfType<OutgameController>().PurchaseItem(id, false, string.Empty);
    }

	#endregion
}
