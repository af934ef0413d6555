/*
 * Builds the match for the tests without scene files. Register creates the effect, projectile,
 * character and prop prefabs and registers builders for the Ingame scene and the five map scenes
 * with EngineHost. The character prefab gets its game components, with empty Transform fields
 * filled by child objects, and five weapons in a fixed order. Enter drives from the lobby into a
 * match until the local character exists. RunSecondsUntil and RunUntilTimer step half-second
 * frames so every timer second is seen. Each map builder records its name in LoadedMap.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of a match: the "Ingame" scene's objects, the "Map_01".."Map_05" scenes (ground and
/// spawn points) and the prefabs the match code instantiates, plus the way from the lobby into a match.
/// Weapons: 0 pistol (default, unlimited, damage 20), 1 rifle (30 shots, 40), 2 shotgun (8, 60),
/// 3 mine (WeaponMine, 3, 80), 4 mech (200, 30). Character points sit 10 apart at the corners.
/// </summary>
public static class MatchScene
{
	/// <summary>
	/// These are the four character spawn points, at ±10 on x and z. Tests also use them to check
	/// where a character appeared.
	/// </summary>
	public static readonly Vector3[] CharacterPoints = { new Vector3(-10, 0, -10), new Vector3(10, 0, -10), new Vector3(-10, 0, 10), new Vector3(10, 0, 10) };

	public static void Register()
	{
		// One effect prefab serves every effect field on every prefab.
		GameObject effect = EngineHost.Prefab("Effect");
		Transform projectile = Prefab<Projectile>("Projectile", effect, "HitEffectPrefab").transform;
		EngineHost.RegisterPrefab("Character", Character(effect, projectile));
		// Explosives are solid rather than triggers, and detonatableByExplosion lets one explosion
		// set off another box.
		SceneKit.Set(Prop<Explosive>("Explosion Cube", effect, false, "explosionEffectPrefab", "spawnEffectPrefab"), "detonatableByExplosion", true);
		Prop<RandomItem>("Random Item Cube", effect, true, "weaponAddEffectPrefab", "spawnEffectPrefab");
		Prop<MedicalKit>("Medical Kit", effect, true, "hpAddEffectPrefab", "spawnEffectPrefab");
		Prop<Mine>("Mine", effect, true, "HitEffectPrefab");
		// Scenes are registered as builders that run when the scene is loaded.
		EngineHost.RegisterScene("Ingame", () => Ingame(effect));
		// LoadedMap is reset, so a test never sees a map from an earlier test.
		LoadedMap = null;
		for (int i = 1; i <= 5; i++)
		{
			// name is declared inside the loop body, so each lambda captures its own string.
			// Capturing i would give every builder the final value 6.
			string name = "Map_" + i.ToString("D2");
			EngineHost.RegisterScene(name, () => Map(name));
		}
	}

	/// <summary>From the lobby (entered first unless it is open) into a running match, as the mode
	/// select's button does: the local character has spawned when this returns (null when it did not).</summary>
	public static GameObject Enter(GameHost host, string roomName = null, bool isJoinMode = true, GameplayModeType mode = GameplayModeType.UNSET)
	{
		// A missing Character resource means Register has not run in this test.
		if (Resources.Load("Character") == null) Register();
		if (GameHost.Find<OutgameController>() == null) host.EnterLobby();
		GameHost.Find<OutgameController>().StartIngame(roomName, isJoinMode, mode);
		// This waits up to 300 frames. If the character has not spawned by then, the method
		// returns null.
		EngineHost.RunUntil(() => MyCharacter != null, 300);
		return MyCharacter;
	}

	/// <summary>Runs until the game is back in the lobby, then begins the lobby's entry behind
	/// ReadyToLogin's tamper check, as the start does; false when the lobby did not load.</summary>
	public static bool BackToLobby(int maxFrames = 900)
	{
		// Returns false when the Outgame scene is not active within maxFrames.
		if (!EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Outgame", maxFrames)) return false;
		GameHost.LoginAgain();
		return true;
	}

	/// <summary>The map scene loaded last.</summary>
	public static string LoadedMap { get; private set; }

	public static GameObject MyCharacter
	{
		// The local character is found through the local Photon player's TagObject.
		get { return PhotonNetwork.player.TagObject as GameObject; }
	}

	/// <summary>Every character in the match, by owner then character id (mine first).</summary>
	public static CharacterState[] Characters()
	{
		// Characters are ordered by owner id, then by character id.
		return Object.FindObjectsOfType<CharacterState>().OrderBy(c => c.OwnerPhotonPlayer.ID).ThenBy(c => c.characterID).ToArray();
	}

	public static TimeController Timer
	{
		// Returns null outside the Ingame scene, which is why RunUntilTimer checks for null.
		get { return Object.FindObjectOfType<TimeController>(); }
	}

	/// <summary>Runs half-second frames (the timer sees every second) until done answers true, then
	/// one more, so the game's Update has seen that moment too; false when maxSeconds passed first.</summary>
	public static bool RunSecondsUntil(System.Func<bool> done, int maxSeconds = 700)
	{
		// The loop runs at most maxSeconds × 2 half-second frames. For example, 700 gives 1400
		// frames.
		for (int i = 0; i < maxSeconds * 2 && !done(); i++)
		{
			EngineHost.Frame(0.5f);
		}
		// done is read before the extra frame, so the result reports whether the moment was
		// reached within the limit.
		bool reached = done();
		EngineHost.Frame(0.5f);
		return reached;
	}

	public static bool RunUntilTimer(TimeController.TimerModeType mode, int maxSeconds = 700)
	{
		return RunSecondsUntil(() => Timer != null && Timer.timerMode == mode, maxSeconds);
	}

	static GameObject Character(GameObject effect, Transform projectile)
	{
		PhotonView view = SceneKit.Prefab<PhotonView>("Character");
		GameObject go = view.gameObject;
		go.layer = LayerMask.NameToLayer("Character");
		go.AddComponent<Rigidbody>();
		CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0, 1, 0);
		capsule.radius = 0.75f;
		// A NavMeshAgent is added but left disabled.
		go.AddComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
		go.AddComponent<PhotonTransformView>();
		go.AddComponent<Animator>();
		// Add fills the state's empty Transform fields, such as the weapon hand and the mech's
		// upper body used below.
		CharacterState state = Add<CharacterState>(go);
		SceneKit.Set(state, "spawnEffectPrefab", effect.transform);
		SceneKit.Set(state, "dyingEffectPrefab", effect.transform);
		Add<CharacterHealth>(go);
		CharacterInventory inventory = Add<CharacterInventory>(go);
		Add<CharacterMovement>(go);
		Add<CharacterName>(go);
		Add<CharacterScore>(go);
		Add<CharacterSkin>(go).skinApplier = SceneKit.Make<SkinApplier>("Skin", go.transform);
		Add<CharacterStat>(go);
		Add<CharacterTeam>(go);
		Add<CharacterAnimation>(go);
		Add<CharacterAI>(go);
		Add<CharacterEmoticon>(go);

		Transform hand = SceneKit.Get<Transform>(state, "ikWeaponVisualTransform");
		// The list order sets the weapon indexes tests rely on. The pistol's max ammo of −1 means
		// unlimited.
		inventory.weaponList.Add(Weapon<Weapon>(hand, projectile, "pistol", "Default", 20, -1, false));
		inventory.weaponList.Add(Weapon<Weapon>(hand, projectile, "rifle", "rifle", 40, 30, false));
		inventory.weaponList.Add(Weapon<Weapon>(hand, projectile, "shotgun", "shotgun", 60, 8, false));
		inventory.weaponList.Add(Weapon<WeaponMine>(hand, projectile, "mine", "mine", 80, 3, false));
		// The mech weapon hangs on the mech's upper body and is flagged as a mech weapon.
		inventory.weaponList.Add(Weapon<Weapon>(SceneKit.Get<Transform>(state, "mechUpperBodyTransform"), projectile, "mech", "mech", 30, 200, true));
		return go;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{
			// Only Transform fields that are still null get filled, and names containing "prefab"
			// are skipped so those fields can be set to prefabs later.
			if (typeof(Transform).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null && !f.Name.ToLower().Contains("prefab"))
			{
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(go.transform, false);
				// A RectTransform field needs a RectTransform component; any other Transform field
				// takes the child's plain transform.
				f.SetValue(c, f.FieldType == typeof(RectTransform) ? child.AddComponent<RectTransform>() : child.transform);
			}
		}
		return c;
	}

	static Weapon Weapon<T>(Transform parent, Transform projectile, string name, string ammoItem, int damage, int maxAmmo, bool mech) where T : Weapon
	{
		T weapon = SceneKit.Make<T>(name, parent);
		weapon.transform.localPosition = new Vector3(0, 1, 0.5f);
		weapon.isMechWeapon = mech;
		// These private fields are set by name, and the display name doubles as the animation
		// name.
		SceneKit.Set(weapon, "weaponShowName", name);
		SceneKit.Set(weapon, "ammoItem", ammoItem);
		SceneKit.Set(weapon, "animationName", name);
		SceneKit.Set(weapon, "damage", damage);
		SceneKit.Set(weapon, "maxAmmo", maxAmmo);
		SceneKit.Set(weapon, "projectilePrefab", projectile);
		return weapon;
	}

	static T Prefab<T>(string name, GameObject effect, params string[] effectFields) where T : Component
	{
		T c = SceneKit.Prefab<T>(name);
		foreach (string field in effectFields)
		{
			// Every named effect field points at the shared effect.
			SceneKit.Set(c, field, effect.transform);
		}
		return c;
	}

	/// <summary>A networked prop: a box collider (a trigger for those a character walks into).</summary>
	static T Prop<T>(string name, GameObject effect, bool trigger, params string[] effectFields) where T : Component
	{
		T c = Prefab<T>(name, effect, effectFields);
		// The PhotonView lets the prop be instantiated over the network.
		c.gameObject.AddComponent<PhotonView>();
		BoxCollider box = c.gameObject.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.5f, 0);
		box.isTrigger = trigger;
		// The prefab is registered under the same name it was built with.
		EngineHost.RegisterPrefab(name, c.gameObject);
		return c;
	}

	static void Ingame(GameObject effect)
	{
		SceneKit.Make<TimeController>("TimeController");
		SceneKit.Make<PhotonView>("TeamController").gameObject.AddComponent<TeamController>();
		SceneKit.Make<ScoreBoardController>("ScoreBoardController");
		SpawnController spawn = SceneKit.Make<SpawnController>("SpawnController");
		SceneKit.Get<List<string>>(spawn, "aiCharacterHeroIDs").AddRange(new[] { "skin_001_01", "skin_002_01", "skin_003_01" });
		SceneKit.Get<List<string>>(spawn, "itemTypesForRandomItemBox").AddRange(new[] { "rifle", "shotgun", "mine", "mech" });
		SceneKit.Make<PhotonView>("PropController").gameObject.AddComponent<PropController>();
		GameObject cam = SceneKit.Make<Camera>("Main Camera").gameObject;
		// Tagging the camera as MainCamera makes it the one Camera.main returns.
		cam.tag = "MainCamera";
		cam.AddComponent<FollowTargetForCamera>();
		SceneKit.Make<FollowTargetForAudioListener>("Audio Listener");

		Transform canvas = SceneKit.Make<RectTransform>("HUD Canvas");
		SceneKit.Make<UIViewFixedHUD>("UIViewFixedHUD", canvas);
		UIViewFloatingHUD floating = SceneKit.Make<UIViewFloatingHUD>("UIViewFloatingHUD", canvas);
		SceneKit.Set(floating, "HUDItemHPPrefab", SceneKit.Prefab<FloatingHUDItemHP>("HUD Item HP").transform);
		FloatingHUDItemHP additional = SceneKit.Prefab<FloatingHUDItemHP>("HUD Item Additional HP");
		// This flag is what separates the additional bar from the main bar in the HUD tests.
		SceneKit.Set(additional, "isAdditionalHP", true);
		SceneKit.Set(floating, "HUDItemAdditionalHPPrefab", additional.transform);
		FloatingHUDItemNickName nickName = SceneKit.Prefab<FloatingHUDItemNickName>("HUD Item Nickname");
		Unset(SceneKit.Get<FollowingHUDTeamGuideLine>(nickName, "teamGuideLine"), "targetCharacterTeam"); // set at run time
		SceneKit.Set(floating, "HUDItemNickNamePrefab", nickName.transform);
		SceneKit.Set(floating, "HUDItemEmoticonPrefab", SceneKit.Prefab<FloatingHUDItemEmoticon>("HUD Item Emoticon").transform);

		UIViewFeedHUD feed = SceneKit.Make<UIViewFeedHUD>("UIViewFeedHUD", canvas);
		ListItemKillFeed killFeed = SceneKit.Prefab<ListItemKillFeed>("List Item Kill Feed");
		for (int i = 0; i < 5; i++)
		{
			// killMethodImageList is given five empty sprites.
			SceneKit.Get<List<Sprite>>(killFeed, "killMethodImageList").Add(Sprite.Create(null, new Rect(), new Vector2()));
		}
		SceneKit.Set(feed, "killFeedItemPrefab", killFeed.transform);
		SceneKit.Set(feed, "normalFeedItemPrefab", SceneKit.Prefab<ListItemNormalFeed>("List Item Normal Feed").transform);
		RectTransform announce = SceneKit.Get<RectTransform>(feed, "announceHUD");
		announce.gameObject.AddComponent<ContentSizeFitter>();
		Text announceText = SceneKit.Make<Text>("Announce Text", announce);
		announceText.gameObject.AddComponent<ContentSizeFitter>();
		// The announce text is made inside announceHUD, and both size themselves to their content.
		SceneKit.Set(feed, "announceText", announceText);

		UIViewScoreboard board = SceneKit.Make<UIViewScoreboard>("UIViewScoreboard", canvas);
		for (int i = 0; i < 4; i++)
		{
			// There are four scoreboard rows, one per character in a full match.
			SceneKit.Get<List<ListItemKDA>>(board, "listItemKDAs").Add(SceneKit.Make<ListItemKDA>("KDA " + i, board.transform));
		}
		Unset(SceneKit.Make<UIViewEmoticonHUD>("UIViewEmoticonHUD", canvas), "characterEmoticon"); // the local character's, found on use
		// Activation comes after every reference is set.
		SceneKit.Activate();
	}

	static void Map(string name)
	{
		// Every map has the same layout; only the recorded name differs.
		LoadedMap = name;
		BoxCollider ground = SceneKit.Make<BoxCollider>("Ground");
		ground.center = new Vector3(0, -0.5f, 0);
		// The ground is 100 × 100 with its top at y 0.
		ground.size = new Vector3(100, 1, 100);
		foreach (Vector3 p in CharacterPoints)
		{
			Point(SpawnPoint.SpawnPointType.CHARACTER, p);
		}
		Point(SpawnPoint.SpawnPointType.EXPLOSIVE_BOX_SPAWN, new Vector3(0, 0, 5));
		Point(SpawnPoint.SpawnPointType.EXPLOSIVE_BOX_SPAWN, new Vector3(2, 0, 5));
		Point(SpawnPoint.SpawnPointType.MEDICAL_BOX_SPAWN, new Vector3(5, 0, 0));
		Point(SpawnPoint.SpawnPointType.RANDOM_BOX_SPAWN, new Vector3(-5, 0, 0));
		Point(SpawnPoint.SpawnPointType.RANDOM_BOX_SPAWN, new Vector3(0, 0, -5));
		SceneKit.Activate();
	}

	static void Point(SpawnPoint.SpawnPointType type, Vector3 position)
	{
		SpawnPoint point = SceneKit.Make<SpawnPoint>("SpawnPoint " + type);
		point.type = type;
		point.transform.position = position;
	}

	/// <summary>Drops a blank the kit put in a reference that the code fills at run time.</summary>
	static void Unset(Component target, string field)
	{
		Object.Destroy(SceneKit.Get<Component>(target, field).gameObject);
		// The blank's object is destroyed before the reference is cleared, so it does not stay
		// behind in the scene.
		SceneKit.Set(target, field, null);
	}
}
