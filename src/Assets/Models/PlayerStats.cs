/*
 * One player's totals: drinks of each kind, rounds as lady, rules broken, snitches, votes and a
 * title, with uint player ids and a list of Interaction entries.
 */
using System.Collections.Generic;

public struct PlayerStats
{
    public string playerName;
    public uint playerId;
    public string title;
    public int totalDrinks;
    public int drinksGiven;
    public int drinksReceived;
    public int drinksAsLady;
    public int roundsAsLady;
    public int rulesBroken;
    public int timesSnitched;
    public int votesReceived;
    public uint nemesis;
    public uint target;
    public List<Interaction> interactions;
    public uint mostVotesFrom;
    public uint mostDrinksFrom;
    public uint mostVotesTo;
    public uint mostDrinksTo;
}
