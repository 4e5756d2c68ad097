// The race from the garage (start, controls, laps, idle respawn, AI opponents, finish, challenge reward), its HUD and the ghost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using S = GameManager.EState;

public class RaceTests
{
	static GameManager Gm { get { return GameManager.getInstance(); } }
	static RoarCar Me { get { return Gm.currentPlayer; } }
	static List<RoarCar> Ais { get { return Gm.GetCars().Where(c => c != Me && null != c.GetComponent<CarAI>()).ToList(); } }
	static List<Vector3> Road { get { return RoadDefinition.instance.waypoints; } }
	static Vector3 OnRoad(Vector3 w) { return new Vector3(w.x, 0.1f, w.z); }	// 0.1 m above the ground's surface at y = 0
	static EVP.VehicleController Evp(RoarCar car) { return car.GetComponent<EVP.VehicleController>(); }

	/// <summary>
	/// Until steps the engine one frame at a time until done holds or the game clock passes
	/// Time.time + seconds, then evaluates done once more, so a condition met on the last step
	/// still returns true; if done already holds, no step is taken at all.
	/// </summary>
	static bool Until(Func<bool> done, float seconds)
	{
		for (float end = Time.time + seconds; !done() && Time.time < end; )
			Engine.Step();
		return done();
	}

	static void Start(params string[] taps)	// From the garage: car page -> game mode -> next page -> start
	{
		// With no taps given it taps m_spriteMenu three times; callers pass their own list for
		// other menu paths such as challenge mode.
		Game.Tap(taps.Length > 0 ? taps : new[] { "m_spriteMenu", "m_spriteMenu", "m_spriteMenu" });
		// Half a second lets the race scene load, and the assertion makes every caller begin in
		// waitingStart, before the lights.
		Host.Wait(0.5f);
		Assert.Equal(S.waitingStart, Gm.GetCurrentState());
	}

	static void Pass(RoarCar car, params GameObject[] gates)	// Into each gate for a frame, then out of it
	{
		foreach (GameObject gate in gates)
		{
			// Moving the car back to the origin between gates means each gate is left before the
			// next one is entered, so a gate listed twice is entered afresh each time.
			car.transform.position = gate.transform.position;
			Engine.Step();
			car.transform.position = Vector3.zero;
			Engine.Step();
		}
	}

	static void Angle(float expected, float actual, float within = 1f)
	{
		// DeltaAngle handles wrap-around: expected 330 and actual 331, reported as -29, differ by
		// 1 and pass with the default tolerance.
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(expected, actual)) <= within, expected + " != " + actual);
	}

	static void Near(Vector3 expected, Vector3 actual, float within)
	{
		Assert.True(Vector3.Distance(expected, actual) <= within, expected + " != " + actual);
	}

	[Fact]
	public void QuickRaceStartsAfterTheLightsAndThePlayersControlsDriveTheCar()
	{
		Game.NewGarage();
		Start();
		Assert.Equal("t1", Application.loadedLevelName);
		Assert.Equal(4, Gm.GetCars().Count);
		Assert.Equal("G6", Me.name);
		// During the second after waitingStart every car must stand still with the race clock at
		// zero; the lights then have up to three more seconds to switch the state to InRace.
		Host.Wait(1f);
		Assert.All(Gm.GetCars(), c => Assert.Equal(0f, c.GetSpeed()));
		Assert.Equal(0f, Me.GetRaceTime());
		Assert.True(Until(() => Gm.GetCurrentState() == S.InRace, 3f));
		Host.Wait(1.5f);
		// This check includes the player's car, which must be above 5 with no input held.
		Assert.All(Gm.GetCars(), c => Assert.True(c.GetForwardSpeed() > 5f, c.name));

		// Yaw is read again before each hold so each turn is measured on its own; a second of left
		// must turn the car more than 10 degrees to the negative side.
		float yaw = Me.transform.eulerAngles.y;
		Host.Hold("left", 1f);
		Assert.Equal(-1f, Me.GetSteering());
		Assert.True(Mathf.DeltaAngle(yaw, Me.transform.eulerAngles.y) < -10f);
		yaw = Me.transform.eulerAngles.y;
		Host.Hold("right", 1f);
		Assert.Equal(1f, Me.GetSteering());
		Assert.True(Mathf.DeltaAngle(yaw, Me.transform.eulerAngles.y) > 10f);

		// Braking is checked in two phases: a drop of more than 5 within one second, then a full
		// stop, which is the starting point for the reverse check.
		float speed = Me.GetForwardSpeed();
		Host.Hold("brake", 1f);
		Assert.True(Me.GetForwardSpeed() < speed - 5f);
		Host.Hold("brake", 2f);
		Assert.Equal(0f, Me.GetSpeed());
		Vector3 stop = Me.transform.position;
		Host.Execute("hold reverse  2");
		Assert.True(Me.GetForwardSpeed() < -5f);
		// Reversing must show both a negative forward speed and more than 5 of travel backwards
		// along the car's own forward axis from the stop point.
		Assert.True(Vector3.Dot(Me.transform.position - stop, Me.transform.forward) < -5f);
	}

	[Fact]
	public void HudShowsLightsNeedlesFpsCameraHandsAndBrakeLights()
	{
		Game.NewGarage();
		Start();
		RaceStartLights lights = Object.FindObjectOfType<RaceStartLights>();
		Transform speedNeedle = Gm.speedIndicator.needle, rpmNeedle = Gm.rpmIndicator.needle;
		Hands hands = Me.GetComponentInChildren<Hands>();
		CarG6Behaviour lamps = Me.GetComponent<CarG6Behaviour>();
		// A Func, so each call reads the current _Intensity of the brake mesh material chosen by
		// materialIndex.
		Func<float> brakeLight = () => lamps.brakeMesh.materials[lamps.materialIndex].GetFloat("_Intensity");
		Host.Wait(1f);
		Assert.True(lights.redLight.activeSelf && !lights.greenLight.activeSelf);
		// Before the start both needles rest at their zero marks: 120 degrees for speed, 96 for
		// rpm.
		Angle(120f, speedNeedle.localEulerAngles.z);
		Angle(96f, rpmNeedle.localEulerAngles.z);
		Assert.Equal("30.00 FPS", Object.FindObjectOfType<HudFps>().GetComponent<UILabel>().text);
		Until(() => Gm.GetCurrentState() == S.InRace, 3f);
		// A tenth of a second after InRace only the green light is on; three seconds later both
		// lights are off.
		Host.Wait(0.1f);
		Assert.True(!lights.redLight.activeSelf && lights.greenLight.activeSelf);
		Host.Wait(3f);
		Assert.True(!lights.redLight.activeSelf && !lights.greenLight.activeSelf);

		float kmh = Me.GetSpeedKmh(), rpm = Me.GetEngineRpm();
		Engine.Step();	// The needles show the car's last frame
		Assert.True(kmh > 50f && rpm > 1000f);
		// Each needle turns from 120 by 0.96 degrees per km/h and 0.03 per rpm: at 60 km/h the
		// speed needle sits at 120 - 57.6 = 62.4, and at 2000 rpm the rpm needle sits at 60.
		Angle(120f - kmh * 0.96f, speedNeedle.localEulerAngles.z);
		Angle(120f - rpm * 0.03f, rpmNeedle.localEulerAngles.z);
		// The chase camera sits 1.1 to 1.4 above the car and 5.5 to 6.5 away horizontally; the dot
		// product below -5.5 puts it behind the car rather than beside it.
		Vector3 back = Gm.carCamera.transform.position - Me.transform.position;
		Assert.InRange(back.y, 1.1f, 1.4f);
		Assert.InRange(new Vector3(back.x, 0, back.z).magnitude, 5.5f, 6.5f);
		Assert.True(Vector3.Dot(back, Me.transform.forward) < -5.5f);
		Transform camera = Gm.carCamera.transform, sky = Host.Find("SkyDome").transform;
		// The sky dome follows the camera in x and z but stays at height 0; the arrays compare all
		// three coordinates in one assertion.
		Assert.Equal(new[] { camera.position.x, camera.position.z, 0f }, new[] { sky.position.x, sky.position.z, sky.position.y });
		Assert.True(Quaternion.Angle(camera.rotation, Host.Find("Compass").transform.rotation) < 1f);

		Host.Hold("left", 1f);
		// Full left steer turns wheelsRoot to 70 degrees and lifts only the left hand to 330; full
		// right mirrors this at 290 with the right hand.
		Angle(70f, Me.wheelsRoot.localEulerAngles.z);
		Angle(330f, hands.leftHand.localEulerAngles.x);
		Angle(0f, hands.rightHand.localEulerAngles.x);
		Host.Hold("right", 1f);
		Angle(290f, Me.wheelsRoot.localEulerAngles.z);
		Angle(330f, hands.rightHand.localEulerAngles.x);
		Angle(0f, hands.leftHand.localEulerAngles.x);

		Assert.Equal(0f, brakeLight());
		Host.Hold("brake", 0.5f);
		// Braking sets the intensity to 3, and one step after the hold it is back to 0, so the
		// light follows the brake input frame by frame.
		Assert.Equal(3f, brakeLight());
		Engine.Step();
		Assert.Equal(0f, brakeLight());
	}

	[Fact]
	public void ACarLeftStandingIsPutBackOnItsWaypointAndAnAiCarLostOffTheTrackSlowsToTurnAndIsBroughtBack()
	{
		Game.NewGarage();
		Start();
		for (int w = 0; w < Road.Count; w++)
			Road[w] += Vector3.up;	// Waypoints 1 m above the road: a car put back on one lands on the road
		// With its vehicle controller disabled the player's car cannot drive off, so only the idle
		// respawn can move it.
		Evp(Me).enabled = false;
		Vector3 grid = Me.transform.position;
		// i is the waypoint nearest the grid position within 1000 m, where the respawn is
		// expected.
		int i = RoadDefinition.GetNearestVectorIndex(Road, grid, 1000f);
		Until(() => Gm.GetCurrentState() == S.InRace, 3f);
		float start = Time.time;
		Assert.True(Until(() => Vector3.Distance(grid, Me.transform.position) > 0.01f, 3f));
		// The first move of more than 1 cm comes 1.9 to 2.2 s after the start.
		Assert.InRange(Time.time - start, 1.9f, 2.2f);
		// The car is put at the waypoint's x and z but at road height 0.1, facing the next
		// waypoint, which wraps to waypoint 0 after the last.
		Near(OnRoad(Road[i]), Me.transform.position, 0.01f);
		Assert.True(Vector3.Angle(Me.transform.forward, Road[(i + 1) % Road.Count] - Road[i]) < 1f);

		RoarCar lost = Ais[0];
		Assert.True(Until(() => lost.GetSpeed() > 35.5f, 15f));
		lost.transform.position += new Vector3(800f, 0, 0);
		start = Time.time;
		// Within half a second the moved car brakes partially, with input strictly between 0.1 and
		// 1, and a second later it is slower than the 35.5 it had.
		Assert.True(Until(() => lost.GetBrakeInput() > 0.1f && lost.GetBrakeInput() < 1f, 0.5f));
		Host.Wait(1f);
		Assert.InRange(lost.GetSpeed(), 20f, 35.5f);
		// It is brought back to x below 300 between 8 and 10.1 s after the move, landing on a
		// waypoint at road height, and drives on above 20.
		Assert.True(Until(() => lost.transform.position.x < 300f, 12f));
		Assert.InRange(Time.time - start, 8f, 10.1f);
		Assert.Contains(Road, w => Vector3.Distance(OnRoad(w), lost.transform.position) < 0.01f);
		Host.Wait(5f);
		Assert.True(lost.GetSpeed() > 20f);
	}

	[Fact]
	public void AiOpponentsDriveRoundTheGarageWithoutEndBoostWhileBehindAndStopAfterTheirLaps()
	{
		Game.NewGarage();
		Assert.Equal(3, Ais.Count);
		// In the garage, before any race, all three AI cars already lap, and after two laps they
		// keep going above 20.
		Assert.True(Until(() => Ais.All(c => c.GetLap() >= 2), 70f));
		Host.Wait(2f);
		Assert.All(Ais, c => Assert.True(!c.IsStopped() && c.GetSpeed() > 20f, c.name));

		Start();
		Assert.All(Ais, c => Assert.Equal(Me.name, c.name));	// Copies of the player's car
		Host.Auto(true);
		RoarCar behind = Ais.Last();
		float top = Evp(behind).maxSpeedForward;
		// With the player's car on auto, the last AI car's maxSpeedForward doubles while it is
		// more than one waypoint behind and returns to its normal value once it is within one.
		Assert.True(Until(() => Evp(behind).maxSpeedForward == 2 * top, 10f));
		Assert.True(Me.GetWaypoint() > behind.GetWaypoint() + 1);
		Assert.True(Until(() => Evp(behind).maxSpeedForward == top, 20f));
		Assert.True(Me.GetWaypoint() <= behind.GetWaypoint() + 1);
		Host.Auto(false);	// The player's car leaves the track
		RoarCar first = Ais[0];
		// The first AI car stops after its second lap, with full brake, no throttle and more than
		// 8 of speed lost in a second, while the race stays InRace because the player has fewer
		// than two laps.
		Assert.True(Until(() => first.GetLap() == 2, 50f));
		float speed = first.GetSpeed();
		Host.Wait(1f);
		Assert.True(Gm.GetCurrentState() == S.InRace && Me.GetLap() < 2);
		Assert.True(first.IsStopped() && first.GetBrakeInput() == 1f && first.GetThrottleInput() == 0f);
		Assert.True(first.GetSpeed() < speed - 8f);

		float mine = Evp(Me).maxSpeedForward;
		Me.StartBoost();
		Me.StopBoost();
		Me.StartBoost();	// Again before the stopped boost has ended
		Me.StopBoost();
		Engine.Step();
		// One step later the player's top speed must equal the value read before the first
		// StartBoost.
		Assert.Equal(mine, Evp(Me).maxSpeedForward);
	}

	[Fact]
	public void ALapCountsOnlyWhenBothCheckpointsWerePassedInOrder()
	{
		Game.NewGarage();
		Start();
		Until(() => Gm.GetCurrentState() == S.InRace, 3f);
		RoadDefinition road = RoadDefinition.instance;
		Host.Wait(2.5f);
		// After 2.5 s the car is past x = 3 with no lap counted, so the passes start from a clean
		// lap count.
		Assert.True(Me.transform.position.x > 3f && 0 == Me.GetLap());
		// Second, first, finish, first, finish gives no lap: the second checkpoint comes before
		// the first, and the first alone before the finish is not enough.
		Pass(Me, road.secondCheckpoint, road.firstCheckpoint, road.finishLine, road.firstCheckpoint, road.finishLine);
		Assert.Equal(0, Me.GetLap());
		// Second then finish now completes a lap, because the first checkpoint passed above still
		// counts.
		Pass(Me, road.secondCheckpoint, road.finishLine);
		Assert.Equal(1, Me.GetLap());
		// Repeating second then finish without the first counts nothing, so each lap starts its
		// checkpoint progress afresh.
		Pass(Me, road.secondCheckpoint, road.finishLine);
		Assert.Equal(1, Me.GetLap());
		foreach (int w in new[] { 0, Road.Count - 2 })	// Backwards over the start
		{
			Me.transform.position = OnRoad(Road[w]);
			Engine.Step();
		}
		// Waypoint 0 and then the second-last one runs against the waypoint order.
		Assert.False(Me.IsGoingForward());
	}

	[Fact]
	public void LapsCountThroughTheCheckpointsTheFinishSavesTheBestRunAndTheNextRaceReplaysItAsAGhost()
	{
		Game.NewGarage();
		Start();
		Vector3 grid = Me.transform.position;
		Host.Auto(true);
		Dictionary<int, Vector3> path = new Dictionary<int, Vector3>();
		// lap(n) stores the player's position under each whole second of the timer, keeping the
		// first sample via TryAdd, and is true once the lap count reaches n; the ghost is later
		// compared against this path.
		Func<int, Func<bool>> lap = n => () => { path.TryAdd((int)Gm.GetTimer(), Me.transform.position); return Me.GetLap() == n; };
		Assert.True(Until(lap(1), 30f));
		float first = Me.GetLastLapDuration();
		Assert.InRange(first, 20f, 28f);
		Assert.Equal(Gm.GetTimer(), first, 0.05f);
		Assert.Equal(Gm.GetTimer(), Me.GetRaceTime(), 0.05f);
		// Auto drives until the car is within the last three waypoints and more than 5 s into lap
		// two, then is switched off, and the line must be crossed within 3 s.
		Assert.True(Until(() => lap(1)() && Me.GetWaypoint() > Road.Count - 4 && Gm.GetTimer() > first + 5f, 30f));
		Host.Auto(false);
		Assert.True(Until(lap(2), 3f));
		Assert.InRange(Me.GetLastLapDuration(), 18f, 23f);
		Assert.Equal(first + Me.GetLastLapDuration(), Me.GetRaceTime(), 0.05f);
		Assert.Equal(S.waitingForPlayers, Gm.GetCurrentState());
		// Time above 100 is at least 20 and at most time above 50, which in turn is below the
		// whole race time.
		Assert.InRange(Me.GetTimeAbove100(), 20f, Me.GetTimeAbove50());
		Assert.True(Me.GetTimeAbove50() < Me.GetRaceTime());
		float speed = Me.GetSpeed();
		Host.Wait(1.2f);
		Assert.True(Me.GetBrakeInput() == 1f && Me.GetSpeed() < speed - 8f);
		// The finish writes the run to best_t1, more than 32000 bytes, and keeps the car name and
		// the distance, within 20, under keys ending in the level name t1.
		Assert.True(new FileInfo(Path.Combine(Game.DataPath, "best_t1")).Length > 32 * 1000);
		Assert.Equal("G6", PlayerPrefs.GetString("bestcar_t1"));
		Assert.Equal(Me.GetDistance(), PlayerPrefs.GetFloat("bestdistance_t1"), 20f);
		// Four seconds later the garage is back on the car selection page and no current player
		// remains.
		Host.Wait(4f);
		Assert.True(Gm.garageGui.activeSelf && !Gm.raceHud.activeSelf);
		Assert.Equal("CAR SELECTION", Game.Label("m_labelMenuPage"));
		Assert.Null(Me);

		Start();
		// The next race adds exactly one ghost, named after the recorded car, driven by a
		// CarRecordPlayer and placed on the recorded grid position.
		RoarCar ghost = Gm.GetCars().Single(c => c.isGhost);
		Assert.Equal("G6_ghost", ghost.name);
		Assert.NotNull(ghost.GetComponent<CarRecordPlayer>());
		Near(grid, ghost.transform.position, 0.1f);
		Transform map = Object.FindObjectOfType<MapView>().transform;
		Assert.Equal(2, map.childCount);
		foreach (int t in new[] { 5, 12, 20, 30 })
		{
			Until(() => Gm.GetTimer() >= t, 40f);
			// At each sampled second the ghost must be within 8 of where the player was at the
			// same second of the recorded run.
			Near(path[t], ghost.transform.position, 8f);
			Vector3 p = ghost.transform.position;
			Engine.Step();	// The blimp shows the ghost's last frame
			// The blimp maps x over 260 and z over 150 onto 200 map units: a ghost at x 130, z 75
			// shows at (100, 100).
			Near(new Vector3(p.x / 260f * 200f, p.z / 150f * 200f, 0), map.GetChild(1).localPosition, 0.01f);
		}
	}

	static void Race(params string[] taps)	// A new user's play: start, wait 5 s, then let CarAI drive to the finish
	{
		Start(taps);
		// Together with the 0.5 s in Start this makes 5 s; CarAI then has up to 60 s to finish,
		// and 5 more seconds pass before the caller checks the registry.
		Host.Wait(4.5f);
		Host.Auto(true);
		Assert.True(Until(() => Gm.GetCurrentState() == S.waitingForPlayers, 60f));
		Host.Wait(5f);
	}

	[Fact]
	public void AChallengeLostPaysNothingAndWonOnesPayUnlockTheNextAndTheLicencePlate()
	{
		Game.NewGarage();
		// Tapping m_spriteChallenge on the second page selects challenge mode.
		string[] challenge = { "m_spriteMenu", "m_spriteChallenge", "m_spriteMenu", "m_spriteMenu" };
		Start(challenge);
		Assert.Equal(GameManager.EnGameModeType.Challenge, GameManager.GetGameMode());
		Assert.Equal(1, Gm.GetMaxLaps());
		Host.Hold("brake", 5f);	// A slow start
		Host.Auto(true);
		Assert.True(Until(() => Gm.GetCurrentState() == S.waitingForPlayers, 40f));
		// An AI car has finished the single lap, and money and chapterIndex stay at the new
		// garage's 750 and 0.
		Assert.Contains(Ais, c => c.GetLap() == 1);
		Host.Wait(5f);
		Assert.Equal(new[] { 750, 0 }, new[] { Registry.money, Registry.chapterIndex });

		// After this tap and its confirmation, the won challenge leaves 500 and chapter 1.
		Game.Tap("m_spriteSpeed", "m_goConfirmYes");
		Race(challenge);
		Assert.Equal(new[] { 500, 1 }, new[] { Registry.money, Registry.chapterIndex });
		Game.Restart();
		Game.Tap("m_spriteBraking", "m_goConfirmYes", "m_spriteMenu", "m_spriteChallenge", "m_spriteMenu");
		// After a restart the current challenge, Speedway, is neither locked nor completed; the
		// previous one shows as completed, and Next returns to Speedway.
		Assert.Equal("Speedway", Game.Label("m_labelChallenge"));
		Assert.False(Game.Gui.m_goChallengeLocked.activeSelf || Game.Gui.m_goChallengeCompleted.activeSelf);
		Game.Tap("m_goChallengePrevious");
		Assert.True(Game.Gui.m_goChallengeCompleted.activeSelf);
		Game.Tap("m_goChallengeNext");
		Race("m_spriteMenu");
		Assert.Equal(new[] { 850, 2 }, new[] { Registry.money, Registry.chapterIndex });
		// The typed text appears on the garage car's plate label.
		Host.Type("Ada");
		Assert.Equal("Ada", GarageManager.Instance().GetCarInGarage().labelPoint.text);

		Race("m_spriteMenu", "m_spriteChallenge", "m_spriteMenu", "m_goChallengePrevious", "m_goChallengePrevious", "m_spriteMenu");
		Assert.Equal(new[] { 1350, 2 }, new[] { Registry.money, Registry.chapterIndex });	// A completed challenge won again pays, unlocks nothing
	}

	[Fact]
	public void ACarCrossingTheLineAfterThePlayerInTheSameFrameDoesNotTakeTheWin()
	{
		Game.NewGarage();
		Start("m_spriteMenu", "m_spriteChallenge", "m_spriteMenu", "m_spriteMenu");
		Until(() => Gm.GetCurrentState() == S.InRace, 3f);
		RoadDefinition road = RoadDefinition.instance;
		RoarCar ai = Ais[0];
		// Both cars lose their controllers and pass the two checkpoints in order, so the next
		// finish crossing completes a lap.
		foreach (RoarCar car in new[] { Me, ai })
		{
			Evp(car).enabled = false;
			Pass(car, road.firstCheckpoint, road.secondCheckpoint);
		}
		float line = road.finishLine.transform.position.x - 1f - 2.1f;	// The line's near side, less half a car
		// The player starts 0.2 before that point and the AI 0.6, the two 3 m apart in z.
		Me.transform.position = new Vector3(line - 0.2f, 0.1f, road.finishLine.transform.position.z - 1.5f);
		ai.transform.position = new Vector3(line - 0.6f, 0.1f, road.finishLine.transform.position.z + 1.5f);
		foreach (RoarCar car in new[] { Me, ai })
		{
			car.transform.rotation = Quaternion.Euler(0, 90, 0);
			car.GetComponent<Rigidbody>().velocity = new Vector3(20f, 0, 0);	// 0.4 m a physics step: the player's first step, the AI's second
		}
		float frame = Engine.frameDeltaTime;
		Engine.frameDeltaTime = 0.04f;	// One frame of two physics steps
		Engine.Step();
		// The frame time is restored right after the step, so later steps run at the usual rate.
		Engine.frameDeltaTime = frame;
		// Both cars complete lap 1 in the same frame, the player with the smaller race time, and
		// the player's win pays: 1250 and chapter 1.
		Assert.Equal(new[] { 1, 1 }, new[] { Me.GetLap(), ai.GetLap() });
		Assert.True(Me.GetRaceTime() < ai.GetRaceTime());
		Assert.Equal(new object[] { S.waitingForPlayers, 1250, 1 }, new object[] { Gm.GetCurrentState(), Registry.money, Registry.chapterIndex });

		string ghost = Path.Combine(Game.DataPath, "best_t1");
		Directory.CreateDirectory(ghost);	// The ghost's file can't be written
		Host.Wait(1.5f);
		// The directory is removed after the wait, so best_t1 does not stay a directory in the
		// data path; bestdistance_t1 is still unset and reads as 0.
		Directory.Delete(ghost);
		Assert.Equal(0f, PlayerPrefs.GetFloat("bestdistance_t1", 0f));
	}
}
