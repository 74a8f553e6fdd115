/*
 * Defines the abstract transport endpoint that sessions send and receive bytes through. Each
 * channel gets a generated id at construction and keeps a reference to the service that owns it.
 * Disposing a channel removes it from that service once and sets Id to 0. Subclasses report socket
 * errors through OnError, which notifies ErrorCallback subscribers and then disposes the channel.
 * Receive and send timeouts start at DefaultTimeOutSec (30 seconds).
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JALNEDOR.Unity
{
    public abstract class IChannel : IDisposable
    {
        /// <summary>
        /// Zero means the channel has been disposed; Dispose both checks and sets it so its work
        /// runs only once.
        /// </summary>
        public long Id { get; private set; }
        public ChannelType ChannelType { get; }

        public const int GateForC_DebugNum = 3000;

        public int DebugNum = 0;
        
        /// <summary>
        /// Timeouts in seconds; outside subclasses they change only through SetTimeOutSec.
        /// </summary>
        public double RecvTimeOutSec { get; protected set; }
        public double SendTimeOutSec { get; protected set; }
        private event Action<IChannel, System.Net.Sockets.SocketError> errorCallback;
        /// <summary>
        /// Public wrapper over the private event, so only this class raises it, through OnError.
        /// </summary>
        public event Action<IChannel, System.Net.Sockets.SocketError> ErrorCallback
        {
            add
            {
                this.errorCallback += value;
            }
            remove
            {
                this.errorCallback -= value;
            }
        }
        /// <summary>
        /// Free-form per-channel storage; nothing in this class reads it.
        /// </summary>
        public IDictionary<string, object> Properties = new Dictionary<string, object>();

        protected IChannelService service;

        public const int DefaultTimeOutSec = 30;  //默认超时设置

        protected IChannel(IChannelService service, ChannelType channelType)
        {
            this.Id = IdGenerater.GenerateId();
            this.ChannelType = channelType;
            this.service = service;
            this.RecvTimeOutSec = DefaultTimeOutSec;
            this.SendTimeOutSec = DefaultTimeOutSec;
        }

        public void SetTimeOutSec(int recv_to_sec, int send_to_sec)
        {
            this.RecvTimeOutSec = recv_to_sec;
            this.SendTimeOutSec = send_to_sec;
        }

        /// <summary>
        /// 处理Service传递过来的错误
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="e"></param>
        protected void OnError(IChannel channel, System.Net.Sockets.SocketError e)
        {
            // Subscribers run before Dispose, so they still see the channel's live Id.
            this.errorCallback(channel, e);
            Dispose();
        }

        public virtual void Dispose()
        {
            // Repeat calls return here, so the service gets RemoveChannel only once per channel.
            if (this.Id == 0)
            {
                return;
            }

            this.service.RemoveChannel(this.Id);
            this.Id = 0;
        }

        /// <summary>
        /// 获取远程端的地址
        /// </summary>
        /// <returns></returns>
        public abstract string GetRemoteAddress();

        public abstract string GetDebugInfo();


        /// <summary>
        /// 发送消息,默认可靠包类型
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="channelID">频道ID</param>
        /// <param name="flags">消息类型</param>
        public abstract void Send(byte[] buffer, byte channelID= 0, PacketFlags flags = PacketFlags.ReliableOrdered);

        public abstract void Send(byte[] buffer, int offset, int length, byte channelID=0, PacketFlags flags= PacketFlags.ReliableOrdered);

        public abstract void Send(List<byte[]> buffers, byte channelID = 0, PacketFlags flags = PacketFlags.ReliableOrdered);


        /// <summary>
        /// 接收消息
        /// </summary>
        /// <returns></returns>
        public abstract Task<byte[]> Recv();

        /// <summary>
        /// Does nothing by default; subclasses can override it for per-update work.
        /// </summary>
        public virtual void UpdateChannel()
        {

        }
    }
}
