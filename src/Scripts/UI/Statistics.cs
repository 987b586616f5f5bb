/*
 * Collects per-player counters (drinks, votes, rules broken and similar) and pairwise interaction
 * tallies for the lobby's players, then turns them into titles and nemesis/target picks.
 * InitializeStatistics must run first: it builds one PlayerStats per lobby player, each holding an
 * Interaction row for every lobby player including itself. During play, UpdateStats adds to a
 * player's own counters and UpdateInteractions adds to both sides of a player-to-player exchange.
 * GetPlayerStatistics then runs ResolveTitles followed by ResolveInteractions over the shared
 * playerStatList and returns that list.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Statistics : MonoBehaviour
{
    /// <summary>
    /// Shared by every method, with one entry per lobby player in lobby order; that order decides
    /// who wins ties in the resolve methods.
    /// </summary>
    List<PlayerStats> playerStatList = new List<PlayerStats>();
    UILobby lobby;

    public void InitializeStatistics()
    {
        // The lobby is looked up once and cached in the field, so later calls reuse it.
        if (!lobby)
        {
            lobby = FindObjectOfType<UILobby>();
        }
        // Entries are appended to whatever the list already holds, so each call adds a fresh set.
        foreach (PlayerData player in lobby.playerList)
        {
            List<Interaction> listInteractions = new List<Interaction>();
            // The inner loop includes the player itself, so each interactions list has as many
            // rows as the lobby has players.
            foreach (PlayerData enemy in lobby.playerList)
            {
                listInteractions.Add(new Interaction
                {
                    enemyId = enemy.playerId,
                    votesReceived = 0,
                    votesGiven = 0,
                    drinksReceived = 0,
                    drinksGiven = 0
                });
            }
            // " the Average Joe" is the default title that ResolveTitles treats as meaning no
            // title yet; the 12345u ids are overwritten when ResolveInteractions runs.
            playerStatList.Add(new PlayerStats
            {
                playerName = player.playerName,
                playerId = player.playerId,
                title = " the Average Joe",
                totalDrinks = 0,
                drinksGiven = 0,
                drinksReceived = 0,
                drinksAsLady = 0,
                roundsAsLady = 0,
                rulesBroken = 0,
                timesSnitched = 0,
                votesReceived = 0,
                nemesis = 12345u,
                target = 12345u,
                interactions = listInteractions,
                mostVotesFrom = 12345u,
                mostDrinksFrom = 12345u,
                mostVotesTo = 12345u,
                mostDrinksTo = 12345u
            });
        }
    }
    /// <summary>
    /// Adds valueAdded to the named counter of every entry whose playerId matches. A stat string
    /// matching no case leaves the counters unchanged, though the entry is still written back.
    /// </summary>
    public void UpdateStats(uint playerId, string stat, int valueAdded )
    {
        for (int i = 0; i < playerStatList.Count; i++)
        {
            if (playerStatList[i].playerId == playerId)
            {
                // The entry is copied, changed and stored back at index i; if PlayerStats is a
                // value type, changing only the copy would leave the list untouched.
                PlayerStats stats = playerStatList[i];
                switch (stat)
                {
                    case "drinksAsLady":
                        stats.drinksAsLady += valueAdded;
                        break;
                    case "totalDrinks":
                        stats.totalDrinks += valueAdded;
                        break;
                    case "drinksGiven":
                        stats.drinksGiven += valueAdded;
                        break;
                    case "drinksReceived":
                        stats.drinksReceived += valueAdded;
                        break;
                    case "roundsAsLady":
                        stats.roundsAsLady += valueAdded;
                        break;
                    case "rulesBroken":
                        stats.rulesBroken += valueAdded;
                        break;
                    case "timesSnitched":
                        stats.timesSnitched += valueAdded;
                        break;
                    case "votesReceived":
                        stats.votesReceived += valueAdded;
                        break;
                }
                playerStatList[i] = stats;
            }
        }
    }

    /// <summary>
    /// Records one exchange on both sides. For example, when playerId 1 gives 3 drinks to targetId
    /// 2, player 1's row for 2 gets drinksGiven +3 and player 2's row for 1 gets drinksReceived +3.
    /// Any type other than "giveDrinks" or "giveVotes" does nothing.
    /// </summary>
    public void UpdateInteractions(uint playerId, uint targetId, string type, int amount)
    {
        switch(type)
        {
            case "giveDrinks":
                for (int i = 0; i < playerStatList.Count; i++)
                {
                    if (playerStatList[i].playerId == playerId)
                    {
                        for(int j = 0; j < playerStatList[i].interactions.Count; j++)
                        {
                            if (playerStatList[i].interactions[j].enemyId == targetId)
                            {
                                Interaction interaction = playerStatList[i].interactions[j];
                                interaction.drinksGiven += amount;
                                playerStatList[i].interactions[j] = interaction;
                            }
                        }
                    }
                    // This is checked separately rather than with else, so when playerId equals
                    // targetId the player's own self row gets both the given and the received
                    // amount.
                    if (playerStatList[i].playerId == targetId)
                    {
                        for (int j = 0; j < playerStatList[i].interactions.Count; j++)
                        {
                            if (playerStatList[i].interactions[j].enemyId == playerId)
                            {
                                Interaction interaction = playerStatList[i].interactions[j];
                                interaction.drinksReceived += amount;
                                playerStatList[i].interactions[j] = interaction;
                            }
                        }
                    }
                }
                break;
            // This is the same two-sided update as the drinks case, applied to the vote fields.
            case "giveVotes":
                for (int i = 0; i < playerStatList.Count; i++)
                {
                    if (playerStatList[i].playerId == playerId)
                    {
                        for (int j = 0; j < playerStatList[i].interactions.Count; j++)
                        {
                            if (playerStatList[i].interactions[j].enemyId == targetId)
                            {
                                Interaction interaction = playerStatList[i].interactions[j];
                                interaction.votesGiven += amount;
                                playerStatList[i].interactions[j] = interaction;
                            }
                        }
                    }
                    if (playerStatList[i].playerId == targetId)
                    {
                        for (int j = 0; j < playerStatList[i].interactions.Count; j++)
                        {
                            if (playerStatList[i].interactions[j].enemyId == playerId)
                            {
                                Interaction interaction = playerStatList[i].interactions[j];
                                interaction.votesReceived += amount;
                                playerStatList[i].interactions[j] = interaction;
                            }
                        }
                    }
                }
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Each Max or Min finds a value, and First takes the earliest entry in list order that holds
    /// it, so ties go to whoever came first in the lobby. LINQ's Max throws on an empty sequence,
    /// so InitializeStatistics must have filled the list.
    /// </summary>
    public void ResolveTitles()
    {
        //Find who drank the most
        int value = playerStatList.Max(x => x.totalDrinks);
        PlayerStats entry = playerStatList.First(x => x.totalDrinks == value);

        // " the Drunk" is set unconditionally, and every later title goes only to a player still
        // on the default title. If the leader for a later title already has one, that title goes
        // to nobody. For example, with totals 5, 5 and 2 the first 5 becomes the Drunk, and if
        // that player also led roundsAsLady, no one becomes the Queen.
        string title = " the Drunk";
        UpdateTitle(entry.playerId, title);
        //Find most rounds as lady
        value = playerStatList.Max(x => x.roundsAsLady);
        entry = playerStatList.First(x => x.roundsAsLady == value);

        if (entry.title == " the Average Joe")
        {
            title = " the Queen";
            UpdateTitle(entry.playerId, title);
        }
        //Find least drank
        value = playerStatList.Min(x => x.totalDrinks);
        entry = playerStatList.First(x => x.totalDrinks == value);
        if (entry.title == " the Average Joe")
        {
            title = " the Sober";
            UpdateTitle(entry.playerId, title);
        }
        value = playerStatList.Max(x => x.timesSnitched);
        entry = playerStatList.First(x => x.timesSnitched == value);
        if (entry.title == " the Average Joe")
        {
            title = " the Snitch";
            UpdateTitle(entry.playerId, title);
        }
        value = playerStatList.Max(x => x.votesReceived);
        entry = playerStatList.First(x => x.votesReceived == value);
        if (entry.title == " the Average Joe")
        {
            title = " the Outcast";
            UpdateTitle(entry.playerId, title);
        }
        value = playerStatList.Max(x => x.rulesBroken);
        entry = playerStatList.First(x => x.rulesBroken == value);
        if (entry.title == " the Average Joe")
        {
            title = " the Rebel";
            UpdateTitle(entry.playerId, title);
        }
        value = playerStatList.Max(x => x.drinksAsLady);
        entry = playerStatList.First(x => x.drinksAsLady == value);
        if (entry.title == " the Average Joe")
        {
            title = " the Soaked Lady";
            UpdateTitle(entry.playerId, title);
        }
        value = playerStatList.Max(x => x.drinksGiven);
        entry = playerStatList.First(x => x.drinksGiven == value);
        if (entry.title == " the Average Joe")
        {
            title = " the Donor";
            UpdateTitle(entry.playerId, title);
        }
        value = playerStatList.Max(x => x.drinksReceived);
        entry = playerStatList.First(x => x.drinksReceived == value);
        if (entry.title == " the Average Joe") {
            title = " the Victim";
            UpdateTitle(entry.playerId, title);
        }
    }
    /// <summary>
    /// Sets the title on every matching entry using the same copy-and-store-back step as
    /// UpdateStats.
    /// </summary>
    void UpdateTitle(uint playerId, string title)
    {
        for (int i = 0; i < playerStatList.Count; i++)
        {
            if (playerStatList[i].playerId == playerId)
            {
                PlayerStats stats = playerStatList[i];
                stats.title = title;
                playerStatList[i] = stats;
            }
        }
    }
    /// <summary>
    /// For each player, picks the opponent id with the largest value in each interaction column.
    /// When that largest value is 0, meaning no exchange of that kind, the id stays 999999.
    /// </summary>
    void ResolveInteractions()
    {
        //use interactions to determine nemesis and target
        for (int i = 0; i < playerStatList.Count; i ++)
        {
            uint mostVotesFrom = 999999;
            uint mostDrinksFrom = 999999;
            uint mostVotesTo = 999999;
            uint mostDrinksTo = 999999;

            uint nemesis = 999999;
            uint target = 999999;
            // Max cannot throw here, because each entry's interactions list holds one row per
            // lobby player.
            int largestAmount = playerStatList[i].interactions.Max(x => x.drinksReceived);
            if (largestAmount > 0)
            {
                mostDrinksFrom = playerStatList[i].interactions.First(x => x.drinksReceived == largestAmount).enemyId;
            }
            largestAmount = playerStatList[i].interactions.Max(x => x.votesReceived);
            if (largestAmount > 0)
            {
                mostVotesFrom = playerStatList[i].interactions.First(x => x.votesReceived == largestAmount).enemyId;
            }
            largestAmount = playerStatList[i].interactions.Max(x => x.drinksGiven);
            if (largestAmount > 0)
            {
                mostDrinksTo = playerStatList[i].interactions.First(x => x.drinksGiven == largestAmount).enemyId;
            }
            largestAmount = playerStatList[i].interactions.Max(x => x.votesGiven);
            if (largestAmount > 0)
            {
                mostVotesTo = playerStatList[i].interactions.First(x => x.votesGiven == largestAmount).enemyId;
            }
            // The nemesis is chosen by summing received drinks and votes per opponent. Received
            // drinks A:2, B:1 and votes A:0, B:3 give sums A:2, B:4, so B is the nemesis. The
            // target is chosen the same way from the given amounts.
            largestAmount = playerStatList[i].interactions.Max(x => x.drinksReceived + x.votesReceived);
            if (largestAmount > 0)
            {
                nemesis = playerStatList[i].interactions.First(x => x.drinksReceived + x.votesReceived == largestAmount).enemyId;
            }
            largestAmount = playerStatList[i].interactions.Max(x => x.drinksGiven + x.votesGiven);
            if (largestAmount > 0)
            {
                target = playerStatList[i].interactions.First(x => x.drinksGiven + x.votesGiven == largestAmount).enemyId;
            }
            // The entry is rebuilt by copying every field, including the title ResolveTitles just
            // set, and replacing only the six computed ids.
            playerStatList[i] = new PlayerStats
            {
                playerName = playerStatList[i].playerName,
                title = playerStatList[i].title,
                playerId = playerStatList[i].playerId,
                totalDrinks = playerStatList[i].totalDrinks,
                drinksGiven = playerStatList[i].drinksGiven,
                drinksReceived = playerStatList[i].drinksReceived,
                drinksAsLady = playerStatList[i].drinksAsLady,
                roundsAsLady = playerStatList[i].roundsAsLady,
                rulesBroken = playerStatList[i].rulesBroken,
                timesSnitched = playerStatList[i].timesSnitched,
                votesReceived = playerStatList[i].votesReceived,
                nemesis = nemesis,
                target = target,
                interactions = playerStatList[i].interactions,
                mostVotesFrom = mostVotesFrom,
                mostDrinksFrom = mostDrinksFrom,
                mostVotesTo = mostVotesTo,
                mostDrinksTo = mostDrinksTo
            };
        }
    }

    /// <summary>
    /// Titles resolve before interactions, and ResolveInteractions carries the title across, so
    /// both results end up in the list. The returned object is the field itself, so callers see and
    /// can change the same list. Each call re-runs both resolve steps.
    /// </summary>
    public List<PlayerStats> GetPlayerStatistics()
    {
        ResolveTitles();
        ResolveInteractions();
        return playerStatList;
    }
}
