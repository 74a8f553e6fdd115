/*
 * Two string-based structs: one holds an achievement's ID and icon route, the other a player's
 * display profile fields.
 */
using UnityEngine;

public struct StarPlayersAchievementInfo
{
    public int ID;
    public string IconRoute;
}

public struct StarPlayersInfo
{
    public string mNick;
    public string mPortrait;
    public string mTitleId;
    public string mTitleBox;
    public string mSignature;
}
