/*
 * Gives static access to one PlayGamesNetInterface for two-player matches. Initialize creates it
 * once and registers OnAuth and OnReceive. OnAuth records the local and opposing participants and
 * announces the player name. OnReceive dispatches incoming messages that update the ready, time,
 * game-over and name state read through the getters. The Send and request methods do nothing until
 * Initialize has run.
 */
using UnityEngine;
using System;
using Net;

public static class NetworkUtils
{
    private static INetInterface netInterface;
    private static Participant self;
    private static Participant opponent;
    private static string gameOverKey;
    private static string loginId;
    private static bool ready;
    private static bool opponentReady;
    private static bool opponentGameOver;
    private static float opponentTime;
    private static RequestType requestType;
    private static uint requestId;

    public static void Initialize()
    {
        // Returning early keeps the first interface and avoids registering the callbacks twice.
        if (netInterface != null)
            return;
        netInterface = new PlayGamesNetInterface();
        if (netInterface != null)
        {
            netInterface.Activate();
            netInterface.AddAuthCallback(new AuthCallback(OnAuth));
            netInterface.AddReceiveCallback(new ReceiveCallback(OnReceive));
        }
    }

    private static void OnAuth(bool success)
    {
        if (success)
        {
            SetSelf(netInterface.GetSelf());
            // Only the first two participants are checked, and the opponent is the first of them
            // that is not the local player. With fewer than two participants, no opponent is set.
            if (netInterface.GetParticipants().Count >= 2)
            {
                if (!netInterface.GetParticipants()[0].IsSelf())
                {
                    SetOpponent(netInterface.GetParticipants()[0]);
                }
                else if (!netInterface.GetParticipants()[1].IsSelf())
                {
                    SetOpponent(netInterface.GetParticipants()[1]);
                }
            }
            // The name goes out in a login message, so the other side can store it through its own
            // OnLogin.
            LoginMessage loginMessage = new LoginMessage();
            loginMessage.playerName = Registry.playerName;
            netInterface.SendMessage(true, loginMessage, byte.MaxValue);
        }
    }

    public static INetInterface Instance()
    {
        return netInterface;
    }

    private static void SetSelf(Participant value)
    {
        self = value;
    }

    public static Participant GetSelf()
    {
        return self;
    }

    private static void SetOpponent(Participant value)
    {
        opponent = value;
    }

    public static Participant GetOpponent()
    {
        return opponent;
    }

    private static void SetGameOverKey(string value)
    {
        gameOverKey = value;
    }

    public static string GetGameOverKey()
    {
        return gameOverKey;
    }

    private static void SetLoginId(string value)
    {
        loginId = value;
    }

    /// <summary>
    /// Returns the name carried by the latest received login message, not Registry.playerName.
    /// </summary>
    public static string GetPlayerName()
    {
        return loginId;
    }

    private static void SetReady(bool value)
    {
        ready = value;
    }

    public static bool IsReady()
    {
        return ready;
    }

    private static void SetOpponentReady(bool value)
    {
        opponentReady = value;
    }

    public static bool IsOpponentReady()
    {
        return opponentReady;
    }

    private static void SetOpponentGameOver(bool value)
    {
        opponentGameOver = value;
    }

    public static bool IsOpponentGameOver()
    {
        return opponentGameOver;
    }

    private static void SetOpponentTime(float value)
    {
        opponentTime = value;
    }

    public static float GetOpponentTime()
    {
        return opponentTime;
    }

    public static void SetRequestType(RequestType value)
    {
        requestType = value;
    }

    public static RequestType GetRequestType()
    {
        return requestType;
    }

    public static void SetRequestId(uint value)
    {
        requestId = value;
    }

    public static uint GetRequestId()
    {
        return requestId;
    }

    public static void SendReady()
    {
        if (Instance() == null)
            return;
        SetReady(true);
        ReadyMessage readyMessage = new ReadyMessage();
        // Kind 1 marks readiness and kind 2 a race time; the receiver's OnReady tells them apart
        // by this field.
        readyMessage.kind = 1;
        readyMessage.value = 1;
        Instance().SendMessage(true, readyMessage, byte.MaxValue);
    }

    public static void SendTime()
    {
        if (Instance() == null)
            return;
        // The float timer travels as its raw bit pattern in the int field. 12.5 becomes
        // 1095237632, and OnReady converts it back to 12.5 with BitConverter.
        byte[] bytes = BitConverter.GetBytes(GameManager.getInstance().GetTimer());
        ReadyMessage readyMessage = new ReadyMessage();
        readyMessage.kind = 2;
        readyMessage.value = BitConverter.ToInt32(bytes, 0);
        Instance().SendMessage(true, readyMessage, byte.MaxValue);
    }

    public static void SendGameOver()
    {
        if (Instance() == null)
            return;
        GameOverMessage gameOver = new GameOverMessage();
        gameOver.carName = Registry.carName;
        gameOver.value = 1;
        Instance().SendMessage(true, gameOver, byte.MaxValue);
    }

    /// <summary>
    /// Clears only the per-race flags and the opponent time. Participants, the game-over key and
    /// the received name are kept.
    /// </summary>
    public static void Reset()
    {
        SetOpponentGameOver(false);
        SetReady(false);
        SetOpponentReady(false);
        SetOpponentTime(0.0f);
    }

    public static void CreateQuickGame(uint value)
    {
        if (Instance() == null)
            return;
        // The request type is stored before delegating, so later code can ask through
        // GetRequestType which flow started the match.
        SetRequestType(RequestType.QuickGame);
        Instance().CreateQuickGame(value);
    }

    public static void InviteFriend(uint value)
    {
        if (Instance() == null)
            return;
        SetRequestType(RequestType.Invitation);
        Instance().InviteFriend(value);
    }

    private static void OnReceive(bool success, string sender, Message message)
    {
        // Messages are routed by type id: 1 is game over, 2 is ready or time, and 4 is login.
        // Other ids are ignored, and the success flag is not consulted.
        if (message == null)
            return;
        switch (message.GetTypeId())
        {
            case 1:
                OnGameOver(sender, (GameOverMessage)message);
                break;
            case 2:
                OnReady(sender, (ReadyMessage)message);
                break;
            case 4:
                OnLogin(sender, (LoginMessage)message);
                break;
        }
    }

    private static void OnGameOver(string sender, GameOverMessage message)
    {
        // Messages from senders the interface does not know as participants are dropped.
        Participant participant = Instance().GetParticipant(sender);
        if (participant == null)
            return;
        // Any value other than 1 clears the opponent game-over flag. The sender's car name is kept
        // as the game-over key.
        SetOpponentGameOver(1 == message.value);
        SetGameOverKey(message.carName);
    }

    private static void OnReady(string sender, ReadyMessage message)
    {
        Participant participant = Instance().GetParticipant(sender);
        if (participant == null)
            return;
        if (message.kind == 1)
        {
            SetOpponentReady(1 == message.value);
        }
        else
        {
            // Unknown kinds are ignored, leaving both readiness and time unchanged.
            if (message.kind != 2)
                return;
            byte[] bytes = BitConverter.GetBytes(message.value);
            SetOpponentTime(BitConverter.ToSingle(bytes, 0));
        }
    }

    private static void OnLogin(string sender, LoginMessage message)
    {
        // Login messages are stored without a participant check.
        SetLoginId(message.playerName);
    }

    public enum RequestType
    {
        QuickGame = 0,
        Invitation = 1,
    }
}
