/*
 * Lobby entry per player; PlayerManager searches placeholder8 for a clicked card's name.
 */
using UnityEngine;

public struct PlayerData
{
    public string playerName;
    public uint playerId;
    public bool isReady;
    public Vector3 playerPos;
    public string placeholderQ;
    public string placeholder8;
    public bool isLady;
}
