using System.Linq;
using GameServer;
using UnityEngine;

/// <summary>
/// The lobby tests' host: GameHost with the lobby's alert button, screen and a player the server
/// already knows.
/// </summary>
public class LobbyHost : GameHost
{
	/// <summary>A popup the OutgameController holds, open or closed.</summary>
	public static T Held<T>(string field)
	{
		return SceneKit.Get<T>(Find<OutgameController>(), field);
	}

	/// <summary>Presses OK on the newest open alert.</summary>
	public static void Accept()
	{
		Object.FindObjectsOfType<UIPopupAlert>().Last().OnAcceptButton();
		EngineHost.RunFor(1f);
	}

	public static bool Loading
	{
		get { return UIManager.Instance.IsCanvasShowing("Loading Canvas"); }
	}

	public static string Coins
	{
		get { return Text(Find<UIViewOutgameMain>(), "coinText"); }
	}

	public Player Me
	{
		get { return Server.Players[PlayerPrefs.GetString("uuid")]; }
	}

	/// <summary>A player the server knows and this device kept; the first hero is the selected one.</summary>
	public Player Returning(string nickname, params string[] heroes)
	{
		Player player = new Player { Id = 7, Uuid = "returning", Nickname = nickname, Level = 3, Exp = 40, Coins = 2500, Avatars = heroes.ToList(), SelectedHero = heroes[0] };
		Server.Players[player.Uuid] = player;
		PlayerPrefs.SetString("uuid", player.Uuid);
		return player;
	}
}
