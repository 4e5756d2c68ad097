// Job 11: multiplayer through the garage's menus and the loop-back room; the messages through MessageSerializer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using 뉒;
using Object = UnityEngine.Object;
using EState = GameManager.EState;

public class MultiplayerTests
{
	static void Request(string kind, string status)
	{
		Game.Tap("m_spriteMenu", "m_spriteMultiplayer", "m_spriteMenu", kind, "m_spriteMenu");
		Assert.Equal(status, Game.Label("m_labelMultiplayerStatus"));
	}

	static GameManager RaceScene()
	{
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
		Assert.True(NetworkUtils.뉣() && NetworkUtils.눪());
		Assert.False(NetworkUtils.눤());
		Assert.Equal(0f, NetworkUtils.뇷());
		NetEntity net = Object.FindObjectOfType<NetEntity>();
		Assert.Same(net, NetworkUtils.눳().눳());
		Assert.False(NetworkUtils.눳().뉳());
		Transform map = Object.FindObjectOfType<MapView>().transform;
		int blimps = map.childCount;
		Vector3 grid = net.transform.position;
		뉦 second = new 뉦("second", false);	// A second opponent, with its own car, who sends nothing
		NetworkUtils.Instance().눟().Add(second);
		second.눳(CarRepository.getInstance().CreateNetCarByName(Registry.carName));
		Vector3 parked = second.눳().transform.position;

		Host.Auto(true);
		Host.Wait(8f);
		Assert.Equal(EState.InRace, game.GetCurrentState());
		Assert.Equal(blimps + 1, map.childCount);
		Assert.True(Vector3.Distance(grid, net.transform.position) > 50f);
		Assert.True(Vector3.Distance(game.currentPlayer.transform.position, net.transform.position) < 10f);
		Assert.Equal(parked, second.눳().transform.position);
		Assert.Equal("Rival", net.GetComponent<RemoteCar>().playerName.text);

		float sent = 0f;
		game.gameFinished += () => sent = game.GetTimer();
		for (int i = 0; i < 120 && game.GetCurrentState() == EState.InRace; i++)
			Host.Wait(1f);
		Assert.True(sent > 20f);
		Assert.Equal(sent, NetworkUtils.뇷());
		Assert.True(NetworkUtils.눤());
		Assert.Equal("G6", NetworkUtils.뉧());
	}

	[Fact]
	public void InvitationStartsTheRaceWhenTheFriendAccepts()
	{
		Game.NewGarage();
		Request("m_spriteMultiChallenge", "Waiting for your friend to accept...");
		GameManager game = RaceScene();
		Host.Wait(4f);
		Assert.Equal(EState.InRace, game.GetCurrentState());
		Assert.NotNull(NetworkUtils.눳().눳());
	}

	[Fact]
	public void CancelWhileWaitingShowsTheFailureAndStartsNoRace()
	{
		Game.NewGarage();
		Request("m_spriteMultiQuick", "Searching for an opponent...");
		Host.Wait(1f);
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
		for (int i = 0; i < 300 && !Game.Gui.m_goLoading.activeSelf; i++)
			Host.Wait(Engine.frameDeltaTime);
		Game.Tap("m_spriteBack");
		GameManager game = RaceScene();
		List<EState> states = new List<EState>();
		game.gameEvent += () => states.Add(game.GetCurrentState());
		Assert.True(NetworkUtils.뉣());
		Assert.False(NetworkUtils.눪());
		Host.Wait(10f);
		Assert.DoesNotContain(EState.InRace, states);
		Assert.NotNull(Game.Gui);
		Assert.Null(GameManager.getInstance().currentPlayer);
	}

	[Fact]
	public void MessageSerializerRoundTripsEachMessageAndRefusesUnknownOrShortStreams()
	{
		뉯[] messages = {
			new 뇹 { avp = "G6", 눂 = 1 },
			new 눽 { avr = 2, 눂 = BitConverter.SingleToInt32Bits(51.25f) },
			new 뉐 { positionX = 1.5f, positionY = -2f, positionZ = 30.25f, rotationX = 3f, rotationY = 270f, rotationZ = -1f, speed = 33f, steer = -12f, flags = 3 },
			new 눴 { avw = "Rival" } };
		foreach (뉯 message in messages)
		{
			byte uin = 0;
			byte[] bytes = MessageSerializer.Serialize(message, 7);
			뉯 back = MessageSerializer.Deserialize(bytes, ref uin);
			Assert.Equal(7, uin);
			Assert.IsType(message.GetType(), back);
			foreach (FieldInfo field in message.GetType().GetFields())
				Assert.Equal(field.GetValue(message), field.GetValue(back));
			Assert.Null(MessageSerializer.Deserialize(bytes.Take(bytes.Length - 1).ToArray(), ref uin));
			bytes[0] = 99;
			Assert.Null(MessageSerializer.Deserialize(bytes, ref uin));
		}
	}
}
