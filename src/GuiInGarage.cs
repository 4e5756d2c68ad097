/*
 * Drives the garage screen of a racing game: car browsing, buying and upgrading, game mode and
 * track choice, challenges, multiplayer matchmaking, settings and ads. Start wires each button's
 * GuiEventForwarder.OnUpdate to a handler and sets up ad and network callbacks. From then on the
 * handlers and Update share state through m_enMenuType, a stack of earlier menus, the pending
 * confirm action and the chosen track. Screens move forward through OnNextMenu, which pushes the
 * current menu, and back through OnBackMenu, which pops it. A race starts when StartGame loads the
 * chosen track scene asynchronously, and Update draws the loading bar from that load's progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdColony;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;

public class GuiInGarage : MonoBehaviour
{
	// Begin - Variables

	public GameObject					m_goLoading						= null;
	public UISprite						m_spriteMenu					= null;
	public UILabel						m_labelMenu						= null;
	public UISprite						m_spriteLoadingIcon				= null;
	public UISprite						m_spriteLoading					= null;
	public UILabel						m_labelBalance					= null;
	public UISprite						m_spriteRate					= null;
	public UISprite						m_spriteRateIcon				= null;
	public UISprite						m_spriteBack					= null;
	public UILabel						m_labelBack						= null;
	public UISprite						m_spriteSetting					= null;
	public UISprite						m_spriteLeaderboard				= null;
	public UISprite						m_spriteAchievement				= null;
	public GameObject					m_goStarsRoot					= null;
	public UILabel						m_labelMenuPage					= null;
	public UISprite						m_spriteNextCar					= null;
	public UISprite						m_spritePreviousCar				= null;
	public UISprite						m_spriteCredit					= null;
	public UISprite						m_spriteCreditIcon				= null;
	public UILabel						m_labelCredit					= null;
	public UISprite						m_spriteSpeedBar				= null;
	public UISprite						m_spriteSpeedGradient			= null;
	public UISprite						m_spriteSpeed					= null;
	public UILabel						m_labelSpeed					= null;
	public UISprite						m_spriteHandlingBar				= null;
	public UISprite						m_spriteHandlingGradient		= null;
	public UISprite						m_spriteHandling				= null;
	public UILabel						m_labelHandling					= null;
	public UISprite						m_spriteBrakingBar				= null;
	public UISprite						m_spriteBrakingGradient			= null;
	public UISprite						m_spriteBraking					= null;
	public UILabel						m_labelBraking					= null;
	public GameObject					m_goStats						= null;
	public GameObject					m_goConfirm						= null;
	public UILabel						m_labelConfirmHeader			= null;
	public UILabel						m_labelConfirmContent			= null;
	public GameObject					m_goConfirmYes					= null;
	public GameObject					m_goConfirmNo					= null;
	public GameObject					m_goMessageBox					= null;
	public UILabel						m_labelMessageBoxHeader			= null;
	public UILabel						m_labelMessageBoxContent		= null;
	public GameObject					m_goMessageBoxOk				= null;
	public GameObject					m_goRate						= null;
	public GameObject					m_goRateYes						= null;
	public GameObject					m_goRateNo						= null;
	public GameObject					m_goSetting						= null;
	public UISprite						m_spriteControl					= null;
	public UILabel						m_labelControl					= null;
	public UISprite						m_spriteSound					= null;
	public UILabel						m_labelSound					= null;
	public UISprite						m_spriteCloseSetting			= null;
	public GameObject					m_goGameModeSelection			= null;
	public UISprite						m_spriteQuickRace				= null;
	public UISprite						m_spriteChooseTrack				= null;
	public UISprite						m_spriteChallenge				= null;
	public UISprite						m_spriteMultiplayer				= null;
	public GameObject					m_goTrackSelection				= null;
	public UISprite						m_spriteTrackS					= null;
	public UISprite						m_spriteTrackT1					= null;
	public GameObject					m_goChooseTrack					= null;
	public UISprite						m_spriteChooseTrackS			= null;
	public UISprite						m_spriteChooseTrackT1			= null;
	public UISprite						m_spriteChooseTrackT2			= null;
	public GameObject					m_goMultiplayer					= null;
	public UISprite						m_spriteMultiQuick				= null;
	public UISprite						m_spriteMultiChallenge			= null;
	public GameObject					m_goMultiplayerStatus			= null;
	public UILabel						m_labelMultiplayerStatus		= null;
	public GameObject					m_goMultiplayerFailed			= null;
	public GameObject					m_goTouchBlock					= null;
	public Texture						m_textureChallengeS				= null;
	public Texture						m_textureChallengeT1			= null;
	public GameObject					m_goChallenge					= null;
	public UITexture					m_textureChallengeIcon			= null;
	public UILabel						m_labelChallenge				= null;
	public GameObject					m_goChallengeCompleted			= null;
	public GameObject					m_goChallengeLocked				= null;
	public UILabel						m_labelChallengeCashReward		= null;
	public UILabel						m_labelChallengeLap				= null;
	public UILabel						m_labelChallengeText			= null;
	public UILabel						m_labelChallengeInfo			= null;
	public UILabel						m_labelChallengeIndex			= null;
	public GameObject					m_goChallengePrevious			= null;
	public GameObject					m_goChallengeNext				= null;
	public UIInput						m_inputForName					= null;
	public GameObject					m_goNameOption					= null;
	public UISprite						m_spriteGoogleButton			= null;
	public AudioClip					m_listAudioUpgrade				= null;

	/// <summary>
	/// Index into ChallengeManager's challenge list for the challenge on show; it stays -1 until
	/// the Challenge menu is first opened.
	/// </summary>
	private int							m_nChallenge					= -1;
	/// <summary>
	/// Non-null once StartGame has begun a scene load; Update then draws the loading bar from it
	/// and ignores Escape.
	/// </summary>
	private AsyncOperation				m_asyncLoad						= null;
	private bool						m_bFirstTime					= true;
	/// <summary>
	/// Translucent green and red (alpha 192) tint the buy and upgrade buttons: green when
	/// Registry.money covers the price, red when it does not.
	/// </summary>
	private Color						m_colorGreen					= new Color32(	157,	255,	0,	192);
	private Color						m_colorRed						= new Color32(	255,	0,		0,	192);
	private ShowOptions					m_adOptions						= null;
	/// <summary>
	/// Records which confirm dialog is open, so the shared Yes button knows whether to upgrade, buy
	/// or quit; HideConfirmMessageBox resets it to None.
	/// </summary>
	private EnActionType				m_enActionType;
	private string						m_szUpgradeType;
	/// <summary>
	/// Realtime of the last interstitial shown from OnNextMenu; it starts at 0, so the 9-second gap
	/// is first measured from startup.
	/// </summary>
	private float						m_fLastAdShowingTime;
	private EnMenuType					m_enMenuType;
	/// <summary>
	/// Menus left by moving forward, so Back can return along the same path; Car is the fallback
	/// when the stack is empty.
	/// </summary>
	private Stack<EnMenuType>			m_stackMenuTrack;
	/// <summary>
	/// Scene name passed to LoadLevelAsync; set from the track or challenge chosen, and forced to
	/// "t1" when a multiplayer match is ready.
	/// </summary>
	private string						m_szLastVisitedTrack			= "t1";
	private EnMultiplayerType			m_enMultiplayerType;

	private const string 				ZONE_ID_VIDEO 					= "rewardedVideoZone";

	/// <summary>
	/// The value in m_enMenuType picks which panel ShowMenu shows and what OnNextMenu and
	/// OnBackMenu do next; Car, the default value, is the root screen.
	/// </summary>
	public enum EnMenuType
	{
		Car,
		GameMode,
		Track,
		ChooseTrack,
		Challenge,
		Multiplayer,
		MultiplayerStatus
	}

	private enum EnActionType
	{
		None,
		Upgrade,
		Buy,
		Quit
	}

	private enum EnMultiplayerType
	{
		QuickGame,
		Challenge		
	}


	// Use this for initialization
	void Start ()
	{
		// The stack must exist before any handler calls ShowMenu with a_bSaveToStack set to true.
		m_stackMenuTrack = new Stack<EnMenuType>();
	
		m_spriteMenu.GetComponent<GuiEventForwarder>().OnUpdate				+= OnMenuUpdated;
		m_spriteRate.GetComponent<GuiEventForwarder>().OnUpdate				+= OnRateUpdated;
		m_spriteNextCar.GetComponent<GuiEventForwarder>().OnUpdate			+= OnNextCarUpdated;
		m_spritePreviousCar.GetComponent<GuiEventForwarder>().OnUpdate		+= OnPreviousCarUpdated;
		m_spriteBack.GetComponent<GuiEventForwarder>().OnUpdate				+= OnBackUpdated;
		m_spriteSetting.GetComponent<GuiEventForwarder>().OnUpdate			+= OnSettingUpdated;
		m_spriteLeaderboard.GetComponent<GuiEventForwarder>().OnUpdate		+= OnLeaderboardUpdated;
		m_spriteAchievement.GetComponent<GuiEventForwarder>().OnUpdate		+= OnAchievementUpdated;
		m_spriteSpeed.GetComponent<GuiEventForwarder>().OnUpdate			+= OnSpeedUpdated;
		m_spriteHandling.GetComponent<GuiEventForwarder>().OnUpdate			+= OnHandlingUpdated;
		m_spriteBraking.GetComponent<GuiEventForwarder>().OnUpdate			+= OnBrakingUpdated;
		m_spriteCreditIcon.GetComponent<GuiEventForwarder>().OnUpdate		+= OnBuyUpdated;
		m_goConfirmYes.GetComponent<GuiEventForwarder>().OnUpdate			+= OnConfirmUpdated;
		m_goConfirmNo.GetComponent<GuiEventForwarder>().OnUpdate			+= OnCancelUpdated;
		m_goMessageBoxOk.GetComponent<GuiEventForwarder>().OnUpdate			+= OnMessageBoxUpdated;
		m_goRateYes.GetComponent<GuiEventForwarder>().OnUpdate				+= OnRateGameUpdated;
		m_goRateNo.GetComponent<GuiEventForwarder>().OnUpdate				+= OnQuitRatingUpdated;
		m_spriteControl.GetComponent<GuiEventForwarder>().OnUpdate			+= OnControlUpdated;
		m_spriteSound.GetComponent<GuiEventForwarder>().OnUpdate			+= OnGameSoundUpdated;
		m_spriteCloseSetting.GetComponent<GuiEventForwarder>().OnUpdate		+= OnCloseSettingUpdated;
		m_spriteQuickRace.GetComponent<GuiEventForwarder>().OnUpdate		+= OnQuickRaceUpdated;
		m_spriteChooseTrack.GetComponent<GuiEventForwarder>().OnUpdate		+= OnChooseTrackUpdated;
		m_spriteChallenge.GetComponent<GuiEventForwarder>().OnUpdate		+= OnChallengeUpdated;
		m_spriteMultiplayer.GetComponent<GuiEventForwarder>().OnUpdate		+= OnMultiplayerUpdated;
		m_spriteTrackS.GetComponent<GuiEventForwarder>().OnUpdate			+= OnTrackSUpdated;
		m_spriteTrackT1.GetComponent<GuiEventForwarder>().OnUpdate			+= OnTrackT1Updated;
		m_spriteChooseTrackS.GetComponent<GuiEventForwarder>().OnUpdate		+= OnChooseTrackSUpdated;
		m_spriteChooseTrackT1.GetComponent<GuiEventForwarder>().OnUpdate	+= OnChooseTrackT1Updated;
		m_spriteChooseTrackT2.GetComponent<GuiEventForwarder>().OnUpdate	+= OnChooseTrackT2Updated;
		m_spriteMultiQuick.GetComponent<GuiEventForwarder>().OnUpdate		+= UpdateQuickMultiplayer;
		m_spriteMultiChallenge.GetComponent<GuiEventForwarder>().OnUpdate	+= UpdateChallengeMultiplayer;
		m_goChallengePrevious.GetComponent<GuiEventForwarder>().OnUpdate	+= OnPreviousChallengeUpdated;
		m_goChallengeNext.GetComponent<GuiEventForwarder>().OnUpdate		+= OnNextChallengeUpdated;
		m_spriteGoogleButton.GetComponent<GuiEventForwarder>().OnUpdate		+= OnGoogleUpdated;

		// Requested here so an AdMob interstitial can be ready for the ShowInterstitial calls
		// below and in OnNextMenu.
		AdmobHandler.RequestInterstitial();

		// The plate text field takes edits only once IsPlateUnlocked holds; until then its
		// collider is off and the overlay button explains the rule through ShowMessageBoxForName.
		if (IsPlateUnlocked())
		{
			m_inputForName.onChange.Add(new EventDelegate(OnPlateChanged));
			m_goNameOption.SetActive(false);
		}
		else
		{
			m_goNameOption.GetComponent<GuiEventForwarder>().OnUpdate	+= OnNameUpdated;
			m_goNameOption.SetActive(true);
			m_inputForName.GetComponent<BoxCollider>().enabled = false;
		}

		// Sound counts as on when sfxVolume is above 0.5, the same test UpdateSoundImage and
		// OnGameSoundUpdated use, so the listener is set fully on or fully off.
		if (Registry.sfxVolume > 0.5f)
		{
			AudioListener.volume = 1f;
		}
		else
		{
			AudioListener.volume = 0f;
		}
		
		UpdateSoundImage();
		UpdateControlImage();
		m_inputForName.value = Registry.playerName;

		// Opens on the car screen without pushing anything, so the back stack starts empty.
		ShowMenu(EnMenuType.Car, false);
		
		GameManager.SetGameMode(GameManager.EnGameModeType.QuickRace);

		// Subscribes before any sign-in so a state change raised during matchmaking reaches
		// OnMultiplayerStateChanged; the automatic sign-in happens only on the first launch, and
		// the flag is saved so it is not repeated.
		if (NetworkUtils.Instance() != null)
		{
			NetworkUtils.Instance().OnMultiplayerStateChanged += OnMultiplayerStateChanged;
			if (Registry.firstLaunch)
			{
				NetworkUtils.Instance().SignIn();
				Registry.firstLaunch = false;
				Registry.Save();
			}
		}


		// An interstitial is tried on entry unless GarageManager flags a move to level selection.
		// With a roll under 0.1, about 1 in 10, Chartboost goes first and AdMob is the fallback;
		// otherwise AdMob is used directly. The flag is cleared afterwards, so it only affects
		// this one entry.
		if (!GarageManager.IsMoveToLevelSelection())
		{

			float randomValue = UnityEngine.Random.Range(0f, 1f);
			if (randomValue < 0.1f)
			{
				bool bShowingChart = ShowInterstitial();
				if (!bShowingChart)
				{
					AdmobHandler.ShowInterstitial();
				}
			}
			else
			{
				AdmobHandler.ShowInterstitial();
			}
		}
		GarageManager.SetMoveToLevelSelection(false);

		// Caches a Chartboost interstitial so later hasInterstitial checks can succeed.
		Chartboost.cacheInterstitial(CBLocation.HomeScreen);
		Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		m_adOptions = new ShowOptions();
		// Both reward video providers end in an OnVideoCallBack overload, one for Unity Ads'
		// ShowResult and one for AdColony's completion event, so each adds balance the same way.
		m_adOptions.resultCallback = OnVideoCallBack;
		AdColonyHandler.OnVideoCompleted += OnVideoCallBack;
		// The video button starts hidden; UpdateWatchVideo shows it once either provider has a
		// video ready.
		m_spriteRateIcon.gameObject.SetActive(false);
		StartCoroutine(UpdateWatchVideo());
		StartCoroutine(UpdateAuthText());
	}


	void OnDestroy()
	{
		if (NetworkUtils.Instance() != null)
		{
			NetworkUtils.Instance().OnMultiplayerStateChanged -= OnMultiplayerStateChanged;
		}

		AdColonyHandler.OnVideoCompleted -= OnVideoCallBack;
	}


	/// <summary>
	/// Polls every 0.3 seconds for the whole life of the component and shows the video button only
	/// while Unity Ads or AdColony reports a video ready.
	/// </summary>
	IEnumerator UpdateWatchVideo()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.3f);
			m_spriteRateIcon.gameObject.SetActive(Advertisement.IsReady(ZONE_ID_VIDEO) || AdColonyHandler.IsVideoAvailable());
		}
	}


	/// <summary>
	/// Every 0.5 seconds, switches the Google button's sprite between "SignOut" and "SignIn" to
	/// match NetworkUtils' connection state; it does nothing while NetworkUtils has no instance.
	/// </summary>
	IEnumerator UpdateAuthText()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			if (NetworkUtils.Instance() != null)
			{
				if (NetworkUtils.Instance().Connected())
				{
					m_spriteGoogleButton.spriteName = "SignOut";
				}
				else
				{
					m_spriteGoogleButton.spriteName = "SignIn";
				}
			}
		}
	}


	/// <summary>
	/// Shows a cached Chartboost interstitial and returns true, or returns false so the caller can
	/// fall back to AdMob.
	/// </summary>
	private bool ShowInterstitial()
	{
		if (Chartboost.hasInterstitial(CBLocation.HomeScreen))
		{
			Chartboost.showInterstitial(CBLocation.HomeScreen);
			return true;
		}

		return false;
	}


	/// <summary>
	/// Unity Ads callback: only a Finished result pays, and it pays a fixed 300; skipped or failed
	/// results give nothing.
	/// </summary>
	private void OnVideoCallBack(ShowResult a_result)
	{
		if (a_result == ShowResult.Finished)
		{
			AddBalance(300);
		}
	}


	/// <summary>
	/// AdColony callback: pays the reward amount the event carries, and only when the video
	/// completed.
	/// </summary>
	private void OnVideoCallBack(bool a_bCompleted, string a_szZoneID, int a_nReward)
	{
		if (a_bCompleted)
		{
			AddBalance(a_nReward);
		}
	}


	/// <summary>
	/// Updates the money labels before the reward box opens, then saves. A reward of 300 on a
	/// balance of 1000 leaves 1300 and shows "You have won 300 cash!".
	/// </summary>
	private void AddBalance(int a_nAmount)
	{
		Registry.money = Registry.money + a_nAmount;
		UpdateStats();
		ShowRewardMessageBox(a_nAmount);
		Registry.Save();
	}


	private void PlayAudioUpgrade()
	{
		if (null != m_listAudioUpgrade)
		{
			AudioSource.PlayClipAtPoint(m_listAudioUpgrade, Vector3.zero);
		}
	}


	/// <summary>
	/// Unlocked once chapterIndex is 2 or more, since chapterIndex - 1 must reach at least 1.
	/// </summary>
	private bool IsPlateUnlocked()
	{
		return (Registry.chapterIndex - 1) >= 1;
	}


	/// <summary>
	/// Matches only the track names "s" and "t1"; any other track gives a null texture, so the
	/// challenge icon is left empty.
	/// </summary>
	private Texture GetChallengeTexture(string a_szTrackName)
	{
		if (a_szTrackName.Equals("s"))
		{
			return m_textureChallengeS;
		}
		else if (a_szTrackName.Equals("t1"))
		{
			return m_textureChallengeT1;
		}
		else
		{
			return null;
		}
	}


	/// <summary>
	/// Raised by NetworkUtils. When ready is true it starts a multiplayer race on "t1" whatever
	/// menu is showing. When it is false, the failure panel appears only if the player is still on
	/// the status screen, so a late failure after cancelling is ignored.
	/// </summary>
	private void OnMultiplayerStateChanged(bool a_bReady)
	{
		if (a_bReady)
		{
			m_szLastVisitedTrack = "t1";

			m_goTouchBlock.SetActive(false);
			GameManager.SetGameMode(GameManager.EnGameModeType.Multiplayer);
			StartGame();
		}
		else
		{
			if (m_enMenuType == EnMenuType.MultiplayerStatus)
			{
				m_goMultiplayerFailed.SetActive(true);
				m_goTouchBlock.SetActive(false);
			}		
		}
	}


	/// <summary>
	/// Called on every edit of the plate field. It checks the unlock again, stores the name in
	/// Registry (saved later with other Registry writes) and updates the label on the car in the
	/// garage, if there is one.
	/// </summary>
	public void OnPlateChanged()
	{
		if (IsPlateUnlocked())
		{
			Registry.playerName = m_inputForName.value;

			if (null != GarageManager.Instance().GetCarInGarage())
			{
				GarageManager.Instance().GetCarInGarage().SetLabelText(Registry.playerName);
			}
		}
	}


	/// <summary>
	/// Stores the upgrade key that OnConfirmUpdated will pass to UpgradeManager; the same dialog
	/// object serves buy and quit, with different text.
	/// </summary>
	private void ShowConfirmMessageBox(string a_szType)
	{
		m_goConfirm.SetActive(true);
		m_labelConfirmHeader.text = "Upgrade";
		m_labelConfirmContent.text = "Do you want to upgrade?";
		m_szUpgradeType = a_szType;
		m_enActionType = EnActionType.Upgrade;
	}


	private void ShowConfirmMessageBoxForBuy()
	{
		m_spriteCredit.gameObject.SetActive(false);
		m_goConfirm.SetActive(true);
		m_labelConfirmHeader.text = "Buy";
		m_labelConfirmContent.text = "Do you want to buy this car?";
		m_enActionType = EnActionType.Buy;
	}


	private void ShowConfirmMessageBoxForQuit()
	{
		m_goConfirm.SetActive(true);
		m_labelConfirmHeader.text = "Quit";
		m_labelConfirmContent.text = "Are you sure you want to quit the game?";
		m_enActionType = EnActionType.Quit;
	}


	/// <summary>
	/// Every confirm path ends here: it clears the pending action and key, then refreshes the
	/// stats, which also shows the buy button again if ShowConfirmMessageBoxForBuy hid it and the
	/// car is still unowned.
	/// </summary>
	private void HideConfirmMessageBox()
	{
		m_goConfirm.SetActive(false);
		m_szUpgradeType = null;
		m_enActionType = EnActionType.None;
		UpdateStats();
	}


	/// <summary>
	/// The four mode buttons act as a radio group: the chosen one turns green with the bold sprite
	/// and the others go white and flat. GameManager's mode set here is what OnNextMenu reads to
	/// choose the next screen.
	/// </summary>
	private void OnQuickRaceUpdated(bool a_bState)
	{
		if (a_bState)
		{
			GameManager.SetGameMode(GameManager.EnGameModeType.QuickRace);
			m_spriteQuickRace.color			= Color.green;
			m_spriteQuickRace.spriteName	= "FlatBold";
			m_spriteChooseTrack.color		= Color.white;
			m_spriteChooseTrack.spriteName	= "Flat";
			m_spriteChallenge.color			= Color.white;
			m_spriteChallenge.spriteName	= "Flat";
			m_spriteMultiplayer.color		= Color.white;
			m_spriteMultiplayer.spriteName	= "Flat";
		}
	}


	private void OnChooseTrackUpdated(bool a_bState)
	{
		if (a_bState)
		{
			GameManager.SetGameMode(GameManager.EnGameModeType.ChooseTrack);
			m_spriteQuickRace.color			= Color.white;
			m_spriteQuickRace.spriteName	= "Flat";
			m_spriteChooseTrack.color		= Color.green;
			m_spriteChooseTrack.spriteName	= "FlatBold";
			m_spriteChallenge.color			= Color.white;
			m_spriteChallenge.spriteName	= "Flat";
			m_spriteMultiplayer.color		= Color.white;
			m_spriteMultiplayer.spriteName	= "Flat";
		}
	}


	private void OnChallengeUpdated(bool a_bState)
	{
		if (a_bState)
		{
			GameManager.SetGameMode(GameManager.EnGameModeType.Challenge);
			m_spriteQuickRace.color			= Color.white;
			m_spriteQuickRace.spriteName	= "Flat";
			m_spriteChooseTrack.color		= Color.white;
			m_spriteChooseTrack.spriteName	= "Flat";
			m_spriteChallenge.color			= Color.green;
			m_spriteChallenge.spriteName	= "FlatBold";
			m_spriteMultiplayer.color		= Color.white;
			m_spriteMultiplayer.spriteName	= "Flat";
		}
	}


	private void OnMultiplayerUpdated(bool a_bState)
	{
		if (a_bState)
		{
			GameManager.SetGameMode(GameManager.EnGameModeType.Multiplayer);
			m_spriteQuickRace.color			= Color.white;
			m_spriteQuickRace.spriteName	= "Flat";
			m_spriteChooseTrack.color		= Color.white;
			m_spriteChooseTrack.spriteName	= "Flat";
			m_spriteChallenge.color			= Color.white;
			m_spriteChallenge.spriteName	= "Flat";
			m_spriteMultiplayer.color		= Color.green;
			m_spriteMultiplayer.spriteName	= "FlatBold";
		}
	}


	/// <summary>
	/// In the track radio groups only the colour stores the choice, because OnNextMenu compares
	/// these sprite colours with Color.green to pick the scene.
	/// </summary>
	private void OnTrackSUpdated(bool a_bState)
	{
		if (a_bState)
		{
			m_spriteTrackS.color			= Color.green;
			m_spriteTrackS.spriteName		= "FlatBold";
			m_spriteTrackT1.color			= Color.white;
			m_spriteTrackT1.spriteName		= "Flat";
		}
	}


	private void OnTrackT1Updated(bool a_bState)
	{
		if (a_bState)
		{
			m_spriteTrackS.color			= Color.white;
			m_spriteTrackS.spriteName		= "Flat";
			m_spriteTrackT1.color			= Color.green;
			m_spriteTrackT1.spriteName		= "FlatBold";
		}
	}


	private void OnChooseTrackSUpdated(bool a_bState)
	{
		if (a_bState)
		{
			m_spriteChooseTrackS.color			= Color.green;
			m_spriteChooseTrackS.spriteName		= "FlatBold";
			m_spriteChooseTrackT1.color			= Color.white;
			m_spriteChooseTrackT1.spriteName	= "Flat";
			m_spriteChooseTrackT2.color			= Color.white;
			m_spriteChooseTrackT2.spriteName	= "Flat";
		}
	}


	private void OnChooseTrackT1Updated(bool a_bState)
	{
		if (a_bState)
		{
			m_spriteChooseTrackS.color			= Color.white;
			m_spriteChooseTrackS.spriteName		= "Flat";
			m_spriteChooseTrackT1.color			= Color.green;
			m_spriteChooseTrackT1.spriteName	= "FlatBold";
			m_spriteChooseTrackT2.color			= Color.white;
			m_spriteChooseTrackT2.spriteName	= "Flat";
		}
	}


	private void OnChooseTrackT2Updated(bool a_bState)
	{
		if (a_bState)
		{
			m_spriteChooseTrackS.color			= Color.white;
			m_spriteChooseTrackS.spriteName		= "Flat";
			m_spriteChooseTrackT1.color			= Color.white;
			m_spriteChooseTrackT1.spriteName	= "Flat";
			m_spriteChooseTrackT2.color			= Color.green;
			m_spriteChooseTrackT2.spriteName	= "FlatBold";
		}
	}


	/// <summary>
	/// Stores the matchmaking kind that OnNextMenu uses on the Multiplayer screen: a friend invite
	/// for Challenge, an automatic match for QuickGame.
	/// </summary>
	private void UpdateQuickMultiplayer(bool a_bState)
	{
		if (a_bState)
		{
			m_enMultiplayerType				= EnMultiplayerType.QuickGame;
			m_spriteMultiQuick.color		= Color.green;
			m_spriteMultiQuick.spriteName	= "FlatBold";
			m_spriteMultiChallenge.color	= Color.white;
			m_spriteMultiChallenge.spriteName = "Flat";
		}
	}


	private void UpdateChallengeMultiplayer(bool a_bState)
	{
		if (a_bState)
		{
			m_enMultiplayerType				= EnMultiplayerType.Challenge;
			m_spriteMultiQuick.color		= Color.white;
			m_spriteMultiQuick.spriteName	= "Flat";
			m_spriteMultiChallenge.color	= Color.green;
			m_spriteMultiChallenge.spriteName = "FlatBold";
		}
	}


	/// <summary>
	/// Stops at the first challenge; the index never goes below 0 here.
	/// </summary>
	private void OnPreviousChallengeUpdated(bool a_bState)
	{
		if (a_bState && m_nChallenge > 0)
		{
			m_nChallenge--;
			ShowSelectedChallenge();
		}
	}


	/// <summary>
	/// Stops at the last list entry, so m_nChallenge stays within range for ShowSelectedChallenge
	/// and OnNextMenu.
	/// </summary>
	private void OnNextChallengeUpdated(bool a_bState)
	{
		if (a_bState && m_nChallenge < ChallengeManager.Instance().m_challengeList.Count - 1)
		{
			m_nChallenge++;
			ShowSelectedChallenge();
		}
	}


	private void OnGoogleUpdated(bool a_bState)
	{
		if (a_bState && NetworkUtils.Instance() != null)
		{
			if (NetworkUtils.Instance().Connected())
			{
				NetworkUtils.Instance().SignOut();
			}
			else
			{
				NetworkUtils.Instance().SignIn();
			}
		}
	}


	private void OnNameUpdated(bool a_bState)
	{
		if (a_bState)
		{
			ShowMessageBoxForName();
		}
	}


	/// <summary>
	/// Pushes the menu being left only when a_bSaveToStack is true; OnBackMenu passes false so that
	/// going back does not push again. Each case sets the same set of panels on or off, so exactly
	/// one content panel is visible. The header and the Back text and colour are reset first,
	/// because only MultiplayerStatus changes them.
	/// </summary>
	private void ShowMenu(EnMenuType type, bool a_bSaveToStack)
	{
		if (a_bSaveToStack)
		{
			m_stackMenuTrack.Push(m_enMenuType);
		}

		m_labelBack.text = "BACK";
		m_spriteRateIcon.color = Color.black;

		switch (type)
		{
			case EnMenuType.Car:
			{
				m_goStats.SetActive(true);
				m_goStarsRoot.SetActive(true);
				m_spriteBack.gameObject.SetActive(false);
				m_spriteMenu.gameObject.SetActive(true);
				m_spriteNextCar.gameObject.SetActive(true);
				m_spritePreviousCar.gameObject.SetActive(true);
				m_goGameModeSelection.SetActive(false);
				m_goTrackSelection.SetActive(false);
				m_goChooseTrack.SetActive(false);
				m_goChallenge.SetActive(false);
				m_goMultiplayer.SetActive(false);
				m_goMultiplayerStatus.SetActive(false);

				m_labelMenuPage.text = "CAR SELECTION";
				break;
			}
			case EnMenuType.GameMode:
			{
				m_goStats.SetActive(false);
				m_goStarsRoot.SetActive(false);
				m_spriteBack.gameObject.SetActive(true);
				m_spriteMenu.gameObject.SetActive(true);
				m_spriteNextCar.gameObject.SetActive(false);
				m_spritePreviousCar.gameObject.SetActive(false);
				m_goGameModeSelection.SetActive(true);
				m_goTrackSelection.SetActive(false);
				m_goChooseTrack.SetActive(false);
				m_goChallenge.SetActive(false);
				m_goMultiplayer.SetActive(false);
				m_goMultiplayerStatus.SetActive(false);

				m_labelMenuPage.text = "GAME MODE SELECTION";
				break;
			}
			case EnMenuType.Track:
			{
				m_goStats.SetActive(false);
				m_goStarsRoot.SetActive(false);
				m_spriteBack.gameObject.SetActive(true);
				m_spriteMenu.gameObject.SetActive(true);
				m_spriteNextCar.gameObject.SetActive(false);
				m_spritePreviousCar.gameObject.SetActive(false);
				m_goGameModeSelection.SetActive(false);
				m_goTrackSelection.SetActive(true);
				m_goChooseTrack.SetActive(false);
				m_goChallenge.SetActive(false);
				m_goMultiplayer.SetActive(false);
				m_goMultiplayerStatus.SetActive(false);

				m_labelMenuPage.text = "TRACK SELECTION";
				break;
			}
			case EnMenuType.ChooseTrack:
			{
				m_goStats.SetActive(false);
				m_goStarsRoot.SetActive(false);
				m_spriteBack.gameObject.SetActive(true);
				m_spriteMenu.gameObject.SetActive(true);
				m_spriteNextCar.gameObject.SetActive(false);
				m_spritePreviousCar.gameObject.SetActive(false);
				m_goGameModeSelection.SetActive(false);
				m_goTrackSelection.SetActive(false);
				m_goChooseTrack.SetActive(true);
				m_goChallenge.SetActive(false);
				m_goMultiplayer.SetActive(false);
				m_goMultiplayerStatus.SetActive(false);

				m_labelMenuPage.text = "TRACK SELECTION";
				break;
			}
			case EnMenuType.Challenge:
			{
				m_goStats.SetActive(false);
				m_goStarsRoot.SetActive(false);
				m_spriteBack.gameObject.SetActive(true);
				m_spriteMenu.gameObject.SetActive(true);
				m_spriteNextCar.gameObject.SetActive(false);
				m_spritePreviousCar.gameObject.SetActive(false);
				m_goGameModeSelection.SetActive(false);
				m_goTrackSelection.SetActive(false);
				m_goChooseTrack.SetActive(false);
				m_goChallenge.SetActive(true);
				m_goMultiplayer.SetActive(false);
				m_goMultiplayerStatus.SetActive(false);

				m_labelMenuPage.text = "CHALLENGES";
				if ((Registry.chapterIndex - 1) >= 0)
				{
					// Opens on the first challenge not yet completed, capped at the last entry.
					// With chapterIndex 3 and 10 challenges the index is min(3, 9) = 3; with
					// chapterIndex 0 it falls to 0.
					m_nChallenge = Mathf.Min((Registry.chapterIndex - 1) + 1, ChallengeManager.Instance().m_challengeList.Count - 1);
				}
				else
				{
					m_nChallenge = 0;
				}


				ShowSelectedChallenge();
				break;
			}
			case EnMenuType.Multiplayer:
			{
				m_goStats.SetActive(false);
				m_goStarsRoot.SetActive(false);
				m_spriteBack.gameObject.SetActive(true);
				m_spriteMenu.gameObject.SetActive(true);
				m_spriteNextCar.gameObject.SetActive(false);
				m_spritePreviousCar.gameObject.SetActive(false);
				m_goGameModeSelection.SetActive(false);
				m_goChallenge.SetActive(false);
				m_goTrackSelection.SetActive(false);
				m_goChooseTrack.SetActive(false);
				m_goMultiplayer.SetActive(true);
				m_goMultiplayerStatus.SetActive(false);

				m_labelMenuPage.text = "MULTIPLAYER";
				break;
			}
			// The status screen hides the Next button, relabels Back as CANCEL, greys the video
			// button (OnRateUpdated also ignores it here) and turns on the spinning touch blocker,
			// which also blocks other buttons until the match resolves.
			case EnMenuType.MultiplayerStatus:
			{
				m_goStats.SetActive(false);
				m_goStarsRoot.SetActive(false);
				m_spriteBack.gameObject.SetActive(true);
				m_spriteMenu.gameObject.SetActive(false);
				m_spriteNextCar.gameObject.SetActive(false);
				m_spritePreviousCar.gameObject.SetActive(false);
				m_goGameModeSelection.SetActive(false);
				m_goTrackSelection.SetActive(false);
				m_goChooseTrack.SetActive(false);
				m_goChallenge.SetActive(false);
				m_goMultiplayer.SetActive(false);
				m_goMultiplayerStatus.SetActive(true);
				m_labelMenuPage.text = "MULTIPLAYER";
				m_labelBack.text = "CANCEL";
				m_goMultiplayerFailed.SetActive(false);
				m_goTouchBlock.SetActive(true);
				m_spriteRateIcon.color = new Color32(128, 128, 128, 255);
				break;
			}
		}

		// Set last, so the switch above can still read the menu being left if needed, and Push has
		// already stored the old value.
		m_enMenuType = type;
	}


	/// <summary>
	/// The Yes button applies whatever action the open dialog recorded. An upgrade plays the sound
	/// and saves only if UpgradeManager reports success. A purchase checks the balance again,
	/// deducts carValue and adds the car name once only. Quit asks for a rating while requireRating
	/// is false, and otherwise quits.
	/// </summary>
	private void OnConfirmUpdated(bool a_bState)
	{
		if (a_bState)
		{
			switch (m_enActionType)
			{
				case EnActionType.Upgrade:
				{
					if (!String.IsNullOrEmpty(m_szUpgradeType))
					{
						bool bUpgradeRlt = UpgradeManager.Instance().UpgradeByType(m_szUpgradeType, GarageManager.Instance().GetCarInGarage());
						if (bUpgradeRlt)
						{
							PlayAudioUpgrade();
							Registry.Save();
						}
						
						UpdateStats();
					}
					break;
				}
				case EnActionType.Buy:
				{
					// The balance is checked again here, not only in OnBuyUpdated, so a balance
					// that fell while the dialog was open cannot go negative.
					if (Registry.money >= GarageManager.Instance().GetCarInGarage().carValue)
					{
						Registry.money = Registry.money - GarageManager.Instance().GetCarInGarage().carValue;
						PlayAudioUpgrade();
						if (!Registry.ownedCars.Contains(GarageManager.Instance().GetCarInGarage().name))
						{
							Registry.ownedCars.Add(GarageManager.Instance().GetCarInGarage().name);
						}
						Registry.Save();
					}
					
					UpdateStats();
					break;
				}
				// After OnRateGameUpdated sets requireRating to true, Yes quits straight away with
				// no rating prompt.
				case EnActionType.Quit:
				{
					if (!Registry.requireRating)
					{
						m_goRate.SetActive(true);
					}
					else
					{
						Application.Quit();
					}
					
					break;
				}
			}
			
			HideConfirmMessageBox();
		}
	}


	private void OnCancelUpdated(bool a_bState)
	{
		if (a_bState)
		{
			HideConfirmMessageBox();
		}
	}


	private void OnMessageBoxUpdated(bool a_bState)
	{
		if (a_bState)
		{
			m_goMessageBox.SetActive(false);
		}
	}


	/// <summary>
	/// Opens the store page, pays a one-time 1200 bonus and sets requireRating, so the rating
	/// prompt is not offered again at quit.
	/// </summary>
	private void OnRateGameUpdated(bool a_bState)
	{
		if (a_bState)
		{
			Application.OpenURL("market://details?id=com.calralio.racingsimulator");
			m_goRate.SetActive(false);
			Registry.money = Registry.money + 1200;
			Registry.requireRating = true;
			Registry.Save();
			UpdateStats();
		}
	}


	private void OnQuitRatingUpdated(bool a_bState)
	{
		if (a_bState)
		{
			Application.Quit();
		}
	}


	/// <summary>
	/// The video button is ignored on the matchmaking screen. Unity Ads is preferred when its
	/// rewarded zone is ready, and AdColony is used only if it is not.
	/// </summary>
	private void OnRateUpdated(bool a_bState)
	{
		if (a_bState && m_enMenuType != EnMenuType.MultiplayerStatus)
		{
			if (Advertisement.IsReady(ZONE_ID_VIDEO) ||
			    AdColonyHandler.IsVideoAvailable())
			{
				if (Advertisement.IsReady(ZONE_ID_VIDEO))
				{
					Advertisement.Show(ZONE_ID_VIDEO, m_adOptions);
				}
				else if (AdColonyHandler.IsVideoAvailable())
				{
					AdColonyHandler.ShowAd();
				}
		    }
		}
	}


	private void OnMenuUpdated(bool a_bState)
	{
		if (a_bState)
		{
			OnNextMenu();
		}
	}


	/// <summary>
	/// Fills the challenge panel for m_nChallenge and returns without changes if the index is out
	/// of range or the entry is null. For index 3 of 10 the counter reads "4 / 10".
	/// </summary>
	private void ShowSelectedChallenge()
	{
		int nChallengeIndex = m_nChallenge;
		if (nChallengeIndex >= 0 && nChallengeIndex < ChallengeManager.Instance().m_challengeList.Count)
		{
			Challenge selectedChallenge = ChallengeManager.Instance().m_challengeList[nChallengeIndex];
			if (null == selectedChallenge)
			{
				return;
			}

			m_labelChallenge.text = selectedChallenge.GetChallengeName();
			m_textureChallengeIcon.mainTexture = GetChallengeTexture(selectedChallenge.m_szTrackName);

			m_labelChallengeIndex.text = String.Format("{0} / {1}", nChallengeIndex + 1, ChallengeManager.Instance().m_challengeList.Count);
			m_labelChallengeCashReward.text = selectedChallenge.m_nCashReward.ToString();
			// Counts below 2, including 0, use the singular: 1 gives "1 lap", 3 gives "3 laps".
			if (selectedChallenge.m_nLapsNum < 2)
			{
				m_labelChallengeLap.text = String.Format("{0} lap", selectedChallenge.m_nLapsNum);
			}
			else
			{
				m_labelChallengeLap.text = String.Format("{0} laps", selectedChallenge.m_nLapsNum);
			}

			m_labelChallengeText.text = selectedChallenge.GetDescription();


			// Locked and completed are never both true: with chapterIndex 3, indices 0 to 2 show
			// completed, 3 shows neither, and 4 or more show locked.
			m_goChallengeLocked.SetActive(IsChallengeLocked());
			m_goChallengeCompleted.SetActive(IsChallengeCompleted());

			// With fewer than two challenges neither arrow is shown; otherwise each arrow hides at
			// its end of the list.
			if (ChallengeManager.Instance().m_challengeList.Count < 2)
			{
				m_goChallengePrevious.SetActive(false);
				m_goChallengeNext.SetActive(false);
			}
			else
			{
				m_goChallengePrevious.SetActive(nChallengeIndex != 0);
				m_goChallengeNext.SetActive(nChallengeIndex < ChallengeManager.Instance().m_challengeList.Count - 1);
			}
		}
	}


	/// <summary>
	/// Starts a race only for a car in Registry.ownedCars; any other car makes the call do nothing.
	/// The car is saved as the one to race, the Google button is hidden and the async load begins,
	/// after which Update moves the loading bar.
	/// </summary>
	private void StartGame()
	{
		if (null != GarageManager.Instance().GetCarInGarage() && Registry.ownedCars.Contains(GarageManager.Instance().GetCarInGarage().name))
		{
			Registry.carName = GarageManager.Instance().GetCarInGarage().name;
			Registry.Save();
			m_spriteGoogleButton.gameObject.SetActive(false);
			m_asyncLoad = Application.LoadLevelAsync(m_szLastVisitedTrack);
			m_spriteLoadingIcon.gameObject.SetActive(true);
			m_spriteLoading.gameObject.SetActive(true);
			// Puts the loading icon at the left edge of the screen, half the NGUI screen width
			// left of centre, before Update starts moving it.
			m_spriteLoadingIcon.transform.localPosition = new Vector3(-NGUITools.screenSize.x / 2f, m_spriteLoadingIcon.transform.localPosition.y, m_spriteLoadingIcon.transform.localPosition.z);
			m_goLoading.SetActive(true);
		}
	}


	private void OnNextCarUpdated(bool a_bState)
	{
		if (a_bState)
		{
			GarageManager.Instance().MoveForward();
			UpdateStats();
		}
	}


	private void OnPreviousCarUpdated(bool a_bState)
	{
		if (a_bState)
		{	
			GarageManager.Instance().MoveBackward();
			UpdateStats();
		}
	}


	/// <summary>
	/// The speed, handling and braking buttons share one flow: ask UpgradeManager for the car's
	/// next upgrade key of that kind, price it, and open the confirm dialog only if the player can
	/// afford it. When no next upgrade exists, nothing happens.
	/// </summary>
	private void OnSpeedUpdated(bool a_bState)
	{
		if (a_bState && null != GarageManager.Instance().GetCarInGarage())
		{
			string szUpgradeType = null;
			if (UpgradeManager.Instance().GetNextUpgradeType(GarageManager.Instance().GetCarInGarage().name, UpgradeManager.EnUpgradeType.Speed, ref szUpgradeType))
			{
				int nUpgradePrice = UpgradeManager.Instance().GetUpgradePrice(szUpgradeType);
				if (Registry.money >= nUpgradePrice)
				{
					ShowConfirmMessageBox(szUpgradeType);
				}
			}
		}
	}


	private void OnHandlingUpdated(bool a_bState)
	{
		if (a_bState && null != GarageManager.Instance().GetCarInGarage())
		{
			string szUpgradeType = null;
			if (UpgradeManager.Instance().GetNextUpgradeType(GarageManager.Instance().GetCarInGarage().name, UpgradeManager.EnUpgradeType.Handling, ref szUpgradeType))
			{
				int nUpgradePrice = UpgradeManager.Instance().GetUpgradePrice(szUpgradeType);
				if (Registry.money >= nUpgradePrice)
				{
					ShowConfirmMessageBox(szUpgradeType);
				}
			}
		}
	}


	private void OnBrakingUpdated(bool a_bState)
	{
		if (a_bState && null != GarageManager.Instance().GetCarInGarage())
		{
			string szUpgradeType = null;
			if (UpgradeManager.Instance().GetNextUpgradeType(GarageManager.Instance().GetCarInGarage().name, UpgradeManager.EnUpgradeType.Braking, ref szUpgradeType))
			{
				int nUpgradePrice = UpgradeManager.Instance().GetUpgradePrice(szUpgradeType);
				if (Registry.money >= nUpgradePrice)
				{
					ShowConfirmMessageBox(szUpgradeType);
				}
			}
		}
	}


	/// <summary>
	/// Opens the purchase dialog only when the balance covers the car's price; OnConfirmUpdated
	/// checks the balance again before deducting.
	/// </summary>
	private void OnBuyUpdated(bool a_bState)
	{
		if (a_bState && Registry.money >= GarageManager.Instance().GetCarInGarage().carValue)
		{
			ShowConfirmMessageBoxForBuy();
		}
	}


	private void OnBackUpdated(bool a_bState)
	{
		if (a_bState)
		{
			OnBackMenu();
		}
	}


	private void OnSettingUpdated(bool a_bState)
	{
		if (a_bState)
		{
			m_goSetting.SetActive(true);
		}
	}


	/// <summary>
	/// Writes both the saved volume and the live listener volume as 1 or 0; the value reaches disk
	/// when the settings panel is closed or Back is pressed.
	/// </summary>
	private void ChangeSound(bool a_bOn)
	{
		if (a_bOn)
		{
			Registry.sfxVolume = 1f;
			AudioListener.volume = 1f;
		}
		else
		{
			Registry.sfxVolume = 0f;
			AudioListener.volume = 0f;
		}
		
		UpdateSoundImage();
	}


	private void UpdateControlImage()
	{
		if (Registry.controlType == Registry.EnControlType.Touch)
		{
			m_labelControl.text = "Touch";
		}
		else if (Registry.controlType == Registry.EnControlType.Tilt)
		{
			m_labelControl.text = "Tilt";
		}
	}


	private void UpdateSoundImage()
	{
		if (Registry.sfxVolume > 0.5f)
		{
			m_labelSound.text = "On";
		}
		else
		{
			m_labelSound.text = "Off";
		}
	}


	/// <summary>
	/// Switches between Touch and Tilt; any other control type is left as it is. Like the sound
	/// setting, it is saved when the settings panel closes.
	/// </summary>
	private void OnControlUpdated()
	{
		if (Registry.controlType == Registry.EnControlType.Touch)
		{
			Registry.controlType = Registry.EnControlType.Tilt;
		}
		else if (Registry.controlType == Registry.EnControlType.Tilt)
		{
			Registry.controlType = Registry.EnControlType.Touch;
		}

		UpdateControlImage();
	}


	private void OnControlUpdated(bool a_bState)
	{
		if (a_bState)
		{
			OnControlUpdated();
		}
	}


	private void OnGameSoundUpdated(bool a_bState)
	{
		if (a_bState)
		{
			if (Registry.sfxVolume > 0.5f)
			{
				ChangeSound(false);
			}
			else
			{
				ChangeSound(true);
			}
		}
	}


	/// <summary>
	/// Saves the sound and control changes made in the panel before hiding it.
	/// </summary>
	private void OnCloseSettingUpdated(bool a_bState)
	{
		if (a_bState)
		{
			Registry.Save();
			m_goSetting.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// When not connected, the leaderboard and achievement buttons start a sign-in instead of
	/// opening the view, and do nothing while NetworkUtils has no instance.
	/// </summary>
	private void OnLeaderboardUpdated(bool a_bState)
	{
		if (a_bState && NetworkUtils.Instance() != null)
		{
			if (NetworkUtils.Instance().Connected())
			{
				NetworkUtils.Instance().ShowLeaderboard();
			}
			else
			{
				NetworkUtils.Instance().SignIn();
			}
		}
	}


	private void OnAchievementUpdated(bool a_bState)
	{
		if (a_bState && NetworkUtils.Instance() != null)
		{
			if (NetworkUtils.Instance().Connected())
			{
				NetworkUtils.Instance().ShowAchievements();
			}
			else
			{
				NetworkUtils.Instance().SignIn();
			}
		}
	}


	// Update is called once per frame
	void Update ()
	{
		// The loading sprites are hidden and the stats filled once, on the first frame, rather
		// than in Start.
		if (m_bFirstTime)
		{
			m_bFirstTime = false;

			m_spriteLoadingIcon.gameObject.SetActive(false);
			m_spriteLoading.gameObject.SetActive(false);
			
			UpdateStats();
		}

		UpdateChallengeState();

		// The bar spans a fixed 1280 units, centred at 0, and 0.05 is added to the load progress.
		// At progress 0.5 the percent is 0.55, so the bar width is 704 and the icon sits at -640 +
		// 704 = 64.
		if (null != m_asyncLoad)
		{
			float BAR_LENGTH = 1280.0f;
			float fPercent = m_asyncLoad.progress + 0.05f;
			m_spriteLoadingIcon.transform.localPosition	= new Vector3(-BAR_LENGTH / 2.0f + BAR_LENGTH * fPercent, m_spriteLoading.transform.localPosition.y, m_spriteLoading.transform.localPosition.z);
			m_spriteLoading.width							= (int)(BAR_LENGTH * fPercent);
		}
		else
		{
			// Escape works as Back only while no scene is loading, so the menus cannot change
			// during a load.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackMenu();
			}
		}

		// Spins the touch blocker at 120 degrees per second for as long as it is active; the
		// negative angle turns it clockwise.
		if (m_goTouchBlock.activeSelf)
		{
			float rotationAngle = 120f;
			m_goTouchBlock.transform.Rotate(0f, 0f, -(Time.deltaTime * rotationAngle));
		}
	}


	/// <summary>
	/// Back closes the topmost layer first, in this order: any visible Chartboost view blocks it
	/// entirely, then the message box, then the settings panel (saved on close). On the car screen
	/// it closes the rating panel, closes the confirm box, or opens the quit dialog. On any other
	/// menu it pops the stack.
	/// </summary>
	private void OnBackMenu()
	{
		if (Chartboost.isAnyViewVisible())
		{
			return;
		}

		if (m_goMessageBox.activeSelf)
		{
			m_goMessageBox.SetActive(false);
			return;
		}

		if (m_goSetting.activeSelf)
		{
			Registry.Save();
			m_goSetting.SetActive(false);
			return;
		}

		if (m_enMenuType == EnMenuType.Car)
		{
			if (m_goRate.activeSelf)
			{
				m_goRate.SetActive(false);
				return;
			}

			if (m_goConfirm.activeSelf)
			{
				HideConfirmMessageBox();
			}
			else
			{
				ShowConfirmMessageBoxForQuit();
			}

			return;
		}
		
		// Leaving the status screen cancels the pending invite or matchmaking request before the
		// previous menu is shown.
		if (m_enMenuType == EnMenuType.MultiplayerStatus && NetworkUtils.Instance() != null)
		{
			NetworkUtils.Instance().CancelRequest();
		}

		// Falls back to the car screen if the stack is empty.
		EnMenuType menuType = EnMenuType.Car;
		
		if (m_stackMenuTrack.Count > 0)
		{
			menuType = m_stackMenuTrack.Pop();
		}

		ShowMenu(menuType, false);
	}


	/// <summary>
	/// Shows an AdMob interstitial at most once per 9 seconds of real time, and then only on a roll
	/// under 0.1. It then moves forward based on the current menu, and only while the garage has a
	/// car.
	/// </summary>
	private void OnNextMenu()
	{
		if (Time.realtimeSinceStartup - m_fLastAdShowingTime > 9f)
		{
			float randomValue = UnityEngine.Random.Range(0f, 1f);
			if (randomValue < 0.1f)
			{
				AdmobHandler.ShowInterstitial();
				m_fLastAdShowingTime = Time.realtimeSinceStartup;
			}
		}

		if (null != GarageManager.Instance().GetCarInGarage())
		{
			switch (m_enMenuType)
			{
				case EnMenuType.Car:
				{
					if (Registry.ownedCars.Contains(GarageManager.Instance().GetCarInGarage().name))
					{
						ShowMenu(EnMenuType.GameMode, true);
					}
					break;
				}
				case EnMenuType.GameMode:
				{
					// Multiplayer needs a connected NetworkUtils; otherwise the login warning
					// appears and the player stays on the mode screen.
					if (GameManager.GetGameMode() == GameManager.EnGameModeType.Multiplayer)
					{
						if (NetworkUtils.Instance() != null)
						{
							if (NetworkUtils.Instance().Connected())
							{
								ShowMenu(EnMenuType.Multiplayer, true);
							}
							else
							{
								ShowMessageBoxForMultiplayer();
							}
						}
						else
						{
							ShowMessageBoxForMultiplayer();
						}
					}
					else if (GameManager.GetGameMode() == GameManager.EnGameModeType.Challenge)
					{
						ShowMenu(EnMenuType.Challenge, true);
					}
					else if (GameManager.GetGameMode() == GameManager.EnGameModeType.QuickRace)
					{
						ShowMenu(EnMenuType.Track, true);
					}
					else if (GameManager.GetGameMode() == GameManager.EnGameModeType.ChooseTrack)
					{
						ShowMenu(EnMenuType.ChooseTrack, true);
					}
					break;
				}
				// Starts only an unlocked challenge within range: it becomes the current challenge
				// and its track becomes the scene to load.
				case EnMenuType.Challenge:
				{
					if (m_nChallenge >= 0 && m_nChallenge < ChallengeManager.Instance().m_challengeList.Count && IsChallengePlayActive())
					{
						Challenge selectedChallenge = ChallengeManager.Instance().m_challengeList[m_nChallenge];
						if (null != selectedChallenge)
						{
							ChallengeManager.SetCurChallenge(selectedChallenge);
							m_szLastVisitedTrack = selectedChallenge.m_szTrackName;
							StartGame();
						}
					}
					break;
				}
				// The status screen is pushed first, so Cancel returns here. Both matchmaking
				// kinds use the variant of track "t1", the same track OnMultiplayerStateChanged
				// loads once a match is ready.
				case EnMenuType.Multiplayer:
				{
					ShowMenu(EnMenuType.MultiplayerStatus, true);
					// The variant number comes from GameManager and is passed unchanged to the
					// invite or quick-game call.
					uint nVariant = GameManager.GetTrackVariant("t1");
					if (m_enMultiplayerType == EnMultiplayerType.Challenge)
					{
						m_labelMultiplayerStatus.text = "Waiting for your friend to accept...";
						NetworkUtils.InviteFriend(nVariant);
					}
					else
					{
						m_labelMultiplayerStatus.text = "Searching for an opponent...";
						NetworkUtils.CreateQuickGame(nVariant);
					}
					break;
				}
				// The selection is read back from the highlight colour; with no green button, "t1"
				// is used.
				case EnMenuType.Track:
				{
					if (m_spriteTrackS.color == Color.green)
					{
						m_szLastVisitedTrack = "s";
					}
					else if (m_spriteTrackT1.color == Color.green)
					{
						m_szLastVisitedTrack = "t1";
					}
					else
					{
						m_szLastVisitedTrack = "t1";
					}
					StartGame();
					break;
				}
				// Same colour test over three buttons, mapping to scenes "s", "t1" and "t2", with
				// "t1" as the fallback.
				case EnMenuType.ChooseTrack:
				{
					if (m_spriteChooseTrackS.color == Color.green)
					{
						m_szLastVisitedTrack = "s";
					}
					else if (m_spriteChooseTrackT1.color == Color.green)
					{
						m_szLastVisitedTrack = "t1";
					}
					else if (m_spriteChooseTrackT2.color == Color.green)
					{
						m_szLastVisitedTrack = "t2";
					}
					else
					{
						m_szLastVisitedTrack = "t1";
					}
					StartGame();
					break;
				}
			}
		}
	}


	private void ShowMessageBoxForMultiplayer()
	{
		m_labelMessageBoxHeader.text = "Warning";
		m_labelMessageBoxContent.text = "In order to play online race, you must login to games services.";
		m_goMessageBox.SetActive(true);
	}


	private void ShowMessageBoxForName()
	{
		m_labelMessageBoxHeader.text = "License Plate";
		m_labelMessageBoxContent.text = "To modify license plate, you need to complete first two challenges!";
		m_goMessageBox.SetActive(true);
	}


	private void ShowRewardMessageBox(int a_amount)
	{
		m_labelMessageBoxHeader.text = "Reward";
		m_labelMessageBoxContent.text = String.Format("You have won {0} cash!", a_amount);
		m_goMessageBox.SetActive(true);
	}


	/// <summary>
	/// Runs every frame to grey the Next label when the car is not owned, or when the Challenge
	/// screen shows a locked challenge; otherwise the label is black.
	/// </summary>
	private void UpdateChallengeState()
	{
		if (null != GarageManager.Instance().GetCarInGarage())
		{
			if (Registry.ownedCars.Contains(GarageManager.Instance().GetCarInGarage().name))
			{
				m_labelMenu.color = Color.black;
			}
			else
			{
				m_labelMenu.color = new Color32(128, 128, 128, 255);
			}
		}

		if (m_enMenuType == EnMenuType.Challenge && IsChallengeLocked())
		{
			m_labelMenu.color = new Color32(128, 128, 128, 255);
		}
	}


	/// <summary>
	/// Locked means beyond the next challenge to play: with chapterIndex 3, index 4 or higher is
	/// locked.
	/// </summary>
	private bool IsChallengeLocked()
	{
		return m_nChallenge > (Registry.chapterIndex - 1) + 1;
	}


	/// <summary>
	/// Completed means index at most chapterIndex - 1: with chapterIndex 3, indices 0, 1 and 2.
	/// </summary>
	private bool IsChallengeCompleted()
	{
		return m_nChallenge <= (Registry.chapterIndex - 1);
	}
	

	/// <summary>
	/// Exactly the reverse of IsChallengeLocked: indices up to chapterIndex can be started, so with
	/// chapterIndex 3 that is 0 to 3.
	/// </summary>
	private bool IsChallengePlayActive()
	{
		int nCurChallenge = (Registry.chapterIndex - 1) + 1;

		return m_nChallenge <= nCurChallenge;
	}


	/// <summary>
	/// Refreshes the balance and the buy and upgrade buttons for the car in the garage. An owned
	/// car gets per-stat upgrade buttons and no buy button; an unowned car gets only the buy
	/// button, tinted by affordability.
	/// </summary>
	private void UpdateStats()
	{
		m_labelBalance.text = Registry.money.ToString();

		if (null != GarageManager.Instance().GetCarInGarage())
		{
			if (Registry.ownedCars.Contains(GarageManager.Instance().GetCarInGarage().name))
			{
				UpdateStats(m_spriteSpeed, m_labelSpeed, UpgradeManager.EnUpgradeType.Speed);
				UpdateStats(m_spriteHandling, m_labelHandling, UpgradeManager.EnUpgradeType.Handling);
				UpdateStats(m_spriteBraking, m_labelBraking, UpgradeManager.EnUpgradeType.Braking);
				m_spriteCredit.gameObject.SetActive(false);
			}
			else
			{
				m_spriteSpeed.gameObject.SetActive(false);
				m_spriteHandling.gameObject.SetActive(false);
				m_spriteBraking.gameObject.SetActive(false);
				
				m_spriteCredit.gameObject.SetActive(true);
				m_labelCredit.text = GarageManager.Instance().GetCarInGarage().carValue.ToString();

				if (Registry.money >= GarageManager.Instance().GetCarInGarage().carValue)
				{
					m_spriteCreditIcon.color = m_colorGreen;
				}
				else
				{
					m_spriteCreditIcon.color = m_colorRed;
				}
			}

			// Each stat bar is a fraction of its parent sprite's width, and its gradient marker is
			// placed the same way, measured from the parent's centre. With width 200, a maxSpeed
			// of 0.8 gives a 160-wide bar, and a startSpeed of 0.5 puts the marker at 100 - 100 =
			// 0.
			float speedWidth = m_spriteSpeedBar.transform.parent.GetComponent<UISprite>().width;
			m_spriteSpeedBar.width = (int)(GarageManager.Instance().GetCarInGarage().maxSpeed * speedWidth);
			m_spriteSpeedGradient.transform.localPosition = new Vector3(GarageManager.Instance().GetCarInGarage().startSpeed * speedWidth - speedWidth / 2.0f, 0f, 0f);

			float handlingWidth = m_spriteHandlingBar.transform.parent.GetComponent<UISprite>().width;
			m_spriteHandlingBar.width = (int)(GarageManager.Instance().GetCarInGarage().grip * handlingWidth);
			m_spriteHandlingGradient.transform.localPosition = new Vector3(GarageManager.Instance().GetCarInGarage().traction * handlingWidth - handlingWidth / 2.0f, 0f, 0f);

			float brakingWidth = m_spriteBrakingBar.transform.parent.GetComponent<UISprite>().width;
			m_spriteBrakingBar.width = (int)(GarageManager.Instance().GetCarInGarage().brakePower * brakingWidth);
			m_spriteBrakingGradient.transform.localPosition = new Vector3(GarageManager.Instance().GetCarInGarage().breakSpeed * brakingWidth - brakingWidth / 2.0f, 0f, 0f);
		}
	}


	/// <summary>
	/// Shows one stat's upgrade button with the next upgrade's price, green if affordable and red
	/// if not. It hides the button when UpgradeManager reports no further upgrade of that kind for
	/// this car.
	/// </summary>
	private void UpdateStats(UISprite a_sprite, UILabel a_label, UpgradeManager.EnUpgradeType upgradeType)
	{
		if (null != GarageManager.Instance().GetCarInGarage())
		{
			string szUpgradeType = null;
			if (UpgradeManager.Instance().GetNextUpgradeType(GarageManager.Instance().GetCarInGarage().name, upgradeType, ref szUpgradeType))
			{
				a_sprite.gameObject.SetActive(true);
				
				int nUpgradePrice = UpgradeManager.Instance().GetUpgradePrice(szUpgradeType);
				a_label.text = nUpgradePrice.ToString();
				
				if (Registry.money >= nUpgradePrice)
				{
					a_sprite.color = m_colorGreen;
				}
				else
				{
					a_sprite.color = m_colorRed;
				}
			}
			else
			{
				a_sprite.gameObject.SetActive(false);
			}
		}
	}
}
