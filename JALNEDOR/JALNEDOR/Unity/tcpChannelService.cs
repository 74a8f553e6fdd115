/*
 * Owns a set of TCP channels that share one Poller. The host/port constructor also creates a
 * listening TCP acceptor, while the other constructor has no acceptor and supports only outgoing
 * connections. AcceptChannel and ConnectChannel each create a TCP instance on the shared poller,
 * wrap it in a TCPChannel on success, and record it by channel Id. RemoveChannel and Dispose take
 * channels out and dispose them. Update drains the poller, which is handed to every TCP instance
 * and also receives actions through Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net.Sockets;
using System.Threading.Tasks;

namespace JALNEDOR.Unity
{
    internal sealed class TCPChannelService : IChannelService
    {
        Poller poller = new Poller();
        readonly TCP acceptor;
        string mInstName = "";
        string mLocalAddress = "";
        readonly Dictionary<long, TCPChannel> idChannels = new Dictionary<long, TCPChannel>();
        Network mNetwork;
        public string localAddress { get { return mLocalAddress; } }

        string mLastErrMsg = "";
        int mLastErr = 0;
        public int lastErr { get => mLastErr; }
        public string lastErrMsg { get => mLastErrMsg; }
        void ResetLastErr()
        {
            mLastErr = (int)SocketError.Success;
            mLastErrMsg = "";
        }

        /// <summary>
        /// False when no Network was given; otherwise mirrors Network.DebugMe, and the value is
        /// copied onto new TCP instances.
        /// </summary>
        public bool DebugMe { get { if (this.mNetwork == null) return false; return this.mNetwork.DebugMe; } }

        public TCPChannelService(Network network, string inst_name, string host, int port)
        {
            mNetwork = network;
            mInstName = inst_name;
            mLocalAddress = host + ":" + port;
            acceptor = new TCP(poller, host, port);
        }

        public TCPChannelService(Network network, string inst_name)
        {
            mNetwork = network;
            mInstName = inst_name;
            mLocalAddress = "";
        }

        public override string GetListenAddress()
        {
            if (acceptor == null)
                return "";
            return acceptor.LocalAddress;
        }

        /// <summary>
        /// A null poller marks the service as disposed, so a second call returns at once. Keys are
        /// copied to an array first because each channel's Dispose calls back into RemoveChannel,
        /// which removes entries from idChannels while the loop runs.
        /// </summary>
        public override void Dispose()
        {
            if (poller == null)
                return;
            long[] keys = idChannels.Keys.ToArray();
            foreach (long id in keys)
            {
                TCPChannel channel = idChannels[id];
                channel.Dispose();
            }

            acceptor?.Dispose();

            poller = null;
        }

        public override int GetLastErr()
        {
            return mLastErr;
        }

        public override string GetLastErrMsg()
        {
            return mLastErrMsg;
        }
        public override void Add(System.Action action)
        {
            poller.Add(action);
        }

        public override IChannel GetChannel(long id)
        {
            TCPChannel channel = null;
            idChannels.TryGetValue(id, out channel);
            return channel;
        }

        /// <summary>
        /// Throws unless the listening constructor created the acceptor. Any exception from
        /// AcceptAsync is logged, the unused TCP instance is disposed, and null is returned, as it
        /// also is when AcceptAsync yields false. The remote address is read inside its own empty
        /// catch, so a failure there cannot skip the dispose.
        /// </summary>
        public override async Task<IChannel> AcceptChannel()
        {
            if (acceptor == null)
                throw new Exception("Before AcceptChannel shouled  socket.listen first!");
            TCP tcp_inst = new TCP(poller);
            tcp_inst.DebugMe = DebugMe;
            bool accepted = false;
            try
            {
                accepted = await acceptor.AcceptAsync(tcp_inst);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exp9390892 Local '{0}', exp '{1}'.", this.localAddress, ex.ToString());
                accepted = false;
                string remoteAddr = "";
                try
                {
                    remoteAddr = tcp_inst.RemoteAddress.ToString();
                }
                catch (Exception)
                {
                }
                tcp_inst.Dispose();
                tcp_inst = null;
                Log.Warning(String.Format("Accept {1} failed {0}:\n Exception {0}", ex.ToString(), remoteAddr));
            }

            if (accepted)
            {
                if (DebugMe)
                    Log.InfoFormat("Accept Channel : local '{0}', remote '{1}'.", this.localAddress, tcp_inst.RemoteAddress);
                TCPChannel channel = new TCPChannel(tcp_inst, this);
                idChannels[channel.Id] = channel;
                return channel;
            }

            return null;
        }

        /// <summary>
        /// Returns null on failure or exception, after copying the TCP instance's last error code
        /// and message into this service and disposing that instance. On success, a Connect-type
        /// channel is registered by its Id.
        /// </summary>
        public override async Task<IChannel> ConnectChannel(string host, int port)
        {
            TCP tcp_inst = new TCP(poller);
            bool connected = false;
            try
            {
                if (DebugMe)
                    JALNEDOR.Base.Context.InfoFormat(string.Format("TCP Service : Connect channel '{0}', '{1}'.", host, port));
                connected = await tcp_inst.ConnectAsync(host, port);
            }
            catch (Exception)
            {
                connected = false;
            }

            if (connected)
            {
                tcp_inst.DebugMe = this.DebugMe;
                TCPChannel channel = new TCPChannel(tcp_inst, this, ChannelType.Connect);
                idChannels[channel.Id] = channel;
                return channel;
            }
            mLastErr = tcp_inst.lastErr;
            mLastErrMsg = tcp_inst.lastErrMsg;
            tcp_inst.Dispose();
            return null;
        }

        /// <summary>
        /// Unknown ids and null entries are ignored. The entry is removed before Dispose, so when
        /// the channel's own Dispose calls back here it finds nothing and returns.
        /// </summary>
        public override void RemoveChannel(long channel_id)
        {
            TCPChannel tcpChannel;
            if (!idChannels.TryGetValue(channel_id, out tcpChannel))
            {
                return;
            }

            if (tcpChannel == null)
                return;
            if (DebugMe)
                Log.Info(String.Format("TCPChannelService Remove-Channel {0}", channel_id));
            idChannels.Remove(channel_id);
            tcpChannel.Dispose();
        }

        public override void Update()
        {
            poller.Update();
        }

        public override string GetDebugInfo()
        {
            return String.Format("TCP-Service : Channel x {0}.",
                idChannels.Count
                );
        }

    }
}
