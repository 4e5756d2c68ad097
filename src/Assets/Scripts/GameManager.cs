/*
 * Runs a race scene around a static mode chosen before the scene loads. Awake copies that mode and
 * shows either the garage GUI or the race HUD. Start places the player, a recorded ghost, and
 * either AI cars or a network opponent on the grid slots. The garage's backdrop race starts at
 * once and never ends; other races start after startDelay, and in multiplayer also after the
 * opponent is ready. Update ends the race when the player reaches the lap count; Finish then pays
 * any challenge reward and saves, and ReturnToGarage reloads the same scene as the garage. Every
 * state change goes through SetState, which raises gameEvent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// waitingStart means the cars are on the grid, InRace means the clock runs, and
	/// waitingForPlayers follows the player's finish.
	/// </summary>
	public enum EState
	{
		waitingStart,
		InRace,
		waitingForPlayers
	}

	public enum EnGameModeType
	{
		MainMenu,
		QuickRace,
		ChooseTrack,
		Challenge,
		Multiplayer
	}

	public enum GameModeType
	{
		SINGLE_PLAYER = 1
	}

	public int maxLaps = 2;
	public int aiCarCount = 3;
	public float startDelay = 3f;	// Seconds on the grid, while the start lights show
	public float returnDelay = 4f;	// Seconds after the finish until the garage is back
	public List<Transform> gridPositions;	// The player's first, then the AI cars'
	public GameObject garageGui;
	public GameObject raceHud;
	public CarCamera carCamera;
	public Indicator speedIndicator;
	public Indicator rpmIndicator;
	public RoarCar currentPlayer;

	public event Action gameEvent;	// Raised on every state change
	public event Action gameFinished;	// Raised when the player finishes

	private static GameManager instance;
	/// <summary>
	/// The static mode survives scene reloads. The instance's copy is fixed at Awake, so a later
	/// SetGameMode doesn't affect the race that is running.
	/// </summary>
	private static EnGameModeType gameMode = EnGameModeType.MainMenu;
	private EnGameModeType mode;
	private EState state;
	private float startTime;
	private List<RoarCar> cars = new List<RoarCar>();

	public static GameManager getInstance()
	{
		return instance;
	}

	public static void SetGameMode(EnGameModeType type)
	{
		gameMode = type;
	}

	public static EnGameModeType GetGameMode()
	{
		return gameMode;
	}

	public static uint GetTrackVariant(string track)	// The road's number in MapInfomation, from 1
	{
		if (null == MapInfomation.getInstance())
			return 0;
		// An unknown track gives IndexOf -1 and so returns 0; "t2" in s, t1, t2 gives 3.
		return (uint)(MapInfomation.getInstance().roads.IndexOf(track) + 1);
	}

	void Awake()
	{
		// Set in Awake so that other objects' Start methods can already reach it.
		instance = this;
		mode = gameMode;
		garageGui.SetActive(mode == EnGameModeType.MainMenu);
		raceHud.SetActive(mode != EnGameModeType.MainMenu);
	}

	void Start()
	{
		CarRepository repository = CarRepository.getInstance();
		int grid = 0;
		if (mode != EnGameModeType.MainMenu)
		{
			// The player takes slot 0, and grid++ hands the next slot to the opponent or the AI.
			currentPlayer = PlaceCar(repository.CreateCarByName(Registry.carName), grid++);
			UpgradeManager.Instance().ApplyBoughtUpgrades(currentPlayer);
			currentPlayer.gameObject.AddComponent<CarRecorder>();
			currentPlayer.engineRpmIndicator = rpmIndicator;
			currentPlayer.speedIndicator = speedIndicator;
			carCamera.target = currentPlayer.transform;

			string bestCar = PlayerPrefs.GetString("bestcar_" + Application.loadedLevelName, "");
			if (!String.IsNullOrEmpty(bestCar))
			{
				// The ghost shares slot 0 with the player and uses no slot of its own.
				PlaceCar(repository.CreateGhostCarByName(bestCar), 0);
			}
			Registry.roadIndex = (int)GetTrackVariant(Application.loadedLevelName);
		}

		if (mode == EnGameModeType.Multiplayer)
		{
			NetworkUtils.Reset();
			NetworkUtils.SendReady();
			currentPlayer.gameObject.AddComponent<RtmPlayerSync>();
			NetEntity opponentCar = repository.CreateNetCarByName(Registry.carName);
			if (null != opponentCar)
			{
				opponentCar.transform.position = gridPositions[grid].position;
				opponentCar.transform.rotation = gridPositions[grid].rotation;
				if (null != NetworkUtils.GetOpponent())
				{
					NetworkUtils.GetOpponent().SetCar(opponentCar);
				}
			}
		}
		else
		{
			// Bounded by the slots left as well as aiCarCount. In the garage the loop starts at
			// slot 0 and cycles through the repository's cars by index.
			for (int i = 0; i < aiCarCount && grid < gridPositions.Count; ++i)
			{
				RoarCar ai = PlaceCar(mode == EnGameModeType.MainMenu ? repository.CreateCarByIndex(i % repository.carList.Count) : repository.CreateCarByName(Registry.carName), grid++);	// Racing un-upgraded copies of the player's car
				if (null != ai)
				{
					ai.gameObject.AddComponent<CarAI>();
				}
			}
		}

		if (mode == EnGameModeType.MainMenu)
		{
			// With no start delay, and GetMaxLaps returning int.MaxValue, this race never
			// finishes.
			SetState(EState.InRace);
		}
		else
		{
			SetState(EState.waitingStart);
			StartCoroutine(WaitForStart());
		}
	}

	RoarCar PlaceCar(RoarCar car, int grid)
	{
		if (null == car)
			return null;

		car.transform.position = gridPositions[grid].position;
		car.transform.rotation = gridPositions[grid].rotation;
		AddCar(car);
		return car;
	}

	IEnumerator WaitForStart()
	{
		yield return new WaitForSeconds(startDelay);

		while (mode == EnGameModeType.Multiplayer && !NetworkUtils.IsOpponentReady())
		{
			if (NetworkUtils.Instance().GetParticipants().Count < 2)	// The room closed before the opponent was ready: back to the garage
			{
				StartCoroutine(ReturnToGarage());
				yield break;
			}
			yield return null;
		}

		// The clock starts only after the wait. Every car, ghost and AI included, is reset at the
		// same moment.
		startTime = Time.time;
		foreach (RoarCar car in cars)
		{
			car.OnReset();
		}
		SetState(EState.InRace);
	}

	void Update()
	{
		// Finish leaves InRace at once, so this test fires only once per race.
		if (state == EState.InRace && null != currentPlayer && currentPlayer.GetLap() >= GetMaxLaps())
		{
			Finish();
		}
	}

	void Finish()
	{
		SetState(EState.waitingForPlayers);
		if (null != gameFinished)
		{
			gameFinished();
		}

		if (mode == EnGameModeType.Challenge && IsPlayerFirst())
		{
			Registry.money += ChallengeManager.GetCurChallenge().m_nCashReward;
			// Replaying an earlier challenge still pays but doesn't advance the chapter.
			if (ChallengeManager.GetCurChallengeIndex() == Registry.chapterIndex)
			{
				Registry.chapterIndex++;
			}
		}

		if (mode == EnGameModeType.Multiplayer)
		{
			NetworkUtils.SendTime();
			NetworkUtils.SendGameOver();
		}

		Registry.Save();
		StartCoroutine(ReturnToGarage());
	}

	bool IsPlayerFirst()
	{
		foreach (RoarCar car in cars)
		{
			// Cars still racing don't count, so only a car that has already reached the lap count
			// with a smaller time beats the player; equal times leave the player first.
			if (car != currentPlayer && !car.isGhost && car.GetLap() >= GetMaxLaps() && car.GetRaceTime() < currentPlayer.GetRaceTime())	// Crossed the line first, though maybe in the same frame
				return false;
		}
		return true;
	}

	IEnumerator ReturnToGarage()
	{
		yield return new WaitForSeconds(returnDelay);

		SetGameMode(EnGameModeType.MainMenu);
		GarageManager.SetMoveToLevelSelection(true);
		// The same scene reloads in MainMenu mode, so Awake shows the garage; the flag set just
		// before asks the garage to open at level selection.
		Application.LoadLevelAsync(Application.loadedLevelName);
	}

	void SetState(EState value)
	{
		// gameEvent fires even when the state doesn't change.
		state = value;
		if (null != gameEvent)
		{
			gameEvent();
		}
	}

	public EState GetCurrentState()
	{
		return state;
	}

	public int GetMaxLaps()
	{
		if (mode == EnGameModeType.MainMenu)	// The garage's backdrop race has no end, though the garage's GUI sets the static mode
		{
			return int.MaxValue;
		}
		if (mode == EnGameModeType.Challenge && null != ChallengeManager.GetCurChallenge())
		{
			return ChallengeManager.GetCurChallenge().m_nLapsNum;
		}
		return maxLaps;
	}

	public float GetStartTime()
	{
		return startTime;
	}

	public float GetTimer()	// Seconds since the race started
	{
		if (state == EState.waitingStart)
			return 0f;
		// In the garage's backdrop race startTime stays 0, so this reads Time.time itself. After
		// the finish the clock keeps counting.
		return Time.time - startTime;
	}

	public void AddCar(RoarCar car)
	{
		if (!cars.Contains(car))
		{
			cars.Add(car);
		}
	}

	public void RemoveCar(RoarCar car)
	{
		cars.Remove(car);
	}

	/// <summary>
	/// Callers get the list itself, so changing it changes the cars the race checks.
	/// </summary>
	public List<RoarCar> GetCars()
	{
		return cars;
	}
}
