/*
 * Declares the contract that maps ushort opcodes to message types and names, registers
 * request/response or one-way callbacks per opcode, and dispatches received message bytes with
 * their session and rpc id.
 */
using System;

namespace JALNEDOR
{
    #region Stub

    public interface IMessageHandle
    {
        void EnablePrintRecv(bool v);
        // Message.
        UInt16 GetOpcode(object message);
        System.Type GetMessageType(UInt16 opcode);
        string GetMessageName(UInt16 opcode);
        System.Type GetMessageType(string typeName);
        void AddMessageType(UInt16 opcode, System.Type msgType);

        // Handle.
        void Add<TRequest, TResponse>(UInt16 opcode, System.Func<ISession, UInt32, TRequest, TResponse> rpcCall);
        void Add<TRequset>(UInt16 opcode, System.Action<ISession, TRequset> messageCB);
        void Handle(ISession session, UInt32 rpcId, UInt16 opcode, byte[] msgBytes);
        /// <summary>
        /// The offset and length bound the message within msgBytes, so a slice of a larger buffer
        /// can be dispatched.
        /// </summary>
        void Handle(ISession session, UInt32 rpcId, UInt16 opcode, byte[] msgBytes, int offset, int length);
    }
    #endregion
}
