/*
 * Names the server node groups as strings and converts between those names and the Group enum. It
 * packs a group and an index into one ushort node id as the group's enum value times 100 plus the
 * index. SplitNodeId undoes this with division and remainder, so the index comes back intact only
 * when it is below 100.
 */
namespace JALNEDOR
{
    /// <summary>
    /// 节点工具类
    /// </summary>
    public static class NodeUtil
    {
        public const string Gateway = "Gateway";
        public const string GameServer = "GameServer";
        public const string Login = "Login";
        public const string Center = "Center";
        /// <summary>
        /// 访问后端操作系统使用，单线程，非异步。
        /// </summary>
        public const string Daemon = "Daemon";
        public const string Console = "Console";

        public const ushort INVALID_NODE_ID = 65535;

        /// <summary>
        /// 数字放大这个倍会作为组标识。一定在 255 以下，一定大于 20 ；100 适应当前阶段。
        /// </summary>
        private const ushort GROUP_MUL = 100;

        /// <summary>
        /// 0 and 65535 are rejected; every other id passes, whether or not it decodes to a known
        /// group.
        /// </summary>
        public static bool IsValidNodeId(ushort node_id)
        {
            return node_id != INVALID_NODE_ID && node_id != 0;
        }

        public static Group GroupStringToEnum(string s)
        {
            // Matching is exact and case-sensitive. An unknown name logs an error and returns
            // Group.Null.
            if (Gateway == s) return Group.Gateway;
            else if (GameServer == s) return Group.GameServer;
            else if (Login == s) return Group.Login;
            else if (Center == s) return Group.Center;
            else if (Daemon == s) return Group.Daemon;
            else if (Console == s) return Group.Console;
            else
            {
                CyroZa.LogHelper.ErrorFormat("Exp38390021 To enum failed ! '{0}'.", new object[] { s });
                return Group.Null;
            }
        }

        public static string GroupEnumToString(Group group)
        {
            switch (group)
            {
                case Group.Gateway:
                    return Gateway;
                case Group.GameServer:
                    return GameServer;
                case Group.Login:
                    return Login;
                case Group.Center:
                    return Center;
                case Group.Daemon:
                    return Daemon;
                case Group.Console:
                    return Console;
                default:
                    break;
            }
            // Any Group value without a case, such as Group.Null, gives nil.
            return "nil";
        }

        public static ushort MergeNodeId(Group group, int index_in_group)
        {
            // A group whose enum value is 2, with index 5, gives 205. The sum is cut to 16 bits by
            // the ushort cast.
            return (ushort)((int)(group) * GROUP_MUL + (ushort)index_in_group);
        }

        /// <summary>
        /// 拆回来
        /// </summary>
        /// <param name="group"></param>
        /// <param name="index_in_group"></param>
        public static void SplitNodeId(ushort node_id, out Group group, out int index_in_group)
        {
            // 205 splits into group 2 and index 5. An index of 100 or more at merge time would
            // instead be counted into the group here.
            group = (Group)(node_id / GROUP_MUL);
            index_in_group = node_id % GROUP_MUL;
        }

        public static ushort MergeNodeId(string group_id, int index_in_group)
        {
            Group group = GroupStringToEnum(group_id);
            // An unknown name resolves to Group.Null, so the result is built from Group.Null's
            // enum value times 100.
            return (ushort)((int)(group) * GROUP_MUL + index_in_group);
        }
    }
}
