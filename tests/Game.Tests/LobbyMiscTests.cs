/*
 * Tests of lobby behaviour beyond login: alerts shown on entry, the back key, account binding,
 * reward reloads, the starting language and the FPS label. Each test sets server or device state,
 * enters the lobby through GameHost.EnterLobby (sometimes twice, so the state from the first entry
 * is in place), then checks popups, alerts and UIViewOutgameMain labels.
 */
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// News and season alerts, the back key, binding, free coins, localization at start.
public class LobbyMiscTests : GameHost
{
	string Uuid
	{
		// This is the key the server's Players table uses for this device's player.
		get { return PlayerPrefs.GetString("uuid"); }
	}

	/// <summary>A returning player with a nickname: nothing opens on entering.</summary>
	void EnterWithNickname()
	{
		// The first entry registers a new player with no nickname.
		EnterLobby();
		Server.Players[Uuid].Nickname = "Ann#1234";
		// The second entry finds a record that already has a nickname, so the nickname popup does
		// not open.
		EnterLobby();
	}

	static string SeasonAlert()
	{
		// The season alert carries the rating refresh time as a yyyy-MM-dd date.
		return string.Format(Local("UI.Message.new_season"), string.Format("{0:yyyy-MM-dd}", ServerNetworkManager.Instance.EloRefreshTime));
	}

	static Transform Label(string name)
	{
		// transform.Find searches by path under the main view only, not the whole scene.
		return Find<UIViewOutgameMain>().transform.Find(name);
	}

	[Fact]
	public void EnteringShowsNewsAndSeasonAlertsAndTheNewsLinkOpens()
	{
		Server.News = new NewsItem { Url = "https://news.example/2", Version = 2 };
		EnterLobby();

		UIPopupNews news = SceneKit.Get<UIPopupNews>(Find<OutgameController>(), "uiPopupNews");
		Assert.True(news.gameObject.activeSelf);
		// On entry, both the participation alert and the season alert are raised alongside the
		// news popup.
		Assert.NotNull(GameHost.Alert(Local("UI.Message.last_week_participation")));
		Assert.NotNull(GameHost.Alert(SeasonAlert()));
		news.OnLinkButton();
		Assert.Equal(new[] { "https://news.example/2" }, EngineHost.OpenedURLs);
		Assert.False(System.IO.File.Exists(Application.persistentDataPath + "/news_2.png")); // the image's download failed
	}

	[Fact]
	public void NewsAndSeasonAlertsShowOnceAndTheBannerLinkHidesTheBanner()
	{
		Server.News = new NewsItem { Url = "https://news.example/2", Version = 2 };
		EnterLobby();
		UIViewOutgameMain main = Find<UIViewOutgameMain>();
		// The banner's link opens the same address and hides the banner.
		main.OnNewsLinkButton();
		Assert.Equal(new[] { "https://news.example/2" }, EngineHost.OpenedURLs);
		Assert.False(Active(main, "newsButton"));

		// After a second entry nothing shows again, neither the popup, the alerts nor the banner,
		// so each is shown only once.
		EnterLobby();
		Assert.False(Active(Find<OutgameController>(), "uiPopupNews"));
		Assert.Empty(Alerts());
		Assert.False(Active(Find<UIViewOutgameMain>(), "newsButton"));
	}

	[Fact]
	public void TheBackKeyAsksToQuitAndYesQuits()
	{
		EnterWithNickname();
		// No popup is open, so Escape goes to the quit question rather than closing something.
		Assert.Empty(Object.FindObjectsOfType<UIPopup>());
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(0.2f);
		UIPopupAlert ask = GameHost.Alert(Local("UI.Message.quit_check"));
		Assert.NotNull(ask);
		ask.OnAcceptButton();
		Assert.Equal(1, EngineHost.QuitCount);
	}

	[Fact]
	public void TheBackKeyClosesAnOpenPopupInstead()
	{
		EnterWithNickname();
		UIPopupOption option = GameHost.Popup<UIPopupOption>();
		option.Open();
		// The wait lets the popup finish opening before Escape is pressed.
		EngineHost.RunFor(0.2f);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(0.3f);
		Assert.False(option.gameObject.activeSelf);
		Assert.Empty(Alerts());
		// Escape closed the popup and nothing else: no quit question and no quit.
		Assert.Equal(0, EngineHost.QuitCount);
	}

	static void BindFromTheOptions()
	{
		UIPopupOption option = GameHost.Popup<UIPopupOption>();
		option.Open();
		// Binding is started from the options popup, the way a player would reach it.
		option.BindAccount();
	}

	[Fact]
	public void SignedInBindingLinksTheAccountAndReloadsTheLobby()
	{
		EnterLobby();
		EngineHost.SocialSignInSucceeds = true;
		OutgameController before = Find<OutgameController>();
		BindFromTheOptions();
		// A successful social sign-in makes the platform user's id the auth key and switches the
		// login mode to the platform.
		Assert.Equal(Social.localUser.id, ServerNetworkManager.Instance.AuthKey);
		Assert.Equal(OptionManager.LoginModeType.PLATFORM_DEFAULT, OptionManager.Instance.LoginMode);
		EngineHost.Frame();
		// Unity's == reports true for a destroyed object, so this shows the lobby was loaded
		// again.
		Assert.True(before == null); // the lobby was loaded again
		Assert.Equal(1, SceneChangeManager.Instance.NumberOfSceneChanges);
		Assert.Empty(Alerts());
	}

	[Fact]
	public void SignedOutBindingAlertsTheFailure()
	{
		EnterLobby();
		BindFromTheOptions();
		EngineHost.Frame();
		// When not signed in, binding fails with an alert. No loading canvas appears and the scene
		// does not change.
		Assert.NotNull(GameHost.Alert("Binding Failed! You are not logged in."));
		Assert.False(UIManager.Instance.IsCanvasShowing("Loading Canvas"));
		Assert.Equal(0, SceneChangeManager.Instance.NumberOfSceneChanges);
	}

	[Fact]
	public void FreeCoinThanksWithTheAmountThenReloadsTheInventory()
	{
		EnterLobby();
		Server.Players[Uuid].Coins = 1099;
		Find<OutgameController>().ReceiveFreeCoin();
		EngineHost.RunFor(0.2f);
		// A new player starts with 1,000 coins, so the thanks shows 1,099 − 1,000 = 99.
		GameHost.Alert(string.Format(Local("UI.Message.thank_you_with_rewards"), 99)).OnAcceptButton();
		EngineHost.RunFor(0.5f);
		// After the thanks is accepted, the inventory reload shows the server's total with a
		// thousands separator.
		Assert.Equal("1,099", Text(Find<UIViewOutgameMain>(), "coinText"));
	}

	[Fact]
	public void DoubleRewardReloadsTheInventoryAndThanksWithTheAmount()
	{
		EnterLobby();
		Server.Players[Uuid].Coins = 1001;
		Find<OutgameController>().ReceiveDoubleReward();
		EngineHost.RunFor(0.5f);
		// The reward here is 1,001 − 1,000 = 1. The inventory is already reloaded by the time the
		// thanks shows, and no loading canvas is left up.
		Assert.NotNull(GameHost.Alert(string.Format(Local("UI.Message.thank_you_with_rewards"), 1)));
		Assert.Equal("1,001", Text(Find<UIViewOutgameMain>(), "coinText"));
		Assert.False(UIManager.Instance.IsCanvasShowing("Loading Canvas"));
	}

	[Fact]
	public void AChineseDeviceStartsInSimplifiedChinese()
	{
		EngineHost.SystemLanguage = SystemLanguage.ChineseSimplified;
		EnterLobby();
		Assert.Equal("排位赛", Label("Battle Label").GetComponent<Text>().text);
		Assert.Equal("士兵", Text(Find<UIViewOutgameMain>(), "characterNameText"));
		// A Simplified Chinese device with no stored choice starts in zh_chs.
		Assert.Equal(OptionManager.LanguageModeType.zh_chs, OptionManager.Instance.Language);
	}

	[Theory]
	[InlineData(2, SystemLanguage.English, "排位賽")] // a stored choice wins
	[InlineData(0, SystemLanguage.ChineseSimplified, "Ranked match")]
	[InlineData(-1, SystemLanguage.French, "Ranked match")] // no texts for the device: English
	public void AStoredLanguageWinsElseTheDevicesElseEnglish(int stored, SystemLanguage device, string label)
	{
		// −1 means no stored choice, so the option key is left unset.
		if (stored >= 0) PlayerPrefs.SetInt("option_language", stored);
		EngineHost.SystemLanguage = device;
		// Loading Outgame directly, rather than entering the lobby, is enough for the labels to be
		// localized after one frame.
		SceneManager.LoadScene("Outgame");
		EngineHost.Frame();
		Assert.Equal(label, Label("Battle Label").GetComponent<Text>().text);
		// The language counts as selected only when a choice was stored.
		Assert.Equal(stored >= 0, OptionManager.Instance.IsLanguageSelected);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheFpsLabelShowsOnlyWhenTheConfigSaysSo(bool showFps)
	{
		Server.ShowFps = showFps;
		EnterLobby();
		EnterLobby(); // the label starts with the config known
		Assert.Equal(showFps, Label("PingFPS").gameObject.activeSelf);
		// When shown, the label ends with the ping in ms.
		if (showFps) Assert.EndsWith("ms", Label("PingFPS").GetComponent<Text>().text);
	}
}
