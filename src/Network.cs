using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Net
{
    public delegate void AuthCallback(bool success);  // Room connected (or failed)

    public delegate void ReceiveCallback(bool success, string senderId, Message message);    // A message from a participant

    public interface INetInterface   // Game services: sign-in, leaderboards, achievements and real-time rooms
    {
        event Action<bool> OnMultiplayerStateChanged;   // true: a room is open, false: the request failed or was cancelled
        void Activate();
        void AddAuthCallback(AuthCallback onAuth);              // A room connected callback
        void AddReceiveCallback(ReceiveCallback onReceive);
        Participant GetSelf();
        List<Participant> GetParticipants();                    // The room's participants
        void SendMessage(bool reliable, Message message, byte uin);     // Send to the others
        Participant GetParticipant(string participantId);       // null when not in the room
        void CreateQuickGame(uint variant);
        void InviteFriend(uint variant);
        void SignIn();
        void SignOut();
        bool Connected();
        void ShowLeaderboard();
        void ShowAchievements();
        void CancelRequest();
    }

    public class Participant    // A room participant
    {
        public readonly string id;
        private readonly bool self;
        private NetEntity car;

        public Participant(string id, bool self)
        {
            this.id = id;
            this.self = self;
        }

        public bool IsSelf()    // Is it you
        {
            return self;
        }

        /// <summary>
        /// null until SetCar is called.
        /// </summary>
        public NetEntity GetCar()  // Its car
        {
            return car;
        }

        public void SetCar(NetEntity car)
        {
            this.car = car;
        }
    }

    /// <summary>
    /// Sequential layout makes the field order the wire format, so reordering, adding or retyping
    /// fields changes the bytes both ends must agree on. Unicode makes each inline character 2
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public abstract class Message  // Message base: the type id
    {
        public abstract byte GetTypeId();
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class GameOverMessage : Message  // Game over
    {
        /// <summary>
        /// This is 32 UTF-16 characters inline, so 64 bytes, plus 4 for value: 68 bytes, and a 70
        /// byte stream. Longer names are cut to 31 characters and a terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string carName = "";
        public int value;

        public override byte GetTypeId()
        {
            // The first byte of the stream. It must differ from every other message's id, because
            // MessageSerializer's table is keyed by it.
            return 1;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class ReadyMessage : Message  // Ready (kind 1) or race time (kind 2, float bits)
    {
        public int kind;
        /// <summary>
        /// For kind 2 this holds the float's bits, as BitConverter.SingleToInt32Bits gives them.
        /// </summary>
        public int value;

        public override byte GetTypeId()
        {
            return 2;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class CarStateMessage : Message  // A car's state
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

        public override byte GetTypeId()
        {
            return 3;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class LoginMessage : Message  // Login: the player's name
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string playerName = "";

        public override byte GetTypeId()
        {
            return 4;
        }
    }
}
