/*
 * Edits the player's nickname. Opening fills the field with the current nickname without its tail,
 * and the change button checks the text and sends it to the server. Close refuses to close while
 * no nickname is stored, so a first-time player cannot dismiss the popup without a name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNickname : UIPopup
{
	#region member var

    [SerializeField] private InputField textField;

	#endregion

	#region public method

	public UIPopupNickname ()
	{

	}

    public override void Open()
    {
        base.Open();
        
        textField.text = ServerNetworkManager.Instance.NickNameWithoutTail;
    }

    public override void Close()
    {
        if (ServerNetworkManager.Instance.NickNameWithoutTail != string.Empty)
        {
            base.Close();
        }
    }

    public void OnChangeButton()
    {
        // Accepts only letters, digits and whitespace, with a length of 2 to 10; e.g. "ab 12"
        // passes, "a" fails on length and "a_b" fails on the underscore.
        bool incorrect = false;

        foreach (char c in textField.text)
        {
            if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)) 
            {
                incorrect = true;
            }
        }

        if (textField.text.Length < 2 || textField.text.Length > 10)
        {
            incorrect = true;
        }

        if (textField.text == string.Empty)
        {
            incorrect = true;
        }

        if (incorrect)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.nickname_limit");
        }
        else
        {
            UIManager.Instance.ShowCanvas("Loading Canvas");
            // On success the loading canvas is hidden, the main view and any option popup show the
            // new name, and Close closes only if the stored nickname is not empty; on failure an
            // alert appears and the popup stays open.
            ServerNetworkManager.Instance.SetPlayerName(textField.text, () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");

                FindObjectOfType<UIViewOutgameMain>().Refresh();    // Update nickname of outgame
                if (FindObjectOfType<UIPopupOption>() != null)
                {
                    FindObjectOfType<UIPopupOption>().Refresh();    // Update nickname of Option popup
                }
                this.Close();
            },
            () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                UIManager.Instance.ShowAlertLocalized("UI.Message.nickname_change_failed");
            });
        }
    }
	#endregion
}
