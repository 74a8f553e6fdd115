/*
 * Struct pairing a player's nick, portrait and RoleId with an integer RRScore.
 */
using UnityEngine;
public struct MatchPalyerRewardInfo
{
    public string PlayerNick;
    public int RRScore;
    public string Portrait;
    public ulong RoleId;
}
