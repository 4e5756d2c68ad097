using UnityEngine;
using System;

public static class NetworkUtils
{
    private static 뉒.뉄 netInterface;
    private static 뉒.뉦 self;
    private static 뉒.뉦 opponent;
    private static string gameOverKey;
    private static string loginId;
    private static bool ready;
    private static bool opponentReady;
    private static bool opponentGameOver;
    private static float opponentTime;
    private static fh requestType;
    private static uint requestId;

    public static void 뉒()
    {
        if (netInterface != null)
            return;
        netInterface = new 뉒.뉌();
        if (netInterface != null)
        {
            netInterface.눊();
            netInterface.뉒(new 뉒.눢(OnAuth));
            netInterface.뉒(new 뉒.눀(OnReceive));
        }
    }

    private static void OnAuth(bool success)
    {
        if (success)
        {
            SetSelf(netInterface.뉈());
            if (netInterface.눟().Count >= 2)
            {
                if (!netInterface.눟()[0].뉳())
                {
                    SetOpponent(netInterface.눟()[0]);
                }
                else if (!netInterface.눟()[1].뉳())
                {
                    SetOpponent(netInterface.눟()[1]);
                }
            }
            뉒.눴 loginMessage = new 뉒.눴();
            loginMessage.avw = Registry.playerName;
            netInterface.뉒(true, loginMessage, byte.MaxValue);
        }
    }

    public static 뉒.뉄 Instance()
    {
        return netInterface;
    }

    private static void SetSelf(뉒.뉦 value)
    {
        self = value;
    }

    public static 뉒.뉦 뉳()
    {
        return self;
    }

    private static void SetOpponent(뉒.뉦 value)
    {
        opponent = value;
    }

    public static 뉒.뉦 눳()
    {
        return opponent;
    }

    private static void SetGameOverKey(string value)
    {
        gameOverKey = value;
    }

    public static string 뉧()
    {
        return gameOverKey;
    }

    private static void SetLoginId(string value)
    {
        loginId = value;
    }

    public static string GetPlayerName()
    {
        return loginId;
    }

    private static void SetReady(bool value)
    {
        ready = value;
    }

    public static bool 뉣()
    {
        return ready;
    }

    private static void SetOpponentReady(bool value)
    {
        opponentReady = value;
    }

    public static bool 눪()
    {
        return opponentReady;
    }

    private static void SetOpponentGameOver(bool value)
    {
        opponentGameOver = value;
    }

    public static bool 눤()
    {
        return opponentGameOver;
    }

    private static void SetOpponentTime(float value)
    {
        opponentTime = value;
    }

    public static float 뇷()
    {
        return opponentTime;
    }

    public static void 뉒(fh value)
    {
        requestType = value;
    }

    public static fh 뉡()
    {
        return requestType;
    }

    public static void 뉒(uint value)
    {
        requestId = value;
    }

    public static uint 뇾()
    {
        return requestId;
    }

    public static void 눊()
    {
        if (Instance() == null)
            return;
        SetReady(true);
        뉒.눽 readyMessage = new 뉒.눽();
        readyMessage.avr = 1;
        readyMessage.눂 = 1;
        Instance().뉒(true, readyMessage, byte.MaxValue);
    }

    public static void 눨()
    {
        if (Instance() == null)
            return;
        float f = GameManager.getInstance().GetTimer();
        byte[] bytes = BitConverter.GetBytes(f);
        int num = BitConverter.ToInt32(bytes, 0);
        뉒.눽 readyMessage = new 뉒.눽();
        readyMessage.avr = 2;
        readyMessage.눂 = num;
        Instance().뉒(true, readyMessage, byte.MaxValue);
    }

    public static void 눿()
    {
        if (Instance() == null)
            return;
        뉒.뇹 gameOver = new 뉒.뇹();
        gameOver.avp = Registry.carName;
        gameOver.눂 = 1;
        Instance().뉒(true, gameOver, byte.MaxValue);
    }

    public static void 뉖()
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
        뉒(fh.뉒);
        Instance().뉒(value);
    }

    public static void InviteFriend(uint value)
    {
        if (Instance() == null)
            return;
        뉒(fh.눂);
        Instance().눂(value);
    }

    private static void OnReceive(bool success, string sender, 뉒.뉯 message)
    {
        if (message == null)
            return;
        switch ((int)message.뉒())
        {
            case 1:
                OnGameOver(sender, (뉒.뇹)message);
                break;
            case 2:
                OnReady(sender, (뉒.눽)message);
                break;
            case 4:
                OnLogin(sender, (뉒.눴)message);
                break;
        }
    }

    private static void OnGameOver(string sender, 뉒.뇹 message)
    {
        뉒.뉦 ior = Instance().뉳(sender);
        if (ior == null)
            return;
        SetOpponentGameOver(1 == message.눂);
        SetGameOverKey(message.avp);
    }

    private static void OnReady(string sender, 뉒.눽 message)
    {
        뉒.뉦 ior = Instance().뉳(sender);
        if (ior == null)
            return;
        if (message.avr == 1)
        {
            SetOpponentReady(1 == message.눂);
        }
        else
        {
            if (message.avr != 2)
                return;
            int num = (int)message.눂;
            byte[] bytes = BitConverter.GetBytes(num);
            SetOpponentTime(BitConverter.ToSingle(bytes, 0));
        }
    }

    private static void OnLogin(string sender, 뉒.눴 message)
    {
        SetLoginId(message.avw);
    }

    public enum fh
    {
        뉒 = 0,
        눂 = 1,
    }
}
