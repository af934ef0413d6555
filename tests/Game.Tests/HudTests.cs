/*
 * Tests of the in-match HUDs, driven through MatchScene and Arena on top of GameHost. Small lookup
 * helpers find a character's health bar, emoticon item or name tag by matching each HUD item's
 * target against the character's GameObject. Labels are read by private field name through
 * SceneKit, so assertions check what the HUD actually shows. Time moves only when EngineHost runs
 * frames. RunUntilLeft and the timer waits in MatchScene stop on exact countdown seconds, so
 * checks can land on a given second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = TimeController.TimerModeType;

// The fixed, floating, feed, emoticon and scoreboard HUDs.
public class HudTests : GameHost
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets the match prefabs and scenes
	/// registered before it runs.
	/// </summary>
	public HudTests()
	{
		MatchScene.Register();
	}

	static FloatingHUDItemHP Bar(CharacterState c, bool additional = false)
	{
		// Single fails the test unless exactly one bar matches. The private isAdditionalHP flag,
		// which MatchScene sets only on the additional-HP prefab, tells the main bar apart from
		// the mech's extra bar.
		return Object.FindObjectsOfType<FloatingHUDItemHP>().Single(i => i.Target.gameObject == c.gameObject && SceneKit.Get<bool>(i, "isAdditionalHP") == additional);
	}

	static FloatingHUDItemEmoticon Face(CharacterState c)
	{
		// Each character must have exactly one emoticon item; Single fails on none or on several.
		return Object.FindObjectsOfType<FloatingHUDItemEmoticon>().Single(i => i.Target.gameObject == c.gameObject);
	}

	static string Tag(CharacterState c)
	{
		// Name tags point at their character through TargetCharacterName rather than Target, so
		// they are matched on that object.
		return Text(Object.FindObjectsOfType<FloatingHUDItemNickName>().Single(i => i.TargetCharacterName.gameObject == c.gameObject), "nickNameText");
	}

	static string[] Row(ListItemKDA row)
	{
		// The columns come back in a fixed order (name, score, kills, deaths, assists), which is
		// the order the scoreboard tests compare against.
		return new[] { "nameText", "scoreText", "killsText", "deathText", "assistsText" }.Select(f => Text(row, f)).ToArray();
	}

	/// <summary>Runs until the timer shows that many seconds left, then one frame for the HUD to show it.</summary>
	static void RunUntilLeft(int seconds)
	{
		while (MatchScene.Timer.CalcTimeToShow() > seconds + 1) EngineHost.Frame(1f);
		// Whole-second frames stop while seconds + 1 or fewer remain, so they cannot jump past the
		// target. RunUntil then closes the gap within 60 frames. For example, 125 runs 1s frames
		// until 126 shows, then stops on 125.
		Assert.True(EngineHost.RunUntil(() => MatchScene.Timer.CalcTimeToShow() == seconds, 60));
		// One more frame lets the HUD's update pick up the new count before the test reads it.
		EngineHost.Frame();
	}

	/// <summary>The feed's rows, oldest first: "killer>victim" or the normal text.</summary>
	static string[] Feed()
	{
		// feedHUD is the container the feed puts its rows under.
		RectTransform list = SceneKit.Get<RectTransform>(Find<UIViewFeedHUD>(), "feedHUD");
		// Inactive rows are skipped, so expired or dropped rows count as gone. Child order gives
		// oldest first.
		return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i)).Where(t => t.gameObject.activeInHierarchy).Select(Line).ToArray();
	}

	static string Line(Transform row)
	{
		ListItemKillFeed kill = row.GetComponent<ListItemKillFeed>();
		// Any row without a ListItemKillFeed is read as a normal feed row.
		return kill != null ? Text(kill, "killerText") + ">" + Text(kill, "victimText") : Text(row.GetComponent<ListItemNormalFeed>(), "normalText");
	}

	[Fact]
	public void TheHudsShowEachCharacterItsHealthAndTheScores()
	{
		CharacterState[] c = Arena.Match(this, Mode.FIGHTING);
		string[] names = c.Select(x => x.GetComponent<CharacterName>().NickName).ToArray();
		// Every character's floating tag shows its nickname, in the order the characters came
		// back.
		Assert.Equal(names, c.Select(Tag));
		// Every bar starts full at 1.
		Assert.All(c, x => Assert.Equal(1f, SceneKit.Get<Slider>(Bar(x), "hpSlider").value));
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Assert.False(Active(hud, "gameIDHUD") || Active(hud, "smallGameIDHUD")); // a matchmade room has no code

		Arena.Place(c[0], 30, 30);
		Arena.Place(c[1], 30, 34);
		Arena.Give(c[0], "rifle");
		Arena.Shoot(c[0]);
		// A rifle shot deals 40 in MatchScene's setup, so 0.6 matches one hit against a maximum of
		// 100.
		Assert.Equal(0.6f, SceneKit.Get<Slider>(Bar(c[1]), "hpSlider").value, 3);
		Arena.Place(c[1], 40, 40);
		Arena.Place(c[2], 30, 34);
		// Three more rifle shots deal 3 × 40 = 120, enough to take the new target down. Its bar is
		// hidden while it is dying.
		Arena.Shoot(c[0], 3);
		Assert.False(Active(Bar(c[2]), "barHUD")); // dying
		// The shooter's own K/D/A line shows one kill.
		Assert.Equal("1/0/0", Text(hud, "kdaText"));
		List<ListItemKDA> rows = SceneKit.Get<List<ListItemKDA>>(Find<UIViewScoreboard>(), "listItemKDAs");
		// The scoreboard's first row holds the shooter, with 100 score for the kill.
		Assert.Equal(new[] { names[0], "100", "1", "0", "0" }, Row(rows[0]));
		Assert.Equal(new[] { "Bot 2", "0", "0", "1", "0" }, Row(rows[3]));
	}

	[Fact]
	public void TheFixedHudShowsTheTimeTheRoomCodeAndTheLastSeconds()
	{
		// Not in join mode, so a room is created under the given name rather than found by
		// matchmaking.
		MatchScene.Enter(this, "Host#0001", false, GameplayModeType.F4A_DEATHMATCH); // a private room
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		EngineHost.Frame();
		// Before fighting, the large room-code panel shows and the small one is hidden, while the
		// small text already holds the room name.
		Assert.True(Active(hud, "gameIDHUD"));
		Assert.False(Active(hud, "smallGameIDHUD"));
		Assert.Equal("Host#0001", Text(hud, "smallGameIDText"));

		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		RunUntilLeft(125);
		// Time shows as minutes and seconds: 125 seconds left reads "02:05".
		Assert.Equal("02:05", Text(hud, "timeText"));
		// Once fighting, the code moves from the large panel to the small one.
		Assert.False(Active(hud, "gameIDHUD"));
		Assert.True(Active(hud, "smallGameIDHUD"));
		RunUntilLeft(4);
		// At 4 seconds left the last-seconds panel is down; at 1 second it is up with the
		// localized count.
		Assert.False(Active(hud, "SecsLeft30HUD"));
		RunUntilLeft(1);
		Assert.True(Active(hud, "SecsLeft30HUD"));
		Assert.Equal(string.Format(Local("UI.Ingame.LeftTime"), 1), Text(hud, "SecsLeft30Text"));

		Assert.True(MatchScene.RunUntilTimer(Mode.ENDING));
		EngineHost.Frame();
		Assert.Equal(Local("UI.Ingame.timer_ending"), Text(hud, "timeExplanationText"));
		Assert.False(Active(hud, "SecsLeft30HUD"));
		// In the ending phase no room code is shown in either form.
		Assert.False(Active(hud, "gameIDHUD") || Active(hud, "smallGameIDHUD"));
	}

	[Fact]
	public void TheMechsAdditionalHpBarRunsDown()
	{
		CharacterState me = MatchScene.Enter(this).GetComponent<CharacterState>();
		Slider bar = SceneKit.Get<Slider>(Bar(me, true), "hpSlider");
		EngineHost.Frame();
		// Without a mech, the additional bar sits at 0.
		Assert.Equal(0f, bar.value);
		Arena.Give(me, "mech");
		// Receiving the mech fills the additional bar at once.
		Assert.Equal(1f, bar.value);
		EngineHost.RunFor(3f);
		// The bar falls with time. A 15-second duration (the pilot's 20 in MatchFlowTests less its
		// bonus of 5) would leave 1 − 3/15 = 0.8 after 3 seconds, which is inside this range.
		Assert.InRange(bar.value, 0.7f, 0.85f);
	}

	[Fact]
	public void TheFeedKeepsTheFourLatestRows()
	{
		CharacterState me = MatchScene.Enter(this).GetComponent<CharacterState>();
		// With a 60-second show time, no row expires during the test, so only the four-row cap
		// removes rows.
		SceneKit.Set(Find<UIViewFeedHUD>(), "feedShowTime", 60f); // a feed that stays long
		EngineHost.RunFor(16f); // my row went, the bots' three stay
		CharacterState bot = MatchScene.Characters()[1];
		// Both characters are moved under the ground (the map's ground top is at y 0). The feed
		// then records each one as its own killer.
		me.transform.position = bot.transform.position = new Vector3(30, -11, 30);
		EngineHost.Frame();
		string name = me.GetComponent<CharacterName>().NickName;
		// Six rows were added (four entries, then two kills). The two oldest, the local entry and
		// Bot 1's entry, were dropped.
		Assert.Equal(new[] { string.Format(Local("UI.Ingame.feed_enter"), "Bot 2"), string.Format(Local("UI.Ingame.feed_enter"), "Bot 3"), name + ">" + name, "Bot 1>Bot 1" }, Feed());
	}

	[Fact]
	public void AnEmoticonPickedShowsOverMyCharacterAndBlocksTheButtonAWhile()
	{
		CharacterState me = MatchScene.Enter(this).GetComponent<CharacterState>();
		EngineHost.RunFor(5f);
		CharacterState bot = MatchScene.Characters()[1];
		UIViewEmoticonHUD menu = Find<UIViewEmoticonHUD>();
		string[] buttons = { "happyButton", "angryButton", "sadButton", "surpriseButton" };
		string[] faces = { "happyHUD", "angryHUD", "sadHUD", "surprisedHUD" };
		menu.OnEmoticonButton();
		// Opening the menu shows all four choices and hides the cooldown image.
		Assert.All(buttons, b => Assert.True(Active(menu, b)));
		Assert.False(Active(menu, "emoticonImage"));

		menu.OnSadButton();
		EngineHost.Frame();
		Assert.All(buttons, b => Assert.False(Active(menu, b)));
		Assert.True(Active(menu, "emoticonImage"));
		// Only the sad face is up over the local character, and every face over the bot stays
		// down.
		Assert.Equal(faces.Select(f => f == "sadHUD"), faces.Select(f => Active(Face(me), f)));
		Assert.DoesNotContain(faces, f => Active(Face(bot), f));
		Button button = SceneKit.Get<Button>(menu, "emoticonButton");
		Image image = SceneKit.Get<Image>(menu, "emoticonImage");
		Assert.False(button.enabled);
		// While the cooldown runs, the button is disabled and its image is drawn at 0.15 alpha.
		Assert.Equal(0.15f, image.canvasRenderer.GetAlpha());

		EngineHost.RunFor(3f);
		// The face is gone three seconds after the pick.
		Assert.DoesNotContain(faces, f => Active(Face(me), f));
		EngineHost.RunFor(1.4f);
		Assert.False(button.enabled);
		EngineHost.RunFor(0.2f);
		// The button comes back between 4.4 and 4.6 seconds after the pick, and the image is fully
		// opaque by about 5.1.
		Assert.True(button.enabled);
		EngineHost.RunFor(0.5f);
		Assert.Equal(1f, image.canvasRenderer.GetAlpha());
	}
}
