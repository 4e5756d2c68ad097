// The scenes that Unity's editor would hold, built in code with blank placeholders: the intro and the tracks t1, s and t2.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each builder registered here creates the objects of one scene when Engine loads it. Track scenes
/// get the road, the managers, cars stored as prefabs, the garage GUI and the race HUD.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Loop splits each straight and arc into whole steps, so real gaps are at most 8 m and usually
	/// a little less.
	/// </summary>
	const float Spacing = 8f;	// Metres between waypoints: CarAI takes them one by one (it moves on within 8 m) and boosts when a whole one behind
	/// <summary>
	/// Trigger boxes span this width across the road.
	/// </summary>
	const float RoadWidth = 16f;
	/// <summary>
	/// Handling upgrades build on this value, adding 0.25 per level.
	/// </summary>
	const float Grip = 4f;	// Sideways friction: enough for every car at its top speed, upgrades bought, in the tightest corner (s, 55 m)

	/// <summary>
	/// maxSpeed, grip and brakePower become RoarCar's ratings; topSpeed becomes EVP's
	/// maxSpeedForward.
	/// </summary>
	class CarSpec
	{
		public string name;
		public int value;
		public float maxSpeed, grip, brakePower, topSpeed;
	}

	/// <summary>
	/// The garage backdrop picks cars by index in this order. value is the car's price, and upgrade
	/// prices are derived from it.
	/// </summary>
	static readonly CarSpec[] Cars =
	{
		new CarSpec { name = "G6", value = 15000, maxSpeed = 0.45f, grip = 0.45f, brakePower = 0.55f, topSpeed = 36f },
		new CarSpec { name = "Mustang", value = 1500, maxSpeed = 0.55f, grip = 0.5f, brakePower = 0.5f, topSpeed = 38f },
		new CarSpec { name = "Veyron", value = 4000, maxSpeed = 0.7f, grip = 0.6f, brakePower = 0.65f, topSpeed = 40f },
	};

	// Parent of each of GuiInGarage's widgets; names that are no field are plain frames
	static readonly string[] GuiLayout =
	{
		"m_goLoading: m_spriteLoadingIcon m_spriteLoading",
		"m_spriteMenu: m_labelMenu",
		"m_spriteBack: m_labelBack",
		"m_spriteRate: m_spriteRateIcon",
		"m_goStats: SpeedFrame HandlingFrame BrakingFrame m_spriteSpeed m_spriteHandling m_spriteBraking m_spriteCredit",
		"SpeedFrame: m_spriteSpeedBar m_spriteSpeedGradient",
		"HandlingFrame: m_spriteHandlingBar m_spriteHandlingGradient",
		"BrakingFrame: m_spriteBrakingBar m_spriteBrakingGradient",
		"m_spriteSpeed: m_labelSpeed",
		"m_spriteHandling: m_labelHandling",
		"m_spriteBraking: m_labelBraking",
		"m_spriteCredit: m_spriteCreditIcon m_labelCredit",
		"m_goConfirm: m_labelConfirmHeader m_labelConfirmContent m_goConfirmYes m_goConfirmNo",
		"m_goMessageBox: m_labelMessageBoxHeader m_labelMessageBoxContent m_goMessageBoxOk",
		"m_goRate: m_goRateYes m_goRateNo",
		"m_goSetting: m_spriteControl m_spriteSound m_spriteCloseSetting",
		"m_spriteControl: m_labelControl",
		"m_spriteSound: m_labelSound",
		"m_goGameModeSelection: m_spriteQuickRace m_spriteChooseTrack m_spriteChallenge m_spriteMultiplayer",
		"m_goTrackSelection: m_spriteTrackS m_spriteTrackT1",
		"m_goChooseTrack: m_spriteChooseTrackS m_spriteChooseTrackT1 m_spriteChooseTrackT2",
		"m_goMultiplayer: m_spriteMultiQuick m_spriteMultiChallenge",
		"m_goMultiplayerStatus: m_labelMultiplayerStatus m_goTouchBlock",
		"m_goChallenge: m_textureChallengeIcon m_labelChallenge m_goChallengeCompleted m_goChallengeLocked m_labelChallengeCashReward m_labelChallengeLap m_labelChallengeText m_labelChallengeInfo m_labelChallengeIndex m_goChallengePrevious m_goChallengeNext",
		"m_inputForName: m_goNameOption",
	};

	// The widgets that GuiInGarage listens to
	public static readonly string[] Buttons = ("m_spriteMenu m_spriteRate m_spriteNextCar m_spritePreviousCar m_spriteBack m_spriteSetting " +
		"m_spriteLeaderboard m_spriteAchievement m_spriteSpeed m_spriteHandling m_spriteBraking m_spriteCreditIcon m_goConfirmYes " +
		"m_goConfirmNo m_goMessageBoxOk m_goRateYes m_goRateNo m_spriteControl m_spriteSound m_spriteCloseSetting m_spriteQuickRace " +
		"m_spriteChooseTrack m_spriteChallenge m_spriteMultiplayer m_spriteTrackS m_spriteTrackT1 m_spriteChooseTrackS " +
		"m_spriteChooseTrackT1 m_spriteChooseTrackT2 m_spriteMultiQuick m_spriteMultiChallenge m_goChallengePrevious " +
		"m_goChallengeNext m_spriteGoogleButton m_goNameOption").Split(' ');

	/// <summary>
	/// The names must match MapInfomation.roads and the level names that GameManager reads. The
	/// numbers are half-length, half-width and corner radius, passed to Loop.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("intro", BuildIntro);
		Engine.RegisterScene("t1", () => BuildTrack("t1", 130f, 75f, 60f));
		Engine.RegisterScene("s", () => BuildTrack("s", 110f, 70f, 55f));
		Engine.RegisterScene("t2", () => BuildTrack("t2", 160f, 85f, 65f));
	}

	/// <summary>
	/// A null parent leaves the object at the scene root.
	/// </summary>
	static GameObject Obj(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (null != parent)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	// Fills every empty placeholder field of a component (objects, transforms, widgets, cameras...) with a child named after it
	static void Fill(Component c)
	{
		// Only public instance fields are filled.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Value-type fields never equal null, so numbers and bools are always skipped. The
			// Equals test also treats a destroyed Unity object as empty even though its reference
			// is set.
			if (null != f.GetValue(c) && !f.GetValue(c).Equals(null))
				continue;
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, Obj(f.Name, c.transform));
			else if (f.FieldType == typeof(Transform))
				f.SetValue(c, Obj(f.Name, c.transform).transform);
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || typeof(UIWidget).IsAssignableFrom(f.FieldType)))
				f.SetValue(c, Obj(f.Name, c.transform).AddComponent(f.FieldType));
			else if (f.FieldType == typeof(Texture) || f.FieldType == typeof(AudioClip))
				f.SetValue(c, Activator.CreateInstance(f.FieldType));
		}
	}

	static void BuildIntro()
	{
		Intro intro = Add<Intro>("Intro", null);
		// Host.Loading reads this bar by its name, LoadingBar.
		intro.loadingBar = Add<UISprite>("LoadingBar", intro.transform);
		intro.loadingIcon = Obj("LoadingIcon", intro.transform);
	}

	/// <summary>
	/// hl and hw are the half-extents along x and z; a and b are the half-lengths of the straights.
	/// </summary>
	static List<Vector3> Loop(float hl, float hw, float r)	// A rounded rectangle, driven anticlockwise from the finish line
	{
		List<Vector3> points = new List<Vector3>();
		// Example t1 (130, 75, 60): a = 70 and b = 15, giving 9 + 12 + 4 + 12 + 18 + 12 + 4 + 12 +
		// 9 = 92 waypoints.
		float a = hl - r, b = hw - r;
		Action<Vector3, Vector3> line = (from, to) =>
		{
			// The start point is included and the end point is excluded, so consecutive segments
			// never repeat a point, and the loop closes on its first waypoint without duplicating
			// it.
			int n = Mathf.CeilToInt(Vector3.Distance(from, to) / Spacing);
			for (int i = 0; i < n; ++i)
				points.Add(Vector3.Lerp(from, to, (float)i / n));
		};
		Action<float, float, float> arc = (cx, cz, start) =>
		{
			// A quarter circle of length r·π/2 is cut into ceil(length / Spacing) steps; with r =
			// 60 that is 12 points.
			int n = Mathf.CeilToInt(r * Mathf.PI / 2f / Spacing);
			for (int i = 0; i < n; ++i)
			{
				float angle = (start + 90f * i / n) * Mathf.Deg2Rad;
				// Since b + r = hw, the arc at -90° begins at (a, -hw), exactly where the first
				// straight ends.
				points.Add(new Vector3(cx + r * Mathf.Cos(angle), 0, cz + r * Mathf.Sin(angle)));
			}
		};
		line(new Vector3(0, 0, -hw), new Vector3(a, 0, -hw));
		arc(a, -b, -90f);
		line(new Vector3(hl, 0, -b), new Vector3(hl, 0, b));
		arc(a, b, 0f);
		line(new Vector3(a, 0, hw), new Vector3(-a, 0, hw));
		arc(-a, b, 90f);
		line(new Vector3(-hl, 0, b), new Vector3(-hl, 0, -b));
		arc(-a, -b, 180f);
		line(new Vector3(-a, 0, -hw), new Vector3(0, 0, -hw));
		return points;
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = Obj(name, null);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	static void BuildTrack(string name, float hl, float hw, float r)
	{
		// The collider is 1 m thick and centred at -0.5, so its top sits at height 0.
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(2000, 1, 2000), false).layer = 10;

		RoadDefinition road = Add<RoadDefinition>("RoadDefinition", null);
		road.roadName = name;
		road.waypoints = Loop(hl, hw, r);
		// The finish line sits on the first waypoint, in the middle of the bottom straight. It is
		// thin along x, the direction of travel there.
		road.finishLine = Box("FinishLine", new Vector3(0, 1, -hw), new Vector3(2, 4, RoadWidth), true);
		road.firstCheckpoint = Box("Checkpoint1", new Vector3(0, 1, hw), new Vector3(2, 4, RoadWidth), true);
		// The second checkpoint lies on the left straight, where cars travel along z, so its thin
		// side is along z.
		road.secondCheckpoint = Box("Checkpoint2", new Vector3(-hl, 1, 0), new Vector3(RoadWidth, 4, 2), true);
		road.hintPoints = new List<Transform>();
		road.roadRecord = new List<TimeCheck>();
		road.maxDistances = new List<float>();
		road.road8Texture = new Texture();
		// Gives the extent of the waypoint loop, 260 by 150 for t1.
		road.mapWidth = 2 * hl;
		road.mapHeight = 2 * hw;

		// This order gives GameManager.GetTrackVariant the values s = 1, t1 = 2 and t2 = 3.
		Add<MapInfomation>("MapInfomation", null).roads = new List<string> { "s", "t1", "t2" };

		CarRepository repository = Add<CarRepository>("CarRepository", null);
		repository.carList = new List<GameObject>();
		repository.carGhostList = new List<GameObject>();
		repository.netCarList = new List<GameObject>();
		UpgradeManager upgrades = Add<UpgradeManager>("UpgradeManager", null);
		upgrades.upgradePacks = new List<CarUpgradePack>();
		// Each car gets a normal, a ghost and a network prefab, plus two levels each of speed,
		// handling and braking packs.
		foreach (CarSpec spec in Cars)
		{
			repository.carList.Add(Engine.MakePrefab(MakeCar(spec)));
			repository.carGhostList.Add(Engine.MakePrefab(MakeGhost(spec)));
			repository.netCarList.Add(Engine.MakePrefab(MakeNetCar(spec)));
			for (int level = 1; level <= 2; ++level)
			{
				CarUpgradePack speed = Add<CarUpgradePack>(spec.name + "_Speed_" + level, upgrades.transform);
				// Integer division: for G6, 15000 / 30 + 250 gives 750 at level 1. For Mustang
				// handling, 1500 / 40 + 200 gives 237, because 37.5 is truncated.
				speed.price = spec.value / 30 + 250 * level;
				speed.maxSpeed = spec.maxSpeed + 0.1f * level;
				speed.maxSpeedForward = spec.topSpeed + 2f * level;
				speed.maxDriveForce = 6000f + 1000f * level;
				CarUpgradePack handling = Add<CarUpgradePack>(spec.name + "_Handling_" + level, upgrades.transform);
				handling.price = spec.value / 40 + 200 * level;
				handling.tireFriction = 1f + 0.1f * level;
				handling.sideFrictionFront = handling.sideFrictionRear = Grip + 0.25f * level;
				handling.maxSteerAngle = 35f + 3f * level;
				CarUpgradePack braking = Add<CarUpgradePack>(spec.name + "_Braking_" + level, upgrades.transform);
				braking.price = spec.value / 50 + 150 * level;
				braking.maxBrakeForce = 12000f + 2000f * level;
				braking.absRatio = 0.5f * level;
				upgrades.upgradePacks.AddRange(new[] { speed, handling, braking });
			}
		}

		ChallengeManager challenges = Add<ChallengeManager>("ChallengeManager", null);
		// GameManager.Finish advances the chapter only when the won challenge's index equals
		// Registry.chapterIndex.
		challenges.m_challengeList = new List<Challenge>
		{
			new Challenge { m_szName = "Rookie Cup", m_szDescription = "Win a one lap race on T1.", m_szTrackName = "t1", m_nLapsNum = 1, m_nCashReward = 500 },
			new Challenge { m_szName = "Speedway", m_szDescription = "Beat the field over two laps on S.", m_szTrackName = "s", m_nLapsNum = 2, m_nCashReward = 800 },
			new Challenge { m_szName = "Grand Tour", m_szDescription = "Three laps of T1, first over the line.", m_szTrackName = "t1", m_nLapsNum = 3, m_nCashReward = 1500 },
		};

		GarageManager garage = Add<GarageManager>("GarageManager", null);
		garage.garagePosition = Add<CarGaragePosition>("CarGaragePosition", null);
		// The garage car stands 200 m past the bottom straight, clear of the loop.
		garage.garagePosition.transform.position = new Vector3(0, 0.1f, -hw - 200f);

		GameManager game = Add<GameManager>("GameManager", null);
		game.gridPositions = new List<Transform>();
		// Slots 0 and 1 sit on the last waypoint and slots 2 and 3 on the one before it, on
		// alternating sides. On t1 these lie at about x = -7.8 and x = -15.6. The 90° yaw faces
		// +x, the direction of travel on that straight.
		for (int i = 0; i < 4; ++i)
		{
			Transform slot = Obj("Grid" + i, game.transform).transform;
			slot.position = road.waypoints[road.waypoints.Count - 1 - i / 2] + new Vector3(0, 0.1f, i % 2 == 0 ? -1.5f : 1.5f);	// Within 2 m of the waypoints, where RoarCar finds its respawn waypoint
			slot.rotation = Quaternion.Euler(0, 90, 0);
			game.gridPositions.Add(slot);
		}
		// BuildHud assigns game's indicators, so it must run on this game before Start reads them.
		game.garageGui = BuildGui();
		game.raceHud = BuildHud(game);
		game.carCamera = Add<CarCamera>("CarCamera", null);
		game.carCamera.gameObject.AddComponent<Camera>();
		game.carCamera.distance = 6f;
		game.carCamera.height = 2f;
		PositionFixer sky = Add<PositionFixer>("SkyDome", null);	// The sky stays round the camera
		sky.target = game.carCamera.transform;
		// Only x and z follow the camera; the dome keeps its own height.
		sky.fixX = sky.fixZ = true;
		sky.useLocalPosition = false;
		sky.inLateUpdate = true;
		Add<RotationFixer>("Compass", game.raceHud.transform).target = game.carCamera.transform;
	}

	static GameObject MakeCar(CarSpec spec)
	{
		GameObject car = Obj(spec.name, null);
		car.AddComponent<Rigidbody>().mass = 1200f;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.7f, 0);
		box.size = new Vector3(1.8f, 1.4f, 4.2f);
		EVP.VehicleController vehicle = car.AddComponent<EVP.VehicleController>();
		vehicle.maxSpeedForward = spec.topSpeed;
		vehicle.maxDriveForce = 6000f;
		vehicle.maxBrakeForce = 12000f;
		// The loop runs after VehicleController is added, reading whichever wheels it holds.
		foreach (EVP.Wheel wheel in vehicle.wheels)	// EVP's tire friction stays 1, so that a boost (2) raises the grip
			wheel.sidewayFrictionFactor = Grip;
		car.AddComponent<EVP.VehicleAudio>();
		RoarCar roar = car.AddComponent<RoarCar>();
		roar.carValue = spec.value;
		roar.maxSpeed = spec.maxSpeed;
		roar.grip = spec.grip;
		roar.brakePower = spec.brakePower;
		// Each derived value is 0.1 above its rating; G6's startSpeed is 0.55.
		roar.startSpeed = spec.maxSpeed + 0.1f;
		roar.traction = spec.grip + 0.1f;
		roar.breakSpeed = spec.brakePower + 0.1f;
		Fill(roar);
		// crazySide exists only after Fill creates it, so hiding it must come after Fill.
		roar.crazySide.SetActive(false);
		Fill(car.AddComponent<CarG6Behaviour>());
		Transform cockpit = Obj("Cockpit", car.transform).transform;
		GameObject driver = Obj("Driver", cockpit);
		driver.AddComponent<Animator>();
		// Host.Hud finds these Hands through GetComponentInChildren on the car.
		Fill(driver.AddComponent<Hands>());
		return car;
	}

	static GameObject MakeGhost(CarSpec spec)
	{
		GameObject ghost = Obj(spec.name + "_ghost", null);
		// Kinematic, so physics doesn't move the ghost; CarRecordPlayer drives it.
		ghost.AddComponent<Rigidbody>().isKinematic = true;
		ghost.AddComponent<EVP.VehicleController>();
		RoarCar roar = ghost.AddComponent<RoarCar>();
		roar.isGhost = true;
		roar.automatic = false;
		Fill(ghost.AddComponent<CarRecordPlayer>());
		return ghost;
	}

	static GameObject MakeNetCar(CarSpec spec)
	{
		GameObject net = Obj(spec.name + "_net", null);
		net.AddComponent<NetEntity>();
		net.AddComponent<RtmPlayerSync>();
		Fill(net.AddComponent<RemoteCar>());
		return net;
	}

	/// <summary>
	/// First maps each child to its parent from GuiLayout. make then builds a widget's parent
	/// before the widget itself, memoising in made so each name is created once. Names with no
	/// parent hang directly under the GuiInGarage object.
	/// </summary>
	static GameObject BuildGui()
	{
		GuiInGarage gui = Add<GuiInGarage>("GuiInGarage", null);
		Dictionary<string, string> parents = new Dictionary<string, string>();
		foreach (string entry in GuiLayout)
		{
			string[] parts = entry.Split(':');
			foreach (string child in parts[1].Trim().Split(' '))
				parents[child] = parts[0];
		}

		Dictionary<string, Transform> made = new Dictionary<string, Transform>();
		Func<string, Transform> make = null;
		make = widget =>
		{
			if (made.ContainsKey(widget))
				return made[widget];
			// The recursion follows parents upward, so the layout must form a tree.
			Transform parent = parents.ContainsKey(widget) ? make(parents[widget]) : gui.transform;
			FieldInfo f = typeof(GuiInGarage).GetField(widget);
			GameObject go = Obj(widget, parent);
			// A name with no matching field is a frame. Every other field that reaches make must
			// be a GameObject or a Component type.
			if (null == f)
				go.AddComponent<UISprite>().width = 300;	// A stats bar's frame
			else if (f.FieldType == typeof(GameObject))
				f.SetValue(gui, go);
			else
				f.SetValue(gui, go.AddComponent(f.FieldType));
			made[widget] = go.transform;
			return go.transform;
		};
		// Bare textures and clips are created as Fill does; every other public field gets its
		// object through make.
		foreach (FieldInfo f in typeof(GuiInGarage).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(Texture) || f.FieldType == typeof(AudioClip))
				f.SetValue(gui, Activator.CreateInstance(f.FieldType));
			else
				make(f.Name);
		}
		// Every button name must already exist in made, as a field or a layout name, or the lookup
		// fails.
		foreach (string button in Buttons)
		{
			made[button].gameObject.AddComponent<GuiEventForwarder>();
			made[button].gameObject.AddComponent<BoxCollider>();
		}
		// Host.Type checks whether this collider is enabled before editing the plate.
		made["m_inputForName"].gameObject.AddComponent<BoxCollider>();

		gui.m_labelMenu.text = "NEXT";
		gui.m_labelChallengeInfo.text = "Finish first to earn the reward";
		Add<UILabel>("Text", gui.m_goChallengeCompleted.transform).text = "COMPLETED";
		Add<UILabel>("Text", gui.m_goChallengeLocked.transform).text = "LOCKED";
		Add<UILabel>("Text", gui.m_goMultiplayerFailed.transform).text = "No race could be arranged.";
		Add<UILabel>("Text", gui.m_goRate.transform).text = "Rate the game and get 1200 cash!";
		// These panels start hidden; Host's Find can't see them until something activates them.
		foreach (GameObject hidden in new[] { gui.m_goLoading, gui.m_goConfirm, gui.m_goMessageBox, gui.m_goRate, gui.m_goSetting, gui.m_goMultiplayerFailed })
			hidden.SetActive(false);
		return gui.gameObject;
	}

	static GameObject BuildHud(GameManager game)
	{
		GameObject hud = Obj("RaceHud", null);
		Transform pivot = Obj("MapPivot", hud.transform).transform;
		GameObject map = Obj("Map", pivot);
		// The blimp is a child of Map and, in Host.Hud, the one marker left out of the list.
		map.AddComponent<UITexture>().width = 200;
		map.GetComponent<UITexture>().height = 200;
		map.AddComponent<MapView>().blimp = Add<UISprite>("Blimp", map.transform);

		RaceStartLights lights = Add<RaceStartLights>("StartLights", hud.transform);
		lights.redLight = Obj("Red", lights.transform);
		lights.greenLight = Obj("Green", lights.transform);

		game.speedIndicator = Add<Indicator>("SpeedIndicator", hud.transform);
		game.speedIndicator.needle = Obj("Needle", game.speedIndicator.transform).transform;
		game.rpmIndicator = Add<Indicator>("RpmIndicator", hud.transform);
		game.rpmIndicator.needle = Obj("Needle", game.rpmIndicator.transform).transform;
		game.rpmIndicator.maxMps = 8000f;

		Add<UILabel>("Fps", hud.transform).gameObject.AddComponent<HudFps>();
		return hud;
	}
}
