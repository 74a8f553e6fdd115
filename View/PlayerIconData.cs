/*
 * Links a RoleId to an icon URL and to a Unity Sprite for that icon.
 */
using UnityEngine;
public struct PlayerIconData
{
    public ulong RoleId;
    public string IconUrl;
    public Sprite IconSprite;
}
