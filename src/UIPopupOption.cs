/*
 * Shows and edits player settings. Open calls Refresh, which hides the guest warning and social
 * status, writes the nickname and a version line, and clears the shown user ID. It also copies the
 * sound, BGM and vibration flags into the toggles and rebuilds the language dropdown. The handlers
 * write straight back into OptionManager, except that a language change needs confirmation and
 * reloads the out-game scene. Awake looks up the OutgameController once, and BindAccount uses it.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupOption : UIPopup
{
	#region member var

    [SerializeField] private RectTransform guestWarning;
    [SerializeField] private RectTransform socialStatus;
    [SerializeField] private Text socialAuthInfoText;
    [SerializeField] private Text socialUnauthedWarningText;
    [SerializeField] private RectTransform socialLoginButtonGoogle;
    [SerializeField] private RectTransform socialLoginButtoniOS;
    [SerializeField] private Text nickName;
    [SerializeField] private Text versionInfoText;
    [SerializeField] private Text userID;
    [SerializeField] private Toggle soundToggle;
    [SerializeField] private Toggle bgmToggle;
    [SerializeField] private Toggle vibrationToggle;
    [SerializeField] private Dropdown langugateDropDown;
    [SerializeField] private Dropdown serverDropDown;

    private OutgameController outgameController;

	#endregion

	#region public method

    public UIPopupOption()
	{
	}

    private void Awake()
    {
        outgameController = FindObjectOfType<OutgameController>();
    }

    private void Start()
    {
    }

    public void BindAccount()
    {
        outgameController.BindAuthToExistingGuestAccount();
    }

    public override void Open()
    {
        base.Open();
        Refresh();
    }

    public override void Refresh()
    {
        guestWarning.gameObject.SetActive(false);
        socialStatus.gameObject.SetActive(false);

        nickName.text = ServerNetworkManager.Instance.NickNameWithoutTail;
        // The build part comes from RetrieveBuildName, so it reads "(Build Unknown)" when no cloud
        // build manifest is loaded.
        versionInfoText.text = "Version: " + Application.version + " (Build " + RetrieveBuildName() + ")" + "\nNetwork Compatibility Version: " + RealtimeNetworkManager.Instance.Version;
        userID.text = string.Empty;

        soundToggle.isOn = OptionManager.Instance.IsSoundOn;
        bgmToggle.isOn = OptionManager.Instance.IsBGMOn;
        vibrationToggle.isOn = OptionManager.Instance.IsVibrationOn;

        // Options are cleared first so repeated Refresh calls add no duplicates. They follow
        // Enum.GetValues order, and the value set after the loop treats each language enum value
        // as its dropdown index, so the values must run 0, 1, 2 in that order.
        langugateDropDown.ClearOptions();
        foreach(var enumValue in Enum.GetValues(typeof(OptionManager.LanguageModeType)))
        {
            string cultureString = enumValue.ToString();
            // These two names get fixed labels; every other enum name must be a culture name that
            // CultureInfo accepts, and its NativeName becomes the label.
            if (cultureString == "zh_cht")
            {
                langugateDropDown.options.Add(new Dropdown.OptionData("繁體中文"));
            }
            else if (cultureString == "zh_chs")
            {
                langugateDropDown.options.Add(new Dropdown.OptionData("简体中文"));
            }
            else
            {
                var ci = new System.Globalization.CultureInfo(cultureString);
                Dropdown.OptionData option = new Dropdown.OptionData(ci.NativeName);
                langugateDropDown.options.Add(option);
            }
        }
        
        langugateDropDown.value = (int)OptionManager.Instance.Language;
        langugateDropDown.RefreshShownValue();
    }

    private string RetrieveBuildName()
    {
        OptionManager.UnityCloudBuildManifestData manifest = OptionManager.Instance.ManifestData;

        if (manifest != null) return manifest.buildNumber;
        else return "Unknown";
    }

    public void OnSoundToggle()
    {
        OptionManager.Instance.IsSoundOn = soundToggle.isOn;
    }

    public void OnBGMToggle()
    {
        OptionManager.Instance.IsBGMOn = bgmToggle.isOn;
    }

    public void OnVibrationToggle()
    {
        OptionManager.Instance.IsVibrationOn = vibrationToggle.isOn;
    }

    /// <summary>
    /// Ignores a selection equal to the stored language. Otherwise an alert asks first: its first
    /// callback stores the language given by id and reloads the out-game scene, and the second
    /// moves the dropdown back to the stored language.
    /// </summary>
    public void OnLangguageDropDown(int id)
    { 
        if (langugateDropDown.value == (int)OptionManager.Instance.Language)
            return;
        
        UIManager.Instance.ShowAlertLocalized("UI.Message.language_change", () =>
        {
            OptionManager.Instance.Language = (OptionManager.LanguageModeType)id;
            SceneChangeManager.Instance.LoadOutGame(true);
        },
        () => { langugateDropDown.value = (int)OptionManager.Instance.Language; });
    }

    public void OnServerDropDown(int id)
    {
        OptionManager.Instance.Server = (OptionManager.ServerModeType)id;
    }

    public void OnClickBtnID()
    {
        // Shows the auth key only on request; Refresh blanks it again.
        userID.text = ServerNetworkManager.Instance.AuthKey;
    }

    public void OutLogSwitch()
    {
        OutLog.OnClickSwitch();
    }
	#endregion
}
