using System.Linq;
using UnityEngine;
using Xunit;

public class LoginTests : GameHost
{
	[Fact]
	public void NewPlayerRegistersAndSeesTheLobby()
	{
		EnterLobby();

		string uuid = PlayerPrefs.GetString("uuid");
		Assert.True(Server.Players.ContainsKey(uuid));
		Assert.True(Find<UIPopupNickname>().gameObject.activeSelf);
		UIViewOutgameMain main = Find<UIViewOutgameMain>();
		Assert.Equal("1", Text(main, "levelText"));
		Assert.Equal("1,000", Text(main, "coinText"));
		Assert.Equal("0", Text(main, "boxText"));
		Assert.Equal(Local("Hero.hero_001_soldier"), Text(main, "characterNameText"));
		Assert.Equal("hero_001_soldier", ServerNetworkManager.Instance.SelectedHero.heroID);
	}
}
