/*
 * Abstract contract for a transport service that accepts or connects channels, looks them up by
 * id, removes them when they are disposed, exposes an Update step and reports its last error as a
 * code and a message.
 */
using System;
using System.Threading.Tasks;

namespace JALNEDOR.Unity
{
    public abstract class IChannelService : IDisposable
    {
        /// <summary>
        /// 获取上一次发生的错误
        /// </summary>
        public abstract int GetLastErr();
        public abstract string GetLastErrMsg();
        public abstract string GetListenAddress();
        public abstract void Add(Action action);
        public abstract IChannel GetChannel(long id);
        public abstract Task<IChannel> AcceptChannel();
        public abstract Task<IChannel> ConnectChannel(string host, int port);
        public abstract void RemoveChannel(long channelId);
        public abstract void Update();
        public abstract void Dispose();
        public abstract string GetDebugInfo();
    }
}
