/*
 * Tests the shop and coupon popups against the fake Server that LobbyHost provides. Tests can add
 * bundles to the server or change the player's server-side values (Me) before or after entering
 * the lobby, to tell what the client knows apart from what the server holds. OpenShop opens a tab
 * (0 boxes, 1 coins) and waits 0.5 s. Items reads list entries under a named transform, and Shown
 * joins an entry's three texts for comparison.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The shop and the coupon.
public class ShopTests : LobbyHost
{
	static UIPopupShop OpenShop(int tab)
	{
		UIPopupShop shop = GameHost.Popup<UIPopupShop>();
		shop.OpenWithValues(tab);
		EngineHost.RunFor(0.5f);
		return shop;
	}

	static T[] Items<T>(string list) where T : Component
	{
		return SceneKit.Get<RectTransform>(Find<UIPopupShop>(), list).GetComponentsInChildren<T>();
	}

	static string Shown(Component item)
	{
		return Text(item, "descImageText") + " | " + Text(item, "descText") + " | " + Text(item, "priceText");
	}

	[Fact]
	public void BuyingABoxConfirmsPaysAndAddsBoxes()
	{
		EnterLobby();
		OpenShop(0);
		// Index 1 is the 12-box bundle, which costs exactly the 1,000 coins the lobby starts with.
		Items<ListItemBox>("boxListParentTransform")[1].OnPurchaseButton(); // 12 boxes for 1,000 coins
		EngineHost.RunFrames(3);
		Assert.Equal("Buy 12 boxes?", Alerts().Last());

		// Accepting is what charges: the server ends at 0 coins and 12 boxes, and the coin and box
		// labels follow.
		Accept();
		Assert.Equal(0, Me.Coins);
		Assert.Equal(12, Me.Boxes);
		Assert.Equal("0", Coins);
		Assert.Equal("12", Text(Find<UIViewOutgameMain>(), "boxText"));
		Assert.Equal(Local("UI.Message.thank_you"), Alerts().Last());
	}

	[Fact]
	public void ShopListsFormatAmountsPricesAndBonusTexts()
	{
		Server.BoxBundles.Add(new BoxBundle { Id = "box_11", Count = 11, Bonus = 1, Price = 12000 });
		Server.CoinBundles.Insert(0, new CoinBundle { Id = "coins_2500", Coins = 2500, Price = "18", Channel = "TapTap" });
		EnterLobby();
		OpenShop(0);

		// The bundle's total shows after "x", and the description splits it into base and bonus,
		// with "box" singular for one: 11 with bonus 1 gives "10 boxes + 1 bonus box".
		Assert.Equal(new[] { "x 1 | 1 boxes | 100 coins", "x 12 | 10 boxes + 2 bonus boxes | 1,000 coins", "x 11 | 10 boxes + 1 bonus box | 12,000 coins" },
			Items<ListItemBox>("boxListParentTransform").Select(Shown));
		// Coin amounts after "x" are whole thousands rounded down (2,500 → 2k, 600 → 0k, 12,800 →
		// 12k), and prices gain two decimals (18 → ￥18.00); the added bundle is listed first
		// because it was inserted at index 0.
		Assert.Equal(new[] { "x 2k | 2,500 coins | ￥18.00", "x 0k | 600 coins | ￥6.00", "x 3k | 3,300 coins | ￥30.00", "x 12k | 12,800 coins + no ads | ￥98.00" },
			Items<ListItemCoin>("coinListParentTransform").Select(Shown)); // the GooglePlay bundle is not for this build
	}

	[Fact]
	public void TooFewCoinsAlertWithoutAskingTheServer()
	{
		Server.BoxBundles.Add(new BoxBundle { Id = "box_11", Count = 11, Bonus = 1, Price = 12000 });
		EnterLobby();
		// The server would accept the purchase, but the check uses the lobby's 1,000 coins, so the
		// 12,000-coin bundle alerts and the server's values stay unchanged.
		Me.Coins = 20000; // the server would sell; the lobby knows of 1,000 coins
		OpenShop(0);
		Items<ListItemBox>("boxListParentTransform")[2].OnPurchaseButton();
		EngineHost.RunFrames(3);
		Assert.Equal(Local("UI.Message.InsufficientCoins"), Alerts().Last());

		Accept();
		Assert.Equal(0, Me.Boxes);
		Assert.Equal(20000, Me.Coins);
	}

	[Theory]
	[InlineData(RuntimePlatform.WindowsPlayer, false, 1600, "UI.Message.thank_you")] // this build: add_coins
	[InlineData(RuntimePlatform.Android, false, 1000, null)] // the SDK's billing answers unpaid
	[InlineData(RuntimePlatform.IPhonePlayer, false, 1000, "UI.Message.purchase_failed")] // the app store answers unpaid
	[InlineData(RuntimePlatform.IPhonePlayer, true, 1600, "UI.Message.thank_you")] // a paid receipt, validated at verify_purchase
	public void CoinsAreBoughtThroughThePlatformsStore(RuntimePlatform platform, bool paid, int coins, string alert)
	{
		EngineHost.Platform = platform;
		if (paid)
		{
			AppStore.PayNext("receipt-coins_600");
			Server.PaidReceipts.Add("receipt-coins_600");
		}
		EnterLobby();
		int alerts = Alerts().Length;
		OpenShop(1);
		Items<ListItemCoin>("coinListParentTransform")[0].OnPurchaseButton(); // 600 coins
		EngineHost.RunFor(1f);

		Assert.False(Loading);
		// Only store purchases log a cw_buycoin statistic; the Windows build adds coins without
		// one.
		Assert.Equal(platform != RuntimePlatform.WindowsPlayer, Server.Statistics.Any(s => s["action"] == "cw_buycoin" && s["data"] == "coins_600")); // a store's purchase
		Assert.Equal(coins, Me.Coins);
		// "#,###0" formats 1600 as "1,600" and 1000 as "1,000".
		Assert.Equal(coins.ToString("#,###0"), Coins);
		// Only alerts raised after entering the lobby are compared; an unpaid Android purchase
		// adds none.
		Assert.Equal(alert == null ? new string[0] : new[] { Local(alert) }, Alerts().Skip(alerts));
	}

	[Fact]
	public void AReceiptTheServerRefusesAlerts()
	{
		EngineHost.Platform = RuntimePlatform.IPhonePlayer;
		AppStore.PayNext("receipt-coins_600");
		EnterLobby();
		// With no player on the server the receipt check fails, and the loading state must still
		// clear.
		Server.Players.Clear(); // the server no longer knows the player
		OpenShop(1);
		Items<ListItemCoin>("coinListParentTransform")[0].OnPurchaseButton();
		EngineHost.RunFor(1f);
		Assert.False(Loading);
		Assert.Equal("Error. Your purchase information is invalid.", Alerts().Last());
	}

	[Fact]
	public void ACouponReloadsTheInventoryThanksAndCloses()
	{
		EnterLobby();
		// The server's coins change on their own; the lobby shows 1,500 only once the coupon makes
		// it reload the inventory.
		Me.Coins = 1500; // what the coupon gave on the server
		UIPopupCoupon coupon = GameHost.Popup<UIPopupCoupon>();
		coupon.Open();
		EngineHost.RunFor(0.5f);
		InputField field = SceneKit.Get<InputField>(coupon, "textField");
		field.text = "ABCD-EFGH-12";
		coupon.OnAcceptButton();
		EngineHost.RunFor(1f);

		Assert.Equal("1,500", Coins);
		Assert.Equal(Local("UI.Message.thank_you"), Alerts().Last());
		Assert.Equal(string.Empty, field.text);
		Assert.False(coupon.gameObject.activeSelf);
	}

	[Fact]
	public void AShortCouponAlertsWithoutARequest()
	{
		EnterLobby();
		Me.Coins = 1500;
		UIPopupCoupon coupon = GameHost.Popup<UIPopupCoupon>();
		coupon.Open();
		EngineHost.RunFor(0.5f);
		// A five-character code is rejected before any request, so the lobby still shows 1,000 and
		// the popup stays open.
		SceneKit.Get<InputField>(coupon, "textField").text = "SHORT";
		coupon.OnAcceptButton();
		EngineHost.RunFor(1f);

		Assert.Equal(Local("UI.Message.coupon_failed"), Alerts().Last());
		Assert.Equal("1,000", Coins); // no inventory reload
		Assert.True(coupon.gameObject.activeSelf);
	}
}
