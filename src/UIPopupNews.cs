/*
 * Shows the news texture from ServerNetworkManager each time the popup opens, and opens that
 * manager's news link when the link button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNews : UIPopup
{
	#region member var

    [SerializeField] private RawImage newsImage;

	#endregion

	#region public method

	public UIPopupNews ()
	{

	}

    public override void Open()
    {
        base.Open();
        newsImage.texture = ServerNetworkManager.Instance.NewsTexture;
    }

    public void OnLinkButton()
    {
        Application.OpenURL(ServerNetworkManager.Instance.NewsLink);
    }

	#endregion
}
