/*
 * Keeps the game's saved settings and progress in static properties backed by PlayerPrefs. The
 * static constructor first gives every field its default, then Load replaces the values from
 * stored entries, then it makes sure the default car is in the owned list, so the values are ready
 * on first access. Changes stay in memory until Save is called. Save passes each value through
 * SecurityPrefs, writes it as a string under its own key, and then flushes PlayerPrefs. ResetAll
 * restores the defaults in memory only.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class Registry
{
	/// <summary>
	/// These are the PlayerPrefs keys, one per stored value. Load_1 and Save_1 must use the same
	/// key for a value, and changing a key leaves entries written under the old key unread.
	/// </summary>
	private const string DATA_VERSION = "1";
	private const string FIRST_LAUNCH = "2";
	private const string MUSIC_VOLUME = "3";
	private const string SFX_VOLUME = "4";
	private const string MONEY = "5";
	private const string OWNED_CARS = "6";
	private const string OWNED_SKINS = "7";
	private const string LAST_CAR_NAME = "8";
	private const string LAST_PLAYER_NAME = "9";
	private const string GAME_MODE = "10";
	private const string CHAPTER = "11";
	private const string SKIN_INDEX = "12";
	private const string ROAD_INDEX = "13";
	private const string VIBRATION = "14";
	private const string LAST_CAR_SELECTED = "15";
	private const string CONTROL_TYPE = "16";
	private const string REQUIRE_RATING = "17";
	/// <summary>
	/// These defaults are used in three places: the static constructor, ResetAll, and the fallbacks
	/// passed to SecurityPrefs in Load_1.
	/// </summary>
	private const float DEFAULT_MUSIC_VOLUME = 1.0f;
	private const float DEFAULT_SFX_VOLUME = 1.0f;
	private const bool DEFAULT_FIRST_LAUNCH = true;
	private const bool DEFAULT_VIBRATION = false;
	private const int DEFAULT_MONEY = 750;
	private const string DEFAULT_CAR_NAME = "G6";
	private const string DEFAULT_PLAYER_NAME = "Player";
	private const GameManager.GameModeType DEFAULT_GAME_MODE = GameManager.GameModeType.SINGLE_PLAYER;
	private const int DEFAULT_SKIN_INDEX = -1;
	private const LastSelected DEFAULT_LAST_SELECTED = LastSelected.FROM_BUTTOM;
	private const EnControlType DEFAULT_CONTROL_TYPE = EnControlType.Touch;
	private const bool DEFAULT_REQUIRE_RATING = false;
	private static float m_MusicVolume;
	private static float m_SfxVolume;
	private static List<string> m_OwnedCars;
	private static List<string> m_OwnedSkins;
	private static string m_CarName;
	private static string m_LastPlayerName;
	private static int m_Money;
	private static GameManager.GameModeType m_GameModeType;
	private static LastSelected m_LastCarSelected;
	private static int m_ChapterIndex;
	private static int m_RoadIndex;
	private static int m_SkinIndex;
	private static bool m_IsFirstLaunch;
	private static bool m_IsVibration;
	private static EnControlType m_ControlType;
	private static bool m_IsRequireRating;

	public enum LastSelected
	{
		FROM_BUTTOM = 0,
		FROM_TOP = 1
	}

	public enum EnControlType
	{
		Touch,
		Tilt
	}

	/// <summary>
	/// Defaults are assigned before Load so each field has a value even if loading stops partway.
	/// The default car is checked after Load because Load replaces the list created here.
	/// </summary>
	static Registry()
	{
		musicVolume = DEFAULT_MUSIC_VOLUME;
		sfxVolume = DEFAULT_SFX_VOLUME;
		firstLaunch = DEFAULT_FIRST_LAUNCH;
		vibration = DEFAULT_VIBRATION;
		money = DEFAULT_MONEY;
		carName = DEFAULT_CAR_NAME;
		playerName = DEFAULT_PLAYER_NAME;
		gameModeType = DEFAULT_GAME_MODE;
		lastCarSelected = DEFAULT_LAST_SELECTED;
		chapterIndex = 0;
		roadIndex = 0;
		skinIndex = DEFAULT_SKIN_INDEX;
		ownedCars = new List<string>();
		ownedSkins = new List<string>();
		controlType = DEFAULT_CONTROL_TYPE;
		requireRating = DEFAULT_REQUIRE_RATING;

		///////////////////////////////////////////////////////////////////////////
		// Load
		//
		Load();

		///////////////////////////////////////////////////////////////////////////

		if(!ownedCars.Contains(DEFAULT_CAR_NAME)){
			// This guarantees the starting car is owned on a fresh install or when the stored list
			// lacks it. The Contains check keeps it from being added twice.
			ownedCars.Add(DEFAULT_CAR_NAME);
		}
	}

	public static void Restart()
	{
	}

	public static float musicVolume
	{
		get { return m_MusicVolume; }
		set { m_MusicVolume = value; }
	}
	
	public static float sfxVolume
	{
		get { return m_SfxVolume; }
		set { m_SfxVolume = value; }
	}

	/// <summary>
	/// The setter is private, but the getter returns the live list, so callers add or remove
	/// entries in place. Those changes are stored only after Save.
	/// </summary>
	public static List<string> ownedCars
	{
		get { return m_OwnedCars; }
		private set { m_OwnedCars = value; }
	}

	public static List<string> ownedSkins
	{
		get { return m_OwnedSkins; }
		private set { m_OwnedSkins = value; }
	}
	
	public static string carName
	{
		get { return m_CarName; }
		set { m_CarName = value; }
	}
	
	public static string playerName
	{
		get { return m_LastPlayerName; }
		set { m_LastPlayerName = value; }
	}
	
	public static int money
	{
		get { return m_Money; }
		set { m_Money = value; }
	}
	
	public static GameManager.GameModeType gameModeType
	{
		get { return m_GameModeType; }
		set { m_GameModeType = value; }
	}
	
	public static LastSelected lastCarSelected
	{
		get { return m_LastCarSelected; }
		set { m_LastCarSelected = value; }
	}

	public static int chapterIndex
	{
		get { return m_ChapterIndex; }
		set { m_ChapterIndex = value; }
	}
	public static int roadIndex
	{
		get { return m_RoadIndex; }
		set { m_RoadIndex = value; }
	}

	public static int skinIndex
	{
		get { return m_SkinIndex; }
		set { m_SkinIndex = value; }
	}

	public static bool firstLaunch
	{
		get { return m_IsFirstLaunch; }
		set { m_IsFirstLaunch = value; }
	}

	public static bool vibration
	{
		get { return m_IsVibration; }
		set { m_IsVibration = value; }
	}

	public static EnControlType controlType
	{
		get { return m_ControlType; }
		set { m_ControlType = value; }
	}

	public static bool requireRating
	{
		get { return m_IsRequireRating; }
		set { m_IsRequireRating = value; }
	}

	/// <summary>
	/// Save_1 only queues the entries with PlayerPrefs.SetString. PlayerPrefs.Save then writes them
	/// to disk, which is what lets them survive a forced quit.
	/// </summary>
	public static void Save()
	{
		Save_1();

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Restores the same defaults the static constructor uses, including fresh lists holding only
	/// the default car. Stored entries keep their old values until Save is called.
	/// </summary>
	public static void ResetAll(){

		///////////////////////////////////////////////////////////////////////////
		// Defaults
		//
		musicVolume = DEFAULT_MUSIC_VOLUME;
		sfxVolume = DEFAULT_SFX_VOLUME;
		firstLaunch = DEFAULT_FIRST_LAUNCH;
		vibration = DEFAULT_VIBRATION;
		money = DEFAULT_MONEY;
		carName = DEFAULT_CAR_NAME;
		playerName = DEFAULT_PLAYER_NAME;
		gameModeType = DEFAULT_GAME_MODE;
		lastCarSelected = DEFAULT_LAST_SELECTED;
		chapterIndex = 0;
		roadIndex = 0;
		skinIndex = DEFAULT_SKIN_INDEX;
		ownedCars = new List<string>();
		ownedSkins = new List<string>();
		controlType = DEFAULT_CONTROL_TYPE;
		requireRating = DEFAULT_REQUIRE_RATING;
		///////////////////////////////////////////////////////////////////////////

		if(!ownedCars.Contains(DEFAULT_CAR_NAME)){
			ownedCars.Add(DEFAULT_CAR_NAME);
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// Private methods
	//
	private static void Load()
	{
		Load_1();
	}
	
	/// <summary>
	/// Each entry is read as a string by key with PlayerPrefs.GetString and passed to SecurityPrefs
	/// with the fallback to use. Enums come back as ints and are cast without a range check, so a
	/// number outside the enum gives an unnamed enum value.
	/// </summary>
	private static void Load_1()
	{
		int dataVersion = SecurityPrefs.GetInt(PlayerPrefs.GetString(DATA_VERSION), 14);
		
		musicVolume = SecurityPrefs.GetFloat(PlayerPrefs.GetString(MUSIC_VOLUME), DEFAULT_MUSIC_VOLUME);
		
		sfxVolume = SecurityPrefs.GetFloat(PlayerPrefs.GetString(SFX_VOLUME), DEFAULT_SFX_VOLUME);

		ownedCars = SecurityPrefs.GetList(PlayerPrefs.GetString(OWNED_CARS));

		ownedSkins = SecurityPrefs.GetList(PlayerPrefs.GetString(OWNED_SKINS));
		
		carName = SecurityPrefs.GetString(PlayerPrefs.GetString(LAST_CAR_NAME), DEFAULT_CAR_NAME);
		
		playerName = SecurityPrefs.GetString(PlayerPrefs.GetString(LAST_PLAYER_NAME), DEFAULT_PLAYER_NAME);
		
		money = SecurityPrefs.GetInt(PlayerPrefs.GetString(MONEY), DEFAULT_MONEY);
		
		gameModeType = (GameManager.GameModeType) SecurityPrefs.GetInt(PlayerPrefs.GetString(GAME_MODE), (int)DEFAULT_GAME_MODE);
		
		lastCarSelected = (LastSelected) SecurityPrefs.GetInt(PlayerPrefs.GetString(LAST_CAR_SELECTED), (int)DEFAULT_LAST_SELECTED);
		
		chapterIndex = SecurityPrefs.GetInt(PlayerPrefs.GetString(CHAPTER), 0);
		
		roadIndex = SecurityPrefs.GetInt(PlayerPrefs.GetString(ROAD_INDEX), 0);
		
		skinIndex = SecurityPrefs.GetInt(PlayerPrefs.GetString(SKIN_INDEX), DEFAULT_SKIN_INDEX);

		// Booleans are stored as ints, and only 1 counts as true. The fallback of 1 makes
		// firstLaunch true when nothing matching was read, while vibration and requireRating fall
		// back to 0, which is false.
		int launch = SecurityPrefs.GetInt(PlayerPrefs.GetString(FIRST_LAUNCH), 1);
		firstLaunch = launch == 1;

		int vibrate = SecurityPrefs.GetInt(PlayerPrefs.GetString(VIBRATION), 0);
		vibration = vibrate == 1;

		controlType = (EnControlType) SecurityPrefs.GetInt(PlayerPrefs.GetString(CONTROL_TYPE), (int)DEFAULT_CONTROL_TYPE);

		int rating = SecurityPrefs.GetInt(PlayerPrefs.GetString(REQUIRE_RATING), 0);
		requireRating = rating == 1;
	}
	
	private static void Save_1()
	{
		// Writes the same 14 that Load_1 uses as its fallback for this entry.
		PlayerPrefs.SetString(DATA_VERSION, SecurityPrefs.GetString(14));

		#region volumes
		
		PlayerPrefs.SetString(MUSIC_VOLUME, SecurityPrefs.GetString(musicVolume));
		
		PlayerPrefs.SetString(SFX_VOLUME, SecurityPrefs.GetString(sfxVolume));
		
		#endregion
		
		PlayerPrefs.SetString(OWNED_CARS, SecurityPrefs.GetString(ownedCars));
		
		PlayerPrefs.SetString(OWNED_SKINS, SecurityPrefs.GetString(ownedSkins));
		
		PlayerPrefs.SetString(LAST_CAR_NAME, SecurityPrefs.GetString(carName));

		PlayerPrefs.SetString(LAST_PLAYER_NAME, SecurityPrefs.GetString(playerName));
		
		PlayerPrefs.SetString(MONEY, SecurityPrefs.GetString(money));
		
		// Enums are written as their int values so Load_1 can cast them back. EnControlType has
		// implicit values, so reordering its members would change what the stored numbers mean.
		PlayerPrefs.SetString(GAME_MODE, SecurityPrefs.GetString((int)gameModeType));
		
		PlayerPrefs.SetString(LAST_CAR_SELECTED, SecurityPrefs.GetString((int)lastCarSelected));
		
		PlayerPrefs.SetString(CHAPTER, SecurityPrefs.GetString(chapterIndex));
		
		PlayerPrefs.SetString(ROAD_INDEX, SecurityPrefs.GetString(roadIndex));
		
		PlayerPrefs.SetString(SKIN_INDEX, SecurityPrefs.GetString(skinIndex));
		
		// Writes 0 whatever firstLaunch holds, and Load_1 treats only 1 as true.
		PlayerPrefs.SetString(FIRST_LAUNCH, SecurityPrefs.GetString(0));
		
		// Booleans go out as 1 or 0 to match the == 1 test in Load_1.
		PlayerPrefs.SetString(VIBRATION, SecurityPrefs.GetString(vibration ? 1: 0));

		PlayerPrefs.SetString(CONTROL_TYPE, SecurityPrefs.GetString((int)controlType));

		PlayerPrefs.SetString(REQUIRE_RATING, SecurityPrefs.GetString(requireRating ? 1: 0));
	}
}
