/*
 * Opens a popup whose two descriptions, for ranked play and for playing with friends, are filled
 * from localized text each time it opens.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupStart : UIPopup
{
	#region member var

    [SerializeField] Text rankDescText;
    [SerializeField] Text friendDescText;

	#endregion

	#region public method

	public UIPopupStart()
	{

	}

    public override void Open()
    {
        base.Open();
        rankDescText.text = LanguageManager.Instance.GetTextValue("UI.Start.Ranked");
        friendDescText.text = LanguageManager.Instance.GetTextValue("UI.Start.Friends");
    }

	#endregion
}
