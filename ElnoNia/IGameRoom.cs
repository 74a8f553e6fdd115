/*
 * Game room contract that returns its role ids as ulongs.
 */
using System.Collections.Generic;

namespace ElnoNia
{
    public interface IGameRoom
    {
        List<ulong> GetRoleList();
    }
}
