/*
 * Runs the game's scripts without the engine. BuildScene creates each object deactivated, fills in
 * its fields and then activates them all in creation order. Host.Run and Host.Frame then advance
 * game time by 1/30 second per frame, calling Start, FixedUpdate, Update, coroutines and OnGUI on
 * the active scripts. Main mixes those frames with direct calls into Progress, Store, HUD and
 * Input, and prints the state after each step. The first frame has to run before anything is read,
 * because Savegame.StartGame is only called from Game.Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene with its inspector values, runs frames, makes the calls that the game's
/// other scripts would make, prints what happens and quits, which saves.
/// </summary>
public static class Program
{
	public static void Main ()
	{
		BuildScene();
		// One second is about 30 frames. The first of them runs Start on every awoken script,
		// Game.Start included, so the savegame has been started before the print below.
		Host.Run(1f);
		// The printed level is Progress.level + 1, the number the player sees, so level 0 prints
		// as 1.
		Console.WriteLine("== Loaded: level " + (Progress.level + 1) + ", xp " + Progress.xp + ", money " + Progress.money + ", money earned " + Progress.moneyTotal);

		Progress.AddXP(40);
		Progress.AddXP(40);
		Progress.AddMoney(100);
		// Both spend results are kept for the print below; the second asks for far more than the
		// 100 just added.
		bool spent = Progress.SpendMoney(30);
		bool overspent = Progress.SpendMoney(100000);
		// Half a second, about 15 frames, lets Update and coroutines react to the calls before the
		// state is read.
		Host.Run(0.5f);
		Console.WriteLine("== After the calls: level " + (Progress.level + 1) + ", xp " + Progress.xp + ", money " + Progress.money + ", money earned " + Progress.moneyTotal + ", spent 30: " + spent + ", spent 100000: " + overspent);
		Console.WriteLine("== Season: christmas " + SeasonManager.IsSeasonActive(Season.christmas) + ", easter " + SeasonManager.IsSeasonActive(Season.easter));

		// This sets HUD's active popup and calls Store.OnShow(true); from then on HUD.OnGUI draws
		// the store in every frame.
		HUD.OpenPopup(PopupType.box_store);
		Host.Run(2f);
		// GUI.BeginFrame clears GUI.drawn at the start of each frame, so the lines printed here
		// are only what the last frame of the run above drew.
		Console.WriteLine("== Shop popup (" + Store.numItemsAvailable + " animals to buy):");
		GUI.drawn.ForEach(Console.WriteLine);

		Store.OnBuy(AnimalType.pony);
		// Actions sent through Host.Post, such as UnitySendMessage calls, run only at the start of
		// a frame, so frames must run before the purchase's outcome is read.
		Host.Run(1f);
		Console.WriteLine("== Bought pony: " + Store.GetItem(AnimalType.pony).bought + ", in the park: " + ParkManager.IsAnimalAvailable(AnimalType.pony) + ", shop open: " + (HUD.GetActivePopup() == PopupType.box_store));

		Store.RestoreTransactions();
		Host.Run(1f);
		Console.WriteLine("== Restored, animals to buy: " + Store.numItemsAvailable);

		// GameObject.Find skips inactive and destroyed objects; Snowglobe was activated at the end
		// of BuildScene, so it is found.
		ParticleSystem snow = GameObject.Find("Snowglobe").GetComponent<ParticleSystem>();
		// About 450 frames pass with acceleration left at its zero default before the snow state
		// is first printed.
		Host.Run(15f);
		Console.WriteLine("== Snow after the start: " + snow.enableEmission);
		for (int i = 0; i < 30; i++)
		{
			// The x acceleration alternates 0, 1, 0, 1, a change of 1 per frame, against the
			// maxShakeDiff of 3 set in BuildScene.
			Input.acceleration = new Vector3(i % 2, 0f, 0f);
			Host.Frame();
		}
		Console.WriteLine("== Snow while shaking: " + snow.enableEmission + ", rate " + snow.emissionRate);

		// Quit only sends OnApplicationQuit and runs no frame, so actions posted or objects
		// destroyed after the last frame are never processed.
		Host.Quit();
	}

	/// <summary>
	/// Creates the scene's objects; each one is activated (Awake) once its inspector values are set.
	/// </summary>
	public static void BuildScene ()
	{
		// Nothing here is awake yet: Add puts each object on the inactive list, so every field
		// below is set before that object's Awake.
		Savegame savegame = Add<Savegame>("Savegame");
		savegame.savegameName = "park";
		savegame.savegameKey = "d7Fq2LzX9wPa";
		Add<Game>("Game");

		// Progress takes the longer route through Inactive so that an AudioSource is attached
		// before it, where its audio property finds it.
		GameObject progressObject = Inactive("Progress");
		progressObject.AddComponent<AudioSource>();
		Progress progress = progressObject.AddComponent<Progress>();
		// Progress and Store are ISavedata scripts stored under the separate saveId values 1 and
		// 2.
		progress.saveId = 1;
		progress.soundLevelUp = new AudioClip { name = "level_up" };
		progress.soundXP = new AudioClip { name = "xp" };
		progress.soundGold = new AudioClip { name = "gold" };
		progress.styleStar = new GUIStyle { fixedWidth = 80f, fixedHeight = 40f };
		progress.timeFlyingXP = 1.5f;
		progress.wayFlyingXP = 120f;
		progress.offsetFlyingXP = -40f;

		Add<DayManager>("DayManager");
		SeasonManager seasonManager = Add<SeasonManager>("SeasonManager");
		seasonManager.overrideDate = new GameTime(new DateTime(2013, 12, 24));

		LocaManager loca = Add<LocaManager>("LocaManager");
		loca.supportedLocales = new string[] { "en", "de", "cn", "ja" };
		loca.mappings = new LocaManager.LocaMapping[] { new LocaManager.LocaMapping { requestedLoca = "lb", usedLoca = "de" } };

		Add<GuiScaling>("GuiScaling");
		Add<FocusManager>("FocusManager");
		Add<HUD>("HUD");
		// With one state needing levelUp, Tutorial.OnAction moves actState from 0 to 1 on the
		// first level-up. Later actions leave it at 1, since it then equals states.Length.
		Add<Tutorial>("Tutorial").states = new TutState[] { new TutState { requiredAction = ActionType.levelUp, loca = "tut_level" } };
		// DecoShop.CountNew counts the entries equal to the shown level: shown level 2 gives
		// numNew 2, level 3 gives 1 and level 4 gives 0.
		Add<DecoShop>("DecoShop").unlockLevels = new int[] { 2, 2, 3, 5 };

		// Camera.main finds this Camera. With orthographicSize 5 on an 800-pixel-high screen, one
		// world unit is 80 pixels, so the snowglobe at (0, 1) maps to screen point (640, 480).
		Add<CamControl>("Main Camera").gameObject.AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("Camera_Sleep").transform.position = new Vector3(0f, 1f, -10f);

		BuildStore();

		GameObject globe = Inactive("Snowglobe");
		globe.transform.position = new Vector3(0f, 1f, -5f);
		globe.AddComponent<ParticleSystem>();
		Snowglobe snowglobe = globe.AddComponent<Snowglobe>();
		snowglobe.maxShakeDiff = 3f;
		snowglobe.minEmissionRate = 0f;
		snowglobe.maxEmissionRate = 50f;

		// These objects are created active. Only dog_shadow goes through Add, so both transforms
		// are assigned before ShadowMover's Awake.
		new GameObject("projector").AddComponent<Projector>();
		Transform dog = new GameObject("dog").transform;
		Transform dogBack = new GameObject("dog_back").transform;
		ShadowMover shadow = Add<ShadowMover>("dog_shadow");
		shadow.transformDog = dog;
		shadow.transformDogBack = dogBack;

		// Awake runs in creation order, from Savegame first to dog_shadow last.
		foreach (GameObject gameObject in new List<GameObject>(inactive))
			gameObject.SetActive(true);
		inactive.Clear();
	}

	private static void BuildStore ()
	{
		// ItemStore and Store share one object and are awoken in that order. The products are
		// separate active objects, and AvailableItems holds only their GameObjects.
		GameObject storeObject = Inactive("ItemStore");
		ItemStore itemStore = storeObject.AddComponent<ItemStore>();
		itemStore.AvailableItems.Add(Product("pony", AnimalType.pony));
		itemStore.AvailableItems.Add(Product("pig", AnimalType.pig));
		itemStore.AvailableItems.Add(Product("goat", AnimalType.goat));

		Store store = storeObject.AddComponent<Store>();
		store.saveId = 2;
		// Style takes the left and top margins, then the fixed size; margins not set stay 0.
		store.styleGroup = Style(0, 80, 600f, 120f);
		store.styleGroup.margin.bottom = 10;
		store.styleFrame = Style(0, 0, 600f, 120f);
		store.styleIcon = Style(10, 10, 100f, 100f);
		store.styleBought = Style(470, 35, 120f, 50f);
		// GUI.Label appends a style's background name in brackets, so labels in this style print
		// with [bought].
		store.styleBought.normal.background = new Texture2D(120, 50) { name = "bought" };
		store.styleButton = Style(470, 35, 120f, 50f);
		store.styleButtonInactive = Style(470, 35, 120f, 50f);
		store.styleOffline = Style(470, 35, 120f, 50f);
	}

	private static GameObject Product (string _name, AnimalType _animal)
	{
		StoreItemEx product = new GameObject("product_" + _name).AddComponent<StoreItemEx>();
		// All three stores share one SKU per animal, for example animal_pony.
		product.appleSKU = product.amazonSKU = product.googleSKU = "animal_" + _name;
		product.NameLocaId = "title_" + _name;
		product.DescriptionLocaId = "desc_" + _name;
		product.priceLocaId = "price_" + _name;
		product.Icon = new Texture2D(100, 100) { name = "icon_" + _name };
		product.animalType = _animal;
		return product.gameObject;
	}

	private static GUIStyle Style (int _left, int _top, float _width, float _height)
	{
		GUIStyle style = new GUIStyle { fixedWidth = _width, fixedHeight = _height };
		style.margin.left = _left;
		style.margin.top = _top;
		return style;
	}

	/// <summary>
	/// Objects that BuildScene activates at its end.
	/// </summary>
	private static List<GameObject> inactive = new List<GameObject>();

	private static GameObject Inactive (string _name)
	{
		GameObject gameObject = new GameObject(_name);
		// The object is deactivated before any script is added, because AddComponent calls Awake
		// at once on an active object. Only the Transform added by the constructor is already
		// awake.
		gameObject.SetActive(false);
		inactive.Add(gameObject);
		return gameObject;
	}

	private static T Add<T> (string _name) where T : Component
	{
		return Inactive(_name).AddComponent<T>();
	}
}
