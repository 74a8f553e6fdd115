namespace JALNEDOR.Base
{
    /// <summary>
    /// 网络协议类型
    /// </summary>
    public enum NetworkProtocol
    {
        /// <summary>
        /// TCP is 0, so an unset NetworkProtocol field reads as TCP.
        /// </summary>
        TCP,
        UDP,
        /// <summary>
        /// Reliable, ordered delivery over UDP: served by the UDP channel service.
        /// </summary>
        KCP,
    }
}
