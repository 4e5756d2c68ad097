// Registry saves every setting through SecurityPrefs into the PlayerPrefs file, and a new start reads it back.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SavingTests
{
	[Fact]
	public void EverySettingIsSavedEncodedAndReadBackByANewStart()
	{
		Game.NewGarage();
		Registry.musicVolume = 0.25f;
		Registry.sfxVolume = 0f;
		Registry.money = 4321;
		Registry.ownedCars.Add("Mustang");
		Registry.ownedSkins.Add("Red");
		Registry.carName = "Mustang";
		Registry.playerName = "Ada";
		Registry.lastCarSelected = Registry.LastSelected.FROM_TOP;
		Registry.chapterIndex = 2;
		Registry.roadIndex = 3;
		Registry.skinIndex = 1;
		Registry.controlType = Registry.EnControlType.Tilt;
		Registry.requireRating = true;
		Registry.vibration = true;
		// Save writes every field set above in one call.
		Registry.Save();

		string file = File.ReadAllText(Path.Combine(Game.DataPath, "playerprefs.txt"));
		// None of these plain values may appear in the file, so SecurityPrefs must store them
		// encoded.
		foreach (string plain in new[] { "4321", "Mustang", "Ada", "Red" })
			Assert.DoesNotContain(plain, file);

		// Restart reads the file back into Registry; ownedCars keeps the default G6 ahead of the
		// added car, and the garage shows the saved carName.
		Game.Restart();
		Assert.Equal(0.25f, Registry.musicVolume);
		Assert.Equal(0f, Registry.sfxVolume);
		Assert.Equal(4321, Registry.money);
		Assert.Equal(new List<string> { "G6", "Mustang" }, Registry.ownedCars);
		Assert.Equal(new List<string> { "Red" }, Registry.ownedSkins);
		Assert.Equal("Mustang", Registry.carName);
		Assert.Equal("Ada", Registry.playerName);
		Assert.Equal(Registry.LastSelected.FROM_TOP, Registry.lastCarSelected);
		Assert.Equal(2, Registry.chapterIndex);
		Assert.Equal(3, Registry.roadIndex);
		Assert.Equal(1, Registry.skinIndex);
		Assert.Equal(Registry.EnControlType.Tilt, Registry.controlType);
		Assert.True(Registry.requireRating);
		Assert.True(Registry.vibration);
		// A saved file means the start is not a first launch.
		Assert.False(Registry.firstLaunch);
		Assert.Equal("Mustang", GarageManager.Instance().GetCarInGarage().name);
		// ResetAll sets vibration back to false and lastCarSelected back to FROM_BUTTOM.
		Registry.ResetAll();
		Assert.False(Registry.vibration);
		Assert.Equal(Registry.LastSelected.FROM_BUTTOM, Registry.lastCarSelected);
	}

	[Fact]
	public void UnsetOrBrokenEntriesGiveTheDefaults()
	{
		Game.NewGarage();
		// The keys hold plain text, an encoded number, and an encoded G6 with its first character
		// cut; after the restart these and every missing key give the defaults checked below.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("5", "not a saved value");
		PlayerPrefs.SetString("6", SecurityPrefs.GetString(12));
		PlayerPrefs.SetString("8", SecurityPrefs.GetString("G6").Substring(1));
		Game.Restart();
		Assert.Equal(750, Registry.money);
		Assert.Equal(new List<string> { "G6" }, Registry.ownedCars);
		Assert.Equal("G6", Registry.carName);
		Assert.Equal("Player", Registry.playerName);
		Assert.Equal(1f, Registry.sfxVolume);
		Assert.Equal(Registry.EnControlType.Touch, Registry.controlType);
	}
}
