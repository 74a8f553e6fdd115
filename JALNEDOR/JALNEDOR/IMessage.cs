namespace JALNEDOR
{
    /// <summary>
    /// 消息接口
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// 获取操作码
        /// </summary>
        /// <returns>操作码</returns>
        ushort GetOpCode();
    }
}
