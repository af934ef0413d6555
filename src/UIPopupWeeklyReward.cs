/*
 * Shows the weekly reward. Refresh writes the last Elo and the number of boxes received, and Close
 * refreshes the out-game main view before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupWeeklyReward : UIPopup
{
	#region member var

    [SerializeField] private Text eloText;
    [SerializeField] private Text receivedBoxNumberText;
    [SerializeField] private Text receivedBoxText;

	#endregion

	#region public method

	public UIPopupWeeklyReward ()
	{

	}

    public void Refresh(int lastElo, int receivedBox)
    {
        eloText.text = "Elo: " + lastElo.ToString();
        receivedBoxNumberText.text = "x" + receivedBox.ToString();

        // One box uses the singular template with 1; any other count, including 0, uses the plural
        // template with that count.
        if (receivedBox == 1)
        {
            receivedBoxText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box.Singular"), 1);
        }
        else
        {
            receivedBoxText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), receivedBox);
        }
    }

    public override void Close()
    {
        FindObjectOfType<UIViewOutgameMain>().Refresh();
        base.Close();
    }

	#endregion
}
