// The host's part of Unity: the menu scene (level 0) and the game scene (level 1) built in code, as Unity would
// load them from the project's scene and prefab files: objects, components and their field values. All art
// (textures, fonts, meshes, sounds) is blank placeholders; rects are laid out on the scripts' 320 x 480 screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Env = BuildingsController.Environment.EnvironmentType;
using Type = Obstacle.ObstacleType;
using Way = Obstacle.ObstacleAvoidWay;

/// <summary>
/// Builds both levels and their placeholder assets in code; AddResources fills the by-name
/// Resources, and Build is the level builder Host gives the engine.
/// </summary>
static class Scenes
{
	/// <summary>
	/// Assets are cached by name, so every request for a name gets the same object across both
	/// scenes and Resources. Each name must be used with only one type, because the cached object
	/// is cast.
	/// </summary>
	static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

	static T Asset<T>(string name) where T : Object, new()
	{
		Object asset;
		if (!assets.TryGetValue(name, out asset)) assets[name] = asset = new T { name = name };
		return (T)asset;
	}

	/// <summary>
	/// Textures are kept separate from Asset because Texture2D needs a size; every texture is a 64
	/// x 64 placeholder.
	/// </summary>
	static Texture2D Tex(string name)
	{
		Object asset;
		if (!assets.TryGetValue(name, out asset)) assets[name] = asset = new Texture2D(64, 64) { name = name };
		return (Texture2D)asset;
	}

	static Font Fnt(string name) { return Asset<Font>(name); }
	static AudioClip Clip(string name) { return Asset<AudioClip>(name); }
	static GUISkin MenuSkin { get { return Skin("DM_GUI_Menu_Skin"); } }
	static GUISkin InGameSkin { get { return Skin("DM_GUI_In-Game_Menu_Skin"); } }

	/// <summary>
	/// Every call assigns a font named after the skin to the cached skin, so the menu skins and
	/// their fonts stay paired.
	/// </summary>
	static GUISkin Skin(string name)
	{
		var skin = Asset<GUISkin>(name);
		skin.font = Fnt(name + " font");
		return skin;
	}

	/// <summary>The project's Resources folder: what the scripts load by name.</summary>
	public static void AddResources()
	{
		Resources.Add(MenuSkin);
		Resources.Add(InGameSkin);
		Resources.Add(Fnt("Mido-score"));
		foreach (string name in new[] { "dialog-background", "dialog-frame", "menuStoreArrow", "icon-golden-staff", "icon-wormhole",
			"icon-megabottle", "icon-lion", "icon-dragon", "icon-hoverboard", "icon-stolencape", "icon-ufo", "icon-survival",
			"facebook-share", "twitter-share", "facebook-like", "twitter-follow", "youtube-subscribe",
			"resume_timer_11", "resume_timer_12", "resume_timer_13" })
		{
			Resources.Add(Tex(name));
		}
	}

	public static void Build(int level)
	{
		// Any level other than 0 builds the game scene.
		if (level == 0) MenuScene();
		else GameScene();
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		// The parent is set before localPosition, so the coordinates are relative to the parent;
		// with no parent they are world coordinates.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static Mesh Box(float width, float height, float depth, float y = 0)
	{
		var corners = new List<Vector3>();
		for (int i = 0; i < 8; i++)
		{
			// Bit 0 of i picks the x side, bit 1 the y side and bit 2 the z side. The y argument
			// shifts the centre: Box(8, 15, 8, 7.5) spans y 0 to 15. The mesh gets vertices only.
			corners.Add(new Vector3((i & 1) == 0 ? -width / 2 : width / 2, y + ((i & 2) == 0 ? -height / 2 : height / 2), (i & 4) == 0 ? -depth / 2 : depth / 2));
		}
		return new Mesh { vertices = corners.ToArray() };
	}

	static void Audio()
	{
		var audio = Make("Audio");
		audio.AddComponent<AudioController>().listener = audio.AddComponent<AudioListener>();
	}

	/// <summary>
	/// Every menu screen shares the same skin, background and scroll settings. With clouds on, it
	/// gets two clouds, at speeds 0.02 and 0.03, starting at (0.2, 0.8) and (0.7, 0.7); the pause
	/// menu passes false.
	/// </summary>
	static MenuScreen Menu(string name, string header, bool clouds = true)
	{
		var screen = Make(name).AddComponent<MenuScreen>();
		screen.menuSkin = MenuSkin;
		screen.background = Tex("menu-background");
		screen.clouds = new List<MenuScreen.MenuCloud>();
		for (int i = 0; clouds && i < 2; i++)
		{
			screen.clouds.Add(new MenuScreen.MenuCloud { image = Tex("cloud"), speed = 0.02f + 0.01f * i, startingPos = new Vector2(0.2f + 0.5f * i, 0.8f - 0.1f * i) });
		}
		screen.cloudsSize = 0.002f;
		screen.header = new MenuScreen.MenuText { font = Fnt("header font"), position = new Vector2(0.5f, 0.95f), text = header };
		screen.scrollViewRect = new Rect(0, 90, 320, 320);
		screen.scrollHeight = 800;
		screen.storeArrow = Tex("menuStoreArrow");
		screen.scrollSmoothness = 5;
		return screen;
	}

	/// <summary>
	/// BackRect is shared by the Options, Stats, Store and Locations back buttons; TopBackRect is
	/// used only by the coins menu.
	/// </summary>
	static readonly Rect BackRect = new Rect(0, 430, 100, 36);
	static readonly Rect TopBackRect = new Rect(-120, 20, 70, 30);

	/// <summary>
	/// Each menu controller is added to the object that holds its MenuScreen, and
	/// SelectModeSceneController gets the six screens.
	/// </summary>
	static void MenuScene()
	{
		Audio();
		Make("Stats").AddComponent<StatsController>();
		Make("Achievements").AddComponent<AchievementsController>();
		Make("Input").AddComponent<InputController>();
		var scene = Make("SelectModeScene").AddComponent<SelectModeSceneController>();
		// One options skin object is shared by the Options, Store and Coins menus.
		GUISkin options = Skin("options skin");

		scene.mainMenu = Menu("Main Menu", "Gangnam Run");
		var main = scene.mainMenu.gameObject.AddComponent<MainMenuController>();
		main.menuSkin = MenuSkin;
		main.buttonsSize = new Vector2(120, 40);
		main.buttonsPos = new Vector2(0, 200);
		main.buttonsPaddingY = 50;
		main.presentsTexture = Tex("presents");
		main.presentsTextureWidth = 200;

		scene.optionsMenu = Menu("Options", "Options");
		var optionsMenu = scene.optionsMenu.gameObject.AddComponent<OptionsController>();
		optionsMenu.menuSkin = MenuSkin;
		optionsMenu.optionsMenuSkin = options;
		optionsMenu.optionsPos = new Vector2(0, 120);
		optionsMenu.optionsPadding = new Vector2(90, 60);
		optionsMenu.sliderThumbSize = 20;
		optionsMenu.backButtonRect = BackRect;

		scene.statsMenu = Menu("Stats", "Stats");
		var stats = scene.statsMenu.gameObject.AddComponent<StatsMenuController>();
		stats.menuSkin = MenuSkin;
		stats.inGameSkin = InGameSkin;
		stats.singleHeaderRect = new Rect(0, 70, 200, 30);
		stats.singleTextRect = new Rect(0, 110, 240, 30);
		stats.singleTextPadding = new Vector2(120, 35);
		stats.totalHeaderRect = new Rect(0, 230, 200, 30);
		stats.totalTextRect = new Rect(0, 270, 240, 30);
		stats.totalTextPadding = new Vector2(120, 35);
		stats.buttonBackRect = BackRect;

		scene.storeMenu = Menu("Store", "Upgrades");
		var store = scene.storeMenu.gameObject.AddComponent<StoreMenuController>();
		store.menuSkin = MenuSkin;
		store.inGameSkin = InGameSkin;
		store.optionsSkin = options;
		// All three store fonts are one and the same placeholder.
		store.bottlesFont = store.buttonNameFont = store.descriptionFont = Fnt("store font");
		store.bottlesRect = new Rect(45, 22, 120, 30);
		store.bottlesIconRect = new Rect(12, 24, 26, 26);
		store.bannerRect = new Rect(100, 12, 100, 36);
		store.getBottlesButtonRect = new Rect(100, 52, 100, 30);
		store.backButtonRect = BackRect;
		// The plain row is 60 high; the checked row is 90 high and has a wider description rect.
		// Everything else comes from StoreRow.
		store.buttonsInfo = StoreRow(60, new Rect(-45, 28, 110, 30));
		store.buttonsCheckedInfo = StoreRow(90, new Rect(-20, 58, 200, 30));
		store.labelsRect = new Rect(0, 0, 200, 30);
		store.labelsTopPadding = 80;
		store.labelsBottomPadding = 35;
		store.buttonsPadding = 70;
		store.buttonBackground = Tex("row");
		store.iconBackground = Tex("icon-background");
		store.bottleIcon = Tex("coin");
		store.levelIconOn = Tex("level-on");
		store.levelIconOff = Tex("level-off");
		store.bannerTexture = Tex("banner-upgrade-everything");
		// Thanks to the cache, the banner style's background is the same texture object as
		// bannerTexture.
		store.customGUIStyle = new GUIStyle { normal = { background = store.bannerTexture } };

		scene.bottlesMenu = Menu("Coins", "Get Coins");
		var coins = scene.bottlesMenu.gameObject.AddComponent<BottlesMenuController>();
		coins.menuSkin = MenuSkin;
		coins.optionsSkin = options;
		coins.inGameSkin = InGameSkin;
		coins.buttonBackground = Tex("row");
		coins.buttonNameFont = Fnt("store font");
		coins.buttonsInfo = new BottlesMenuController.BottlesButtonInfo
		{
			backgroundRect = new Rect(0, 0, 300, 30), nameRect = new Rect(20, 2, 100, 26), iconRect = new Rect(15, 2, 26, 26),
			iconPadding = new Rect(0, 0, 4, 0), bottlesRect = new Rect(150, 2, 55, 26), priceRect = new Rect(205, 2, 45, 26),
			buyButtonRect = new Rect(255, 2, 50, 26), priceFont = Fnt("store font")
		};
		coins.seriesInfo = new MenuScreen.ButtonsSeriesInfo
		{
			labelRect = new Rect(0, 0, 200, 25), labelBottomPadding = 30, labelTopPadding = 36, buttonsPadding = new Rect(0, 0, 0, 34)
		};
		coins.backButtonRect = TopBackRect;
		coins.bannerRect = new Rect(110, 20, 80, 30);
		coins.customGUIStyle = new GUIStyle { normal = { background = Tex("banner-coins") } };

		scene.locationMenu = Menu("Locations", "Locations");
		var locations = scene.locationMenu.gameObject.AddComponent<LocationMenuController>();
		// Location textures go in order: town first, then hard mode.
		locations.locationsTextures = new List<Texture2D> { Tex("location-town"), Tex("location-hard-mode") };
		locations.locationsSize = new Vector2(200, 220);
		locations.locationsPadding = new Rect(60, 80, 0, 0);
		locations.lockTexture = Tex("lock");
		locations.lockedRect = new Rect(-60, 80, 60, 60);
		locations.menuSkin = MenuSkin;
		locations.buttonBackRect = BackRect;
		locations.buttonBackground = Tex("row");
		locations.buttonNameFont = Fnt("store font");
		locations.noBordersSkin = Skin("no borders skin");
	}

	/// <summary>
	/// Only the row height and the description rect vary; the other rects are shared by both store
	/// row layouts.
	/// </summary>
	static StoreMenuController.StoreButtonInfo StoreRow(float height, Rect description)
	{
		return new StoreMenuController.StoreButtonInfo
		{
			backgroundRect = new Rect(0, 0, 300, height), nameRect = new Rect(-50, 2, 90, 22), iconRect = new Rect(-125, 5, 50, 50),
			bottlesRect = new Rect(40, 15, 60, 30), descriptionRect = description, bottleIconRect = new Rect(82, 22, 16, 16),
			levelIconRect = new Rect(-90, 30, 12, 12), levelIconPaddingX = 14, buyButtonRect = new Rect(120, 15, 50, 30)
		};
	}

	// ---- level 1 ----

	static GUIText Text(string name, Transform parent, float x, float y, TextAnchor anchor)
	{
		var text = Make(name, parent, x, y).AddComponent<GUIText>();
		text.anchor = anchor;
		text.font = Fnt("in-game font");
		return text;
	}

	static GUITexture Image(string name, Transform parent, float x, float y, Texture2D texture)
	{
		var image = Make(name, parent, x, y).AddComponent<GUITexture>();
		image.texture = texture;
		// White keeps the image fully opaque; callers that need it hidden lower alpha or disable
		// it afterwards.
		image.color = Color.white;
		return image;
	}

	/// <summary>
	/// Makes a root/ModelHolder/Model hierarchy with seven one-second animation clips and Rig and
	/// Mesh children, then turns the root into a prefab.
	/// </summary>
	static GameObject Character(string name)
	{
		var root = Make(name);
		var model = Make("Model", Make("ModelHolder", root.transform).transform);
		var animation = model.AddComponent<Animation>();
		foreach (string clip in new[] { "flying", "jump", "bend", "right", "left", "fall", "fallBoth" })
		{
			animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
		}
		Make("Rig", model.transform);
		var mesh = Make("Mesh", model.transform);
		mesh.AddComponent<MeshFilter>().mesh = Box(2, 2, 3);
		mesh.AddComponent<MeshRenderer>();
		return Engine.MakePrefab(root);
	}

	static Building House(string name, Building.BuildingType type, float width, float height, float depth)
	{
		var go = Make(name);
		// The box is shifted up by half its height, so the building's base sits at y 0.
		go.AddComponent<MeshFilter>().mesh = Box(width, height, depth, height / 2);
		var renderer = go.AddComponent<MeshRenderer>();
		var survival = go.AddComponent<SurvivalObject>();
		survival.normalTexture = Tex(name);
		survival.survivalTexture = Tex(name + "-survival");
		survival.renderers = new List<Renderer> { renderer };
		var building = go.AddComponent<Building>();
		building.buildingType = type;
		building.length = depth;
		// Only BackgroundLeft buildings are turned to face the road on the left.
		building.rotateLeft = type == Building.BuildingType.BackgroundLeft;
		Engine.MakePrefab(go);
		return building;
	}

	static BuildingsController.Environment Environment(Env type, float xDistance, bool straightRoad, params Building[] buildings)
	{
		return new BuildingsController.Environment
		{
			Type = type, buildings = buildings.ToList(), lenght = 200, period = 2, xDistance = xDistance, straightRoad = straightRoad
		};
	}

	// Trigger boxes (x, y, width, height, depth) in the obstacle's space; a path's last part names the box.
	static Obstacle Prefab(string name, Type type, Way way, Obstacle.ObstacleWidth width, float frequency, Env[] environments, float lenght,
		params object[] boxes)
	{
		// Boxes come in groups of six: path, x, y, width, height, depth. The numbers must be
		// passed boxed as floats (0f, not 0), because each one is unboxed with a float cast. The
		// count must be a multiple of six.
		var root = Make(name);
		var obstacle = root.AddComponent<Obstacle>();
		obstacle.Type = type;
		obstacle.AvoidWay = way;
		obstacle.Width = width;
		// Items, which use Way.None, sit at character level; everything else is on the ground.
		obstacle.Position = way == Way.None ? Obstacle.ObstaclePosition.CharacterLevel : Obstacle.ObstaclePosition.OnGround;
		obstacle.Frequency = frequency;
		obstacle.environmentTypes = environments.ToList();
		obstacle.lenght = lenght;
		for (int i = 0; i < boxes.Length; i += 6)
		{
			Transform parent = root.transform;
			string[] path = ((string)boxes[i]).Split('/');
			foreach (string part in path.Take(path.Length - 1))
			{
				// Path parts that already exist are reused, so "ModelHolder/box1" and
				// "ModelHolder/box3" share one ModelHolder.
				parent = parent.FindChild(part) ?? Make(part, parent).transform;
			}
			var box = Make(path.Last(), parent, (float)boxes[i + 1], (float)boxes[i + 2]).AddComponent<BoxCollider>();
			box.size = new Vector3((float)boxes[i + 3], (float)boxes[i + 4], (float)boxes[i + 5]);
			box.isTrigger = true;
		}
		return obstacle;
	}

	static Obstacle Arc(string name, Type type, float frequency, Env[] environments, params int[] walls)
	{
		var boxes = new List<object>();
		foreach (int stripe in walls)
		{
			// Stripes -1, 0 and 1 become box1 to box3, at x = stripe * 9.5, the runner's stripe
			// width. ArcLeft passes 0 and 1, so walls stand at x 0 and 9.5, and stripe -1 is left
			// open.
			boxes.AddRange(new object[] { "ModelHolder/box" + (stripe + 2), stripe * 9.5f, 12.5f, 8f, 25f, 2f });
		}
		Obstacle arc = Prefab(name, type, Way.Aside, Obstacle.ObstacleWidth.AllStripes, frequency, environments, 0, boxes.ToArray());
		for (int stripe = -1; stripe <= 1; stripe++)
		{
			// Planes are made for all three stripes, under the ModelHolder the walls created; this
			// needs at least one wall.
			Make("plane0" + (stripe + 2), arc.transform.FindChild("ModelHolder"), stripe * 9.5f, 12.5f);
		}
		return arc;
	}

	static Obstacle Dragon(string name, Type type, Way way, Obstacle.ObstacleWidth width, float frequency, Env[] environments, float startX, float speed)
	{
		// One Body trigger box. ConstantMotion moves the dragon along local -z at the given speed,
		// and the crossing dragons pass 0. startX goes to DragonController.acrossStartX.
		Obstacle dragon = Prefab(name, type, way, width, frequency, environments, 0, "Body", 0f, 12.5f, 6f, 5f, 6f);
		dragon.gameObject.AddComponent<DragonController>().acrossStartX = startX;
		var motion = dragon.gameObject.AddComponent<ConstantMotion>();
		motion.local = true;
		motion.position = new Vector3(0, 0, -speed);
		return dragon;
	}

	static Obstacle Item(string name, Type type, float frequency)
	{
		// Items are a 3 x 3 x 3 trigger at the origin, limited to one stripe and to no
		// environment.
		return Prefab(name, type, Way.None, Obstacle.ObstacleWidth.OneStripe, frequency, new Env[0], 0, "Trigger", 0f, 0f, 3f, 3f, 3f);
	}

	static void GameScene()
	{
		Env[] all = { Env.Town, Env.RiseField, Env.Mountains };
		var properties = Make("Properties");
		var sounds = properties.AddComponent<SoundsProperties>();
		// Each public AudioClip field of SoundsProperties gets a clip named after the field.
		foreach (var field in typeof(SoundsProperties).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
		{
			field.SetValue(sounds, Clip(field.Name));
		}

		var speed = properties.AddComponent<SpeedProperties>();
		speed.forwardMinMovingSpeed = 20;
		speed.forwardMaxMovingSpeed = 40;
		speed.speedIncreasingTime = 120;
		speed.obstaclesFreqFrequence = 0.1f;
		speed.obstaclesFreqMin = 0.05f;
		speed.obstaclesFreqMax = 0.2f;
		speed.obstaclesFreqChangeCoefficient = 1.005f;
		speed.doubleStripeFreqFrequence = 0.1f;
		speed.doubleStripeFreqMin = 0.05f;
		speed.doubleStripeFreqMax = 0.3f;
		speed.doubleStripeFreqChangeCoefficient = 1.01f;
		speed.movingUpTime = 0.8f;
		speed.movingDownTime = 0.8f;
		speed.movingUpAltitude = 6;
		speed.movingDownAltitude = -4;
		speed.movingUpXRotation = -10;
		speed.movingDownXRotation = 10;
		speed.cameraDeltaY = -7;
		// This camera place repeats the FollowingCamera's offset and tilt set below.
		speed.CameraTransform = Make("Camera Place", null, 0, 20, -15).transform;
		speed.CameraTransform.rotation = Quaternion.Euler(25, 0, 0);
		speed.PersonTransform = Make("Person Place", null, 0, 12, 0).transform;

		var terrainProperties = properties.AddComponent<TerrainProperties>();
		terrainProperties.destroyingDistance = 40;
		terrainProperties.curveParts = 20;
		terrainProperties.straightParts = 30;
		terrainProperties.roadTexture = Tex("road");
		terrainProperties.roadTextureScale = new Vector2(1, 0.25f);
		terrainProperties.roadMaterialColor = Color.white;
		terrainProperties.roadWidth = 30;
		terrainProperties.roadAngle = 1;
		terrainProperties.curve = true;

		var skyboxes = properties.AddComponent<SkyboxesProperties>();
		skyboxes.normalSkybox = Asset<Material>("skybox");
		skyboxes.survivalSkybox = Asset<Material>("skybox-survival");

		var characters = properties.AddComponent<CharactersProperties>();
		characters.TheFatDragonAnimation = Character("TheFatDragon");
		characters.HoverBoardAnimation = Character("HoverBoard");
		characters.StolenCapeAnimation = Character("StolenCape");
		characters.UFOFromPlutoAnimation = Character("UFOFromPluto");
		characters.RoosterAnimation = Character("Rooster");

		// Town has the widest mix of buildings; Mountains stand 40 from the road's middle, the
		// farthest of the three.
		properties.AddComponent<EnvironmentProperties>().environments = new List<BuildingsController.Environment>
		{
			Environment(Env.Town, 24, false, House("House", Building.BuildingType.BackgroundLeft, 8, 15, 8),
				House("Tower", Building.BuildingType.BackgroundLeft, 8, 25, 8), House("Temple", Building.BuildingType.BackgroundLeft, 12, 10, 12)),
			Environment(Env.RiseField, 26, true, House("Paddy", Building.BuildingType.Risefield, 12, 1, 8),
				House("Hut", Building.BuildingType.Risefield, 6, 5, 6)),
			Environment(Env.Mountains, 40, false, House("Mountain", Building.BuildingType.Mountain, 20, 40, 20)),
		};

		var obstacles = new List<Obstacle>
		{
			Prefab("Roadblock", Type.Obstacle, Way.Aside, Obstacle.ObstacleWidth.OneStripe, 1f, all, 0, "Block", 0f, 10f, 7f, 20f, 2f),
			Arc("Arc", Type.Arc, 1f, all, -1, 0, 1),
			Arc("ArcLeft", Type.ArcLeft, 0, new Env[0], 0, 1),
			Arc("ArcMiddle", Type.ArcMiddle, 0, new Env[0], -1, 1),
			Arc("ArcRight", Type.ArcRight, 0, new Env[0], -1, 0),
			Prefab("Bridge", Type.Bridge, Way.Down, Obstacle.ObstacleWidth.AllStripes, 0.5f, new[] { Env.Town, Env.RiseField }, 8, "Deck", 0f, 16f, 30f, 8f, 6f),
			Prefab("ArcLanterns", Type.ArcLanterns, Way.Up, Obstacle.ObstacleWidth.AllStripes, 0.5f, new[] { Env.Town }, 0, "Lanterns", 0f, 10f, 30f, 8f, 2f),
			Prefab("DragonsFire", Type.DragonsFire, Way.Up, Obstacle.ObstacleWidth.AllStripes, 0.3f, new[] { Env.RiseField, Env.Mountains }, 0, "Fire", 0f, 6.5f, 30f, 13f, 3f),
			Dragon("Dragon", Type.Dragon, Way.Aside, Obstacle.ObstacleWidth.OneStripe, 0.5f, new[] { Env.Mountains }, 0, 15),
			Dragon("DragonRight", Type.DragonRight, Way.UpDown, Obstacle.ObstacleWidth.AllStripes, 0.3f, new[] { Env.Town, Env.Mountains }, 40, 0),
			Dragon("DragonLeft", Type.DragonLeft, Way.UpDown, Obstacle.ObstacleWidth.AllStripes, 0.3f, new[] { Env.RiseField, Env.Mountains }, -40, 0),
		};
		// Only the DragonsFire prefab gets a DragonsFireController.
		obstacles.First(o => o.Type == Type.DragonsFire).gameObject.AddComponent<DragonsFireController>();
		var items = new List<Obstacle>
		{
			Item("Bottle", Type.Alcohol, 0), Item("Portal", Type.Portal, 0.25f), Item("Claw", Type.Claw, 0.25f),
			Item("WineBooster", Type.WineBooster, 0.25f), Item("GoldenStaff", Type.GoldenStaff, 0.25f),
			Prefab("PortalEnd", Type.PortalEnd, Way.None, Obstacle.ObstacleWidth.AllStripes, 0, new Env[0], 0),
		};
		// Prefabs are made only after every child is in place, so the arc planes and trigger boxes
		// are part of them.
		foreach (Obstacle prefab in obstacles.Concat(items)) Engine.MakePrefab(prefab.gameObject);
		properties.AddComponent<HidrancesProperties>().obstacles = obstacles;
		properties.AddComponent<ItemsProperties>().obstacles = items;

		Audio();
		// The pool starts with no elements.
		Make("ObjectsPool").AddComponent<ObjectsPool>().elements = new List<ObjectsPool.PoolElement>();
		Make("Buildings").AddComponent<BuildingsController>();
		var game = Make("Game").AddComponent<GameController>();
		game.timeScale = 1;
		Make("Stats").AddComponent<StatsController>();
		Make("Achievements").AddComponent<AchievementsController>();
		var input = Make("Input").AddComponent<InputController>();
		Make("Obstacles").AddComponent<ObstaclesController>().startAtPart = 10;
		var terrain = Make("Terrain").AddComponent<TerrainController>();

		var ui = Make("UI");
		var inGame = Make("InGameMenu", ui.transform);
		game.scoreText = Text("Score", inGame.transform, 0.95f, 0.97f, TextAnchor.UpperRight);
		game.multiplierText = Text("Multiplier", inGame.transform, 0.95f, 0.93f, TextAnchor.UpperRight);
		game.bottlesText = Text("Coins", inGame.transform, 0.95f, 0.89f, TextAnchor.UpperRight);
		// Starts hidden; Host.Frames checks this flag to let real seconds pass during the resume
		// countdown.
		game.countdownTexture = Image("Countdown", null, 0.5f, 0.5f, null);
		game.countdownTexture.enabled = false;

		var controller = Make("PersonController");
		controller.AddComponent<ResettableObject>();
		// The person starts at the same height as Person Place.
		var person = Make("Person", controller.transform, 0, 12, 0);
		person.AddComponent<ResettableObject>();
		var character = Make("Character", person.transform);
		Make("Holder", character.transform);
		var effects = Make("SpecialEffects", character.transform);
		var rebirth = Make("RebirthEffect");
		rebirth.AddComponent<ParticleSystem>();
		var following = Make("FollowingCamera", controller.transform, 0, 20, -15);
		following.transform.localRotation = Quaternion.Euler(25, 0, 0);
		following.AddComponent<ResettableObject>();
		var flash = Image("Flash", null, 0.5f, 0.5f, Tex("flash"));
		// The flash image starts inactive.
		flash.gameObject.active = false;

		var runner = controller.AddComponent<PersonController>();
		runner.gameController = game;
		runner.person = person.transform;
		runner.followingCamera = following.AddComponent<Camera>();
		runner.personCamera = Make("PersonCamera", person.transform, 0, 1.5f, -0.5f).AddComponent<Camera>();
		runner.inputController = input;
		runner.terrainController = terrain;
		// The scene's own values, as SpeedProperties gives them at Start.
		runner.forwardMinMovingSpeed = speed.forwardMinMovingSpeed;
		runner.forwardMaxMovingSpeed = speed.forwardMaxMovingSpeed;
		runner.speedIncreasingTime = speed.speedIncreasingTime;
		runner.movingUpAltitude = speed.movingUpAltitude;
		runner.movingDownAltitude = speed.movingDownAltitude;
		// These match the obstacle layout: three stripes, -1 to 1, each 9.5 apart.
		runner.stripeWidth = 9.5f;
		runner.minStripe = -1;
		runner.maxStripe = 1;
		runner.asideMovingSpeed = 4;
		runner.followingCameraCoeficient = 0.5f;
		runner.collideRadius = 3;
		runner.flashTexture = flash.transform;
		runner.alcoholDecSpeed = 5;
		runner.alcoholText = Text("Alcohol", inGame.transform, 0.05f, 0.89f, TextAnchor.UpperLeft);
		runner.followingCameraSmoothRate = 10;
		// The rebirth effect is a prefab made from the scene object above.
		runner.specialEffects = new PersonController.SpecialEffectsInfo { RebirthEffect = Engine.MakePrefab(rebirth).transform };
		// Each name must be a public field of SpecialEffectsInfo, because GetField returns null
		// for an unknown name and SetValue then throws.
		foreach (string name in new[] { "MagnetEffect", "ShieldEffect", "WineBoosterEffect" })
		{
			var effect = Make(name, effects.transform).AddComponent<SpecialEffect>();
			effect.particles = new List<ParticleSystem> { effect.gameObject.AddComponent<ParticleSystem>() };
			effect.nonParticles = new List<Renderer>();
			effect.type = SpecialEffect.EffectType.Continuous;
			typeof(PersonController.SpecialEffectsInfo).GetField(name).SetValue(runner.specialEffects, effect);
		}
		// The terrain and the runner refer to each other, so both links are set here.
		terrain.personController = runner;

		var uiController = ui.AddComponent<UIController>();
		uiController.inGameMenu = inGame.transform;
		// The pause menu is built without clouds and moved under UI.
		uiController.pausedMenu = Menu("PauseMenu", "Paused", false).transform;
		uiController.pausedMenu.parent = ui.transform;
		uiController.deathScreenMenu = Make("DeathScreen", ui.transform).transform;
		uiController.alcoholBar = new UIController.ProgressBar
		{
			position = new Vector3(0.5f, 0.84f, 0), width = 0.3f,
			background = Image("BarBackground", inGame.transform, 0.5f, 0.84f, Tex("bar-background")),
			foreground = Image("BarForeground", inGame.transform, 0.5f, 0.84f, Tex("bar-foreground")),
		};
		uiController.pauseButton = Tex("pause");
		uiController.pauseButtonRect = new Rect(10, -210, 40, 40);
		uiController.goldenStaffIcon = Tex("icon-golden-staff");
		uiController.wormholeIcon = Tex("icon-wormhole");
		uiController.wineBoosterIcon = Tex("icon-megabottle");
		uiController.tigerClawIcon = Tex("icon-lion");
		uiController.bottleIcon = Tex("coin");
		// The power-up icon and the coin icon share one rect.
		uiController.powerUpIconRect = uiController.bottleIconRect = new Rect(120, 60, 40, 40);
		uiController.inGameSkin = InGameSkin;
		uiController.menuSkin = MenuSkin;
		uiController.pauseMenuLeftTextRect = uiController.deathScreenLeftTextRect = new Rect(-60, 120, 120, 25);
		uiController.pauseMenuRightTextRect = uiController.deathScreenRightTextRect = new Rect(60, 120, 120, 25);
		uiController.pauseMenuTextPadding = uiController.deathScreenTextPadding = 25;
		uiController.deathScreenTextRect = new Rect(0, 40, 300, 30);
		uiController.deathScreenScoreRect = new Rect(0, 75, 300, 40);
		// The death-screen text, the score and the right-hand text all share the in-game font
		// placeholder.
		uiController.deathScreenTextFont = uiController.deathScreenScoreFont = uiController.Rightfont = Fnt("in-game font");
		uiController.buttonsPaddingY = 50;
		uiController.buttonsSize = new Vector2(160, 40);
		uiController.pauseButtonsPos = new Vector2(0, 250);
		uiController.deathScreenTwitterRect = new Rect(-40, 380, 50, 50);
		uiController.deathScreenFacebookRect = new Rect(40, 380, 50, 50);
		uiController.deathScreenTwitterButton = Tex("twitter-button");
		uiController.deathScreenFacebookButton = Tex("facebook-button");

		var highscore = Image("NewHighscore", null, -1, 0.7f, Tex("new-highscore"));
		// Alpha 0 hides the new-highscore image, so Show leaves it out until it is faded in.
		highscore.color = new Color(1, 1, 1, 0);
		highscore.gameObject.AddComponent<NewHighscore>();
		var bottleSounds = Make("BottlesSounds").AddComponent<BottlesSoundsController>();
		bottleSounds.sourcesCount = 5;
		bottleSounds.deltaPitch = 0.05f;
	}
}
