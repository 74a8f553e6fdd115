/*
 * Carries length-prefixed messages over one TCP connection. Each Send appends a 4-byte length from
 * BitConverter (machine byte order) and then the payload to a chunked send buffer, which StartSend
 * and OnSendImp push into the TCP instance one span at a time. StartRecv and OnRecvImp fill a
 * chunked receive buffer that a PacketParser reads. Recv returns a packet at once if the parser
 * has one; otherwise it parks a TaskCompletionSource that OnRecvImp completes. An Id of 0 is
 * treated as disposed and stops every public entry, loop and callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace JALNEDOR.Unity
{
    internal class TCPChannel : IChannel
    {
        private readonly TCP tcpInst;

        private bool isSending;
        private bool isConnected;

        private readonly PacketParser parser;

        private TaskCompletionSource<byte[]> recvTcs;

        /// <summary>
        /// Builds 12 bytes holding three uints in machine byte order, each at a 4-byte offset: 1,
        /// then 8000, then 4000.
        /// </summary>
        private byte[] GetKeepAliveData()
        {
            uint dummy = default(uint);

            byte[] inOptionValues = new byte[Marshal.SizeOf(dummy) * 3];

            BitConverter.GetBytes((uint)1).CopyTo(inOptionValues, 0);
            BitConverter.GetBytes((uint)8000).CopyTo(inOptionValues, Marshal.SizeOf(dummy));
            BitConverter.GetBytes((uint)4000).CopyTo(inOptionValues, Marshal.SizeOf(dummy) * 2);
            return inOptionValues;
        }

        readonly ChunkList recvBuffer = new ChunkList();
        readonly ChunkList sendBuffer = new ChunkList();


        /// <summary>
        /// Sending and receiving both start here through OnConnected, so the TCP instance must
        /// already be connected or accepted when it is passed in.
        /// </summary>
        public TCPChannel(TCP tcp_inst, TCPChannelService service, ChannelType channelType = ChannelType.Accept)
            : base(service, channelType)
        {
            this.tcpInst = tcp_inst;
            parser = new PacketParser(recvBuffer);
            OnConnected();
            if (JALNEDOR.Base.Context.DebugConfig.OpenNetLog)
                JALNEDOR.Base.Context.InfoFormat("TCPChannel - Construct : inst hash {0}.", this.GetHashCode());
        }

        /// <summary>
        /// The id is copied before teardown. RemoveChannel takes the entry out of the service map
        /// before calling Dispose again, so the nested call's RemoveChannel finds nothing and
        /// returns.
        /// </summary>
        public override void Dispose()
        {
            if (this.Id == 0)
                return;
            if (JALNEDOR.Base.Context.DebugConfig.OpenNetLog)
                JALNEDOR.Base.Context.InfoFormat("TCPChannel - Dispose : inst hash {0}.", this.GetHashCode());
            long id = this.Id;
            tcpInst.Dispose();

            service.RemoveChannel(id);
            base.Dispose();
        }

        private void OnConnected()
        {
            isConnected = true;
            StartSend();
            StartRecv();
            Log.Info("TCP Channel : on connected StartRecv StartSend. local '" + tcpInst.LocalAddress + "', remote '" + tcpInst.RemoteAddress + "'.");
        }

        public override string GetRemoteAddress()
        {
            return this.tcpInst.RemoteAddress;
        }

        public override string GetDebugInfo()
        {
            return string.Format("Tcp inst {0}, sending {1}, Connected {2}, has tcs {3}, recv buff bytes {4}. send buff bytes {5}."
                , this.tcpInst.Socket.GetHashCode()
                , this.isSending
                , this.isConnected
                , this.recvTcs != null
                , this.recvBuffer.ByteCount
                , this.sendBuffer.ByteCount
                );
        }

        /// <summary>
        /// The frame is always queued first. While isSending is true, or the channel is not
        /// connected, the bytes just wait in the buffer. Only when neither holds is the send loop
        /// started.
        /// </summary>
        public override void Send(byte[] buffer, int offset, int length, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered)
        {
            if (this.Id == 0)
                throw new Exception("TCPChannel disposed already!");
            if (JALNEDOR.Base.Context.DebugConfig.OpenNetLog)
                CyroZa.LogHelper.InfoFormat("Tcp Channel A : remote '{0}', send len {1}.", this.tcpInst.RemoteAddress, length);

            byte[] sizeBytes = BitConverter.GetBytes(length);
            sendBuffer.SendTo(sizeBytes);
            sendBuffer.SendTo(buffer, offset, length);

            if (isSending)
                return;
            else if (!isConnected)
            {
                CyroZa.LogHelper.ErrorFormat("TCP- Channel is not connected ! A : Remote address '{0}'.", this.tcpInst.RemoteAddress);
                return;
            }

            if (!isSending && isConnected)
                StartSend();

        }

        public override void Send(byte[] buffer, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered)
        {
            this.Send(buffer, 0, buffer.Length, 0, PacketFlags.ReliableOrdered);
        }

        /// <summary>
        /// Sends the whole list as one frame: a single prefix holding the summed lengths, then
        /// every array in order. For example, arrays of 3 and 5 bytes give a prefix of 8 followed
        /// by 8 payload bytes.
        /// </summary>
        public override void Send(List<byte[]> buffers, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered)
        {
            if (this.Id == 0)
                throw new Exception("TCPChannel disposed already!");
            int length = buffers.Select(b => b.Length).Sum();

            byte[] sizeBytes = BitConverter.GetBytes(length);
            sendBuffer.SendTo(sizeBytes);
            foreach (byte[] buffer in buffers)
            {
                sendBuffer.SendTo(buffer);
            }

            if (isSending)
                return;
            else if (!isConnected)
            {
                CyroZa.LogHelper.ErrorFormat("TCP- Channel is not connected ! B : Remote address '{0}'.", this.tcpInst.RemoteAddress);
                return;
            }

            if (!isSending && isConnected)
                StartSend();
        }

        /// <summary>
        /// Each pass sends from FirstIndex to the end of the 4096-byte first chunk, capped at
        /// sendBuffer.Count; FirstIndex 1000, for example, allows up to 3096 bytes. A true return
        /// from SendAsync ends the loop with OnSendImp left as the OnSend callback. A false return
        /// is handled inline and the loop tries again. An empty buffer clears isSending and
        /// returns.
        /// </summary>
        private void StartSend()
        {
            while (true)
            {
                if (this.Id == 0)
                    return;
                if (sendBuffer.Count == 0)
                {
                    isSending = false;
                    return;
                }
                isSending = true;

                int sendSize = 4096 - sendBuffer.FirstIndex;
                if (sendSize > sendBuffer.Count)
                    sendSize = sendBuffer.Count;

                int n;
                SocketError error;
                if (tcpInst.SendAsync(sendBuffer.First, sendBuffer.FirstIndex, sendSize, out n, out error))
                    break;
                OnSendImp(n, error);
                tcpInst.OnSend = (OnSendImp);
            }
            tcpInst.OnSend = this.OnSendImp;
        }

        /// <summary>
        /// Clears the callback and reports any error other than Success or WouldBlock through
        /// OnError. Otherwise FirstIndex advances by n. Once it reaches 4096, the first chunk is
        /// fully sent, so the index resets to 0 and the chunk is dropped. StartSend runs again only
        /// when startMore is true.
        /// </summary>
        private void OnSendImp(int n, SocketError error, bool startMore = false)
        {
            if (this.Id == 0)
                return;

            tcpInst.OnSend = null;

            if (error != SocketError.Success && error != SocketError.WouldBlock)
            {
                Log.Error(error.ToString());
                OnError(this, error);
                return;
            }

            if (n > 0)
            {
                sendBuffer.FirstIndex += n;
                if (sendBuffer.FirstIndex == 4096)
                {
                    sendBuffer.FirstIndex = 0;
                    sendBuffer.RemoveFirst();
                }
            }

            if (startMore)
                StartSend();
        }

        /// <summary>
        /// Reads into the free tail of the last chunk (LastIndex 4000 leaves room for 96 bytes). It
        /// follows the same pattern as StartSend, with OnRecv as the callback: a true return breaks
        /// the loop and a false one is handled inline.
        /// </summary>
        private void StartRecv()
        {
            while (true)
            {
                if (this.Id == 0)
                    return;
                int recvSize = 4096 - recvBuffer.LastIndex;
                int n;
                SocketError error;
                if (tcpInst.RecvAsync(recvBuffer.Last, recvBuffer.LastIndex, recvSize, out n, out error))
                    break;
                OnRecvImp(n, error);
                tcpInst.OnRecv = this.OnRecvImp;
            }
            tcpInst.OnRecv = this.OnRecvImp;
        }
        /// <summary>
        /// Only a non-positive count paired with an error other than Success or WouldBlock is
        /// treated as fatal. Otherwise LastIndex advances by n, and a fresh chunk is added once the
        /// last one fills to 4096 bytes.
        /// </summary>
        private void OnRecvImp(int n, SocketError error, bool starMore = false)
        {
            if (this.Id == 0)
                return;

            tcpInst.OnRecv = null;

            if (n <= 0 && error != SocketError.Success && error != SocketError.WouldBlock)
            {
                Log.Info("On recv err A , local " + tcpInst.LocalAddress + " , remote " + tcpInst.RemoteAddress + ", err " + error.ToString() + " .");
                OnError(this, error);
                return;
            }

            if (n > 0)
            {
                recvBuffer.LastIndex += n;
                if (recvBuffer.LastIndex == 4096)
                {
                    recvBuffer.AddLast();
                    recvBuffer.LastIndex = 0;
                }

                // A waiting Recv gets at most one packet per call here. recvTcs is cleared before
                // SetResult, so a Recv issued from a continuation run by SetResult is not
                // overwritten. A parser exception is reported as SocketError.Fault.
                if (recvTcs != null)
                {
                    try
                    {
                        byte[] message = parser.GetPacket();
                        if (message != null)
                        {
                            var t = recvTcs;
                            recvTcs = null;
                            t.SetResult(message);
                        }
                    }
                    catch (Exception)
                    {
                        Log.Info("On recv err B, local " + tcpInst.LocalAddress + " , remote " + tcpInst.RemoteAddress + ", err " + error.ToString() + " .");
                        OnError(this, SocketError.Fault);
                        return;
                    }
                }
            }
            if (starMore)
                StartRecv();
        }

        /// <summary>
        /// Returns an already completed task when the parser holds a full packet. Otherwise the
        /// task stays pending until OnRecvImp parses one, and only that single pending task is kept
        /// in recvTcs.
        /// </summary>
        public override Task<byte[]> Recv()
        {
            if (this.Id == 0)
                throw new Exception("TCPChannel disposed already! could not receive message");
            var tcs = new TaskCompletionSource<byte[]>();
            byte[] buffer = parser.GetPacket();
            if (buffer != null)
            {
                tcs.SetResult(buffer);
                return tcs.Task;
            }
            this.recvTcs = tcs;
            return tcs.Task;
        }
    }
}
