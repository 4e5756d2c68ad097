using System;
using UnityEngine;
using System.Collections.Generic;

public static class Registry
{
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

	public static void Save()
	{
		Save_1();

		PlayerPrefs.Save();
	}

	public static void ResetAll(){

		///////////////////////////////////////////////////////////////////////////
		// Defaults
		//
		musicVolume = DEFAULT_MUSIC_VOLUME;
		sfxVolume = DEFAULT_SFX_VOLUME;
		firstLaunch = DEFAULT_FIRST_LAUNCH;
		money = DEFAULT_MONEY;
		carName = DEFAULT_CAR_NAME;
		playerName = DEFAULT_PLAYER_NAME;
		gameModeType = DEFAULT_GAME_MODE;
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
	
	private static void Load_1()
	{
		string str1 = PlayerPrefs.GetString(DATA_VERSION);
		int dataVersion = SecurityPrefs.GetInt(str1, 14);
		
		string str2 = PlayerPrefs.GetString(MUSIC_VOLUME);
		musicVolume = SecurityPrefs.GetFloat(str2, DEFAULT_MUSIC_VOLUME);
		
		string str3 = PlayerPrefs.GetString(SFX_VOLUME);
		sfxVolume = SecurityPrefs.GetFloat(str3, DEFAULT_SFX_VOLUME);

		string str4 = PlayerPrefs.GetString(OWNED_CARS);
		ownedCars = SecurityPrefs.GetList(str4);

		string str5 = PlayerPrefs.GetString(OWNED_SKINS);
		ownedSkins = SecurityPrefs.GetList(str5);
		
		string str6 = PlayerPrefs.GetString(LAST_CAR_NAME);
		carName = SecurityPrefs.GetString(str6, DEFAULT_CAR_NAME);
		
		string str7 = PlayerPrefs.GetString(LAST_PLAYER_NAME);
		playerName = SecurityPrefs.GetString(str7, DEFAULT_PLAYER_NAME);
		
		string str8 = PlayerPrefs.GetString(MONEY);
		money = SecurityPrefs.GetInt(str8, DEFAULT_MONEY);
		
		string str9 = PlayerPrefs.GetString(GAME_MODE);
		gameModeType = (GameManager.GameModeType) SecurityPrefs.GetInt(str9, 1);
		
		string str10 = PlayerPrefs.GetString(LAST_CAR_SELECTED);
		lastCarSelected = (LastSelected) SecurityPrefs.GetInt(str10, 0);
		
		string str11 = PlayerPrefs.GetString(CHAPTER);
		chapterIndex = SecurityPrefs.GetInt(str11, 0);
		
		string str12 = PlayerPrefs.GetString(ROAD_INDEX);
		roadIndex = SecurityPrefs.GetInt(str12, 0);
		
		string str13 = PlayerPrefs.GetString(SKIN_INDEX);
		skinIndex = SecurityPrefs.GetInt(str13, DEFAULT_SKIN_INDEX);

		string str14 = PlayerPrefs.GetString(FIRST_LAUNCH);
		int launch = SecurityPrefs.GetInt(str14, 1);
		firstLaunch = launch == 1;

		string str15 = PlayerPrefs.GetString(VIBRATION);
		int vibrate = SecurityPrefs.GetInt(str15, 0);
		vibration = vibrate == 1;

		string str16 = PlayerPrefs.GetString(CONTROL_TYPE);
		controlType = (EnControlType) SecurityPrefs.GetInt(str16, (int)DEFAULT_CONTROL_TYPE);

		string str17 = PlayerPrefs.GetString(REQUIRE_RATING);
		int rating = SecurityPrefs.GetInt(str17, 0);
		requireRating = rating == 1;
	}
	
	private static void Save_1()
	{
		string content = SecurityPrefs.GetString(14);
		PlayerPrefs.SetString(DATA_VERSION, content);

		#region volumes
		
		string content_1 = SecurityPrefs.GetString(musicVolume);
		PlayerPrefs.SetString(MUSIC_VOLUME, content_1);
		
		string content_2 = SecurityPrefs.GetString(sfxVolume);
		PlayerPrefs.SetString(SFX_VOLUME, content_2);
		
		#endregion
		
		string content_3 = SecurityPrefs.GetString(ownedCars);
		PlayerPrefs.SetString(OWNED_CARS, content_3);
		
		string content_4 = SecurityPrefs.GetString(ownedSkins);
		PlayerPrefs.SetString(OWNED_SKINS, content_4);
		
		string content_5 = SecurityPrefs.GetString(carName);
		PlayerPrefs.SetString(LAST_CAR_NAME, content_5);

		string content_6 = SecurityPrefs.GetString(playerName);
		PlayerPrefs.SetString(LAST_PLAYER_NAME, content_6);
		
		string content_7 = SecurityPrefs.GetString(money);
		PlayerPrefs.SetString(MONEY, content_7);
		
		string content_8 = SecurityPrefs.GetString((int)gameModeType);
		PlayerPrefs.SetString(GAME_MODE, content_8);
		
		string content_9 = SecurityPrefs.GetString((int)lastCarSelected);
		PlayerPrefs.SetString(LAST_CAR_SELECTED, content_9);
		
		string content_10 = SecurityPrefs.GetString(chapterIndex);
		PlayerPrefs.SetString(CHAPTER, content_10);
		
		string content_11 = SecurityPrefs.GetString(roadIndex);
		PlayerPrefs.SetString(ROAD_INDEX, content_11);
		
		string content_12 = SecurityPrefs.GetString(skinIndex);
		PlayerPrefs.SetString(SKIN_INDEX, content_12);
		
		string content_13 = SecurityPrefs.GetString(0);
		PlayerPrefs.SetString(FIRST_LAUNCH, content_13);
		
		string content_14 = SecurityPrefs.GetString(vibration ? 1: 0);
		PlayerPrefs.SetString(VIBRATION, content_14);

		string content_15 = SecurityPrefs.GetString((int)controlType);
		PlayerPrefs.SetString(CONTROL_TYPE, content_15);

		string content_16 = SecurityPrefs.GetString(requireRating ? 1: 0);
		PlayerPrefs.SetString(REQUIRE_RATING, content_16);
	}
}
