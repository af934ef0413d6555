using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test's host: the game server stand-in on 127.0.0.1 and a fresh engine stand-in with the
/// lobby scene registered, as the start sets them up.
/// </summary>
public class GameHost : IDisposable
{
	public readonly ApiServer Server = new ApiServer(ApiServer.FreePort());

	public GameHost()
	{
		Server.Start();
		WebRequestManager.loginUrl = Server.Url;
		WebRequestManager.apiUrl = Server.Url;
		RenvevoStatisticsUtil.statisticsUrl = Server.Url + "statistics";
		EngineHost.Reset();
		OutgameScene.Register();
	}

	/// <summary>Loads the lobby and logs in behind ReadyToLogin's tamper check, as the start does.</summary>
	public void EnterLobby()
	{
		SceneManager.LoadScene("Outgame");
		LoginAgain();
	}

	/// <summary>The server gives the lobby's player this hero, and the lobby selects it.</summary>
	public void Select(string heroId)
	{
		Server.Players[PlayerPrefs.GetString("uuid")].Avatars.Add(heroId);
		ServerNetworkManager.Instance.GetInventory(() => { }, () => { });
		EngineHost.RunFor(0.5f);
		Find<OutgameController>().SelectHero(ServerNetworkManager.Instance.HeroList.First(h => h.heroID == heroId));
		EngineHost.RunFor(1f);
	}

	/// <summary>The lobby loaded again by the game (after a match, a language change, a binding):
	/// its login begins behind ReadyToLogin's tamper check, as the start does.</summary>
	public static void LoginAgain()
	{
		EngineHost.RunFrames(3);
		ServerNetworkManager.Instance.Login(Find<OutgameController>().RetrieveAuthKey, reason => { });
		EngineHost.RunFor(2f);
	}

	/// <summary>The lobby's popup of type T under the Popup Canvas, open or closed.</summary>
	public static T Popup<T>() where T : Component
	{
		return GameObject.Find("Popup Canvas").GetComponentsInChildren<T>(true).First();
	}

	/// <summary>The newest open alert showing this text (null when none).</summary>
	public static UIPopupAlert Alert(string text)
	{
		return UnityEngine.Object.FindObjectsOfType<UIPopupAlert>().LastOrDefault(a => Text(a, "contentText") == text);
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>The text a view's serialized Text field shows.</summary>
	public static string Text(object view, string field)
	{
		return SceneKit.Get<Text>(view, field).text;
	}

	/// <summary>Whether a view's serialized object is shown.</summary>
	public static bool Active(object view, string field)
	{
		return SceneKit.Get<Component>(view, field).gameObject.activeSelf;
	}

	/// <summary>The texts of the open alerts, oldest first.</summary>
	public static string[] Alerts()
	{
		return UnityEngine.Object.FindObjectsOfType<UIPopupAlert>().Select(a => Text(a, "contentText")).ToArray();
	}

	public static string Local(string key)
	{
		return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Dispose();
	}
}
