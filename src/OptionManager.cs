using UnityEngine;
using System;
using LitJson;

/// <summary>
/// Player options kept in PlayerPrefs: login mode, language, sound, BGM, vibration and server.
/// Sound, BGM and vibration are on until the player turns them off.
/// </summary>
public class OptionManager : MonoBehaviour
{
    private static OptionManager instance = null;
    public static OptionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(OptionManager)) as OptionManager;
            }

            return instance;
        }
    }

    #region Types

    public enum LoginModeType
    {
        UNSET = 0,
        PLATFORM_DEFAULT = 1
    }

    /// <summary>
    /// The option popup lists the languages in this order, so the dropdown index is the value.
    /// </summary>
    public enum LanguageModeType
    {
        en = 0,
        zh_chs = 1,
        zh_cht = 2
    }

    public enum ServerModeType
    {
        DEFAULT = 0
    }

    /// <summary>
    /// The build manifest a cloud build puts into Resources; only the build number is read.
    /// </summary>
    [Serializable]
    public class UnityCloudBuildManifestData
    {
        public string buildNumber;
    }

    #endregion

    #region PlayerPrefs Keys

    private const string keyLoginMode = "option_login_mode";
    private const string keyLanguage = "option_language";
    private const string keySound = "option_sound";
    private const string keyBGM = "option_bgm";
    private const string keyVibration = "option_vibration";
    private const string keyServer = "option_server";

    #endregion

    private bool isManifestRead = false;
    private UnityCloudBuildManifestData manifestData = null;

    #region Options

    public LoginModeType LoginMode
    {
        get { return (LoginModeType)PlayerPrefs.GetInt(keyLoginMode, (int)LoginModeType.UNSET); }
        set { PlayerPrefs.SetInt(keyLoginMode, (int)value); }
    }

    /// <summary>
    /// English until a language is chosen; setting it counts as a choice and switches the texts
    /// ("en", "zh-CHS", "zh-CHT"), which screens built after it show.
    /// </summary>
    public LanguageModeType Language
    {
        get { return (LanguageModeType)PlayerPrefs.GetInt(keyLanguage, (int)LanguageModeType.en); }
        set
        {
            PlayerPrefs.SetInt(keyLanguage, (int)value);
            SmartLocalization.LanguageManager.Instance.ChangeLanguage(value == LanguageModeType.en ? "en" : "zh-" + value.ToString().Substring(3).ToUpper());
        }
    }

    public bool IsLanguageSelected
    {
        get { return PlayerPrefs.HasKey(keyLanguage); }
    }

    public bool IsSoundOn
    {
        get { return PlayerPrefs.GetInt(keySound, 1) == 1; }
        set { PlayerPrefs.SetInt(keySound, value ? 1 : 0); }
    }

    public bool IsBGMOn
    {
        get { return PlayerPrefs.GetInt(keyBGM, 1) == 1; }
        set { PlayerPrefs.SetInt(keyBGM, value ? 1 : 0); }
    }

    public bool IsVibrationOn
    {
        get { return PlayerPrefs.GetInt(keyVibration, 1) == 1; }
        set { PlayerPrefs.SetInt(keyVibration, value ? 1 : 0); }
    }

    public ServerModeType Server
    {
        get { return (ServerModeType)PlayerPrefs.GetInt(keyServer, (int)ServerModeType.DEFAULT); }
        set { PlayerPrefs.SetInt(keyServer, (int)value); }
    }

    /// <summary>
    /// Read once from the Resources text asset "UnityCloudBuildManifest.json"; null when the build
    /// has none.
    /// </summary>
    public UnityCloudBuildManifestData ManifestData
    {
        get
        {
            if (!this.isManifestRead)
            {
                this.isManifestRead = true;

                TextAsset manifest = Resources.Load<TextAsset>("UnityCloudBuildManifest.json");
                if (manifest != null)
                {
                    // The number may be written as text or as a number.
                    JsonData json = JsonMapper.ToObject(manifest.text);
                    if (json.ContainsKey("buildNumber"))
                    {
                        this.manifestData = new UnityCloudBuildManifestData();
                        this.manifestData.buildNumber = json["buildNumber"].ToString();
                    }
                }
            }

            return this.manifestData;
        }
    }

    #endregion
}
