/*
 * Holds a fight's name, the ids of its roles, and a free-text info string.
 */
using System.Collections.Generic;

namespace model.game
{
    internal class FightInfo
    {
        public string Name { get; set; }
        public IList<long> RoleIds { get; set; }
        public string Info { get; set; }
    }
};
