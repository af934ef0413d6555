// The host's part of the "Outgame" scene (the lobby): the objects the engine would load from the
// scene file, and the prefabs the code loads from Resources.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class OutgameScene
{
	/// <summary>Registers the lobby scene and the Resources prefabs its popups load.</summary>
	public static void Register()
	{
		EngineHost.RegisterPrefab("Popup Back", SceneKit.Prefab<Image>("Popup Back").transform);
		EngineHost.RegisterPrefab("Whitecard", SceneKit.Prefab<Whitecard>("Whitecard").transform);
		EngineHost.RegisterScene("Outgame", Build);
	}

	static Transform managers;

	/// <summary>The persistent managers, one object each under the "Managers" root.</summary>
	static Transform Managers()
	{
		if (managers != null) return managers; // the engine's Reset drops the prefab with the rest
		managers = EngineHost.Prefab("Managers").transform;
		SceneKit.Make<ServerNetworkManager>("ServerNetworkManager", managers);
		SceneKit.Make<WebRequestManager>("WebRequestManager", managers);
		SceneKit.Make<OptionManager>("OptionManager", managers);
		SceneKit.Make<PlayerInfoManager>("PlayerInfoManager", managers);
		SceneKit.Make<RealtimeNetworkManager>("RealtimeNetworkManager", managers);
		SceneKit.Make<RenvevoStatisticsUtil>("RenvevoStatisticsUtil", managers);
		SceneKit.Make<SocialPlatformManager>("SocialPlatformManager", managers);
		SceneKit.Make<PurchaseManager>("PurchaseManager", managers);
		SceneKit.Make<SceneChangeManager>("SceneChangeManager", managers);
		SceneKit.Make<OutLog>("OutLog", managers);
		SoundManager sound = SceneKit.Make<SoundManager>("SoundManager", managers);
		List<AudioSource> bgmForMaps = SceneKit.Get<List<AudioSource>>(sound, "bgmForMaps");
		for (int i = 0; i < 5; i++)
		{
			bgmForMaps.Add(SceneKit.Make<AudioSource>("BGM Map " + i, sound.transform));
		}
		return managers;
	}

	public static void Build()
	{
		SceneKit.Set(SceneKit.Make<ManagerLoader>("ManagerLoader"), "managersPrefabe", Managers());

		GameObject loading = SceneKit.Make<UIViewLoading>("Loading Canvas").gameObject;
		// The fade view stays active (the lobby finds it by type) while its canvas is hidden.
		Transform fadeCanvas = SceneKit.Make<RectTransform>("Fade Canvas");
		UIViewFadeHUD fade = SceneKit.Make<UIViewFadeHUD>("UIViewFadeHUD");
		SceneKit.Set(fade, "fadeImage", SceneKit.Make<Image>("Fade Image", fadeCanvas));
		Transform popups = SceneKit.Make<RectTransform>("Popup Canvas");
		UIManager ui = SceneKit.Make<UIManager>("UIManager");
		SceneKit.Get<List<GameObject>>(ui, "canvases").AddRange(new[] { loading, fadeCanvas.gameObject, popups.gameObject });
		SceneKit.Set(ui, "alertPrefab", SceneKit.Prefab<UIPopupAlert>("Alert"));
		SceneKit.Set(ui, "alertWithoutCancelPrefab", SceneKit.Prefab<UIPopupAlert>("Alert Without Cancel"));

		OutgameController controller = SceneKit.Make<OutgameController>("OutgameController");
		UIViewOutgameMain main = SceneKit.Make<UIViewOutgameMain>("UIViewOutgameMain");
		List<Sprite> plates = SceneKit.Get<List<Sprite>>(main, "backPlateSprites");
		for (int i = 0; i < 4; i++)
		{
			plates.Add(Sprite.Create(null, new Rect(), new Vector2()));
		}
		// The battle button's label, localized at Start, and the FPS/ping label.
		SceneKit.Make<Text>("Battle Label", main.transform).gameObject.AddComponent<TextLocalization>().key = "UI.Start.Ranked";
		SceneKit.Make<Text>("PingFPS", main.transform).gameObject.AddComponent<PingFPS>();
		List<ListItemKDA> rows = SceneKit.Get<List<ListItemKDA>>(SceneKit.Get<UIPopupResult>(controller, "uiPopupResult"), "kdaList");
		for (int i = 0; i < 4; i++)
		{
			rows.Add(SceneKit.Make<ListItemKDA>("KDA " + i, popups));
		}

		UIPopupInventory inventory = SceneKit.Make<UIPopupInventory>("UIPopupInventory", popups);
		SceneKit.Set(inventory, "listItemHeroPrefab", SceneKit.Prefab<ListItemHero>("List Item Hero").transform);
		Tabs(SceneKit.Get<UITab>(inventory, "uiTab"), 2); // heroes, boxes
		UIPopupShop shop = SceneKit.Make<UIPopupShop>("UIPopupShop", popups);
		Tabs(SceneKit.Get<UITab>(shop, "uiTab"), 2); // boxes, coins
		SceneKit.Set(shop, "listItemBoxPrefab", SceneKit.Prefab<ListItemBox>("List Item Box").transform);
		SceneKit.Set(shop, "listItemCoinPrefab", SceneKit.Prefab<ListItemCoin>("List Item Coin").transform);
		SceneKit.Make<UIPopupOption>("UIPopupOption", popups);
		SceneKit.Make<UIPopupCoupon>("UIPopupCoupon", popups);
		SceneKit.Make<UIPopupModeSelect>("UIPopupModeSelect", popups);
		SceneKit.Make<UIPopupFriendJoin>("UIPopupFriendJoin", popups);
		SceneKit.Make<PageOpen>("PageOpen");
		SceneKit.Make<OneSDKManager>("OneSDKManager");
		SceneKit.Activate();
		loading.SetActive(false); // shown while a request runs
	}

	/// <summary>A tab strip's buttons and contents, one pair per tab.</summary>
	static void Tabs(UITab tab, int count)
	{
		for (int i = 0; i < count; i++)
		{
			SceneKit.Get<List<Transform>>(tab, "tabContents").Add(SceneKit.Make<RectTransform>("Tab Content " + i, tab.transform));
			SceneKit.Get<List<UITab.TabButton>>(tab, "tabButtons").Add(new UITab.TabButton
			{
				background = SceneKit.Make<Image>("Tab " + i, tab.transform),
				text = SceneKit.Make<Text>("Tab Text " + i, tab.transform),
				icon = SceneKit.Make<Image>("Tab Icon " + i, tab.transform),
			});
		}
	}
}
