/*
 * Offers the login choice, and Start shows only the guest button and hides both social buttons.
 * Both handlers store PLATFORM_DEFAULT as the login mode and reload the out-game scene with true,
 * and the choice takes effect through that reload.
 */
using UnityEngine;

public class UIPopupSelectAuthMethod : UIPopup
{
	#region member var

    [SerializeField] private RectTransform socialLoginButtonGoogle;
    [SerializeField] private RectTransform socialLoginButtoniOS;
    [SerializeField] private RectTransform guestLoginButton;

	#endregion

	#region public method

	public UIPopupSelectAuthMethod ()
	{
	}

    void Start()
    {
        socialLoginButtonGoogle.gameObject.SetActive(false);
        socialLoginButtoniOS.gameObject.SetActive(false);
        guestLoginButton.gameObject.SetActive(true);
    }

    public override void Open()
    {
        base.Open();
    }

    public void OnPlatformDefaultSocialButton()
    {
		OptionManager.Instance.LoginMode = OptionManager.LoginModeType.PLATFORM_DEFAULT;
        SceneChangeManager.Instance.LoadOutGame(true);
    }

    public void OnGuestButton()
    {
        OptionManager.Instance.LoginMode = OptionManager.LoginModeType.PLATFORM_DEFAULT;
        SceneChangeManager.Instance.LoadOutGame(true);
    }

	#endregion
}
