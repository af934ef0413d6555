// The start: does the engine's part for the lobby. It starts the game server stand-in on this
// machine, loads the Outgame scene, sends the SDK's init callback as the Android host would, then
// logs in behind the tamper check and prints what the screen shows.
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		// The same data folder keeps the player (PlayerPrefs and the server's records) for the next run.
		string data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
		Directory.CreateDirectory(data);
		using (ApiServer server = new ApiServer(ApiServer.FreePort()) { DataFile = Path.Combine(data, "server.json") })
		{
			server.Start();
			WebRequestManager.loginUrl = server.Url;
			WebRequestManager.apiUrl = server.Url;
			RenvevoStatisticsUtil.statisticsUrl = server.Url + "statistics";

			EngineHost.Reset();
			EngineHost.PersistentDataPath = data;
			EngineHost.UsePlayerPrefsFile(Path.Combine(data, "PlayerPrefs.json"));
			OutgameScene.Register();
			SceneManager.LoadScene("Outgame");
			EngineHost.RunFrames(3);

			UnityEngine.Object.FindObjectOfType<OneSDKManager>().initAds(string.Empty);
			EngineHost.RunFrames(3);
			Console.WriteLine("ReadyToLogin stopped at the tamper check: " + (ServerNetworkManager.Instance.IsLoggedIn ? "no" : "yes"));

			OutgameController controller = UnityEngine.Object.FindObjectOfType<OutgameController>();
			ServerNetworkManager.Instance.Login(controller.RetrieveAuthKey, reason => Console.WriteLine("Login failed: " + reason));
			EngineHost.RunFor(3f);
			PrintScreen();
		}
		return 0;
	}

	static void PrintScreen()
	{
		UIViewOutgameMain main = UnityEngine.Object.FindObjectOfType<UIViewOutgameMain>();
		Console.WriteLine("Nickname: " + Text(main, "nickNameText"));
		Console.WriteLine("Level: " + Text(main, "levelText") + "  Exp: " + Text(main, "expText"));
		Console.WriteLine("Coins: " + Text(main, "coinText") + "  Boxes: " + Text(main, "boxText"));
		Console.WriteLine("Hero: " + Text(main, "characterNameText") + " (" + Text(main, "characterRankText") + ")");
		Console.WriteLine(Text(main, "characterDescText").TrimEnd());
		foreach (UIPopup popup in UnityEngine.Object.FindObjectsOfType<UIPopup>())
		{
			Text content = popup is UIPopupAlert ? SceneKit.Get<Text>(popup, "contentText") : null;
			Console.WriteLine("Open: " + popup.name + (content != null ? ": " + content.text : string.Empty));
		}
	}

	static string Text(UnityEngine.Object view, string field)
	{
		return SceneKit.Get<Text>(view, field).text;
	}
}
