/*
 * Tests match props by placing characters with Arena and then shooting or walking them into
 * explosive boxes, medical kits, random item boxes and mines. Each test then checks health,
 * knockback, weapons, state and respawn timing. Enter fires a prop's trigger directly with a
 * character's collider and then runs a frame. FeedShowsMethod checks the kill feed's only row
 * against the icon list by index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = CharacterStateType;

// Explosive boxes, medical kits, random item boxes and mines.
public class PropTests : GameHost
{
	/// <summary>
	/// xUnit builds a new instance for each test, so the match scene is registered before every
	/// one.
	/// </summary>
	public PropTests()
	{
		MatchScene.Register();
	}

	/// <summary>The character walks into the prop's trigger.</summary>
	static void Enter(Component prop, CharacterState c)
	{
		// SendMessage calls OnTriggerEnter on the prop's components with the character's collider,
		// just as physics contact would; the frame after it lets the effects apply.
		prop.gameObject.SendMessage("OnTriggerEnter", c.GetComponent<Collider>());
		EngineHost.Frame();
	}

	/// <summary>The one kill feed row shows the icon of that attack method (list order: default, fall,
	/// explosion, mine, turret).</summary>
	public static bool FeedShowsMethod(int index)
	{
		// Single throws unless exactly one row exists, so callers must have caused exactly one
		// kill.
		ListItemKillFeed row = Object.FindObjectsOfType<ListItemKillFeed>().Single();
		return SceneKit.Get<Image>(row, "methodImage").sprite == SceneKit.Get<List<Sprite>>(row, "killMethodImageList")[index];
	}

	[Fact]
	public void AShotExplosiveBoxDetonatesItsNeighbourHurtsAndKnocksBackAndComesBack()
	{
		CharacterState[] c = Arena.Match(this);
		CharacterState me = c[0], bot = c[1];
		Arena.Place(bot, -2.5f, 5); // 2 m from the box at (0, 0, 5), 4 m from the one at (2, 0, 5)
		Arena.Place(me, 0, 1);
		me.transform.rotation = Quaternion.Euler(5, 0, 0); // aimed a little down at the box
		EngineHost.Frame();
		Arena.Shoot(me);

		// One shot at one box leaves no Explosive at all, so the blast set off its neighbour too.
		Assert.Empty(Object.FindObjectsOfType<Explosive>());
		Assert.Equal(50, Arena.Hp(bot));
		Assert.Equal(110, Arena.Hp(me));
		// The exact knockback sends the bot away along -x and upwards.
		Assert.Equal(new Vector3(-5, 7, 0), bot.GetComponent<Rigidbody>().velocity);
		// The boxes are still gone after 2.5 s and both are back after 4.5 s in total.
		EngineHost.RunFor(2.5f);
		Assert.Empty(Object.FindObjectsOfType<Explosive>());
		EngineHost.RunFor(2f);
		Assert.Equal(2, Object.FindObjectsOfType<Explosive>().Length);
	}

	[Fact]
	public void AMedicalKitHealsWithTheHealBonusUpToMaxAndComesBack()
	{
		EnterLobby();
		// The hero is chosen before the match starts so that its heal bonus is in effect.
		Select("hero_002_medic"); // bonus_heal 20
		CharacterState[] c = Arena.Match(this);
		CharacterState me = c[0], bot = c[1];
		Arena.Place(me, 30, 34);
		Arena.Place(bot, 30, 30);
		Arena.Give(bot, "rifle");
		Arena.Shoot(bot, 2);
		Assert.Equal(20, Arena.Hp(me));
		MedicalKit kit = Find<MedicalKit>();
		Enter(kit, me);
		// 20 + 50 × 1.2 = 80.
		Assert.Equal(80, Arena.Hp(me)); // 50 + 20 %
		Assert.Null(Find<MedicalKit>());
		// The used kit disappears and a new one is in place within 4.1 s.
		EngineHost.RunFor(4.1f);
		kit = Find<MedicalKit>();
		Assert.NotNull(kit);

		Arena.Place(me, 40, 40);
		Arena.Place(c[2], 30, 34);
		Arena.Shoot(bot);
		Enter(kit, c[2]);
		// This character has no bonus: 60 + 50 = 110 is capped at 100.
		Assert.Equal(100, Arena.Hp(c[2])); // 60 + 50, up to max
	}

	[Fact]
	public void ARandomItemBoxGivesItsWeaponOrTheMechForAWhile()
	{
		CharacterState[] c = Arena.Match(this);
		CharacterState me = c[0];
		CharacterInventory inventory = me.GetComponent<CharacterInventory>();
		// Reflection swaps the spawner's list, so every box spawned from now on holds "shotgun".
		List<string> items = SceneKit.Get<List<string>>(Find<SpawnController>(), "itemTypesForRandomItemBox");
		items.Clear();
		items.Add("shotgun"); // the boxes that come next
		// The bot uses up the boxes already in place so that new ones spawn from the edited list.
		foreach (RandomItem box in Object.FindObjectsOfType<RandomItem>()) Enter(box, c[1]);
		EngineHost.RunFor(4.1f);
		RandomItem[] boxes = Object.FindObjectsOfType<RandomItem>();
		Assert.Equal(2, boxes.Length);
		Enter(boxes[0], me);
		// The shotgun goes into slot 2 and is equipped at once, full at 8/8, and the used box is
		// gone.
		Assert.Same(inventory.weaponList[2], inventory.CurrentWeapon);
		Assert.Equal("8/8", Text(Find<UIViewFixedHUD>(), "ammoText"));
		Assert.Single(Object.FindObjectsOfType<RandomItem>());

		items[0] = "mech";
		EngineHost.RunFor(4.1f);
		// Only the newly spawned box differs from boxes[1], which is left on the field for a later
		// step.
		Enter(Object.FindObjectsOfType<RandomItem>().Single(b => b != boxes[1]), me);
		Assert.Equal(State.ON_MECH, me.CurrentState);
		Assert.Same(inventory.weaponList[4], inventory.CurrentWeapon);
		// The mech equips slot 4 and adds 1000 extra HP.
		Assert.Equal(1000, PhotonNetwork.player.GetAdditionalHP(0));
		Arena.Shoot(me);
		// One shot uses one round of the mech's ammo.
		Assert.Equal(199, inventory.CurrentWeapon.Ammo);

		Enter(boxes[1], me); // nothing more while on the mech
		Assert.Same(inventory.weaponList[4], inventory.CurrentWeapon);
		EngineHost.RunFor(5f);
		// The extra HP drains over time, lying between 600 and 700 after 5 s while the character
		// is still on the mech; by 16 s it is 0 and the character is back in ALIVE with slot 0.
		Assert.InRange(PhotonNetwork.player.GetAdditionalHP(0), 600, 700);
		Assert.Equal(State.ON_MECH, me.CurrentState);
		EngineHost.RunFor(11f);
		Assert.Equal(0, PhotonNetwork.player.GetAdditionalHP(0));
		Assert.Equal(State.ALIVE, me.CurrentState);
		Assert.Same(inventory.weaponList[0], inventory.CurrentWeapon);
	}

	[Fact]
	public void MinesKeepToTheirLimitSpareTheirOwnerAndExplodeWhenTouched()
	{
		CharacterState[] c = Arena.Match(this);
		CharacterState me = c[0], bot = c[1];
		Arena.Place(me, 30, 30);
		Arena.Give(me, "mine");
		// Three mines are placed, and then a fourth after the weapon is given again; only three
		// remain, and the owner's health is unchanged.
		Arena.Shoot(me, 3);
		Arena.Give(me, "mine");
		Arena.Shoot(me);
		EngineHost.RunFor(1f);
		Assert.Equal(3, Object.FindObjectsOfType<Mine>().Length); // the extra one went off
		Assert.Equal(110, Arena.Hp(me));

		Mine mine = Find<Mine>();
		// The owner stepping on their own mine leaves all three in place.
		Enter(mine, me);
		EngineHost.RunFor(1f);
		Assert.Equal(3, Object.FindObjectsOfType<Mine>().Length);

		Arena.Place(bot, 30, 34);
		Arena.Give(me, "rifle");
		Arena.Shoot(me); // 40
		Arena.Place(bot, 31, 30);
		Enter(mine, bot);
		// Health is still 60 right after the touch: the mine's damage lands only within the next
		// 0.6 s, which removes the mine and leaves the bot dying.
		Assert.Equal(60, Arena.Hp(bot));
		EngineHost.RunFor(0.6f);
		Assert.Equal(2, Object.FindObjectsOfType<Mine>().Length);
		Assert.Equal(State.DYING, bot.CurrentState);
		// Index 3 is the mine icon in the list order given above.
		Assert.True(FeedShowsMethod(3));
	}

	[Fact]
	public void AMineSparesTheOwnersTeam()
	{
		CharacterState[] c = Arena.Match(this, TimeController.TimerModeType.WAITING_OTHERS, GameplayModeType.TEAM_DEATHMATCH);
		CharacterState me = c[0];
		CharacterTeamType myTeam = me.GetComponent<CharacterTeam>().Team;
		CharacterState mate = c.Single(x => x != me && x.GetComponent<CharacterTeam>().Team == myTeam);
		CharacterState enemy = c.First(x => x.GetComponent<CharacterTeam>().Team != myTeam);
		Arena.Place(me, 30, 30);
		Arena.Place(mate, 31, 30);
		Arena.Place(enemy, 29, 30);
		Arena.Give(me, "mine");
		Arena.Shoot(me);
		Mine mine = Find<Mine>();
		// A team mate's touch leaves the mine in place; the enemy's touch sets it off, leaving the
		// enemy at 20 while the mate, 1 m from it, stays at 100.
		Enter(mine, mate);
		EngineHost.RunFor(1f);
		Assert.NotNull(Find<Mine>());
		Enter(mine, enemy);
		EngineHost.RunFor(1f);
		Assert.Null(Find<Mine>());
		Assert.Equal(20, Arena.Hp(enemy));
		Assert.Equal(100, Arena.Hp(mate));
	}
}
