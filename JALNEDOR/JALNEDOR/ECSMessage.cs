/*
 * Opcodes for client-server messages, typed as ushort to match the opcode parameters used by
 * ISession and IMessageHandle.
 */
namespace JALNEDOR
{
    public enum ECSMessage : ushort
    {
        Handshake = 1, //握手协议
        Disconnect = 2,//断开连接
        Error = 12,
        ClientToSSShell = 16,
        SSToClientShell = 17,
        ClientToGateShell = 20,
        GateToClientShell = 21,
        /// <summary>
        /// Each ack value is its request value plus one, as in 180/181, 200/201, 204/205, 5000/5001
        /// and 5004/5005.
        /// </summary>
        ReqPing = 180,
        AckPing = 181,
        ReqEnterGame = 200,
        AckEnterGame = 201,
        ReqClientReady = 204,
        AckClientReady = 205,    

        BasicKeepAlive = 1004,
        Shell = 1009,

        // 登陆 - 账号
        ReqLogin1 = 5000,
        AckLogin1 = 5001,

        // 登陆 - 密码
        ReqLogin2 = 5004,
        AckLogin2 = 5005,
    }
}
