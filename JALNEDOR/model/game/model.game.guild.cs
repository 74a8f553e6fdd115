/*
 * Guild model shapes: a holder for a single guild id, and a guild name with its role ids and info
 * text.
 */
using System.Collections.Generic;

namespace model.game
{
    internal class GuildNameSet
    {
        public string ID { get; set; }
    }

    internal class GuildInfo
    {
        public string Name { get; set; }
        public IList<long> RoleIds { get; set; }
        public string Info { get; set; }
    }
};
