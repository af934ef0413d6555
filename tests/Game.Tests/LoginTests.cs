/*
 * Tests of logging in and of the nickname: new and returning players, refusals and their retry,
 * the SDK path and nickname checks. Built on LobbyHost, whose Returning seeds both the server and
 * PlayerPrefs, whose Me reads the server's record and whose Accept presses OK. The tamper check in
 * ReadyToLogin never passes here, so the login step is invoked through reflection where a test
 * needs it.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Logging in and the nickname.
public class LoginTests : LobbyHost
{
	[Fact]
	public void NewPlayerRegistersAndSeesTheLobby()
	{
		EnterLobby();

		string uuid = PlayerPrefs.GetString("uuid");
		Assert.True(Server.Players.ContainsKey(uuid));
		// The new record was registered with the device info, which reports its platform as
		// "other".
		Assert.Equal("other", Server.Players[uuid].Device["platform"]); // registered with the device info
		// A new player has no nickname, so the nickname popup opens.
		Assert.True(Find<UIPopupNickname>().gameObject.activeSelf);
		Assert.False(UIManager.Instance.IsCanvasShowing("Fade Canvas")); // faded in
		UIViewOutgameMain main = Find<UIViewOutgameMain>();
		Assert.Equal("1", Text(main, "levelText"));
		Assert.Equal("(0/100)", Text(main, "expText"));
		Assert.Equal("1,000", Text(main, "coinText"));
		Assert.Equal("0", Text(main, "boxText"));
		Assert.Equal(Local("Hero.hero_001_soldier"), Text(main, "characterNameText"));
		Assert.Equal("hero_001_soldier", ServerNetworkManager.Instance.SelectedHero.heroID);
	}

	[Fact]
	public void ReturningPlayerGetsTheirRecordWithoutTheNicknamePopup()
	{
		Returning("Bob#1234", "hero_002_medic", "hero_001_soldier");
		EnterLobby();

		// The returning player's record is reused; no second player is registered.
		Assert.Single(Server.Players);
		Assert.False(Held<UIPopupNickname>("uiPopupNickname").gameObject.activeSelf);
		UIViewOutgameMain main = Find<UIViewOutgameMain>();
		// The stored nickname "Bob#1234" is shown without its "#" tail.
		Assert.Equal("Bob", Text(main, "nickNameText"));
		Assert.Equal("3", Text(main, "levelText"));
		Assert.Equal("(40/300)", Text(main, "expText"));
		Assert.Equal("2,500", Text(main, "coinText"));
		// The first hero passed to Returning is the selected one.
		Assert.Equal(Local("Hero.hero_002_medic"), Text(main, "characterNameText"));
	}

	/// <summary>What ReadyToLogin starts once the tamper check passes (it never does here).</summary>
	static void LogIn()
	{
		// LogIn is a private instance method, so it is found and called through reflection on the
		// lobby's controller.
		typeof(OutgameController).GetMethod("LogIn", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Find<OutgameController>(), null);
		EngineHost.RunFor(1f);
	}

	[Theory]
	[InlineData("maintenance")]
	[InlineData("min_version")]
	[InlineData("down")]
	public void LogInRefusalsAlertAndTheirAnswer(string refusal)
	{
		// Exactly one refusal is set up per case, and the other settings stay at values that pass.
		Server.InMaintenance = refusal == "maintenance";
		Server.MinVersion = refusal == "min_version" ? "1.0.1" : "0.0.0";
		if (refusal == "down") Server.Stop();
		// The scene is loaded directly and run three frames, so the lobby's own login never starts
		// before LogIn is called.
		SceneManager.LoadScene("Outgame");
		EngineHost.RunFrames(3);
		LogIn();

		// Single also checks that the refusal raised exactly one alert.
		string alert = Alerts().Single();
		Assert.StartsWith(refusal == "maintenance" ? "in_maintenence" : refusal == "min_version" ? Local("UI.Message.below_min_version") : "Request Config:", alert);
		Assert.False(ServerNetworkManager.Instance.IsLoggedIn);

		Server.InMaintenance = false;
		Server.MinVersion = "0.0.0";
		// The server is restored before OK is pressed, so a retry can succeed.
		Server.Start();
		Accept(); // retry, or for an old version: the store page and quit
		Assert.Equal(refusal != "min_version", ServerNetworkManager.Instance.IsLoggedIn);
		// For an old version, OK opens the store page and quits instead of retrying, so the player
		// is not logged in and the quit count is 1.
		Assert.Equal(refusal == "min_version" ? 1 : 0, EngineHost.QuitCount);
	}

	[Fact]
	public void ServerDownOnRefocusAlertsAndItsRetryLogsInAgain()
	{
		EnterLobby();
		Server.Stop();
		// Refocusing the app with the server stopped raises the "network" alert and leaves no
		// loading canvas up.
		Find<OutgameController>().RefreshForApplicationRefocused();
		EngineHost.RunFor(1f);
		Assert.Equal("network", Alerts().Last());
		Assert.False(Loading);

		Server.Start();
		// Changing the server's coins shows that the retry fetched the record again.
		Me.Coins = 5000;
		Accept();
		Assert.Equal("5,000", Coins);
		Assert.DoesNotContain("network", Alerts());
	}

	[Fact]
	public void SdkInitStopsAtTheTamperCheckAndSdkLoginRetrievesThePlayer()
	{
		SceneManager.LoadScene("Outgame");
		EngineHost.RunFrames(3);
		// Starting the SDK alone stops at the tamper check: nothing logs in and no player is
		// registered.
		Find<OneSDKManager>().initAds(string.Empty);
		EngineHost.RunFor(1f);
		Assert.False(ServerNetworkManager.Instance.IsLoggedIn);
		Assert.Empty(Server.Players);

		EnterLobby();
		Me.Coins = 4321;
		// Coins stay at the new player's 1,000 instead of the server's 4,321, so an empty token
		// does not retrieve the record.
		Find<OneSDKManager>().onCallBack("11|{\"uid\":\"sdk-7\",\"token\":\"\"}"); // refused at verify_login
		EngineHost.RunFor(1f);
		Assert.Equal("1,000", Coins);
		// With a token, the SDK login retrieves the record and the lobby shows the server's coins.
		Find<OneSDKManager>().onCallBack("11|{\"uid\":\"sdk-7\",\"token\":\"t-7\"}");
		EngineHost.RunFor(1f);
		Assert.Equal("4,321", Coins);
	}

	[Fact]
	public void NicknameIsSavedWithATailAndShownWithout()
	{
		string name = "Ann 2";
		EnterLobby();
		UIPopupNickname popup = Find<UIPopupNickname>();
		SceneKit.Get<InputField>(popup, "textField").text = name;
		popup.OnChangeButton();
		EngineHost.RunFor(1f);

		// The server stores the name plus "#" and four digits. The lobby and the options popup
		// show it without the tail.
		Assert.Matches("^" + name + "#[0-9]{4}$", Me.Nickname);
		Assert.Equal(name, Text(Find<UIViewOutgameMain>(), "nickNameText"));
		Assert.False(popup.gameObject.activeSelf);
		UIPopupOption option = GameHost.Popup<UIPopupOption>();
		option.Open();
		Assert.Equal(name, Text(option, "nickName"));
	}

	[Fact]
	public void ANicknameTheServerRefusesAlerts()
	{
		EnterLobby();
		// An empty Players table means the nickname change is refused.
		Server.Players.Clear(); // the server no longer knows the player
		UIPopupNickname popup = Find<UIPopupNickname>();
		SceneKit.Get<InputField>(popup, "textField").text = "Ann 2";
		popup.OnChangeButton();
		EngineHost.RunFor(1f);
		Assert.Equal(Local("UI.Message.nickname_change_failed"), Alerts().Last());
		Assert.False(Loading);
	}

	/// <summary>
	/// Each case is refused: empty, one letter, eleven letters, and a punctuation mark. The
	/// accepted "Ann 2" shows that a space is allowed.
	/// </summary>
	[Theory]
	[InlineData("")]
	[InlineData("a")]
	[InlineData("abcdefghijk")]
	[InlineData("a!b")]
	public void InvalidNicknamesAlertAndThePopupStaysWhileTheNicknameIsEmpty(string name)
	{
		EnterLobby();
		UIPopupNickname popup = Find<UIPopupNickname>();
		SceneKit.Get<InputField>(popup, "textField").text = name;
		popup.OnChangeButton();
		EngineHost.RunFor(1f);
		Assert.Equal(Local("UI.Message.nickname_limit"), Alerts().Last());
		// Nothing was saved, so the nickname is still null.
		Assert.Null(Me.Nickname);

		// Close does not dismiss the popup while the player has no nickname.
		popup.Close();
		EngineHost.RunFor(1f);
		Assert.True(popup.gameObject.activeSelf);
	}
}
