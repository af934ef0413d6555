/*
 * Redeems a typed coupon code. A local length check comes first, then server redemption, then an
 * inventory reload, and only after that does the main view refresh and the popup close.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupCoupon : UIPopup
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private InputField textField;

    // PUBLIC METHOD

    public void OnAcceptButton()
    {
        bool isTooShort = false;

        // Codes shorter than 12 characters are rejected without sending any request.
        if (textField.text.Length < 12)
        {
            isTooShort = true;
        }

        if (isTooShort)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.coupon_failed");
        }
        else
        {
            // Every path below hides this loading canvas again.
            UIManager.Instance.ShowCanvas("Loading Canvas");
            ServerNetworkManager.Instance.RedeemCoupon(textField.text, delegate
            {
                // The inventory reload runs only after redemption succeeds; if the reload fails,
                // the popup stays open with the code still typed and no alert.
                ServerNetworkManager.Instance.GetInventory(delegate
                {
                    // WebRequest successful
                    UIManager.Instance.HideCanvas("Loading Canvas");

                    FindObjectOfType<UIViewOutgameMain>().Refresh();
                    UIManager.Instance.ShowAlertLocalized("UI.Message.thank_you");

                    textField.text = string.Empty;
                    Close();
                },
                delegate
                {
                    // WebRequest failed
                    UIManager.Instance.HideCanvas("Loading Canvas");
                });
            },
            delegate
            {
                // WebRequest failed
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlertLocalized("UI.Message.coupon_failed");
            });
        }
    }
}
