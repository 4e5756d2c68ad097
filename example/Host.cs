// Unity's part for a player at a console: touches, keys, typed text, held controls, the frame loop and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reads one console command at a time, acts on the scene, and then prints a text snapshot.
/// Commands move the scene forward only through Engine.Step, called in Wait, in Hold's own loop,
/// and once in Start.
/// </summary>
public static class Host
{
	/// <summary>
	/// Every message and snapshot goes through this delegate, so output can be redirected by
	/// assigning another writer.
	/// </summary>
	public static Action<string> Print = Console.WriteLine;
	/// <summary>
	/// Wait uses this to print a loading percentage only when it changes. It becomes null whenever
	/// no bar is found, so the first value of a later loading prints again.
	/// </summary>
	static string lastProgress;

	public static void Start()
	{
		// Both the default for new threads and the current thread are set, so the decimals written
		// by String.Format in Screen use a point on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Scenes must be registered before LoadScene can name one. The single Step that follows
		// gives Program's first Screen a stepped frame to show.
		Scenes.Register();
		Engine.LoadScene("intro");
		Engine.Step();
	}

	/// <summary>
	/// An empty line does nothing and prints nothing. An unknown word prints the help but no
	/// snapshot. Every known command except quit ends by printing Screen, and it returns false once
	/// Engine.quitRequested is set. Example: "hold left 2.5" splits into "hold" and "left 2.5".
	/// </summary>
	public static bool Execute(string line)	// False when the program ends
	{
		// A count of 2 keeps the rest of the line as one argument, so "type AB C" sets the text
		// "AB C".
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (0 == words.Length)
			return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "tap":
				if (!Tap(arg))
					Print("Nothing to tap named " + arg);
				break;
			case "key":
				// Only escape is recognised. Any other key name just waits one frame.
				if (arg == "escape")
					Engine.PressKey(KeyCode.Escape);
				Wait(Engine.frameDeltaTime);
				break;
			case "type":
				Type(arg);
				break;
			case "hold":
				string[] hold = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// A missing or unreadable duration falls back to 1 s through Seconds.
				Hold(hold[0], hold.Length > 1 ? Seconds(hold[1]) : 1f);
				break;
			case "auto":
				// Any argument other than "on", including none, turns the driver off.
				Auto(arg == "on");
				break;
			case "wait":
				Wait(Seconds(arg));
				break;
			// Prints nothing here; it reaches the snapshot printed after the switch.
			case "show":
				break;
			case "quit":
				return false;
			default:
				Print("Commands: tap NAME, key escape, type TEXT, hold left|right|brake|reverse SECONDS, auto on|off, wait SECONDS, show, quit");
				return true;
		}
		Print(Screen());
		return !Engine.quitRequested;
	}

	/// <summary>
	/// Parses with the invariant culture and returns 1 on failure: "0.5" gives 0.5 and "abc" gives
	/// 1. A negative value still steps one frame, because Wait loops with do-while.
	/// </summary>
	static float Seconds(string s)
	{
		float seconds;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 1f;
	}

	public static GameObject Find(string name)
	{
		// FindObjectsOfType skips inactive objects, so widgets inside hidden panels can't be
		// found. When several objects share a name, such as the many "Text" labels, the first one
		// in search order wins.
		Transform found = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);
		return null == found ? null : found.gameObject;
	}

	/// <summary>
	/// SendMessage reaches every component on the object, including the GuiEventForwarder that
	/// Scenes adds to each button. One frame then passes so that the press can take effect.
	/// </summary>
	public static bool Tap(string name)	// NGUI's touch: a press and a release on the touched widget
	{
		GameObject go = Find(name);
		if (null == go)
			return false;
		go.SendMessage("OnPress", true);
		go.SendMessage("OnPress", false);
		Wait(Engine.frameDeltaTime);
		return true;
	}

	public static void Type(string text)	// Typing into the licence plate, when its input can be touched
	{
		GameObject input = Find("m_inputForName");
		// Scenes gives m_inputForName a BoxCollider. An enabled collider is taken to mean the
		// plate can be touched.
		if (null == input || !input.GetComponent<BoxCollider>().enabled)
		{
			Print("The licence plate can't be edited");
			return;
		}
		// The text is assigned to UIInput.value directly, with no key events.
		input.GetComponent<UIInput>().value = text;
		Wait(Engine.frameDeltaTime);
	}

	/// <summary>
	/// Half a frame is taken off the end time so rounding adds no extra frame. For example, if each
	/// Step advances Time.time by 0.02 s, then "wait 0.1" sets end to t + 0.09 and stops after five
	/// frames. The loop also stops early on quit.
	/// </summary>
	public static void Wait(float seconds)
	{
		float end = Time.time + seconds - Engine.frameDeltaTime / 2f;
		do
		{
			Engine.Step();
			string progress = Loading();
			if (null != progress && progress != lastProgress)
				Print(progress);
			lastProgress = progress;
		}
		while (Time.time < end && !Engine.quitRequested);
	}

	static string Loading()
	{
		// The intro's bar is tried first, then the garage's. The garage's bar is found only while
		// its hidden m_goLoading panel is shown.
		GameObject bar = Find("LoadingBar") ?? Find("m_spriteLoading");
		if (null == bar)
			return null;
		// A width of 1280 reads 100%, and 640 reads 50%.
		return String.Format("Loading {0}%", Mathf.RoundToInt(bar.GetComponent<UIWidget>().width / 12.8f));
	}

	/// <summary>
	/// Returns null without a GameManager. It also returns null in the garage, where GameManager
	/// never assigns currentPlayer.
	/// </summary>
	static RoarCar Player()
	{
		GameManager game = GameManager.getInstance();
		return null == game ? null : game.currentPlayer;
	}

	public static void Hold(string control, float seconds)	// The player's hands on the controls
	{
		RoarCar car = Player();
		if (null == car)
		{
			Print("No car to drive");
			return;
		}
		// The end time is computed as in Wait. The press is repeated before every frame, and an
		// unknown control name steps frames without pressing anything.
		float end = Time.time + seconds - Engine.frameDeltaTime / 2f;
		// A destroyed Unity object compares equal to null, so holding stops if the car goes away,
		// for example when the scene reloads.
		while (Time.time < end && null != car)
		{
			if (control == "left") car.PressLeft();
			else if (control == "right") car.PressRight();
			else if (control == "brake") car.PressBrake();
			else if (control == "reverse") car.PressReverse();
			Engine.Step();
		}
	}

	/// <summary>
	/// At most one CarAI is added, so turning it on twice changes nothing. Object.Destroy takes
	/// effect at the end of the frame.
	/// </summary>
	public static void Auto(bool on)	// CarAI drives the player's car, as a player's hands would
	{
		RoarCar car = Player();
		if (null == car)
			Print("No car to drive");
		else if (on && null == car.GetComponent<CarAI>())
			car.gameObject.AddComponent<CarAI>();
		else if (!on && null != car.GetComponent<CarAI>())
			Object.Destroy(car.GetComponent<CarAI>());
	}

	static string Xz(Transform t)
	{
		// Ground-plane position in whole metres; height is dropped.
		return String.Format("({0:F0}, {1:F0})", t.position.x, t.position.z);
	}

	/// <summary>
	/// The exact-green test comes first, because pure green would also pass the third test. For
	/// example, (0, 1, 0) is "selected" and (0.95, 0.05, 0.2) is "red".
	/// </summary>
	static string Tag(UISprite sprite)
	{
		if (sprite.color == Color.green) return " (selected)";
		if (sprite.color.r > 0.9f && sprite.color.g < 0.1f) return " (red)";
		if (sprite.color.g > 0.9f && sprite.color.b < 0.1f) return " (green)";
		return "";
	}

	/// <summary>
	/// Builds the snapshot from the scene name and time, every active non-empty label, the buttons
	/// that can be found, the garage car's stats when a garage car exists, and the race lines while
	/// the race HUD is active.
	/// </summary>
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("== scene {0}, {1:F1} s ==\n", Application.loadedLevelName, Time.time);
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
		{
			if (!String.IsNullOrEmpty(label.text))
				sb.AppendFormat("  {0}: {1}\n", label.name.StartsWith("m_") ? label.name : label.transform.parent.name + "/" + label.name, label.text);
		}

		List<string> buttons = new List<string>();
		// Buttons are listed in the order of Scenes.Buttons, so the output order stays stable from
		// frame to frame.
		foreach (string name in Scenes.Buttons)
		{
			GameObject go = Find(name);
			if (null == go) continue;
			UISprite sprite = go.GetComponent<UISprite>();
			buttons.Add(name + (null == sprite ? "" : Tag(sprite)) + (name == "m_spriteGoogleButton" ? " [" + sprite.spriteName + "]" : ""));
		}
		if (buttons.Count > 0)
			sb.Append("  buttons: ").Append(String.Join(", ", buttons)).Append('\n');

		GuiInGarage gui = Object.FindObjectOfType<GuiInGarage>();
		if (null != gui && null != GarageManager.Instance() && null != GarageManager.Instance().GetCarInGarage())
		{
			RoarCar car = GarageManager.Instance().GetCarInGarage();
			// The last number is the bar frame's own width, which Scenes sets to 300, so a bar
			// reads as a share of it.
			sb.AppendFormat("  garage car: {0} ({1}), bars speed {2} handling {3} braking {4} of {5}{6}\n", car.name,
				Registry.ownedCars.Contains(car.name) ? "owned" : "for sale", gui.m_spriteSpeedBar.width, gui.m_spriteHandlingBar.width,
				gui.m_spriteBrakingBar.width, gui.m_spriteSpeedBar.transform.parent.GetComponent<UISprite>().width,
				gui.m_spriteRateIcon.gameObject.activeInHierarchy ? ", video ready" : "");
		}

		GameManager game = GameManager.getInstance();
		// Awake makes raceHud active only outside the MainMenu mode, so the garage's backdrop race
		// is not listed.
		if (null != game && game.raceHud.activeInHierarchy)
		{
			sb.AppendFormat("  race: {0}, {1:F1} s, {2} laps\n", game.GetCurrentState(), game.GetTimer(), game.GetMaxLaps());
			foreach (RoarCar car in game.GetCars())
			{
				string role = car == game.currentPlayer ? "you" : car.isGhost ? "ghost" : "AI";
				sb.AppendFormat("  car {0} ({1}): lap {2}, {3:F0} km/h at {4}, race {5:F1} s, last lap {6:F1} s\n", car.name, role,
					car.GetLap(), car.GetSpeedKmh(), Xz(car.transform), car.GetRaceTime(), car.GetLastLapDuration());
			}
			// Network opponents are NetEntity objects outside GetCars, so they are listed
			// separately by position only.
			foreach (NetEntity net in Object.FindObjectsOfType<NetEntity>())
				sb.AppendFormat("  car {0} (opponent) at {1}\n", net.name, Xz(net.transform));
			sb.Append(Hud(game));
		}
		// The final newline is removed so that Print doesn't add a blank line.
		return sb.ToString().TrimEnd('\n');
	}

	static float Signed(float angle)	// -180 to 180 degrees
	{
		// Euler angles arrive as 0 to 360. DeltaAngle maps 350 to -10 and leaves 90 as 90.
		return Mathf.DeltaAngle(0f, angle);
	}

	static string Hud(GameManager game)
	{
		RaceStartLights lights = Object.FindObjectOfType<RaceStartLights>();
		// Red takes priority over green. "off" means neither light is active, and "-" means the
		// scene has no lights.
		string light = null == lights ? "-" : lights.redLight.activeSelf ? "red" : lights.greenLight.activeSelf ? "green" : "off";
		MapView map = Object.FindObjectOfType<MapView>();
		List<string> blimps = new List<string>();
		if (null != map)
		{
			for (int i = 0; i < map.transform.childCount; ++i)
			{
				Transform blimp = map.transform.GetChild(i);
				// The map's own blimp is skipped, so the list shows only the other cars' markers,
				// in map-local coordinates.
				if (blimp != map.blimp.transform)
					blimps.Add(String.Format("({0:F0}, {1:F0})", blimp.localPosition.x, blimp.localPosition.y));
			}
		}
		string hud = String.Format("  hud: speed needle {0:F0}, rpm needle {1:F0}, start lights {2}, map blimps [{3}], camera at {4}",
			Signed(game.speedIndicator.needle.localEulerAngles.z), Signed(game.rpmIndicator.needle.localEulerAngles.z), light, String.Join(" ", blimps), Xz(game.carCamera.transform));
		RoarCar car = game.currentPlayer;
		// The hands, wheel and brake-light part is added only when the player's car carries Hands,
		// as MakeCar's cars do.
		if (null != car && null != car.GetComponentInChildren<Hands>())
		{
			Hands hands = car.GetComponentInChildren<Hands>();
			CarG6Behaviour lamps = car.GetComponent<CarG6Behaviour>();
			// The brake lights count as on whenever the lamp material's _Intensity is above zero.
			hud += String.Format(", wheel {0:F0}, right hand {1:F0}, left hand {2:F0}, brake lights {3}", Signed(car.wheelsRoot.localEulerAngles.z),
				Signed(hands.rightHand.localEulerAngles.x), Signed(hands.leftHand.localEulerAngles.x), lamps.brakeMesh.materials[lamps.materialIndex].GetFloat("_Intensity") > 0 ? "on" : "off");
		}
		return hud;
	}
}
