// Replacement for Lidgren.Network (not served by any registry): the message buffers, the enums,
// NetUtility and NetXtea, only as far as the game's UDP channel service calls them.
// Numbers are little-endian; a string is a u16 byte count and UTF-8.
using System;
using System.Text;

namespace Lidgren.Network
{
    public enum NetDeliveryMethod : byte
    {
        Unknown = 0,
        // Every message goes out reliable and ordered, whatever method is named.
        ReliableOrdered = 67,
    }

    public enum NetIncomingMessageType
    {
        Error,
        StatusChanged,
        Data,
        Debug,
        Warning,
        Alert,
    }

    public enum NetConnectionStatus
    {
        InitiatedConnect,
        Connected,
        Disconnecting,
        Disconnected,
    }

    public class NetBuffer
    {
        byte[] mData = new byte[32];
        int mLength;
        int mPosition;

        public byte[] Data { get { return mData; } }
        public int LengthBytes { get { return mLength; } }

        public void Write(ushort v)
        {
            Write((byte)v);
            Write((byte)(v >> 8));
        }

        public void Write(byte[] source)
        {
            Write(source, 0, source.Length);
        }

        public void Write(byte[] source, int offset, int count)
        {
            Reserve(count);
            Buffer.BlockCopy(source, offset, mData, mLength, count);
            mLength += count;
        }

        internal void Write(byte v)
        {
            Reserve(1);
            mData[mLength++] = v;
        }

        internal void Write(uint v)
        {
            Write((ushort)v);
            Write((ushort)(v >> 16));
        }

        internal void Write(long v)
        {
            Write((uint)v);
            Write((uint)(v >> 32));
        }

        internal void Write(string s)
        {
            var bytes = Encoding.UTF8.GetBytes(s ?? "");
            Write((ushort)bytes.Length);
            Write(bytes);
        }

        public byte ReadByte()
        {
            if (mPosition >= mLength)
                throw new IndexOutOfRangeException("Read past the end of the message");
            return mData[mPosition++];
        }

        public ushort ReadUInt16()
        {
            return (ushort)(ReadByte() | (ReadByte() << 8));
        }

        internal uint ReadUInt32()
        {
            return ReadUInt16() | ((uint)ReadUInt16() << 16);
        }

        internal long ReadInt64()
        {
            return ReadUInt32() | ((long)ReadUInt32() << 32);
        }

        public void ReadBytes(byte[] into, int offset, int numberOfBytes)
        {
            if (numberOfBytes > mLength - mPosition)
                throw new IndexOutOfRangeException("Read past the end of the message");
            Buffer.BlockCopy(mData, mPosition, into, offset, numberOfBytes);
            mPosition += numberOfBytes;
        }

        public string ReadString()
        {
            var bytes = new byte[ReadUInt16()];
            ReadBytes(bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(bytes);
        }

        internal int Position { get { return mPosition; } }

        internal void Clear()
        {
            mLength = 0;
            mPosition = 0;
        }

        void Reserve(int count)
        {
            if (mLength + count > mData.Length)
                Array.Resize(ref mData, Math.Max(mData.Length * 2, mLength + count));
        }
    }

    public sealed class NetOutgoingMessage : NetBuffer
    {
    }

    public sealed class NetIncomingMessage : NetBuffer
    {
        internal NetIncomingMessage(NetIncomingMessageType type, NetConnection sender)
        {
            MessageType = type;
            SenderConnection = sender;
        }

        public NetIncomingMessageType MessageType { get; }
        public NetConnection SenderConnection { get; }
        /// <summary>
        /// Always ReliableOrdered in this stub, whatever the sender used; Lidgren reports the
        /// delivery method the message was actually sent with.
        /// </summary>
        public NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.ReliableOrdered; } }
        /// <summary>
        /// Always 0 here, because the channel passed to SendMessage is dropped; Lidgren reports the
        /// sequence channel the sender used.
        /// </summary>
        public int SequenceChannel { get { return 0; } }
    }

    public static class NetUtility
    {
        public static string ToHexString(long data)
        {
            return data.ToString("X16");
        }
    }

    /// <summary>
    /// The XTEA block cipher's key, taken from the first 16 bytes given. The channel service builds
    /// one per connection and calls no encryption on it, so only the key is kept.
    /// </summary>
    public sealed class NetXtea
    {
        readonly uint[] mKey = new uint[4];

        public NetXtea(NetPeer peer, byte[] key)
        {
            for (int i = 0; i < 4; i++)
                mKey[i] = BitConverter.ToUInt32(key, i * 4);
        }
    }
}
