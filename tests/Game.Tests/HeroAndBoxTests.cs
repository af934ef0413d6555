using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Heroes and opening a box.
public class HeroAndBoxTests : LobbyHost
{
	static UIPopupInventory OpenInventory()
	{
		UIPopupInventory inventory = GameHost.Popup<UIPopupInventory>();
		// The half second of simulated time lets the cards fill the list before they are read.
		inventory.OpenWithValues(0);
		EngineHost.RunFor(0.5f);
		return inventory;
	}

	static ListItemHero[] Cards(UIPopupInventory inventory)
	{
		return SceneKit.Get<RectTransform>(inventory, "listParentTransform").GetComponentsInChildren<ListItemHero>();
	}

	static ListItemHero Card(UIPopupInventory inventory, string heroId)
	{
		// Single throws when no card, or more than one card, carries that hero's localized name.
		return Cards(inventory).Single(c => Text(c, "heroNameText") == Local("Hero." + heroId));
	}

	[Fact]
	public void SelectingAnOwnedHeroSavesItAndChangesTheCards()
	{
		Returning("Bob#1234", "hero_001_soldier", "hero_002_medic");
		EnterLobby();
		UIPopupInventory inventory = OpenInventory();
		Assert.True(Active(Card(inventory, "hero_001_soldier"), "selectedButton"));

		Card(inventory, "hero_002_medic").OnSelectButton();
		EngineHost.RunFor(1f);

		// The selection reaches the server, and the main view's name and both cards' buttons
		// follow it.
		Assert.Equal("hero_002_medic", Me.SelectedHero);
		Assert.Equal(Local("Hero.hero_002_medic"), Text(Find<UIViewOutgameMain>(), "characterNameText"));
		Assert.True(Active(Card(inventory, "hero_002_medic"), "selectedButton"));
		Assert.True(Active(Card(inventory, "hero_001_soldier"), "selectButton"));
	}

	[Theory]
	[InlineData("hero_001_soldier", "hero_001_soldier hero_002_medic hero_003_gunner")] // the hidden pilot only when owned
	[InlineData("hero_001_soldier hero_003_gunner hero_004_pilot", "hero_003_gunner hero_004_pilot hero_001_soldier hero_002_medic")]
	public void InventoryListsOwnedHeroesFirstThenByBonusCount(string owned, string listed)
	{
		Returning("Bob#1234", owned.Split(' '));
		EnterLobby();
		ListItemHero[] cards = Cards(OpenInventory());

		// Owned heroes come before the rest, and the pilot is listed only when owned.
		Assert.Equal(listed.Split(' ').Select(id => Local("Hero." + id)), cards.Select(c => Text(c, "heroNameText")));
		// Only the pilot's rank line ends with " (Not Released)".
		Assert.All(cards, c => Assert.Equal(Text(c, "heroNameText") == Local("Hero.hero_004_pilot"), Text(c, "heroRankText").EndsWith(" (Not Released)")));
	}

	[Fact]
	public void AHeroNotOwnedIsNotSelected()
	{
		EnterLobby();
		ListItemHero gunner = Card(OpenInventory(), "hero_003_gunner");
		Assert.True(Active(gunner, "notAvailButton"));
		Assert.False(Active(gunner, "selectButton"));

		// The press is sent even for a hero not owned; the server's refusal shows as the newest
		// alert, and both the server's and the lobby's selection stay on the soldier.
		gunner.OnSelectButton();
		EngineHost.RunFor(1f);
		Assert.Equal("Selected Hero Failed", Alerts().Last());
		Assert.Equal("hero_001_soldier", Me.SelectedHero);
		Assert.Equal("hero_001_soldier", ServerNetworkManager.Instance.SelectedHero.heroID);
	}

	[Fact]
	public void OpeningABoxGivesAHeroAndASecondOpenWithoutABoxAsksNothing()
	{
		Player me = Returning("Bob#1234", "hero_001_soldier");
		me.Boxes = 1;
		Server.NextBoxHero = "hero_003_gunner";
		EnterLobby();
		UIPopupInventory inventory = OpenInventory();
		inventory.OnBoxOpenButton();
		EngineHost.RunFor(1f);

		UIPopupBoxOpen opened = Held<UIPopupBoxOpen>("uiPopupBoxOpen");
		Assert.True(opened.gameObject.activeSelf);
		Assert.Equal(Local("UI.Message.character_new"), Text(opened, "infoText"));
		Assert.Equal(Local("Hero.hero_003_gunner"), Text(SceneKit.Get<ListItemHero>(opened, "heroItem"), "heroNameText"));
		Assert.Equal("0", Text(Find<UIViewOutgameMain>(), "boxText"));
		// The new hero can be selected at once, and both badges mark it until it is selected.
		Assert.True(Active(Card(inventory, "hero_003_gunner"), "selectButton"));
		Assert.True(Active(Find<UIViewOutgameMain>(), "alertForInventory"));
		Assert.True(Active(inventory, "alertForHeroTab"));

		Card(inventory, "hero_003_gunner").OnSelectButton();
		EngineHost.RunFor(1f);
		Assert.False(Active(inventory, "alertForHeroTab"));

		// The lobby's own box count is 0 after the first open, so this press must make no request:
		// the server keeps its box and nothing shows as loading.
		me.Boxes = 1; // a box only the server knows of: the lobby, with none, must not ask for it
		inventory.OnBoxOpenButton();
		EngineHost.RunFor(1f);
		Assert.Equal(1, me.Boxes);
		Assert.False(Loading);
	}

	[Fact]
	public void AnOwnedHeroFromABoxPaysItsCompensation()
	{
		Returning("Bob#1234", "hero_001_soldier").Boxes = 1;
		Server.NextBoxHero = "hero_001_soldier";
		EnterLobby();
		OpenInventory().OnBoxOpenButton();
		EngineHost.RunFor(1f);

		UIPopupBoxOpen opened = Held<UIPopupBoxOpen>("uiPopupBoxOpen");
		Assert.Equal(Local("UI.Message.character_possessed"), Text(opened, "infoText"));
		// A duplicate hero pays 100 coins instead, and the lobby shows the new total with a
		// thousands separator.
		Assert.Equal("+100 coins", Text(opened, "compensationAmountText"));
		Assert.Equal(2600, Me.Coins);
		Assert.Equal("2,600", Coins);
	}
}
