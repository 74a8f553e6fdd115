/*
 * Declares a disposable connection that sends messages, optionally with an explicit opcode and rpc
 * id, and exposes an IMessageHandle for opcode lookup and dispatch.
 */
using JALNEDOR.Base;
using JALNEDOR.Unity;

namespace JALNEDOR
{
    public interface ISession : System.IDisposable
    {
        long GetId();
        bool IsValid { get; }
        string RemoteAddress { get; }
        void SendRpcMessageWithOpcode(uint rpcId, ushort opcode, object message, bool call = true);
        void SendRpcMessage(uint rpcId, object message, bool call = true);
        void SendMessage(object message, bool call = true);
        void SendMessageWithOpcode(ushort opcode, object message, bool call = true);
        /// <summary>
        /// Offset and length mark the message payload inside messageBytes.
        /// </summary>
        void OnReceived(uint rpcId, ushort opcode, byte[] messageBytes, int offset, int length);
        IMessageHandle MessageHandle
        {
            get;
        }
    }
}
