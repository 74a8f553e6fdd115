using System;
using System.Collections.Generic;

namespace JALNEDOR.Unity
{
    /// <summary>
    /// Bytes queued in 4096-byte chunks. Writing goes to Last at LastIndex, reading (and sending)
    /// takes from First at FirstIndex; a full last chunk gets a new one after it, so LastIndex stays
    /// below 4096.
    /// </summary>
    internal sealed class ChunkList
    {
        public const int ChunkSize = 4096;
        readonly LinkedList<byte[]> chunks = new LinkedList<byte[]>();

        public int FirstIndex { get; set; }
        public int LastIndex { get; set; }

        public ChunkList()
        {
            AddLast();
        }

        public byte[] First { get { return chunks.First.Value; } }
        public byte[] Last { get { return chunks.Last.Value; } }

        /// <summary>Bytes queued.</summary>
        public int Count { get { return (chunks.Count - 1) * ChunkSize + LastIndex - FirstIndex; } }
        public int ByteCount { get { return Count; } }

        public void AddLast()
        {
            chunks.AddLast(new byte[ChunkSize]);
        }

        public void RemoveFirst()
        {
            chunks.RemoveFirst();
        }

        public void SendTo(byte[] buffer)
        {
            SendTo(buffer, 0, buffer.Length);
        }

        /// <summary>Queues count bytes of buffer from offset.</summary>
        public void SendTo(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = Math.Min(count, ChunkSize - LastIndex);
                Array.Copy(buffer, offset, Last, LastIndex, n);
                LastIndex += n;
                offset += n;
                count -= n;
                if (LastIndex == ChunkSize)
                {
                    AddLast();
                    LastIndex = 0;
                }
            }
        }

        /// <summary>Takes count queued bytes into buffer; the caller checks Count first.</summary>
        public void RecvFrom(byte[] buffer, int count)
        {
            int offset = 0;
            while (count > 0)
            {
                int n = Math.Min(count, ChunkSize - FirstIndex);
                Array.Copy(First, FirstIndex, buffer, offset, n);
                FirstIndex += n;
                offset += n;
                count -= n;
                if (FirstIndex == ChunkSize)
                {
                    RemoveFirst();
                    FirstIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Cuts the received bytes into packets: an i32 length (machine byte order, as TCPChannel
    /// writes it), then that many bytes.
    /// </summary>
    internal sealed class PacketParser
    {
        const int MaxPacketSize = 1 << 24;
        readonly ChunkList buffer;
        readonly byte[] sizeBytes = new byte[4];
        ParserState state = ParserState.PacketSize;
        int packetSize;

        public PacketParser(ChunkList buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>The next whole packet, or null while it has not all arrived.</summary>
        public byte[] GetPacket()
        {
            if (state == ParserState.PacketSize)
            {
                if (buffer.Count < 4)
                    return null;
                buffer.RecvFrom(sizeBytes, 4);
                packetSize = BitConverter.ToInt32(sizeBytes, 0);
                if (packetSize < 0 || packetSize > MaxPacketSize)
                    throw new Exception("Invalid packet size " + packetSize);
                state = ParserState.PacketBody;
            }
            if (buffer.Count < packetSize)
                return null;
            var packet = new byte[packetSize];
            buffer.RecvFrom(packet, packetSize);
            state = ParserState.PacketSize;
            return packet;
        }
    }
}
