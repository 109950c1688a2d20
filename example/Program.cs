// The start: does the engine's part. It builds the game's two levels in code, with blank
// placeholder art, loads level 0 and runs the game with commands read from standard input:
//   wait SECONDS   runs the game for that many game seconds
//   mouse X Y      moves the mouse (screen pixels, origin at the bottom left)
//   click X Y      clicks there
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Registers the builders first, since loading looks a level up by index, then makes the save
	/// folder under the working directory; CreateDirectory leaves an existing one alone.
	/// </summary>
	public static void Main()
	{
		Levels.Register();
		Application.persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "saves", "data");
		Directory.CreateDirectory(Application.persistentDataPath);
		// LoadLevel only queues index 0; the frame below builds it at its end and runs the Awake
		// calls, and Start waits for the next frame.
		Application.LoadLevel(0);
		Engine.Frame();
		string line;
		// Reads commands until standard input ends: mouse only moves the pointer, which frames see
		// from the next wait or click on, and click runs one frame straight away.
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// At the fixed 0.1 seconds a frame, wait 2.5 runs 25 frames; a number float.Parse
			// cannot read throws, and nothing here catches it.
			if (words.Length == 2 && words[0] == "wait") Engine.Run(float.Parse(words[1]));
			else if (words.Length == 3 && words[0] == "mouse") Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f);
			else if (words.Length == 3 && words[0] == "click") { Input.Click(new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f)); Engine.Frame(); }
			else if (words.Length > 0) Console.WriteLine("commands: wait SECONDS, mouse X Y, click X Y");
		}
	}
}

/// <summary>
/// Builds both levels in code, the start screen at index 0 and the street at index 2, using the
/// layer numbers and camera spot below.
/// </summary>
public static class Levels
{
	public const int Width = 24, GridLayer = 8, BuildLayer = 9, VehicleLayer = 10;
	/// <summary>
	/// Cells lie 2 units apart at world (2x, 0, 2y), so x 23 falls between columns 11 and 12 and z
	/// 6 is over row 3, the road.
	/// </summary>
	public static readonly Vector3 CameraPosition = new Vector3(23f, 20f, 6f);
	public static GameManager.InputStyleType inputType = GameManager.InputStyleType.desktop;

	public static void Register()
	{
		Engine.RegisterLevel(0, StartScreen);
		Engine.RegisterLevel(2, Street);
	}

	// Where a cell of the street lies on the screen while the camera stands at its start.
	public static Vector3 ScreenOf(int x, int y)
	{
		// Inverts the camera's mapping of 0.05 world units a pixel around the screen centre: cell
		// (12, 3), at world x 24 and z 6, gives (width/2 + 20, height/2), and cell (0, 3) gives
		// (width/2 - 460, height/2).
		return new Vector3(Screen.width / 2f + (2f * x - CameraPosition.x) / 0.05f, Screen.height / 2f + (2f * y - CameraPosition.z) / 0.05f, 0f);
	}

	/// <summary>
	/// A blank texture of that pixel size; the Image2D's own width and height stay 0 until
	/// TextureUtils.fixImage2D scales them from it.
	/// </summary>
	static Image2D Image(string name, int width, int height)
	{
		return new Image2D { texture = new Texture2D(width, height) { name = name } };
	}

	static void StartScreen()
	{
		// The start screen is a single object holding SaveManager and ConfigLoad, with images
		// sized against the 1280x720 base TextureUtils scales from.
		GameObject start = new GameObject("Start");
		start.AddComponent<SaveManager>();
		ConfigLoad config = start.AddComponent<ConfigLoad>();
		config.skin = new GUISkin { name = "skin" };
		config.background = Image("background", 1280, 720);
		config.buttonEnglish = Image("button_english", 300, 80);
		config.buttonPortugues = Image("button_portugues", 300, 80);
		config.commanager = Image("logo_publisher", 400, 200);
		config.zenderix = Image("logo_studio", 300, 100);
	}

	static GameObject Child(GameObject parent, string name, Vector3 offset)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.position = parent.transform.position + offset;
		return child;
	}

	static Material Mat(string name) { return new Material { name = name }; }

	static Build BuildPrefab(int id, string name, Build.BuildTypeStyle type, Build.BuildCategory category, bool daily, int cost, int size)
	{
		// A template no level holds, so it gets no Awake, Start or Update; size counts cells of 2
		// units, so size 2 gives a 4 by 2 by 4 box on BuildLayer over 2 by 2 cells.
		GameObject g = Engine.Prefab(name);
		g.layer = BuildLayer;
		g.AddComponent<Collider>().size = new Vector3(2f * size, 2f, 2f * size);
		Build build = g.AddComponent<Build>();
		build.buildType = type;
		build.doorBehind = Child(g, "doorBehind", new Vector3(-1f, 0f, 0f)).transform;
		bool staffed = type == Build.BuildTypeStyle.store || type == Build.BuildTypeStyle.service;
		build.properties = new Build.BuildProperties {
			id = id, cost = cost, size = new Vector2(size, size), isDailyStore = daily, category = category,
			timeToPrepare = TimerManager.secondEquivalenceHour * 2, employeeCost = 300, capacity = 4,
			contractOneAutomatic = staffed, ico = new Texture2D(64, 64) { name = name + "_icon" },
			prices = new[] { 10, 15, 20 }, stock = new[] { 60, 120, 200 }, employees = new[] { 2, 3, 4 }, publicity = new[] { 0 }
		};
		return build;
	}

	static T Walker<T>(string name, string tag) where T : MonoBehaviour, new()
	{
		GameObject g = Engine.Prefab(name);
		g.tag = tag;
		g.AddComponent<Animation>();
		return g.AddComponent<T>();
	}

	static Transform Cloth(GameObject owner)
	{
		GameObject cloth = Child(owner, "itemCloth", Vector3.zero);
		cloth.AddComponent<Renderer>();
		return cloth.transform;
	}

	/// <summary>
	/// While this runs, every MonoBehaviour added outside the templates is queued and gets Awake
	/// only after it returns, in the order added, so all the fields set below are in place when the
	/// managers wake.
	/// </summary>
	static void Street()
	{
		// The grid: lots (rows 0-1, 5-6), sidewalks (2, 4) and the road (3), with crossings.
		GameObject path = new GameObject("Pathfinding") { tag = "Pathfinding" };
		path.AddComponent<PathfindingControl>();
		PathfindingGrid[,] cells = new PathfindingGrid[Width, 7];
		for (int y = 0; y < 7; y++)
			for (int x = 0; x < Width; x++)
			{
				GameObject c = Child(path, "cell " + x + "," + y, new Vector3(2f * x, 0f, 2f * y));
				c.layer = GridLayer;
				// A thin box one cell wide on GridLayer, so a downward ray through the grid mask
				// lands on the cell below it.
				c.AddComponent<Collider>().size = new Vector3(2f, 0.2f, 2f);
				PathfindingGrid cell = cells[x, y] = c.AddComponent<PathfindingGrid>();
				cell.x = x;
				cell.y = y;
				cell.type = y == 3 ? PathfindingGrid.gridType.road : y == 2 || y == 4 ? PathfindingGrid.gridType.sidewalk : PathfindingGrid.gridType.nothing;
				// Road cells at columns 0, 12 and 23 also count as sidewalk, because findPath
				// accepts a cell whose type or type2 matches, which lets sidewalk walkers cross
				// there.
				if (y == 3 && (x == 0 || x == Width / 2 || x == Width - 1)) cell.type2 = PathfindingGrid.gridType.sidewalk;
			}

		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = CameraPosition;
		cam.AddComponent<Camera>();
		CameraControl control = cam.AddComponent<CameraControl>();
		control.bountyStart = new GameObject("boundStart").transform;
		control.bountyStart.position = new Vector3(13f, 20f, 0f);
		control.bountyEnd = new GameObject("boundEnd").transform;
		control.bountyEnd.position = new Vector3(33f, 20f, 12f);
		control.layerToWalk = 1 << GridLayer;

		// The managers share this object, and BuildManager and UserInterface reach their
		// neighbours with GetComponent, so they must stay on it together.
		GameObject game = new GameObject("GameController") { tag = "GameController" };
		game.AddComponent<GameManager>().inputType = inputType;
		SaveManager save = game.AddComponent<SaveManager>();
		BuildManager builds = game.AddComponent<BuildManager>();
		ConstructManager construct = game.AddComponent<ConstructManager>();
		EventManager events = game.AddComponent<EventManager>();
		ResearchManager research = game.AddComponent<ResearchManager>();
		AudioSource source = game.AddComponent<AudioSource>();
		AudioManager audio = game.AddComponent<AudioManager>();
		UserInterface ui = game.AddComponent<UserInterface>();
		game.AddComponent<InfoManager>();
		CarManager cars = game.AddComponent<CarManager>();
		PersonsManager persons = game.AddComponent<PersonsManager>();

		Build bakery = BuildPrefab(0, "bakery", Build.BuildTypeStyle.store, Build.BuildCategory.food, true, 1000, 2);
		Build bar = BuildPrefab(1, "nightBar", Build.BuildTypeStyle.store, Build.BuildCategory.drink, false, 1200, 2);
		Build clothing = BuildPrefab(2, "clothingStore", Build.BuildTypeStyle.store, Build.BuildCategory.clothing, true, 1500, 2);
		Build cinema = BuildPrefab(3, "cinema", Build.BuildTypeStyle.service, Build.BuildCategory.entertainment, true, 2000, 2);
		Build park = BuildPrefab(4, "park", Build.BuildTypeStyle.environment, Build.BuildCategory.nothing, true, 300, 1);
		construct.stores = new[] { bakery, bar, clothing };
		construct.services = new[] { cinema };
		construct.environment = new[] { park };
		construct.IAHouse = BuildPrefab(5, "rivalStore", Build.BuildTypeStyle.environment, Build.BuildCategory.nothing, true, 0, 2);
		save.listBuilds.AddRange(new[] { bakery, bar, clothing, cinema, park, construct.IAHouse });
		GameObject marker = Engine.Prefab("gridItem");
		marker.AddComponent<Renderer>();
		construct.gridItem = marker.transform;
		construct.gridAllow = Mat("gridAllow");
		construct.gridDeny = Mat("gridDeny");
		construct.gridDoor = Mat("gridDoor");
		construct.gridLayer = 1 << GridLayer;
		construct.constructoids = new[] { Engine.Prefab("constructoid") };
		// The rival's lot: the 2 by 2 cells at columns 20-21, rows 5-6, plus sidewalk cell (20,
		// 4); the orientation (0, -1) is the step from the door at row 5 to that cell.
		construct.IAGridPositions = new[] { new IAGridPosition {
			grids = new[] { cells[20, 5], cells[21, 5], cells[20, 6], cells[21, 6], cells[20, 4] },
			door = cells[20, 5], orientationX = 0, orientationY = -1 } };

		builds.peopleWays = new[] { new Vector2(0, 2), new Vector2(Width - 1, 2), new Vector2(0, 4), new Vector2(Width - 1, 4), new Vector2(Width / 2, 4) };
		builds.busWay = new VehicleWays { ways = new[] {
			new BuildManager.Ways { start = new Vector2(0, 3), end = new Vector2(Width / 2, 3) },
			new BuildManager.Ways { start = new Vector2(Width / 2, 3), end = new Vector2(Width - 1, 3) } } };
		builds.holiday = new[] { new BuildManager.Holiday { id = 0, warningDay = 3, warningMonth = 1 } };
		builds.creditsBank = 8000;

		Npcs thief = Walker<Npcs>("thief", "trief");
		thief.typeWalk = PathfindingGrid.gridType.sidewalk;
		events.ladrao = thief;
		Npcs rioter = Walker<Npcs>("rioter", "Untagged");
		rioter.typeWalk = PathfindingGrid.gridType.sidewalk;
		rioter.isRiotman = true;
		events.riotmans = rioter;

		research.precreated = new System.Collections.Generic.List<ResearchManager.Research> {
			new ResearchManager.Research { id = 0, cost = 500, timeToComplete = 30 },
			new ResearchManager.Research { id = 1, cost = 800, timeToComplete = 60, need_id = 0 } };
		research.listOfMissions.Add(new ResearchManager.Missions(0, 0, 500) { id = 0 });
		research.listOfMissions.Add(new ResearchManager.Missions(1, 12000, 1000) { id = 1, showType = ResearchManager.Missions.MissionType.money, showNumber = 8000 });
		research.listOfMissions.Add(new ResearchManager.Missions(0, 3, 1500) { id = 2, showNumber = 2 });
		research.lendingOptions = new[] { 1000, 5000, 10000 };

		audio.sourceOfAudio = source;
		// Fills every public AudioClip field of AudioManager with a blank clip named after the
		// field, so a new clip field needs no change here.
		foreach (System.Reflection.FieldInfo f in typeof(AudioManager).GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, new AudioClip { name = f.Name });

		Vehicle bus = Walker<Vehicle>("bus", "Untagged");
		bus.typeWalk = PathfindingGrid.gridType.road;
		bus.isBus = true;
		bus.personVelocity = 4f;
		bus.cloths = new[] { Mat("bus_yellow") };
		bus.itemCloth = Cloth(bus.gameObject);
		// The bus stops on the middle crossing (12, 3), where its two road legs meet, and lets
		// people out on the sidewalk cell just below it, (12, 2).
		bus.dropIn = new Vector2(Width / 2, 3);
		bus.dropPeople = new Vector2(Width / 2, 2);
		bus.vehicleMask = 1 << VehicleLayer;
		cars.bus = bus;

		Person person = Walker<Person>("person", "Untagged");
		person.typeWalk = PathfindingGrid.gridType.sidewalk;
		person.cloths = new[] { Mat("cloth_blue"), Mat("cloth_red") };
		person.itemCloth = Cloth(person.gameObject);
		persons.persons = new[] { person.transform };
		persons.ways = new[] {
			new PersonsManager.GridWays { startPosX = 0, startPosY = 2, endPosX = Width - 1, endPosY = 2 },
			new PersonsManager.GridWays { startPosX = Width - 1, startPosY = 4, endPosX = 0, endPosY = 4 } };
		// A pool of 12 clients cloned from the person template at stackPosition, 100 units below
		// the street; clones are not prefabs, so they still get Awake, but being disabled at once
		// keeps Start and Update from running, and BuildManager treats a disabled client as free.
		builds.clients = new Person[12];
		for (int i = 0; i < builds.clients.Length; i++)
		{
			builds.clients[i] = ((Transform)UnityEngine.Object.Instantiate(person.transform, BuildManager.stackPosition, Quaternion.identity)).GetComponent<Person>();
			builds.clients[i].enabled = false;
		}

		GameObject light = new GameObject("streetLight");
		light.AddComponent<PosteLuz>().fontLight = light.AddComponent<Projector>();

		GameObject scenery = new GameObject("scenery");
		// The new block and the fence both stand 20 units along z, past row 6 at z 12; the block's
		// mesh starts with its renderer off, the fence's on.
		BuildingHidden hidden = scenery.AddComponent<BuildingHidden>();
		GameObject newBlock = Child(scenery, "newBlock", new Vector3(0f, 0f, 20f));
		Child(newBlock, "newBlockMesh", Vector3.zero).AddComponent<Renderer>().enabled = false;
		GameObject fence = Child(scenery, "fence", new Vector3(0f, 0f, 20f));
		fence.AddComponent<Renderer>();
		hidden.show = new[] { newBlock.transform };
		hidden.hide = new[] { fence.transform };
		hidden._buildManager = builds;
		hidden._audioManager = audio;
		hidden._userInterface = ui;
		hidden.buildDepends = true;
		hidden.buildNumbers = 3;
		hidden.alertId = 9;
	}
}
