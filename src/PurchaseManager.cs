using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// iPhone store purchases of coin bundles: the store's receipt is validated by the game server,
/// which answers with the coins the player receives.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    private static PurchaseManager instance = null;
    public static PurchaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PurchaseManager)) as PurchaseManager;
            }

            return instance;
        }
    }

    private bool isInited = false;
    private List<CoinBundleModel> coinBundles = new List<CoinBundleModel>();

    /// <summary>
    /// True once the coin bundles on sale are known; the shop lists coins only then.
    /// </summary>
    public bool IsInited { get { return this.isInited; } }

    #region Purchase

    public void Initialize(List<CoinBundleModel> coinBundlesOnSale)
    {
        Debug.Log("PurchaseManager.Initialize: " + coinBundlesOnSale.Count);

        this.coinBundles = new List<CoinBundleModel>(coinBundlesOnSale);
        this.isInited = true;
    }

    public void Purchase(string productId)
    {
        Debug.Log("PurchaseManager.Purchase: " + productId);

        UIManager.Instance.ShowCanvas("Loading Canvas");

        CoinBundleModel bundle = this.coinBundles.Find(n => n.id == productId);
        if (!this.isInited || bundle == null)
        {
            OnPurchaseFailed("not on sale");
            return;
        }

        AppStore.Purchase(productId, (string receipt) => { OnPaid(bundle, receipt); }, OnPurchaseFailed);
    }

    private void OnPaid(CoinBundleModel bundle, string receipt)
    {
        Debug.Log("PurchaseManager.OnPaid: " + bundle.id);

        // The store reports no currency; the price goes as the bundle lists it.
        float price = 0f;
        float.TryParse(bundle.priceInRealMoney, NumberStyles.Float, CultureInfo.InvariantCulture, out price);

        ServerNetworkManager.Instance.ValidateiOSPurchase(receipt, string.Empty, (int)price,
            (int coins) =>
            {
                ServerNetworkManager.Instance.ChangePlayerCoins(coins);
                UIManager.Instance.HideCanvas("Loading Canvas");
                FindObjectOfType<OutgameController>().OnPurchseItem();
            },
            () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlert("Error. Your purchase information is invalid.");
            });
    }

    private void OnPurchaseFailed(string reason)
    {
        Debug.Log("PurchaseManager.OnPurchaseFailed: " + reason);

        UIManager.Instance.HideCanvas("Loading Canvas");
        UIManager.Instance.ShowAlertLocalized("UI.Message.purchase_failed");
    }

    #endregion
}
