using System;

namespace JALNEDOR
{
    /// <summary>
    /// 角色类型
    /// </summary>
    public enum Group
    {
        /// <summary>
        /// 空
        /// </summary>
        Null            = 0,
        /// <summary>
        /// 费表(网关)
        /// </summary>
        Gateway         = 1,
        /// <summary>
        /// 游戏(游戏服务器)
        /// </summary>
        GameServer      = 1 << 1,
        /// <summary>
        /// 登录(登录服务器)
        /// </summary>
        Login           = 1 << 2,
        /// <summary>
        /// 账号服务器
        /// </summary>
        Center          = 1 << 3,
        /// <summary>
        /// 控制台
        /// </summary>
        Console         = 1 << 4,
        /// <summary>
        /// 守护进程
        /// </summary>
        Daemon          = 1 << 5,
        /// <summary>
        /// 所有
        /// </summary>
        All             = 0xffff,
    }
}
