// The tests' shared start: one temporary data folder, the start's scenes, a new player's garage and a restart.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	/// <summary>
	/// A new folder per run, so saved data from earlier runs is never read.
	/// </summary>
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "roar-tests-" + Guid.NewGuid().ToString("N"));
	public static GuiInGarage Gui { get { return Object.FindObjectOfType<GuiInGarage>(); } }

	static Game()
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		Host.Print = line => { };
		Scenes.Register();
	}

	public static void NewGarage()	// A new player's first start, after the intro, in the garage on t1
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		// Old saves are removed before the reset registry is saved, so the fresh save is the only
		// one.
		foreach (string file in Directory.GetFiles(DataPath))
			File.Delete(file);
		Registry.ResetAll();
		Registry.Save();
		Load("t1");
	}

	public static void Restart()	// The program ends and starts again: only the data folder is kept
	{
		PlayerPrefs.Save();
		Engine.Reset();
		// Emptying PlayerPrefs' in-memory field makes the saved values be read back, as after a
		// real restart.
		typeof(PlayerPrefs).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		DynamicMethod start = new DynamicMethod("RegistryStart", null, null, typeof(Registry), true);	// Reflection runs a static constructor only once
		start.GetILGenerator().Emit(OpCodes.Call, typeof(Registry).TypeInitializer);
		start.GetILGenerator().Emit(OpCodes.Ret);
		start.Invoke(null, null);
		Load("t1");
	}

	public static void Load(string scene)
	{
		GameManager.SetGameMode(GameManager.EnGameModeType.MainMenu);
		NetworkUtils.Initialize();
		Engine.LoadScene(scene);
		Host.Wait(1f);
	}

	public static void Tap(params string[] names)
	{
		foreach (string name in names)
			Assert.True(Host.Tap(name), "nothing to tap named " + name);
	}

	public static string Label(string name)
	{
		GameObject go = Host.Find(name);
		return null == go ? null : go.GetComponent<UILabel>().text;
	}
}
