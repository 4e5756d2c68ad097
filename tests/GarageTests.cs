// The garage menu driven by touches on GuiInGarage's widgets: cars, buying, upgrades, settings, modes, challenges, plate, services, video.
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Vc = EVP.VehicleController;

public class GarageTests
{
	/// <summary>
	/// A widget counts as shown when Host.Find returns an object for its name.
	/// </summary>
	static bool Shown(string name) { return null != Host.Find(name); }
	static string Page() { return Game.Label("m_labelMenuPage"); }
	static RoarCar Car() { return GarageManager.Instance().GetCarInGarage(); }
	/// <summary>
	/// A stat bar's length is its sprite width; each speed level adds 30, as in 135 → 165 → 195
	/// below.
	/// </summary>
	static int Bar(string name) { return Host.Find(name).GetComponent<UISprite>().width; }
	/// <summary>
	/// Returns null when no pack has that name, since List.Find then gives the default.
	/// </summary>
	static CarUpgradePack Pack(string name) { return UpgradeManager.Instance().upgradePacks.Find(p => p.name == name); }
	/// <summary>
	/// Captures what act writes to Console, and restores the previous writer in finally even when
	/// act throws.
	/// </summary>
	static string Printed(Action act)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { act(); } finally { Console.SetOut(old); }
		return sw.ToString();
	}

	[Fact]
	public void BrowsingShowsEachCarsPriceStatsAndUpgradePrices()
	{
		Game.NewGarage();
		// A new player starts on G6. The three labels are the prices of its next speed, handling
		// and braking upgrades: the upgrade test pays exactly 750, then 575 + 450.
		Assert.Equal(new[] { "G6", "750", "575", "450" }, new[] { Car().name, Game.Label("m_labelSpeed"), Game.Label("m_labelHandling"), Game.Label("m_labelBraking") });
		Assert.Equal(new[] { 135, 135, 165 }, new[] { Bar("m_spriteSpeedBar"), Bar("m_spriteHandlingBar"), Bar("m_spriteBrakingBar") });
		Game.Tap("m_spriteNextCar");
		Assert.Equal("Mustang", Car().name);
		Assert.Equal("1500", Game.Label("m_labelCredit"));
		// The Mustang costs 1500 and a new player holds 750, so the price icon turns red and the
		// upgrade buttons are hidden for the unowned car.
		Assert.True(Game.Gui.m_spriteCreditIcon.color.r > 0.9f && Game.Gui.m_spriteCreditIcon.color.g < 0.1f);
		Assert.False(Shown("m_spriteSpeed"));
		Assert.Equal(new[] { 165, 150, 150 }, new[] { Bar("m_spriteSpeedBar"), Bar("m_spriteHandlingBar"), Bar("m_spriteBrakingBar") });
		// Two steps back from Mustang pass G6 and land on Veyron, priced 4000.
		Game.Tap("m_spritePreviousCar", "m_spritePreviousCar");
		Assert.Equal("Veyron", Car().name);
		Assert.Equal("4000", Game.Label("m_labelCredit"));
		Game.Tap("m_spriteNextCar");
		Assert.Equal(new[] { "G6", "750", "575", "450" }, new[] { Car().name, Game.Label("m_labelSpeed"), Game.Label("m_labelHandling"), Game.Label("m_labelBraking") });
		// An owned car shows no price.
		Assert.False(Shown("m_spriteCredit"));
	}

	[Fact]
	public void BuyingIsRefusedWhenShortThenPaidOwnedAndKept()
	{
		Game.NewGarage();
		Game.Tap("m_spriteNextCar", "m_spriteCreditIcon");
		// 750 is short of 1500, so tapping the price opens no confirmation.
		Assert.False(Shown("m_goConfirm"));
		Registry.money = 2000;
		Game.Tap("m_spriteCreditIcon");
		Assert.Equal("Buy", Game.Label("m_labelConfirmHeader"));
		Game.Tap("m_goConfirmNo");
		// Declining leaves both the money and the owned list untouched.
		Assert.Equal(2000, Registry.money);
		Assert.DoesNotContain("Mustang", Registry.ownedCars);
		Game.Tap("m_spriteCreditIcon", "m_goConfirmYes");
		// 2000 − 1500 = 500; the labels now show the balance and the Mustang's own upgrade prices.
		Assert.Equal(500, Registry.money);
		Assert.Contains("Mustang", Registry.ownedCars);
		Assert.Equal(new[] { "500", "300", "237", "180" }, new[] { Game.Label("m_labelBalance"), Game.Label("m_labelSpeed"), Game.Label("m_labelHandling"), Game.Label("m_labelBraking") });
		// Restart keeps only the data folder, so the purchase and the balance must come back from
		// saved data.
		Game.Restart();
		Game.Tap("m_spriteNextCar");
		Assert.Equal(new[] { "Mustang", "500", "300" }, new[] { Car().name, Game.Label("m_labelBalance"), Game.Label("m_labelSpeed") });
		Assert.False(Shown("m_spriteCredit"));
	}

	[Fact]
	public void UpgradesArePaidAppliedPricedKeptAndGivenToTheRaceCar()
	{
		Game.NewGarage();
		Registry.money = 10000;
		Game.Tap("m_spriteSpeed");
		Assert.Equal("Upgrade", Game.Label("m_labelConfirmHeader"));
		Game.Tap("m_goConfirmNo");
		// After No, the money, the bar and the price are unchanged.
		Assert.Equal(new object[] { 10000, 135, "750" }, new object[] { Registry.money, Bar("m_spriteSpeedBar"), Game.Label("m_labelSpeed") });
		Game.Tap("m_spriteSpeed", "m_goConfirmYes");
		// First speed level: 10000 − 750 = 9250, the bar goes 135 → 165, the next price is 1000,
		// and the garage car takes the pack's top speed.
		Assert.Equal(new object[] { 9250, 165, "1000", Pack("G6_Speed_1").maxSpeedForward }, new object[] { Registry.money, Bar("m_spriteSpeedBar"), Game.Label("m_labelSpeed"), Car().GetComponent<Vc>().maxSpeedForward });
		Game.Tap("m_spriteSpeed", "m_goConfirmYes");
		// The second level costs 1000, so 9250 − 1000 = 8250; the Speed button then disappears
		// even though money remains.
		Assert.Equal(new object[] { 8250, 195, false }, new object[] { Registry.money, Bar("m_spriteSpeedBar"), Shown("m_spriteSpeed") });
		Game.Tap("m_spriteHandling", "m_goConfirmYes", "m_spriteBraking", "m_goConfirmYes");
		// Handling 575 plus braking 450 is 1025, so 8250 − 1025 = 7225, and both labels move on to
		// the next prices.
		Assert.Equal(new object[] { 7225, "775", "600", Pack("G6_Handling_1").tireFriction, Pack("G6_Braking_1").maxBrakeForce }, new object[] { Registry.money, Game.Label("m_labelHandling"), Game.Label("m_labelBraking"), Car().GetComponent<Vc>().tireFriction, Car().GetComponent<Vc>().maxBrakeForce });
		Game.Restart();
		Assert.Equal(new object[] { 7225, 195, false, "775", "600" }, new object[] { Registry.money, Bar("m_spriteSpeedBar"), Shown("m_spriteSpeed"), Game.Label("m_labelHandling"), Game.Label("m_labelBraking") });
		// The Menu taps confirm each page in turn: quick race, then track S, then start loading.
		Game.Tap("m_spriteMenu", "m_spriteQuickRace", "m_spriteMenu", "m_spriteTrackS", "m_spriteMenu");
		Assert.True(Shown("m_goLoading"));
		Host.Wait(2f);
		Assert.Equal("s", Application.loadedLevelName);
		Assert.Equal(GameManager.EnGameModeType.QuickRace, GameManager.GetGameMode());
		Vc race = GameManager.getInstance().currentPlayer.GetComponent<Vc>();
		// The race car in scene s carries the saved levels: speed 2, handling 1, braking 1.
		Assert.Equal(new[] { Pack("G6_Speed_2").maxSpeedForward, Pack("G6_Handling_1").tireFriction, Pack("G6_Braking_1").maxBrakeForce }, new[] { race.maxSpeedForward, race.tireFriction, race.maxBrakeForce });
	}

	[Fact]
	public void UpgradeRulesRefuseShortMoneyUnknownPacksAndSpentLevels()
	{
		Game.NewGarage();
		Registry.money = 700;
		Game.Tap("m_spriteSpeed");
		// 700 is below the 750 price, so no confirmation opens.
		Assert.False(Shown("m_goConfirm"));
		UpgradeManager u = UpgradeManager.Instance();
		// Called directly, UpgradeByType refuses short money, a pack name that does not exist and
		// a null car, and an unknown pack is priced 0.
		Assert.False(u.UpgradeByType("G6_Speed_1", Car()));
		Assert.False(u.UpgradeByType("G6_Turbo_1", Car()));
		Assert.False(u.UpgradeByType("G6_Speed_1", null));
		Assert.Equal(0, u.GetUpgradePrice("nothing"));
		string name = null;
		// An unknown car has no next upgrade, while G6 still offers Speed_1; none of the refused
		// calls changed the money or the car's maxSpeed.
		Assert.False(u.GetNextUpgradeType("Bus", UpgradeManager.EnUpgradeType.Speed, ref name));
		Assert.True(u.GetNextUpgradeType("G6", UpgradeManager.EnUpgradeType.Speed, ref name));
		Assert.Equal(new object[] { "G6_Speed_1", 700, 0.45f }, new object[] { name, Registry.money, Car().maxSpeed });
		Registry.money = 5000;
		Assert.True(u.UpgradeByType("G6_Speed_1", Car()));
		// With enough money, 5000 − 750 = 4250 and maxSpeed rises from 0.45 to 0.55.
		Assert.Equal(new object[] { 4250, 0.55f }, new object[] { Registry.money, Car().maxSpeed });
		string[] next = new string[3];
		u.GetNextUpgradeType("G6", UpgradeManager.EnUpgradeType.Speed, ref next[0]);
		u.GetNextUpgradeType("G6", UpgradeManager.EnUpgradeType.Handling, ref next[1]);
		u.GetNextUpgradeType("Mustang", UpgradeManager.EnUpgradeType.Speed, ref next[2]);
		// Levels advance per car and per type: G6 speed moves on to 2, while G6 handling and the
		// Mustang's speed stay at 1.
		Assert.Equal(new[] { "G6_Speed_2", "G6_Handling_1", "Mustang_Speed_1" }, next);
	}

	[Fact]
	public void SettingsToggleControlAndSoundAndAreSaved()
	{
		Game.NewGarage();
		Game.Tap("m_spriteSetting", "m_spriteControl", "m_spriteSound");
		// Each tap flips one setting: control Touch → Tilt, sound On → Off.
		Assert.Equal(new[] { "Tilt", "Off" }, new[] { Game.Label("m_labelControl"), Game.Label("m_labelSound") });
		Game.Tap("m_spriteCloseSetting");
		Assert.False(Shown("m_goSetting"));
		Game.Restart();
		Game.Tap("m_spriteSetting");
		Assert.Equal(new[] { "Tilt", "Off" }, new[] { Game.Label("m_labelControl"), Game.Label("m_labelSound") });
		// Sound off is applied at start as a listener volume of 0.
		Assert.Equal(0f, AudioListener.volume);
		Game.Tap("m_spriteControl", "m_spriteSound");
		Assert.Equal(new[] { "Touch", "On" }, new[] { Game.Label("m_labelControl"), Game.Label("m_labelSound") });
		Host.Execute("key escape");	// Closed with the back key, saved too
		Assert.False(Shown("m_goSetting"));
		Game.Restart();
		Game.Tap("m_spriteSetting");
		Assert.Equal(new[] { "Touch", "On" }, new[] { Game.Label("m_labelControl"), Game.Label("m_labelSound") });
	}

	[Fact]
	public void ModesTracksBackEscapeQuitRatingAndTheChosenRace()
	{
		Game.NewGarage();
		Game.Tap("m_spriteMenu");
		Assert.Equal("GAME MODE SELECTION", Page());
		Game.Tap("m_spriteQuickRace", "m_spriteMenu");
		Assert.True(Shown("m_spriteTrackS") && Shown("m_spriteTrackT1"));
		// Back returns to mode selection, and from there the challenge page opens.
		Game.Tap("m_spriteBack", "m_spriteChallenge", "m_spriteMenu");
		Assert.Equal("CHALLENGES", Page());
		Host.Execute("key escape");
		Game.Tap("m_spriteChooseTrack", "m_spriteMenu");
		Assert.True(Shown("m_spriteChooseTrackS") && Shown("m_spriteChooseTrackT1") && Shown("m_spriteChooseTrackT2"));
		// Two escapes from the track page reach car selection, and one more opens the Quit
		// confirmation.
		Host.Execute("key escape");
		Host.Execute("key escape");
		Assert.Equal("CAR SELECTION", Page());
		Host.Execute("key escape");
		Assert.Equal("Quit", Game.Label("m_labelConfirmHeader"));
		Game.Tap("m_goConfirmYes");
		// Confirming this quit does not end the program; the rating offer tapped next is shown
		// instead.
		Assert.False(Engine.quitRequested);
		string printed = Printed(() => Game.Tap("m_goRateYes"));
		Assert.Contains("OpenURL: market://details?id=com.calralio.racingsimulator", printed);
		// Rating prints the store link and pays 1200: 750 → 1950, and the offer closes.
		Assert.Equal(new object[] { 1950, "1950", false }, new object[] { Registry.money, Game.Label("m_labelBalance"), Shown("m_goRate") });
		Game.Restart();
		Game.Tap("m_spriteMenu", "m_spriteChooseTrack", "m_spriteMenu", "m_spriteChooseTrackT2", "m_spriteMenu");
		Assert.True(Shown("m_spriteLoading"));
		Host.Wait(2f);
		Assert.Equal("t2", Application.loadedLevelName);
		Assert.Equal(GameManager.EnGameModeType.ChooseTrack, GameManager.GetGameMode());
		// Choose-track mode loads t2 with the player's car, G6.
		Assert.Equal("G6", GameManager.getInstance().currentPlayer.name);
		Game.Load("t1");
		Host.Execute("key escape");
		// This time, confirming the quit does request the program's end.
		Printed(() => Game.Tap("m_goConfirmYes"));
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void ChallengesShowLockedAndCompletedAndStartTheSelectedOne()
	{
		Game.NewGarage();
		Game.Tap("m_spriteMenu", "m_spriteChallenge", "m_spriteMenu");
		// The first challenge is number 1 of 3, with a reward of 500 and one lap; it shows no
		// locked or completed mark and has no previous one.
		Assert.Equal(new[] { "Rookie Cup", "1 / 3", "500", "1 lap" }, new[] { Game.Label("m_labelChallenge"), Game.Label("m_labelChallengeIndex"), Game.Label("m_labelChallengeCashReward"), Game.Label("m_labelChallengeLap") });
		Assert.False(Shown("m_goChallengeLocked") || Shown("m_goChallengeCompleted") || Shown("m_goChallengePrevious"));
		Game.Tap("m_goChallengeNext");
		Assert.Equal(new[] { "Speedway", "2 / 3", "2 laps" }, new[] { Game.Label("m_labelChallenge"), Game.Label("m_labelChallengeIndex"), Game.Label("m_labelChallengeLap") });
		// The second challenge is locked for a new player, and Menu then starts no loading.
		Assert.True(Shown("m_goChallengeLocked"));
		Game.Tap("m_spriteMenu");
		Assert.False(Shown("m_goLoading"));
		Game.Tap("m_goChallengePrevious", "m_spriteMenu");
		Host.Wait(2f);
		// Going back to the first starts it on t1 in Challenge mode with 1 lap.
		Assert.Equal(new object[] { "t1", GameManager.EnGameModeType.Challenge, 1 }, new object[] { Application.loadedLevelName, GameManager.GetGameMode(), GameManager.getInstance().GetMaxLaps() });
		// chapterIndex 1 counts the first challenge as done: the page opens on Speedway, unlocked,
		// and the first shows as completed.
		Registry.chapterIndex = 1;
		Registry.Save();
		Game.Restart();
		Game.Tap("m_spriteMenu", "m_spriteChallenge", "m_spriteMenu");
		Assert.Equal(new object[] { "Speedway", false, false }, new object[] { Game.Label("m_labelChallenge"), Shown("m_goChallengeLocked"), Shown("m_goChallengeCompleted") });
		Game.Tap("m_goChallengePrevious");
		Assert.True(Shown("m_goChallengeCompleted"));
		Game.Tap("m_goChallengeNext", "m_spriteMenu");
		Host.Wait(2f);
		// Speedway runs on scene s with 2 laps.
		Assert.Equal(new object[] { "s", 2, "Speedway" }, new object[] { Application.loadedLevelName, GameManager.getInstance().GetMaxLaps(), ChallengeManager.GetCurChallenge().m_szName });
	}

	[Fact]
	public void LicencePlateIsEditableOnlyAfterTwoChallenges()
	{
		Game.NewGarage();
		Game.Tap("m_goNameOption");
		Assert.Equal("License Plate", Game.Label("m_labelMessageBoxHeader"));
		Host.Type("Ada");
		// Before two challenges are done, typing leaves both the plate and the saved name as
		// Player.
		Assert.Equal(new[] { "Player", "Player" }, new[] { Car().labelPoint.text, Registry.playerName });
		Registry.chapterIndex = 2;
		Registry.Save();
		Game.Restart();
		// With chapterIndex 2, after restart the name option is hidden, yet typed text sets both
		// the plate and the saved name, and the plate stays when the car changes.
		Assert.False(Shown("m_goNameOption"));
		Host.Type("Ada");
		Assert.Equal(new[] { "Ada", "Ada" }, new[] { Car().labelPoint.text, Registry.playerName });
		Game.Tap("m_spriteNextCar");
		Assert.Equal("Ada", Car().labelPoint.text);
	}

	[Fact]
	public void GameServicesSignInOutAndShowBoards()
	{
		NetworkUtils.Initialize();
		NetworkUtils.Instance().SignOut();
		Game.NewGarage();
		Assert.Equal("SignOut", Game.Gui.m_spriteGoogleButton.spriteName);
		Assert.False(Registry.firstLaunch);
		// Both board taps print their shown lines here.
		string printed = Printed(() => Game.Tap("m_spriteLeaderboard", "m_spriteAchievement"));
		Assert.Contains("leaderboard shown", printed);
		Assert.Contains("achievements shown", printed);
		Game.Tap("m_spriteGoogleButton");
		Host.Wait(0.6f);
		Assert.Equal("SignIn", Game.Gui.m_spriteGoogleButton.spriteName);
		Game.Tap("m_spriteMenu", "m_spriteMultiplayer", "m_spriteMenu");
		Assert.Equal("Warning", Game.Label("m_labelMessageBoxHeader"));
		printed = Printed(() => Game.Tap("m_spriteLeaderboard"));
		// This leaderboard tap prints nothing, and 0.6 s later the button's sprite is back to
		// SignOut.
		Assert.DoesNotContain("leaderboard shown", printed);
		Host.Wait(0.6f);
		Assert.Equal("SignOut", Game.Gui.m_spriteGoogleButton.spriteName);
		Game.Tap("m_spriteGoogleButton");
		printed = Printed(() => Game.Tap("m_spriteAchievement"));
		Assert.DoesNotContain("achievements shown", printed);
		Assert.True(NetworkUtils.Instance().Connected());
		Game.Tap("m_spriteGoogleButton");
		Game.Restart();
		// Restart leaves the service disconnected; the intro then brings back t1 within 3 s.
		Assert.False(NetworkUtils.Instance().Connected());
		GameManager.SetGameMode(GameManager.EnGameModeType.MainMenu);
		Engine.LoadScene("intro");
		Host.Wait(3f);
		Assert.Equal("t1", Application.loadedLevelName);
		Assert.Equal("SignOut", Game.Gui.m_spriteGoogleButton.spriteName);
	}

	[Fact]
	public void ARewardedVideoPaysThreeHundred()
	{
		Game.NewGarage();
		Assert.True(Shown("m_spriteRateIcon"));
		Game.Tap("m_spriteRate");
		// The video pays 300: 750 → 1050, announced in a Reward box and kept after restart.
		Assert.Equal(new object[] { 1050, "1050", "Reward", "You have won 300 cash!" }, new object[] { Registry.money, Game.Label("m_labelBalance"), Game.Label("m_labelMessageBoxHeader"), Game.Label("m_labelMessageBoxContent") });
		Game.Restart();
		Assert.Equal(1050, Registry.money);
	}
}
