// Multiplayer through the garage's menus and the loop-back room; the messages through MessageSerializer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Net;
using Object = UnityEngine.Object;
using EState = GameManager.EState;

public class MultiplayerTests
{
	/// <summary>
	/// Opens the multiplayer page, taps the given request kind and checks the waiting text.
	/// </summary>
	static void Request(string kind, string status)
	{
		Game.Tap("m_spriteMenu", "m_spriteMultiplayer", "m_spriteMenu", kind, "m_spriteMenu");
		Assert.Equal(status, Game.Label("m_labelMultiplayerStatus"));
	}

	static GameManager RaceScene()
	{
		// Waits at most 300 frames for the race scene to create the player's car.
		for (int i = 0; i < 300 && null == GameManager.getInstance().currentPlayer; i++)
			Host.Wait(Engine.frameDeltaTime);
		Assert.Equal(GameManager.EnGameModeType.Multiplayer, GameManager.GetGameMode());
		return GameManager.getInstance();
	}

	[Fact]
	public void QuickGameRacesTheOpponentsCarMovedNamedAndTimedByMessages()
	{
		Game.NewGarage();
		Registry.playerName = "Rival";
		Request("m_spriteMultiQuick", "Searching for an opponent...");
		GameManager game = RaceScene();
		Assert.Equal(EState.waitingStart, game.GetCurrentState());
		Assert.True(NetworkUtils.IsReady() && NetworkUtils.IsOpponentReady());
		Assert.False(NetworkUtils.IsOpponentGameOver());
		Assert.Equal(0f, NetworkUtils.GetOpponentTime());
		NetEntity net = Object.FindObjectOfType<NetEntity>();
		Assert.Same(net, NetworkUtils.GetOpponent().GetCar());
		Assert.False(NetworkUtils.GetOpponent().IsSelf());
		Transform map = Object.FindObjectOfType<MapView>().transform;
		int blimps = map.childCount;
		Vector3 grid = net.transform.position;
		Participant second = new Participant("second", false);	// A second opponent, with its own car, who sends nothing
		NetworkUtils.Instance().GetParticipants().Add(second);
		second.SetCar(CarRepository.getInstance().CreateNetCarByName(Registry.carName));
		Vector3 parked = second.GetCar().transform.position;

		Host.Auto(true);
		Host.Wait(8f);
		Assert.Equal(EState.InRace, game.GetCurrentState());
		// The opponent adds exactly one child under the map view.
		Assert.Equal(blimps + 1, map.childCount);
		// Each state the player sends is echoed back as the opponent's, so the opponent car trails
		// the player's: more than 50 from its grid spot yet within 10 of the player.
		Assert.True(Vector3.Distance(grid, net.transform.position) > 50f);
		Assert.True(Vector3.Distance(game.currentPlayer.transform.position, net.transform.position) < 10f);
		// The second participant's car stays where it was parked, because received states move
		// only the car of the participant who sent them.
		Assert.Equal(parked, second.GetCar().transform.position);
		// Rival reaches the opponent car's label through the echoed login.
		Assert.Equal("Rival", net.GetComponent<RemoteCar>().playerName.text);

		float sent = 0f;
		// Records the timer at the finish; the echoed race time must match it exactly.
		game.gameFinished += () => sent = game.GetTimer();
		for (int i = 0; i < 120 && game.GetCurrentState() == EState.InRace; i++)
			Host.Wait(1f);
		Assert.True(sent > 20f);
		Assert.Equal(sent, NetworkUtils.GetOpponentTime());
		Host.Wait(3f);	// The car's status is shown every 3 s
		Assert.Equal(sent.ToString("F2"), net.GetComponent<RemoteCar>().playerScore.text);
		Assert.True(NetworkUtils.IsOpponentGameOver());
		Assert.Equal("G6", NetworkUtils.GetGameOverKey());
	}

	[Fact]
	public void InvitationStartsTheRaceWhenTheFriendAccepts()
	{
		Game.NewGarage();
		Request("m_spriteMultiChallenge", "Waiting for your friend to accept...");
		GameManager game = RaceScene();
		// An invitation opens its room after 3 s, compared with 2 s for a quick game.
		Host.Wait(4f);
		Assert.Equal(EState.InRace, game.GetCurrentState());
		Assert.NotNull(NetworkUtils.GetOpponent().GetCar());
	}

	[Fact]
	public void CancelWhileWaitingShowsTheFailureAndStartsNoRace()
	{
		Game.NewGarage();
		Request("m_spriteMultiQuick", "Searching for an opponent...");
		Host.Wait(1f);
		// Backing out 1 s into the 2 s search cancels it: the failure shows and nothing loads
		// afterwards.
		Game.Tap("m_spriteBack");
		Assert.True(Game.Gui.m_goMultiplayerFailed.activeSelf);
		Host.Wait(5f);
		Assert.False(Game.Gui.m_goLoading.activeSelf);
		Assert.Null(GameManager.getInstance().currentPlayer);
	}

	[Fact]
	public void RoomClosedBeforeTheOpponentIsReadyNeverStartsAndReturnsToTheGarage()
	{
		Game.NewGarage();
		Request("m_spriteMultiQuick", "Searching for an opponent...");
		// Waits for the loading screen before backing out, so the race scene still loads.
		for (int i = 0; i < 300 && !Game.Gui.m_goLoading.activeSelf; i++)
			Host.Wait(Engine.frameDeltaTime);
		Game.Tap("m_spriteBack");
		GameManager game = RaceScene();
		List<EState> states = new List<EState>();
		game.gameEvent += () => states.Add(game.GetCurrentState());
		Assert.True(NetworkUtils.IsReady());
		// Our side is ready but the opponent never is, so over 10 s the race never enters InRace
		// and the garage returns.
		Assert.False(NetworkUtils.IsOpponentReady());
		Host.Wait(10f);
		Assert.DoesNotContain(EState.InRace, states);
		Assert.NotNull(Game.Gui);
		Assert.Null(GameManager.getInstance().currentPlayer);
	}

	[Fact]
	public void MessageSerializerRoundTripsEachMessageAndRefusesUnknownOrShortStreams()
	{
		// Covers all four message types; ReadyMessage kind 2 carries a float as its raw bits.
		Message[] messages = {
			new GameOverMessage { carName = "G6", value = 1 },
			new ReadyMessage { kind = 2, value = BitConverter.SingleToInt32Bits(51.25f) },
			new CarStateMessage { positionX = 1.5f, positionY = -2f, positionZ = 30.25f, rotationX = 3f, rotationY = 270f, rotationZ = -1f, speed = 33f, steer = -12f, flags = 3 },
			new LoginMessage { playerName = "Rival" } };
		foreach (Message message in messages)
		{
			byte uin = 0;
			byte[] bytes = MessageSerializer.Serialize(message, 7);
			Message back = MessageSerializer.Deserialize(bytes, ref uin);
			// The uin given to Serialize comes back through the ref argument.
			Assert.Equal(7, uin);
			Assert.IsType(message.GetType(), back);
			// Compares every public field.
			foreach (FieldInfo field in message.GetType().GetFields())
				Assert.Equal(field.GetValue(message), field.GetValue(back));
			// A stream one byte short gives null rather than a partial message.
			Assert.Null(MessageSerializer.Deserialize(bytes.Take(bytes.Length - 1).ToArray(), ref uin));
			// An unknown leading byte is refused as well.
			bytes[0] = 99;
			Assert.Null(MessageSerializer.Deserialize(bytes, ref uin));
		}
	}
}
