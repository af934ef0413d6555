/*
 * Tests the options popup by driving the real game through GameHost and EngineHost. Each test
 * enters the lobby and opens the popup through OpenOptions. It then works a control the way a
 * player would, first setting its value and then calling its handler. Finally it advances engine
 * time and checks the result where it lands: the audio mixer, saved prefs after a restart,
 * vibration in a match, the reloaded lobby's texts, the ID label or OutLog's captured lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The option popup (sound, music, vibration, language, ID, log panel).
public class OptionsTests : GameHost
{
	/// <summary>
	/// Advances 0.2 s of engine time after Open, so callers see the popup as it stands after its
	/// opening frames rather than at the moment of the call.
	/// </summary>
	static UIPopupOption OpenOptions()
	{
		UIPopupOption popup = GameHost.Popup<UIPopupOption>();
		popup.Open();
		EngineHost.RunFor(0.2f);
		return popup;
	}

	/// <summary>The player clicks a toggle: it flips, then calls its handler.</summary>
	static void Toggle(UIPopupOption popup, string toggle, bool on, Action handler)
	{
		// Sets isOn before calling the handler, so the handler sees the new state just as it would
		// after a click.
		SceneKit.Get<Toggle>(popup, toggle).isOn = on;
		handler();
	}

	static float Volume(string parameter)
	{
		float value;
		// GetFloat returns false for a parameter the mixer does not expose, so the assert turns a
		// wrong parameter name into a failure instead of a silent 0.
		Assert.True(SceneKit.Get<AudioMixer>(SoundManager.Instance, "mixer").GetFloat(parameter, out value));
		return value;
	}

	[Fact]
	public void SoundAndMusicTogglesReachTheMixerOnTheNextFrame()
	{
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		Toggle(popup, "soundToggle", false, popup.OnSoundToggle);
		Toggle(popup, "bgmToggle", false, popup.OnBGMToggle);
		// One frame is all the popup gets to push both toggles to the mixer; -80 dB is the mixer's
		// floor (muted) and 0 dB is full volume.
		EngineHost.Frame();
		Assert.Equal(-80f, Volume("volume_effect"));
		Assert.Equal(-80f, Volume("volume_bgm"));

		Toggle(popup, "soundToggle", true, popup.OnSoundToggle);
		Toggle(popup, "bgmToggle", true, popup.OnBGMToggle);
		EngineHost.Frame();
		Assert.Equal(0f, Volume("volume_effect"));
		Assert.Equal(0f, Volume("volume_bgm"));
	}

	[Fact]
	public void TogglesSurviveARestart()
	{
		// A fresh temp file per run keeps this test's saved options apart from every other run.
		string prefs = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid() + ".json");
		EngineHost.UsePlayerPrefsFile(prefs);
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		Toggle(popup, "soundToggle", false, popup.OnSoundToggle);
		Toggle(popup, "bgmToggle", false, popup.OnBGMToggle);
		Toggle(popup, "vibrationToggle", false, popup.OnVibrationToggle);

		// Reset stands for quitting the app; pointing the new engine at the same file lets it read
		// what the first session saved.
		EngineHost.Reset();
		EngineHost.UsePlayerPrefsFile(prefs);
		// The lobby scene is loaded directly and given a single frame, so the mixer must already
		// be muted from the saved values before the popup is ever opened again.
		OutgameScene.Register();
		SceneManager.LoadScene("Outgame");
		EngineHost.Frame();
		Assert.Equal(-80f, Volume("volume_effect"));
		Assert.Equal(-80f, Volume("volume_bgm"));
		popup = OpenOptions();
		Assert.False(SceneKit.Get<Toggle>(popup, "soundToggle").isOn);
		Assert.False(SceneKit.Get<Toggle>(popup, "bgmToggle").isOn);
		Assert.False(SceneKit.Get<Toggle>(popup, "vibrationToggle").isOn);
		EngineHost.Reset();
		File.Delete(prefs);
	}

	/// <summary>
	/// Runs once with vibration on and once off; with it on, at least one vibration is expected
	/// before the timer reaches READY_FOR_FIGHT, and with it off, none.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void VibrationOffKeepsTheMatchFromVibrating(bool on)
	{
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		Toggle(popup, "vibrationToggle", on, popup.OnVibrationToggle);
		MatchScene.Enter(this);
		Assert.True(MatchScene.RunUntilTimer(TimeController.TimerModeType.READY_FOR_FIGHT));
		Assert.Equal(on, EngineHost.VibrateCount > 0);
	}

	[Fact]
	public void TheLanguageDropdownAsksThenReloadsTheLobbyInTheChosenLanguage()
	{
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		Dropdown dropdown = SceneKit.Get<Dropdown>(popup, "langugateDropDown");
		// Option order fixes the index mapping: 0 English, 1 Simplified Chinese, 2 Traditional
		// Chinese, so value 2 must end as zh_cht.
		Assert.Equal(new[] { "English", "简体中文", "繁體中文" }, dropdown.options.Select(o => o.text));
		Assert.Equal(0, dropdown.value);

		dropdown.value = 2;
		popup.OnLangguageDropDown(2);
		// The language only changes once the confirmation alert is accepted, and LoginAgain brings
		// the lobby back in that language.
		GameHost.Alert(Local("UI.Message.language_change")).OnAcceptButton();
		GameHost.LoginAgain();

		Assert.Equal(OptionManager.LanguageModeType.zh_cht, OptionManager.Instance.Language);
		UIViewOutgameMain main = Find<UIViewOutgameMain>();
		Assert.Equal("排位賽", main.transform.Find("Battle Label").GetComponent<Text>().text);
		Assert.Equal("士兵", Text(main, "characterNameText"));
		// A popup opened after the reload shows index 2, so the choice is kept as well as applied.
		Assert.Equal(2, SceneKit.Get<Dropdown>(OpenOptions(), "langugateDropDown").value);
	}

	[Fact]
	public void DecliningTheLanguageChangePutsTheDropdownBack()
	{
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		Dropdown dropdown = SceneKit.Get<Dropdown>(popup, "langugateDropDown");
		dropdown.value = 1;
		popup.OnLangguageDropDown(1);
		// Cancelling must put the dropdown back to English, keep the language and load no scene at
		// all.
		GameHost.Alert(Local("UI.Message.language_change")).OnCancelButton();

		Assert.Equal(0, dropdown.value);
		Assert.Equal(OptionManager.LanguageModeType.en, OptionManager.Instance.Language);
		Assert.Equal(0, SceneChangeManager.Instance.NumberOfSceneChanges);
	}

	[Fact]
	public void TheIdButtonShowsTheAuthKey()
	{
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		// The label stays empty until the button is pressed, and then shows the string saved under
		// the "uuid" pref.
		Assert.Equal("", Text(popup, "userID"));
		popup.OnClickBtnID();
		Assert.Equal(PlayerPrefs.GetString("uuid"), Text(popup, "userID"));
	}

	[Fact]
	public void TenLogSwitchPressesOpenTheLogPanelWithTheCapturedLogs()
	{
		EnterLobby();
		UIPopupOption popup = OpenOptions();
		// Nine presses leave the panel hidden, and the tenth opens it.
		for (int i = 0; i < 9; i++)
		{
			popup.OutLogSwitch();
		}
		Assert.False(OutLog.showlog);
		popup.OutLogSwitch();
		Assert.True(OutLog.showlog);

		EngineHost.PressKey(KeyCode.Escape); // the popup logs its closing
		EngineHost.Frame();
		// Reflection reads OutLog's private static "normal" list, and only its last ten entries
		// are searched for the popup's closing line.
		List<string> shown = (List<string>)typeof(OutLog).GetField("normal", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Contains("Closing: UIPopupOption", shown.Skip(shown.Count - 10));
	}
}
