/// <summary>
/// Votes and drinks, given and received, between a player and enemyId.
/// </summary>
public struct Interaction
{
    public uint enemyId;
    public int votesReceived;
    public int votesGiven;
    public int drinksReceived;
    public int drinksGiven;
}
