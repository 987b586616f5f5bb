/// <summary>
/// One player's entry in an event: completion, suit, target, votes received and agreement.
/// </summary>
public struct EventPlayerInfo
{
    public string playerName;
    public uint playerId;
    public bool completed;
    public string suit;
    public uint targetPlayer;
    public int votesReceived;
    public bool agreed;
}
