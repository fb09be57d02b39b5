// The game's one scene, built in code as the Unity scene would hold it: every component of src/ in its
// place and wired, the prefabs, the sounds, and blank placeholders for art and effects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Load hands Build to Host as level 0, and Build wires every non-UI root before calling BuildUI,
/// which wires the screens and activates the roots in a fixed order. Objects made with Root stay
/// inactive until that last loop, so no component can run before the fields set in between are
/// filled.
/// </summary>
public static class MainScene
{
	/// <summary>
	/// Each name becomes a RectTransform child of UI and a UIScreenManager entry with the same
	/// name, and the animation states "UI_A_To_B" refer to screens by these names. A name
	/// containing "_To_" would split wrongly in the state-name regex.
	/// </summary>
	public static readonly string[] ScreenNames = { "MainMenu", "Game", "EOR", "EORCFail", "EORCComplete", "Bitbox", "BitboxOpen", "CharacterSelect", "ChallengeSelect", "Options", "Popup", "TestPopup" };
	/// <summary>
	/// Only the character button models use this layer, and the selector raycast mask is 1 &lt;&lt;
	/// 8 = 256, so the ray ignores every other collider in the scene.
	/// </summary>
	public const int CharacterSelectLayer = 8;

	/// <summary>
	/// What the scene's buttons and toggles call, per object: all that `press` reaches. "Target.Method" is
	/// a button that calls a method of another object.
	/// </summary>
	public static readonly Dictionary<string, string[]> Buttons = new Dictionary<string, string[]>
	{
		{ "UI", new[] { "Play", "EnableScreen", "DisableScreen", "ToggleScreen" } },
		{ "_Game", new[] { "SetEndless", "SetChallenge1", "SetChallenge2", "SetChallenge3", "StartPlayerCharacter", "StartGame", "Restart", "ToCharacterSelect", "ToChallengeSelect",
			"SetEnvironment1", "SetEnvironment2", "SetEnvironment3", "SetEnvironment4", "SetEnvironment5", "SetEnvironment6", "RandomiseEnvironment",
			"SetMute", "ShowPrivacy", "ShowLeaderboards", "PurchaseCharacter", "RestorePurchases" }
			.Concat(Enum.GetNames(typeof(Localisation.Lang)).Select(l => "SetLanguage" + l)).ToArray() },
		{ "Track", new[] { "SwapKits" } },
		{ "Player", new[] { "RestartPressed" } },
		{ "PauseButton", new[] { "TogglePause" } },
		{ "Popup", new[] { "Okay", "Yes", "No" } },
		{ "TestPopup", new[] { "DoPopupOkay", "DoPopupConfirm" } },
		{ "MainMenu", new[] { "PurchaseRareBitBox", "PurchaseRareBitBoxPack", "PurchaseEpicBitBox", "PurchaseEpicBitBoxPack", "PurchaseCommonBitBoxPack" } },
		{ "PlayButton", new[] { "Click" } },
		{ "LogoButton", new[] { "Trigger" } },
		{ "VideoButton", new[] { "OnButtonPressed" } },
		{ "IAP", new[] { "TriggerScreenshotCountdown" } },
		{ "CharacterButton(Clone)", new[] { "Clicked" } },
		{ "RewardScreen", new[] { "StartReward", "ConfirmEorBitboxPurchase", "ClaimFromMain", "ClaimFromEor", "ClaimFromChallenge" } },
		{ "ChallengeClaimButton", new[] { "RewardScreen.StartChallengeReward" } },
		{ "ClaimButton", new[] { "Click" } },
		{ "ClaimFromEORButton", new[] { "Click" } },
		{ "ClaimFromMainButton", new[] { "Click" } },
		{ "ClaimFromChallengeButton", new[] { "Click" } },
	};

	/// <summary>
	/// Reads synchronously from a Resources folder beside the running assembly. File.ReadAllText
	/// throws if the file is missing, so Build fails before any object is made when
	/// CharacterData.txt or Localisation.txt is absent.
	/// </summary>
	static string ResourceText(string file)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file));
	}

	/// <summary>Registers the scene as level 0 and loads it, as the player does at launch.</summary>
	public static void Load()
	{
		// The level is registered before it is loaded, with Build as what constructs it.
		Host.RegisterLevel(0, Build);
		Host.LoadLevel(0);
	}

	/// <summary>
	/// With ui set, the object gets a RectTransform, so later casts of its transform to
	/// RectTransform succeed. For a plain object those casts would throw InvalidCastException.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, bool ui = false)
	{
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent)
		{
			// Passing false keeps the local position, rotation and scale as given, rather than
			// preserving the world pose under the new parent.
			go.transform.SetParent(parent.transform, false);
		}
		return go;
	}

	/// <summary>
	/// Creates a scene root that starts inactive, so components added to it or to its children stay
	/// dormant until BuildUI activates the root at the end.
	/// </summary>
	static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// A UI child carrying a Text, with empty text unless some is given.
	/// </summary>
	static Text Label(string name, GameObject parent, string text = "")
	{
		Text label = Obj(name, parent, true).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return box;
	}

	/// <summary>
	/// Each call creates its own new Material, so no two placeholder renderers share one.
	/// </summary>
	static Renderer Art(GameObject go)
	{
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.sharedMaterial = new Material();
		return renderer;
	}

	static Button Button(string name, GameObject parent, Action onClick = null)
	{
		Button button = Obj(name, parent, true).AddComponent<Button>();
		if (onClick != null)
		{
			// The lambda wraps the Action so that method groups such as popup.Okay can be passed
			// directly. A null onClick leaves the button with no listener.
			button.onClick.AddListener(() => onClick());
		}
		return button;
	}

	/// <summary>
	/// A throwaway effect prefab: a ParticleSystem lasting duration seconds (0.5 by default) plus
	/// PFXAutoKill.
	/// </summary>
	static GameObject Effect(string name, float duration = 0.5f)
	{
		GameObject prefab = Host.NewPrefab(name);
		prefab.AddComponent<ParticleSystem>().duration = duration;
		prefab.AddComponent<PFXAutoKill>();
		return prefab;
	}

	static AnimationCurve Curve(params float[] timesAndValues)
	{
		// Values are read as (time, value) pairs, and integer division drops an odd trailing
		// value. Curve(0, 0.4f, 0.5f, 0) gives two keys, (0, 0.4) and (0.5, 0).
		Keyframe[] keys = new Keyframe[timesAndValues.Length / 2];
		for (int i = 0; i < keys.Length; i++)
		{
			keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
		}
		return new AnimationCurve(keys);
	}

	/// <summary>A kit: root with FunctionalityLookup, child "Ground" with Kit and its floor.</summary>
	static GameObject KitPrefab(string name, float length)
	{
		GameObject prefab = Host.NewPrefab(name);
		prefab.AddComponent<PoolableObject>();
		GameObject ground = Obj("Ground", prefab);
		// The floor box is centred at length/2, so it spans x 0 to length. For length 20 it is
		// centred at 10 and covers 0 to 20, with a top face at -0.6 + 0.5 = -0.1 and a depth of 4.
		Box(ground, new Vector3(length / 2, -0.6f, 0), new Vector3(length, 1, 4));
		Art(ground);
		// The lookup sits on the root but points at the Kit on the Ground child.
		prefab.AddComponent<FunctionalityLookup>().kit = ground.AddComponent<Kit>();
		return prefab;
	}

	/// <summary>A hurdle: child "Body" of holder, with Hurdle and its box; Hurdle.Remove destroys the holder.</summary>
	static Hurdle AddHurdle(GameObject holder, GameObject pfx)
	{
		GameObject body = Obj("Body", holder);
		// The box is centred at y 0.5 with height 1, so it spans y 0 to 1 above the holder, and it
		// is 0.4 wide.
		Box(body, new Vector3(0, 0.5f, 0), new Vector3(0.4f, 1, 1));
		Art(body);
		Hurdle hurdle = body.AddComponent<Hurdle>();
		hurdle.destructionPFX = pfx;
		return hurdle;
	}

	static GameObject PickupPrefab(string name, Pickup.PickupType type, GameObject pfx)
	{
		GameObject prefab = Host.NewPrefab(name);
		GameObject body = Obj("Body", prefab);
		// A pickup's box spans y 0 to 4, taller than a hurdle's, centred on the Body child.
		Box(body, new Vector3(0, 2, 0), new Vector3(0.6f, 4, 1));
		Art(body);
		Pickup pickup = body.AddComponent<Pickup>();
		pickup.type = type;
		// mainObject is the prefab root rather than the Body that holds the Pickup.
		pickup.mainObject = prefab;
		pickup.destructionPFX = pfx;
		pickup.playOnPickup = body.AddComponent<Animation>();
		prefab.AddComponent<FunctionalityLookup>().pickup = pickup;
		return prefab;
	}

	static GameObject BitboxPrefab(string name, GameObject opening, GameObject open)
	{
		GameObject prefab = Host.NewPrefab(name);
		// Each rarity's box and the grey box get the same opening and open effects; only the
		// prefab name differs.
		Bitbox bitbox = prefab.AddComponent<Bitbox>();
		bitbox.pfxOpeningPrefab = opening;
		bitbox.pfxOpenPrefab = open;
		bitbox.idleOffsetMax = 1f;
		GameObject model = Obj("Model", prefab);
		model.AddComponent<Animator>();
		Art(Obj("Border", model));
		return prefab;
	}

	static Character AddCharacter(GameObject go)
	{
		Character character = go.AddComponent<Character>();
		// The Character's renderer and mesh filter both sit on the object passed in.
		character.renderer = Art(go);
		character.meshFilter = go.AddComponent<MeshFilter>();
		return character;
	}

	/// <summary>The character table's rows, split into their columns as CharacterManager reads them.</summary>
	static List<string[]> CharacterRows(string table)
	{
		// Keeps only lines with exactly as many comma-separated values as CharacterDataFields has
		// members. Blank lines (one value each), the empty last line, and any row whose text
		// contains an extra comma are dropped.
		return table.Split('\n').Select(line => line.TrimEnd('\r').Split(',')).Where(values => values.Length == Enum.GetValues(typeof(CharacterManager.CharacterDataFields)).Length).ToList();
	}

	static AudioCategory Category(string name, IEnumerable<string> ids)
	{
		AudioCategory category = new AudioCategory();
		category.Name = name;
		// Each id becomes one AudioItem whose Name is that id; nothing else on the item is set.
		category.AudioItems = ids.Select(id => { AudioItem item = new AudioItem(); item.Name = id; return item; }).ToArray();
		return category;
	}

	public static void Build()
	{
		string characterTable = ResourceText("CharacterData.txt");
		// Registered under the name that Localisation.GetLocalisedString passes to Resources.Load,
		// so the lookup finds this text.
		Host.RegisterAsset("Localisation", new TextAsset(ResourceText("Localisation.txt")));
		List<string[]> rows = CharacterRows(characterTable);
		// Takes column 0 of each row whose ChallengeUnlocked value is exactly "Y", in table order.
		// The challenge kits below index this list 0 to 2, so the table needs at least three such
		// rows.
		List<string> challengeRewards = rows.Where(values => values[(int)CharacterManager.CharacterDataFields.ChallengeUnlocked] == "Y").Select(values => values[0]).ToList();

		// Art and effects that CharacterManager loads from Resources: blank placeholders.
		foreach (string[] values in rows)
		{
			// One blank 4×4 texture per character row, named like the path that CharacterManager
			// loads.
			Host.RegisterAsset("Characters/Textures/Character_" + values[0], new Texture2D(4, 4) { name = "Character_" + values[0] });
		}
		Host.RegisterAsset("Characters/Meshes/Character_Default", new Mesh { name = "Character_Default" });
		// The default death effect lasts 1 second, against the usual 0.5.
		Host.RegisterAsset("Characters/PFX/Deaths/PFX_Death_Character_Default", Effect("PFX_Death_Character_Default", 1f));
		GameObject puff = Host.NewPrefab("PFX_Puff_Default");
		puff.AddComponent<ParticleSystem>();
		puff.AddComponent<PuffPfx>();
		Host.RegisterAsset("Characters/PFX/Puffs/PFX_Puff_Default", puff);
		Host.RegisterAsset("Characters/PFX/Trails/PFX_Trail_Default", Host.NewPrefab("PFX_Trail_Default"));

		// _Audio: the sounds the game plays, in categories.
		GameObject audioRoot = Root("_Audio");
		AudioController audio = audioRoot.AddComponent<AudioController>();
		// The Characters category takes seven values per row from the StartAudio column on, drops
		// empty cells, and lists a sound shared by several characters only once.
		audio.AudioCategories = new AudioCategory[] {
			Category("Music", new[] { "Music", "Music_Fill", "Music_StartFill" }),
			Category("Ambience", Enumerable.Range(0, 6).Select(i => "Amb_" + i)),
			Category("SFX", new[] { "UI_Tick", "UI_Click", "UI_Purchase", "UI_Fail", "UI_CoinFinal", "UI_CoinAdd", "Coin", "Coin_Extra", "Box_Explo", "HurdleClear", "Challenge_Fail", "Challenge_Reveal", "BitBox_Start", "BitBox_Loop", "BitBox_Stop" }),
			Category("Characters", rows.SelectMany(values => values.Skip((int)CharacterManager.CharacterDataFields.StartAudio).Take(7)).Where(id => id != string.Empty).Distinct()),
		};

		GameObject iap = Root("IAP");
		SocialHandler social = iap.AddComponent<SocialHandler>();
		// The IAP root holds PurchaseHandler, which saves the price_ keys that UICharacterInfo
		// reads back.
		social.screenshotTriggerTime = 0.5f;
		iap.AddComponent<PurchaseHandler>();

		GameObject cameraObject = Root("Main Camera");
		// The camera starts 3 up and 12 back from the origin, looking at the player's start at (0,
		// 0.5, 0).
		cameraObject.transform.position = new Vector3(0, 3, -12);
		Camera camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioListener>();
		social.screenCapturer = cameraObject.AddComponent<ScreenCapturer>();
		MainCamera mainCamera = cameraObject.AddComponent<MainCamera>();
		// The death shake starts at 0.4 and falls to 0 by 0.5; the pow shake is weaker, from 0.2
		// down to 0 by 0.3.
		mainCamera.deathShake = Curve(0, 0.4f, 0.5f, 0);
		mainCamera.powShake = Curve(0, 0.2f, 0.3f, 0);

		// Player and its drop shadow.
		GameObject playerObject = Root("Player");
		playerObject.transform.position = new Vector3(0, 0.5f, 0);
		Character playerCharacter = AddCharacter(playerObject);
		playerCharacter.isPlayer = true;
		playerCharacter.pfx = true;
		Box(playerObject, Vector3.zero, new Vector3(0.8f, 0.8f, 0.8f));
		playerObject.AddComponent<Rigidbody>();
		BouncyPlayer player = playerObject.AddComponent<BouncyPlayer>();
		player.character = playerCharacter;
		player.social = social;
		player.mainCam = mainCamera;
		// The grounded height equals the player's starting y of 0.5.
		player.playerGroundedHeight = 0.5f;
		player.maxInputYPos = 0.8f;
		player.speed = 6;
		player.accelleration = 0.1f;
		player.gravity = 20;
		player.interruptGravity = 40;
		player.constantBounceForce = 10;
		player.deathTime = 1;
		player.bounceHeight = 2.5f;
		// The bounce squash goes from 0.9 to 1.05 on y, and on x and z from 1.1 to 0.95, so the
		// body narrows as it stretches.
		player.yBounceScale = Curve(0, 0.9f, 1, 1.05f);
		player.xzBounceScale = Curve(0, 1.1f, 1, 0.95f);
		player.coinPFX = Effect("PFX_Coin");
		player.largeCoinPFX = Effect("PFX_LargeCoin");
		// Set only here, once the player transform exists, since the camera was made before it.
		mainCamera.player = playerObject.transform;

		GameObject shadowObject = Root("PlayerShadow");
		DropShadowFollow shadow = shadowObject.AddComponent<DropShadowFollow>();
		shadow.rootbone = playerObject.transform;
		player.shadowRenderer = Art(Obj("Shadow", shadowObject));

		// Track with its prefabs.
		GameObject trackObject = Root("Track");
		Track track = trackObject.AddComponent<Track>();
		track.player = player;
		// Track and player each hold the other.
		player.track = track;
		track.cam = camera;
		track.trackInterval = 20;
		track.spawnDistance = 25;
		track.streamOutDist = 30;
		track.initialKitPosition = new Vector3(-20, 0, 0);
		track.hurdleFlashColorCurve = Curve(0, 1, 0.3f, 0.2f, 0.6f, 1);
		GameObject explosion = Effect("PFX_Explosion");
		// Environments 1 to 6 shade the sky from blue to red: r = e/6 and b = 1 - e/6, so e = 3
		// gives (0.5, 0.5, 0.5) and e = 6 gives (1, 0.5, 0).
		track.environements = Enumerable.Range(1, 6).Select(e => new Track.Environment {
			skyboxColour = new Color(e / 6f, 0.5f, 1 - e / 6f, 1),
			firstKitPrefab = KitPrefab("Kit_Env" + e + "_First", 20),
			environmentKitPrefabs = new[] { KitPrefab("Kit_Env" + e + "_A", 20), KitPrefab("Kit_Env" + e + "_B", 20) },
		}).ToArray();
		track.difficulties = new Track.Difficulty[3];
		// Each row fills difficultyEndDistance, minHurdleInterval and maxHurdleInterval in that
		// order. The last row's end distance of 1e9 is far beyond the 60 and 150 of the first two.
		float[,] intervals = { { 60, 5, 9 }, { 150, 4, 8 }, { 1e9f, 3.5f, 7 } };
		for (int d = 0; d < 3; d++)
		{
			// Each difficulty gets its own single hurdle prefab, Hurdle_D1 to Hurdle_D3.
			GameObject hurdle = Host.NewPrefab("Hurdle_D" + (d + 1));
			hurdle.AddComponent<FunctionalityLookup>().hurdle = AddHurdle(hurdle, explosion);
			track.difficulties[d] = new Track.Difficulty { difficultyEndDistance = intervals[d, 0], minHurdleInterval = intervals[d, 1], maxHurdleInterval = intervals[d, 2], difficultyHurdles = new[] { hurdle } };
		}
		GameObject coin = PickupPrefab("Coin", Pickup.PickupType.Coin, explosion);
		// The coin must stay at index 0, because the game's pow-box coin is read from
		// rareObjects[0].
		track.rareObjects = new[] {
			new Track.RareObject { prefab = coin, chanceToSpawn = 0.2f },
			new Track.RareObject { prefab = PickupPrefab("LargeCoin", Pickup.PickupType.LargeCoin, explosion), chanceToSpawn = 0.05f },
			new Track.RareObject { prefab = PickupPrefab("PowButton", Pickup.PickupType.PowButton, explosion), chanceToSpawn = 0.03f },
		};
		track.starterFlag = KitPrefab("StarterFlag", 1);
		track.challengeFirstKitPrefab = KitPrefab("Kit_ChallengeFirst", 20);
		// The last challenge kit is 200 long against the usual 20.
		track.challengeLastKitPrefab = KitPrefab("Kit_ChallengeLast", 200);
		// Hurdles of challenge 1 sit where the untouched bounce is high; the others need taps.
		float[][] challengeHurdles = { new[] { 1.6f, 8f, 14.5f, 21.1f, 27.8f }, new[] { 1.6f, 4.8f, 11.3f, 17.8f, 24.5f }, new[] { 4.8f, 8f, 11.3f, 14.5f, 17.8f, 21.1f, 24.5f } };
		track.challengeKits = new Track.ChallengeKit[3];
		for (int c = 0; c < 3; c++)
		{
			// All three challenge kits are 34 long, so the finish line below sits at x 32 in each.
			float length = 34;
			GameObject kit = KitPrefab("Kit_Challenge" + (c + 1), length);
			for (int h = 0; h < challengeHurdles[c].Length; h++)
			{
				GameObject holder = Obj("Hurdle" + h, kit);
				// Each challenge has five, five and seven hurdles respectively, placed at the
				// local x values above.
				holder.transform.localPosition = new Vector3(challengeHurdles[c][h], 0, 0);
				AddHurdle(holder, explosion);
			}
			GameObject finish = Obj("FinishLine", kit);
			// Tagged so that it can be found by tag rather than by a component.
			finish.tag = "ChallengeFinishLine";
			finish.transform.localPosition = new Vector3(length - 2, 0, 0);
			// The finish box spans y 0 to 10 and is 0.2 thick, tall enough to catch the player at
			// any bounce height.
			Box(finish, new Vector3(0, 5, 0), new Vector3(0.2f, 10, 4));
			// Challenge c rewards the c-th challenge-unlocked character in table order.
			track.challengeKits[c] = new Track.ChallengeKit { prefab = kit, kitLength = length, rewardCharacter = challengeRewards[c] };
		}

		// What the track removes on its first restart, and the backdrop.
		track.frontend = Root("Frontend");
		GameObject scenery = Root("Scenery");
		GameObject sky = Obj("ScrollingSky", scenery);
		Art(sky);
		// The sky scrolls along u only, by 0.05 per unit of time.
		sky.AddComponent<ScrollingUVs>().speed = new Vector2(0.05f, 0);
		Obj("iOSOnly", scenery).AddComponent<RemoveOnDroid>();

		// The raw character text is passed on because CharacterManager parses the table itself.
		BuildUI(track, player, social, characterTable);
	}

	static void BuildUI(Track track, BouncyPlayer player, SocialHandler social, string characterTable)
	{
		GameObject ui = Root("UI");
		// Puts the UI 1000 units above the world, clear of the track. The character-select raycast
		// is aimed at this height.
		ui.transform.position = new Vector3(0, 1000, 0);
		Animator uiAnim = ui.AddComponent<Animator>();
		UIScreenManager screenManager = ui.AddComponent<UIScreenManager>();
		ui.AddComponent<EventSystem>();
		// One RectTransform child of UI per screen name; the manager's entries reuse these same
		// objects.
		Dictionary<string, GameObject> screens = ScreenNames.ToDictionary(n => n, n => Obj(n, ui, true));
		screenManager.screens = ScreenNames.Select(n => new UIScreenManager.UIScreen { name = n, screen = screens[n] }).ToArray();
		screenManager.initialScreens = new[] { "MainMenu" };
		// Screens start active so that each sets itself up, but for the end of round, whose
		// progress bar is set up only when a round ends.
		screens["EOR"].SetActive(false);
		// The UI animation clips: a state UI_A_To_B disables screen A and enables screen B.
		uiAnim.onPlay = state =>
		{
			// The match is greedy, so "UI_Options_To_MainMenu" gives "Options" and "MainMenu".
			// State names without "_To_", such as the progress bar's full state, change no
			// screens.
			Match m = Regex.Match(state, "^UI_(.+)_To_(.+)$");
			if (m.Success)
			{
				// The old screen is disabled before the new one is enabled.
				screenManager.DisableScreen(m.Groups[1].Value);
				screenManager.EnableScreen(m.Groups[2].Value);
			}
		};
		player.uiAnim = uiAnim;

		GameObject gameRoot = Root("_Game");
		GameManager game = gameRoot.AddComponent<GameManager>();
		CharacterManager characters = gameRoot.AddComponent<CharacterManager>();
		gameRoot.AddComponent<AdMobWrapper>();
		game.track = track;
		game.player = player;
		game.coinsPerLargeCoin = 5;
		// Reads the Coin prefab placed at index 0 of the rare objects.
		game.powBoxCoin = track.rareObjects[0].prefab;
		// Three placeholder fonts, which LocalisationStringFinder picks between by language.
		game.standardFont = new Font { name = "Standard" };
		game.extendedFont = new Font { name = "Extended" };
		game.thaiFont = new Font { name = "Thai" };
		game.muteOutlineColour = Color.white;
		game.unmuteOutlineColour = Color.red;
		track.game = game;
		player.game = game;

		// Popup and the test popup.
		UIPopupGeneric popup = screens["Popup"].AddComponent<UIPopupGeneric>();
		popup.titleLabel = Label("PopupTitle", screens["Popup"]);
		popup.messageLabel = Label("PopupMessage", screens["Popup"]);
		// Each button hides the popup, clears every stored callback, then runs the matching one,
		// so a second press does nothing.
		popup.okayButton = Button("PopupOkay", screens["Popup"], popup.Okay).gameObject;
		popup.yesButton = Button("PopupYes", screens["Popup"], popup.Yes).gameObject;
		popup.noButton = Button("PopupNo", screens["Popup"], popup.No).gameObject;
		screens["TestPopup"].AddComponent<UITestPopup>().popup = popup;
		player.popup = popup;
		characters.popupWindow = popup;

		// Main menu.
		GameObject menu = screens["MainMenu"];
		// Only the main menu's back button is set to exit the app; the other screens' Backbuttons
		// keep their defaults.
		menu.AddComponent<Backbutton>().exitsApp = true;
		Label("VersionLabel", menu).gameObject.AddComponent<VersionNumber>();
		Label("CreditsLabel", menu, "Credits. ").gameObject.AddComponent<CreditAdditions>();
		Label("CoinLabel", menu).gameObject.AddComponent<UILabelGlobalCurrency>();
		Text title = Label("TitleLabel", menu, "BOUNCY");
		FontExchange fontExchange = title.gameObject.AddComponent<FontExchange>();
		fontExchange.useOnAndroid = true;
		// The title's FontExchange is set to use the standard font on Android.
		fontExchange.fontToUse = game.standardFont;
		// The play button gets only its click sound here; its Click method is what the Buttons
		// table lists for it.
		Obj("PlayButton", menu, true).AddComponent<OnClickAudio>().OnClickAudioId = "UI_Click";
		Obj("ShareIcon", menu, true).AddComponent<Image>().gameObject.AddComponent<IconChanger>().androidReplacementImage = new Sprite { name = "AndroidShare" };
		TriggerAnimation trigger = Obj("LogoButton", menu, true).AddComponent<TriggerAnimation>();
		trigger.triggerName = "Wobble";
		// The logo triggers "Wobble" on the whole UI animator, not on an animator of its own.
		trigger.targetAnimator = uiAnim;
		GameObject video = Obj("VideoButton", menu, true);
		AdColonyButton videoButton = video.AddComponent<AdColonyButton>();
		videoButton.activeButton = Obj("VideoActive", video, true);
		videoButton.disabledButton = Obj("VideoDisabled", video, true);
		menu.AddComponent<PurchaseUI>();

		// Options: languages, mute, privacy.
		GameObject options = screens["Options"];
		// Playing this state runs the onPlay hook above, which disables Options and enables
		// MainMenu.
		Button("OptionsBack", options, () => uiAnim.Play("UI_Options_To_MainMenu")).gameObject.AddComponent<Backbutton>();
		// One toggle per Lang name in enum order, so toggle i belongs to the language whose value
		// is i, English first.
		game.languageButtons = Enum.GetNames(typeof(Localisation.Lang)).Select(l => Obj("Language" + l, options, true).AddComponent<Toggle>()).ToArray();
		game.muteButtons = new[] { Obj("MuteToggle", options, true).AddComponent<Toggle>() };
		Text muteLabel = Label("MuteLabel", options, "MUTE");
		game.muteLSF = muteLabel.gameObject.AddComponent<LocalisationStringFinder>();
		game.muteOutline = muteLabel.gameObject.AddComponent<NicerOutline>();
		// The label starts in English, and its finder replaces the text with the localised string
		// when it runs.
		Label("PrivacyLabel", options, "PRIVACY POLICY").gameObject.AddComponent<LocalisationStringFinder>().EnglishVersion = "PRIVACY POLICY";
		Obj("FPS", options, true).AddComponent<FPSDisplay>();
		Obj("Screenshotter", options, true).AddComponent<Screenshotter>();

		// Game HUD.
		GameObject hud = screens["Game"];
		player.scoreLabel = Label("ScoreLabel", hud);
		player.scoreLabel.gameObject.AddComponent<Animator>();
		GameObject pause = Obj("PauseButton", hud, true);
		UIButtonPause pauseButton = pause.AddComponent<UIButtonPause>();
		pauseButton.btnMenu = Obj("PauseMenuButton", pause, true);
		pauseButton.imgPause = Obj("PauseImage", pause, true);
		pauseButton.imgPlay = Obj("PlayImage", pause, true);
		// The HUD's back button pauses and unpauses, like the pause button itself.
		Button("GameBack", hud, pauseButton.TogglePause).gameObject.AddComponent<Backbutton>();
		game.pauseButton = pauseButton;
		GameObject challengeBar = Obj("ChallengeProgressBar", hud, true);
		// The bar fills value/max and shows "value/max". A max of 0 shows an empty fill rather
		// than dividing by zero.
		game.challengeProgressBar = challengeBar.AddComponent<UIBarFill>();
		game.challengeProgressBar.fillImage = Obj("Fill", challengeBar, true).AddComponent<Image>();
		game.challengeProgressBar.valueLabel = Label("ChallengeProgressLabel", challengeBar);

		// End of round, with the progress bar toward the next bitbox.
		GameObject eor = screens["EOR"];
		player.finalScoreLabel = Label("FinalScoreLabel", eor);
		player.topScoreLabel = Label("TopScoreLabel", eor);
		player.finalCoinLabel = Label("FinalCoinLabel", eor);
		Label("BestLabel", eor, "BEST").gameObject.AddComponent<LocalisationStringFinder>().EnglishVersion = "BEST";
		GameObject barObject = Obj("BitboxProgressBar", eor, true);
		((RectTransform)barObject.transform).sizeDelta = new Vector2(400, 40);
		// The bar's controller: setting `full` enters the full state.
		Animator barAnim = barObject.AddComponent<Animator>();
		// Only setting "full" to true plays the full state, and that state name does not match the
		// screen regex. Setting it to false, or setting any other bool, does nothing.
		barAnim.onSetBool = (name, value) => { if (name == "full" && value) barAnim.Play("UI_BitboxProgressBar_Full"); };
		UIProgressBarNextBitbox bar = barObject.AddComponent<UIProgressBarNextBitbox>();
		bar.bar = (RectTransform)Obj("Bar", barObject, true).transform;
		// The bar starts at zero width and keeps the frame's 40 height.
		bar.bar.sizeDelta = new Vector2(0, 40);
		bar.barImage = bar.bar.gameObject.AddComponent<Image>();
		bar.labelValue = Label("ProgressValueLabel", barObject);
		bar.labelBitboxCount = Label("BitboxCountLabel", barObject);
		bar.labelBitboxType = Label("BitboxTypeLabel", barObject);
		bar.incrementTime = 0.1f;
		bar.initialFillDelay = 0.5f;
		bar.prefabPfxBarFill = Effect("PFX_BarFill");
		bar.prefabPfxAfford = Host.NewPrefab("PFX_Afford");
		bar.prefabPfxAfford.AddComponent<ParticleSystem>();
		bar.pfxBarFillContainer = Obj("BarFillPfx", barObject, true).transform;
		bar.pfxAffordContainer = Obj("AffordPfx", barObject, true).transform;
		GameObject pfxOpening = Effect("PFX_BitboxOpening");
		GameObject pfxOpen = Effect("PFX_BitboxOpen");
		// Arts and containers are built in Rarity order, so they line up by index with each other,
		// with the buy buttons and with the reward screen's prefabs.
		string[] rarities = Enum.GetNames(typeof(CharacterManager.Rarity));
		bar.bitboxArts = rarities.Select(r => BitboxPrefab("Bitbox_" + r, pfxOpening, pfxOpen)).ToArray();
		bar.bitboxGrey = BitboxPrefab("Bitbox_Grey", pfxOpening, pfxOpen);
		bar.bitboxArtContainers = rarities.Select(r => Obj("BitboxArt" + r, barObject, true)).ToArray();
		bar.bitboxGreyContainer = Obj("BitboxArtGrey", barObject, true);
		player.bitboxProgressBar = bar;

		// Bitbox opening, driven by the reward screen (always active, as the buttons' target).
		GameObject rewardObject = Obj("RewardScreen", ui, true);
		UIRewardScreen reward = rewardObject.AddComponent<UIRewardScreen>();
		reward.characterManger = characters;
		reward.track = track;
		reward.uiAnimator = uiAnim;
		reward.uiNextBitbox = bar;
		reward.popupWindow = popup;
		// The reward screen shares the bar's array rather than a copy, so both index the same
		// prefabs.
		reward.bitboxPrefabs = bar.bitboxArts;
		// A standalone character prefab used as the placeholder reward.
		reward.placeholderReward = AddCharacter(Host.NewPrefab("PlaceholderReward")).gameObject;
		GameObject open = screens["BitboxOpen"];
		reward.rewardContainer = Obj("RewardContainer", open, true);
		reward.rewardContainer.AddComponent<Animator>();
		reward.bitboxContainer = Obj("BitboxContainer", open, true);
		reward.buttonOpen = Obj("OpenButton", open, true);
		// The claim buttons give the music back its volume, which the opening box took.
		reward.buttonClaim = Obj("ClaimButton", open, true);
		reward.buttonClaim.AddComponent<OnClickAudio2>();
		reward.buttonClaimFromEOR = Obj("ClaimFromEORButton", open, true);
		reward.buttonClaimFromEOR.AddComponent<OnClickAudio2>();
		reward.buttonClaimFromMain = Obj("ClaimFromMainButton", open, true);
		reward.buttonClaimFromMain.AddComponent<SetCatagoryAudio>();
		reward.buttonClaimFromChallenge = Obj("ClaimFromChallengeButton", open, true);
		reward.buttonClaimFromChallenge.AddComponent<SetCatagoryAudio>();
		// Hidden at start; the other claim buttons stay visible.
		reward.buttonClaimFromChallenge.SetActive(false);
		characters.rewardNameLabel = Label("RewardNameLabel", open);
		// Made after the reward screen but placed on the progress bar, one per rarity.
		bar.buttonBitboxes = rarities.Select(r => Obj("Buy" + r + "BitboxButton", barObject, true)).ToArray();

		// The bitbox shop on the menu side, with an idle box that rumbles now and then.
		GameObject shop = screens["Bitbox"];
		Button("BitboxBack", shop, () => uiAnim.Play("UI_Bitbox_To_MainMenu")).gameObject.AddComponent<Backbutton>();
		// The shop's idle box is a copy of the first rarity's art, reparented into the shop with
		// its local pose kept.
		GameObject idleBitbox = (GameObject)UnityEngine.Object.Instantiate(bar.bitboxArts[0]);
		idleBitbox.name = "IdleBitbox";
		idleBitbox.transform.SetParent(shop.transform, false);

		// Challenge end screens and challenge select.
		GameObject win = screens["EORCComplete"];
		game.challengeWinLabel = Label("ChallengeWinLabel", win);
		game.challengeEorWin = win.AddComponent<UIEorChallenge>();
		game.challengeEorWin.rewardNameLabel = Label("ChallengeRewardLabel", win);
		game.challengeEorWin.characterModel = AddCharacter(Obj("ChallengeRewardModel", win));
		game.challengeClaimButton = Obj("ChallengeClaimButton", win, true);
		// Hidden at start, while the OK button beside it stays shown.
		game.challengeClaimButton.SetActive(false);
		game.challengeOkButton = Obj("ChallengeOkButton", win, true);
		GameObject fail = screens["EORCFail"];
		game.challengeFailLabel = Label("ChallengeFailLabel", fail);
		game.challengeEorFail = fail.AddComponent<UIEorChallenge>();
		game.challengeEorFail.rewardNameLabel = Label("ChallengeFailRewardLabel", fail);
		game.challengeEorFail.characterModel = AddCharacter(Obj("ChallengeFailRewardModel", fail));
		GameObject challengeSelect = screens["ChallengeSelect"];
		Button("ChallengeSelectBack", challengeSelect, () => uiAnim.Play("UI_ChallengeSelect_To_MainMenu")).gameObject.AddComponent<Backbutton>();
		game.challengeMenuScroller = (RectTransform)Obj("ChallengeScroller", challengeSelect, true).transform;
		game.challengeMenuMinPos = 0;
		// The challenge list scrolls between 0 and -600, the negative end moving the content up.
		game.challengeMenuMaxPos = -600;

		// Character select: a scroll view whose content holds a button per character; the
		// character under the centre (x 0) is the one the raycast from above hits.
		GameObject select = screens["CharacterSelect"];
		Button("CharacterSelectBack", select, () => uiAnim.Play("UI_CharacterSelect_To_MainMenu")).gameObject.AddComponent<Backbutton>();
		GameObject scrollView = Obj("CharacterSelectScrollView", select, true);
		// The view sits at x -400, and the first button is placed at content x 400, so it starts
		// at x 0, the centre the raycast looks down on.
		scrollView.transform.localPosition = new Vector3(-400, 0, 0);
		ScrollRect scroll = scrollView.AddComponent<ScrollRect>();
		RectTransform content = (RectTransform)Obj("Content", scrollView, true).transform;
		scroll.content = content;
		UIScrollViewSnap snap = scrollView.AddComponent<UIScrollViewSnap>();
		snap.contentRect = content;
		// Button spacing, the content growth per button and the scale-up distance all use 130, so
		// each step moves exactly one character into the centre.
		snap.spacing = 130;
		snap.maxRestingSpeed = 0.5f;
		snap.useMomentum = true;
		GameObject modelContainer = Obj("ModelContainer", select, true);
		modelContainer.AddComponent<CharacterModelContainer>().slider = content;
		characters.characterSelectorUI = content;
		characters.characterSelectorScroller = snap;
		characters.player = player;
		characters.game = game;
		characters.track = track;
		// Android and other platforms read the same table text.
		characters.dataTable = characters.dataTableAndroid = new TextAsset(characterTable);
		characters.deathPfxMaterial = new Material();
		characters.disabledButtonMaterial = new Material { name = "Disabled" };
		characters.selectedScaleMultiplier = 1.3f;
		characters.selectedScaleDistance = 130;
		characters.initialOffset = new Vector3(400, 0, 0);
		characters.offsetIncrement = new Vector3(130, 0, 0);
		characters.contentWidthIncrement = 130;
		// The ray starts at y 1500 and runs 1000 down to y 500, crossing the UI at y 1000.
		characters.dirtyRaycastOrigin = new Vector3(0, 1500, 0);
		characters.dirtyRaycastDir = Vector3.down;
		characters.dirtyRaycastLength = 1000;
		characters.dirtyRaycastLayers = 1 << CharacterSelectLayer;
		// Instances of this prefab get Unity's default "(Clone)" suffix, and the Buttons table
		// keys on that name.
		GameObject buttonPrefab = Host.NewPrefab("CharacterButton", true);
		buttonPrefab.AddComponent<CharacterButton>();
		GameObject buttonModel = AddCharacter(Obj("Model", buttonPrefab)).gameObject;
		buttonModel.layer = CharacterSelectLayer;
		// Each model's 100-unit cube is what the selector ray hits on the character layer.
		Box(buttonModel, Vector3.zero, new Vector3(100, 100, 100));
		characters.buttonPrefab = buttonPrefab;
		characters.selectorNameLabel = Label("SelectorNameLabel", select);
		characters.selectorRarityLabel = Label("SelectorRarityLabel", select);
		characters.buyButton = Obj("BuyButton", select, true);
		characters.challengeButton = Obj("ChallengeButton", select, true);
		characters.coinMultiplier = Obj("CoinMultiplierBadge", select, true);
		GameObject info = Obj("CharacterInfo", select, true);
		characters.uiCharacterInfo = info.AddComponent<UICharacterInfo>();
		characters.uiCharacterInfo.nameLabel = Label("InfoNameLabel", info);
		characters.uiCharacterInfo.rarityLabel = Label("InfoRarityLabel", info);
		characters.uiCharacterInfo.priceLabel = Label("InfoPriceLabel", info);
		// Five stars, Star1 to Star5. SetCharacterInfo shows the first `stars` of them, so a count
		// of 3 shows Star1 to Star3.
		characters.uiCharacterInfo.stars = Enumerable.Range(1, 5).Select(s => Obj("Star" + s, info, true)).ToArray();

		// First throws if no root has one of these names, so every root made above must keep its
		// name.
		foreach (string root in new[] { "_Audio", "IAP", "Main Camera", "Player", "PlayerShadow", "Track", "Frontend", "Scenery", "UI" })
		{
			Host.SceneRoots.First(r => r.name == root).SetActive(true);
		}
		// _Game is activated last, after every other root is active and every reference above is
		// set.
		gameRoot.SetActive(true);
	}
}
