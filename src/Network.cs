using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace 뉒
{
    public delegate void 눢(bool success);  // Room connected (or failed)

    public delegate void 눀(bool success, string senderId, 뉯 message);    // A message from a participant

    public interface 뉄   // Game services: sign-in, leaderboards, achievements and real-time rooms
    {
        event Action<bool> OnMultiplayerStateChanged;   // true: a room is open, false: the request failed or was cancelled
        void 눊();                                      // Activate
        void 뉒(눢 onAuth);                             // Add a room connected callback
        void 뉒(눀 onReceive);                          // Add a receive callback
        뉦 뉈();                                         // You
        List<뉦> 눟();                                   // The room's participants
        void 뉒(bool reliable, 뉯 message, byte uin);   // Send to the others
        뉦 뉳(string participantId);                    // A participant by id, null when not in the room
        void 뉒(uint variant);                          // Quick game
        void 눂(uint variant);                          // Invite a friend
        void SignIn();
        void SignOut();
        bool Connected();
        void ShowLeaderboard();
        void ShowAchievements();
        void CancelRequest();
    }

    public class 뉦    // A room participant
    {
        public readonly string id;
        private readonly bool self;
        private NetEntity car;

        public 뉦(string id, bool self)
        {
            this.id = id;
            this.self = self;
        }

        public bool 뉳()    // Is it you
        {
            return self;
        }

        public NetEntity 눳()  // Its car
        {
            return car;
        }

        public void 눳(NetEntity car)
        {
            this.car = car;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public abstract class 뉯  // Message base: the type id
    {
        public abstract byte 뉒();
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class 뇹 : 뉯  // Game over
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string avp = "";
        public int 눂;

        public override byte 뉒()
        {
            return 1;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class 눽 : 뉯  // Ready (avr 1) or race time (avr 2, float bits)
    {
        public int avr;
        public int 눂;

        public override byte 뉒()
        {
            return 2;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class 뉐 : 뉯  // A car's state
    {
        public float positionX;
        public float positionY;
        public float positionZ;
        public float rotationX;     // Euler angles, degrees
        public float rotationY;
        public float rotationZ;
        public float speed;
        public float steer;         // Front wheel angle, degrees
        public int flags;           // Bits of RtmPlayerSync.NetworkFlags

        public override byte 뉒()
        {
            return 3;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class 눴 : 뉯  // Login: the player's name
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string avw = "";

        public override byte 뉒()
        {
            return 4;
        }
    }
}
