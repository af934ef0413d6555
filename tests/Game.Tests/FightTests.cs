/*
 * Exercises combat in a simulated match. Arena places characters, fires and hands out ammo through
 * the same inventory calls the controls use. The tests then read health, kills, deaths, assists
 * and scores off the local Photon player, along with the HUD texts and the kill feed. Match waits
 * 16 s for the four characters and then runs until the timer reaches the requested mode, so that
 * kills made while waiting can be compared with kills made during the fight.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Mode = TimeController.TimerModeType;
using State = CharacterStateType;

/// <summary>Moves characters about and fires for them, as the controls do.</summary>
public static class Arena
{
	/// <summary>Stands the character there, turned by yaw from +z (its muzzle points that way).</summary>
	public static void Place(CharacterState c, float x, float z, float yaw = 0)
	{
		// Height is fixed at 0; the tests choose only x and z.
		c.transform.position = new Vector3(x, 0, z);
		// Yaw turns about the up axis, so 90 points the muzzle toward +x and -90 toward -x; the
		// tests use this to aim sideways at a target four units away.
		c.transform.rotation = Quaternion.Euler(0, yaw, 0);
	}

	/// <summary>Presses fire once and lets the shot land.</summary>
	public static void Shoot(CharacterState c, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			c.GetComponent<CharacterInventory>().UseWeapon();
			// Each press gets 0.4 s, enough in these tests for the hit to register before the next
			// press; two presses in the same frame fire only once.
			EngineHost.RunFor(0.4f);
		}
	}

	/// <summary>The character picks up that item's ammo.</summary>
	public static void Give(CharacterState c, string item)
	{
		c.GetComponent<CharacterInventory>().AddAmmo(item);
		EngineHost.Frame();
	}

	public static int Hp(CharacterState c)
	{
		// Health is held per character id on the owning network player, not on the character
		// itself.
		return c.OwnerPhotonPlayer.GetHP(c.characterID);
	}

	/// <summary>A match with its four characters (mine first), the timer in that mode.</summary>
	public static CharacterState[] Match(GameHost host, Mode mode = Mode.WAITING_OTHERS, GameplayModeType gameplay = GameplayModeType.UNSET)
	{
		MatchScene.Enter(host, null, true, gameplay);
		EngineHost.RunFor(16f);
		// Fails the test if the timer never reaches the requested mode.
		Assert.True(MatchScene.RunUntilTimer(mode));
		return MatchScene.Characters();
	}
}

// Fire, hit, kill, score, feed, announce, die and respawn.
public class FightTests : GameHost
{
	public FightTests()
	{
		MatchScene.Register();
	}

	static string[] KillFeed()
	{
		// Each feed entry becomes "killer>victim".
		return Object.FindObjectsOfType<ListItemKillFeed>().Select(f => Text(f, "killerText") + ">" + Text(f, "victimText")).ToArray();
	}

	[Fact]
	public void AKillInTheFightScoresFeedsAndTheVictimRespawnsShielded()
	{
		CharacterState[] c = Arena.Match(this, Mode.FIGHTING);
		CharacterState me = c[0], bot = c[1];
		Arena.Place(me, 30, 30);
		Arena.Place(bot, 30, 34);
		Arena.Give(me, "rifle");
		// Three rifle hits of 40 give 120 against 100 health, so the third shot kills and leaves
		// 27 of the 30 rounds.
		Arena.Shoot(me, 3); // 40 each

		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Assert.Equal("27/30", Text(hud, "ammoText"));
		Assert.Equal("1/0/0", Text(hud, "kdaText"));
		// Score, kills and deaths are kept per character id on the local Photon player: id 0 is
		// mine and id 1 is the bot.
		Assert.Equal(100, PhotonNetwork.player.GetScore(0));
		Assert.Equal(1, PhotonNetwork.player.GetDieCount(1));
		Assert.Equal(new[] { me.GetComponent<CharacterName>().NickName + ">Bot 1" }, KillFeed());
		Assert.Equal(string.Format(Local("UI.Ingame.announce_kill"), "Bot 1"), Text(Find<UIViewFeedHUD>(), "announceText"));
		Assert.Equal(State.DYING, bot.CurrentState);

		// The death timeline traced below: DYING at once, DEAD by 3 s, RESPAWNING at a spawn point
		// with full health by 4.5 s, then ALIVE by 5.5 s behind a shield that is gone by 6.5 s.
		EngineHost.RunFor(3f);
		Assert.Equal(State.DEAD, bot.CurrentState);
		EngineHost.RunFor(1.5f);
		Assert.Equal(State.RESPAWNING, bot.CurrentState);
		Assert.Contains(bot.transform.position, MatchScene.CharacterPoints);
		Assert.Equal(100, Arena.Hp(bot));
		EngineHost.RunFor(1f);
		Assert.Equal(State.ALIVE, bot.CurrentState);
		Assert.True(Active(bot.GetComponent<CharacterHealth>(), "shieldVisual"));
		EngineHost.RunFor(1f);
		Assert.False(Active(bot.GetComponent<CharacterHealth>(), "shieldVisual"));
	}

	[Fact]
	public void AWeaponFiresAtItsRateAndAnEmptyOneFallsBackToTheUnlimitedDefault()
	{
		CharacterState me = Arena.Match(this)[0];
		Arena.Place(me, 30, 30);
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Arena.Give(me, "rifle");
		CharacterInventory inventory = me.GetComponent<CharacterInventory>();
		inventory.UseWeapon();
		// The second press falls in the same frame, so only one round leaves the magazine.
		inventory.UseWeapon(); // within the fire interval: no shot
		EngineHost.Frame();
		Assert.Equal("29/30", Text(hud, "ammoText"));

		Arena.Give(me, "shotgun"); // a pick-up empties the others
		Assert.Equal(0, inventory.weaponList[1].Ammo);
		Assert.Equal(Local("UI.Ingame.weapon_shotgun"), Text(hud, "weaponText"));
		// The shotgun holds 8, so seven shots leave 1; the eighth empties it, and the next weapon
		// shown is the pistol.
		Arena.Shoot(me, 7);
		Assert.Equal("1/8", Text(hud, "ammoText"));
		Arena.Shoot(me);
		Assert.Equal(Local("UI.Ingame.weapon_pistol"), Text(hud, "weaponText"));
		Assert.Equal("∞/∞", Text(hud, "ammoText"));
		Arena.Shoot(me, 2);
		// The pistol is weaponList[0], and its Ammo of -1 is what the HUD shows as ∞.
		Assert.Same(inventory.weaponList[0], inventory.CurrentWeapon);
		Assert.Equal(-1, inventory.CurrentWeapon.Ammo);
	}

	[Fact]
	public void OnlyFightingKillsScoreAndRecentAttackersAssist()
	{
		CharacterState[] c = Arena.Match(this);
		CharacterState me = c[0];
		Arena.Place(me, 30, 30);
		Arena.Place(c[1], 30, 34);
		Arena.Give(me, "shotgun");
		// While waiting, a kill still appears in the feed but adds neither a kill nor a death.
		Arena.Shoot(me, 2); // 60 each: a kill while waiting
		Assert.Equal(State.DYING, c[1].CurrentState);
		Assert.Equal(new[] { me.GetComponent<CharacterName>().NickName + ">Bot 1" }, KillFeed());
		Assert.Equal(0, PhotonNetwork.player.GetKillCount(0));
		Assert.Equal(0, PhotonNetwork.player.GetDieCount(1));

		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		Arena.Place(c[2], 30, 34);
		// c[3] at x 26 facing +x and c[1] at x 34 facing -x both aim at c[2] at (30, 34) from four
		// units away.
		Arena.Place(c[3], 26, 34, 90);
		Arena.Shoot(c[3]); // 20, long before the kill
		Assert.Equal(80, Arena.Hp(c[2]));
		EngineHost.RunFor(5f);
		Arena.Place(c[1], 34, 34, -90);
		Arena.Shoot(c[1]); // 20, just before it
		// The victim goes from 100 to 80 to 60, then to 0 from this 60-damage blast. The hit from
		// 5 s earlier earns nothing, while the recent one earns an assist worth 25 points.
		Arena.Shoot(me);
		Assert.Equal(State.DYING, c[2].CurrentState);
		Assert.Equal(100, PhotonNetwork.player.GetScore(0));
		Assert.Equal(new[] { 1, 25 }, new[] { PhotonNetwork.player.GetAssistCount(1), PhotonNetwork.player.GetScore(1) });
		Assert.Equal(new[] { 0, 0 }, new[] { PhotonNetwork.player.GetAssistCount(3), PhotonNetwork.player.GetScore(3) });
		Assert.Equal(0, PhotonNetwork.player.GetAssistCount(0)); // the killer is no assist
	}

	[Fact]
	public void NoAssistIsScoredOffATeamMate()
	{
		CharacterState[] c = Arena.Match(this, Mode.FIGHTING, GameplayModeType.TEAM_DEATHMATCH);
		CharacterState me = c[0];
		CharacterTeamType myTeam = me.GetComponent<CharacterTeam>().Team;
		CharacterState[] enemies = c.Where(x => x.GetComponent<CharacterTeam>().Team != myTeam).ToArray();
		Arena.Place(me, 30, 30);
		Arena.Place(enemies[0], 30, 34);
		Arena.Place(enemies[1], 26, 34, 90);
		// The team mate still loses 20 health, but the hit earns no assist when it is killed
		// below.
		Arena.Shoot(enemies[1]); // hits its team mate
		Assert.Equal(80, Arena.Hp(enemies[0]));
		Arena.Give(me, "shotgun");
		// With 80 left after the friendly hit, two shotgun blasts of 60 kill.
		Arena.Shoot(me, 2);
		Assert.Equal(State.DYING, enemies[0].CurrentState);
		Assert.Equal(new[] { 1, 100 }, new[] { PhotonNetwork.player.GetKillCount(0), PhotonNetwork.player.GetScore(0) });
		Assert.Equal(0, PhotonNetwork.player.GetAssistCount(enemies[1].characterID));
	}

	[Fact]
	public void KillsInQuickSuccessionAnnounceDoubleAndTripleAndMyDeathIsAnnounced()
	{
		CharacterState[] c = Arena.Match(this, Mode.FIGHTING);
		CharacterState me = c[0];
		UIViewFeedHUD feed = Find<UIViewFeedHUD>();
		Arena.Place(me, 30, 30);
		Arena.Give(me, "shotgun");
		// The first pass puts 60 damage on each bot and moves it to its own spot, so the second
		// pass can kill all three in quick succession.
		for (int i = 1; i <= 3; i++)
		{
			Arena.Place(c[i], 30, 34);
			Arena.Shoot(me); // 60 of 100
			Arena.Place(c[i], 40 + i * 3, 40);
		}
		EngineHost.RunFor(3f);
		for (int i = 1; i <= 3; i++)
		{
			Arena.Place(c[i], 30, 34);
			Arena.Shoot(me);
			Arena.Place(c[i], 40 + i * 3, 40);
		}
		string[] icons = { "announce1KillIcon", "announce2KillIcon", "announce3KillIcon" };
		for (int i = 1; i <= 3; i++)
		{
			string text = string.Format(Local("UI.Ingame.announce_kill"), "Bot " + i);
			// The announcements come one after another: each kill's text appears in turn, with the
			// 1-, 2- and 3-kill icon for the first, second and third kill.
			Assert.True(EngineHost.RunUntil(() => Text(feed, "announceText") == text, 45));
			Assert.Equal(icons.Select(n => n == icons[i - 1]), icons.Select(n => Active(feed, n)));
		}
		EngineHost.RunFor(2.6f);
		Assert.False(Active(feed, "announceHUD"));

		EngineHost.RunFor(6f); // the bots are back
		Arena.Place(c[1], 30, 30);
		Arena.Place(me, 30, 33);
		Arena.Give(c[1], "shotgun");
		Arena.Shoot(c[1], 2);
		Assert.Equal(State.DYING, me.CurrentState);
		Assert.Equal(string.Format(Local("UI.Ingame.announce_death"), "Bot 1"), Text(feed, "announceText"));
		Assert.True(Active(feed, "announceDeathIcon"));
		Assert.False(Active(feed, "announce1KillIcon"));
		// My three earlier kills plus this death make 3/1/0.
		Assert.Equal("3/1/0", Text(Find<UIViewFixedHUD>(), "kdaText"));
	}

	[Fact]
	public void NoDamageReachesAShieldedOrDyingCharacter()
	{
		CharacterState[] c = Arena.Match(this);
		CharacterState me = c[0], bot = c[1];
		Arena.Place(me, 30, 30);
		Arena.Place(bot, 30, 34);
		Arena.Give(me, "shotgun");
		Arena.Shoot(me, 2);
		// Hitting a dying character leaves its health at 0 and takes it no lower.
		Arena.Shoot(me); // at the dying one
		Assert.Equal(0, Arena.Hp(bot));
		EngineHost.RunFor(5.5f);
		// At 5.5 s the bot is back and alive, but still shielded.
		Assert.Equal(State.ALIVE, bot.CurrentState);
		Arena.Place(bot, 30, 34);
		Arena.Shoot(me); // shielded
		Assert.Equal(100, Arena.Hp(bot));
		EngineHost.RunFor(1f);
		Arena.Shoot(me);
		// Once the shield is gone, the shot does its full 60.
		Assert.Equal(40, Arena.Hp(bot));
	}

	// The dead zone.
	[Fact]
	public void FallingBelowTheDeadZoneKills()
	{
		CharacterState me = MatchScene.Enter(this).GetComponent<CharacterState>();
		// y = -10.5 is below the dead zone, and a single frame is enough for the fall to kill.
		me.transform.position = new Vector3(30, -10.5f, 30);
		EngineHost.Frame();
		Assert.Equal(State.DYING, me.CurrentState);
		Assert.Equal(0, Arena.Hp(me));
		string name = me.GetComponent<CharacterName>().NickName;
		// With no attacker, the victim is listed as its own killer.
		Assert.Equal(new[] { name + ">" + name }, KillFeed());
		Assert.True(PropTests.FeedShowsMethod(1));
	}

	[Fact]
	public void AFallInTheFightCountsOnceGivesTheLastAttackerAnAssistAndDownsAMech()
	{
		CharacterState[] c = Arena.Match(this, Mode.FIGHTING);
		CharacterState me = c[0];
		Arena.Place(me, 30, 34);
		Arena.Place(c[1], 30, 30);
		Arena.Shoot(c[1]);
		// This hit takes 10 and makes c[1] the last to attack me.
		Assert.Equal(90, Arena.Hp(me));
		Arena.Give(me, "mech");
		Assert.Equal(State.ON_MECH, me.CurrentState);
		me.transform.position = new Vector3(30, -10.5f, 34);
		// Three frames pass below the dead zone while on the mech, yet the death counts only once,
		// as the 0/1/0 below shows.
		EngineHost.RunFrames(3);
		Assert.Equal(State.DYING, me.CurrentState);
		// The fall also takes the mech's extra health to 0.
		Assert.Equal(0, PhotonNetwork.player.GetAdditionalHP(0));
		Assert.Equal("0/1/0", Text(Find<UIViewFixedHUD>(), "kdaText"));
		// As the last attacker, c[1] gets the assist and its 25 points without making the kill.
		Assert.Equal(new[] { 1, 25 }, new[] { PhotonNetwork.player.GetAssistCount(1), PhotonNetwork.player.GetScore(1) });
	}
}
