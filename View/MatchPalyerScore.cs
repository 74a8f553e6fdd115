/*
 * Has the same four fields as MatchPalyerRewardInfo, but declares RoleId before Portrait.
 */
using CyroZa;
using UnityEngine;

public struct MatchPalyerScore
{
    public string PlayerNick;
    public int RRScore;
    public ulong RoleId;
    public string Portrait;
}
