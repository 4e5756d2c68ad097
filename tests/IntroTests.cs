// The intro starts the networking and loads t1 behind its progress bar; it signs in only after the first launch.
using UnityEngine;
using Xunit;

public class IntroTests
{
	[Fact]
	public void TheIntroLoadsTheGarageBehindItsBarAndSignsInOnlyAfterTheFirstLaunch()
	{
		Game.NewGarage();
		NetworkUtils.Instance().SignOut();
		Registry.firstLaunch = true;
		Engine.Reset();
		GameManager.SetGameMode(GameManager.EnGameModeType.MainMenu);
		Engine.LoadScene("intro");
		UIWidget bar = Host.Find("LoadingBar").GetComponent<UIWidget>();
		int width = 0;
		while (Application.loadedLevelName == "intro")
		{
			// The bar never shrinks while the intro loads.
			Assert.True(bar.width >= width);
			width = bar.width;
			Engine.Step();
		}
		// It ends between half and all of 1280.
		Assert.InRange(width, 640, 1280);
		Assert.False(NetworkUtils.Instance().Connected());
		Assert.Equal("t1", Application.loadedLevelName);
		Host.Wait(1f);
		Assert.NotNull(Game.Gui);

		// The first run cleared the first launch, so this intro signs in within one step.
		Engine.Reset();
		NetworkUtils.Instance().SignOut();
		Engine.LoadScene("intro");
		Engine.Step();
		Assert.True(NetworkUtils.Instance().Connected());
	}
}
