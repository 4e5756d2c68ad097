/*
 * Converts messages to and from byte arrays by copying their marshalled layout through unmanaged
 * memory. A static constructor maps each registered message's type id to its runtime type, so
 * Deserialize can read the first byte of a stream and know which type to rebuild. Serialize writes
 * two header bytes, the type id and a uin byte, ahead of the marshalled body. ObjectToStream and
 * StreamToObject do the same copy for any marshallable object, with no header.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; 

namespace Net
{
    public class MessageSerializer
    {
        /// <summary>
        /// Filled once in the static constructor. If a second message type reports an id already
        /// present, Dictionary.Add throws and type initialization fails.
        /// </summary>
        private static Dictionary<byte, Type> messageTypes; // Message type id -> message type
        
        static MessageSerializer()
        {
            messageTypes = new Dictionary<byte, Type>();
            RegisterMessage<GameOverMessage>();
            RegisterMessage<ReadyMessage>();
            RegisterMessage<CarStateMessage>();
            RegisterMessage<LoginMessage>();
        }

        private static void RegisterMessage<T>() where T: Message, new()
        {
            // An instance is built only to ask for its id and runtime type, which is why
            // RegisterMessage needs the new() constraint.
            var temp = new T();
            messageTypes.Add(temp.GetTypeId(), temp.GetType());
        }

        public static byte[] Serialize(Message message, byte uin)  // Type id and uin followed by the message's bytes
        {
            object obj = message;
            // The unmanaged size of the message sets the body length. For example, a 12-byte
            // layout yields a 14-byte array.
            int length = Marshal.SizeOf(obj);
            var serializedStream = new byte[length + 2];
            serializedStream[0] = message.GetTypeId();
            serializedStream[1] = uin;

            IntPtr bi = Marshal.AllocHGlobal(length);
            Marshal.StructureToPtr(obj, bi, true);
            // The body is copied in after the two header bytes, starting at index 2.
            Marshal.Copy(bi, serializedStream, 2, length);
            Marshal.FreeHGlobal(bi);

            return serializedStream;
        }

        public static Message Deserialize(byte[] stream, ref byte uin)  // Returns null for an unregistered type id or a stream too short for its message
        {
            // A stream shorter than two bytes has no header, and uin is left unchanged in that
            // case.
            if (null == stream || stream.Length < 2)
            {
                return null;
            }

            byte type = stream[0];
            // uin is written before the type check, so the caller gets it even when null is
            // returned for an unknown type.
            uin = stream[1];

            if (!messageTypes.ContainsKey(type))
            {
                return null;
            }

            Type obj = messageTypes[type];
            int length = Marshal.SizeOf(obj);

            // Trailing bytes beyond the message size are accepted and ignored; only a short body
            // is rejected.
            if (stream.Length - 2 < length)
            {
                return null;
            }

            IntPtr bi = Marshal.AllocHGlobal(length);
            // The finally frees the unmanaged buffer whether PtrToStructure succeeds or throws.
            try
            {
                Marshal.Copy(stream, 2, bi, length);
                Message message = (Message)Marshal.PtrToStructure(bi, obj);
                return message;
            }
            finally
            {
                Marshal.FreeHGlobal(bi);
            }
        }

        public static byte[] ObjectToStream(object obj)
        {
            int length = Marshal.SizeOf(obj);

            byte[] stream = new byte[length];
            IntPtr object_ptr = Marshal.AllocHGlobal(length);

            Marshal.StructureToPtr(obj, object_ptr, true);
            Marshal.Copy(object_ptr, stream, 0, length);
            Marshal.FreeHGlobal(object_ptr);
            return stream;
        }

        public static void StreamToObject(byte[] stream, ref object obj)
        {
            // The caller passes an instance of the wanted type. Its marshalled size sets how many
            // bytes are read from the start of stream, and its runtime type is the type rebuilt
            // into obj.
            int length = Marshal.SizeOf(obj);
            if (null == stream || stream.Length < length)
            {
                throw new ArgumentException("stream is shorter than the object", "stream");
            }

            IntPtr object_ptr = Marshal.AllocHGlobal(length);
            try
            {
                Marshal.Copy(stream, 0, object_ptr, length);
                obj = Marshal.PtrToStructure(object_ptr, obj.GetType());
            }
            finally
            {
                Marshal.FreeHGlobal(object_ptr);
            }
        }
    }
}
