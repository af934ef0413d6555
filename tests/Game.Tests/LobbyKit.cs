using System.Linq;
using UnityEngine;

/// <summary>What the lobby tests share: popups found while closed, alerts answered by their text,
/// and the login the start begins after the game has reloaded the lobby itself.</summary>
public static class LobbyKit
{
	/// <summary>The lobby's popup of type T under the Popup Canvas, open or closed.</summary>
	public static T Popup<T>() where T : Component
	{
		return GameObject.Find("Popup Canvas").GetComponentsInChildren<T>(true).First();
	}

	/// <summary>The newest open alert showing this text (null when none).</summary>
	public static UIPopupAlert Alert(string text)
	{
		return Object.FindObjectsOfType<UIPopupAlert>().LastOrDefault(a => GameHost.Text(a, "contentText") == text);
	}

	/// <summary>The lobby loaded again by the game (after a match, a language change, a binding):
	/// its login begins behind ReadyToLogin's tamper check, as the start does.</summary>
	public static void LoginAgain()
	{
		EngineHost.RunFrames(3);
		ServerNetworkManager.Instance.Login(GameHost.Find<OutgameController>().RetrieveAuthKey, reason => { });
		EngineHost.RunFor(2f);
	}
}
