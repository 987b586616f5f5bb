/*
 * Tests two game components on their own, without a running session: the answer rules of the
 * categories game and the titles and rankings that the statistics derive from raw counts. The
 * statistics need a UILobby on the same object, filled with players, before InitializeStatistics
 * is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : Session
{
    [Fact]
    public void CategoriesRefuseRepeatedAndEmptyAnswers()
    {
        Categories categories = new GameObject("Table").AddComponent<Categories>();
        Assert.True(categories.RegisterAnswer("Apple"));
        // Answers are compared ignoring case and surrounding spaces, so both forms repeat Apple,
        // and a blank answer is refused.
        Assert.False(categories.RegisterAnswer(" apple "));
        Assert.False(categories.RegisterAnswer("APPLE"));
        Assert.False(categories.RegisterAnswer("  "));
        Assert.True(categories.RegisterAnswer("Pear"));
        Assert.Equal("Pear", categories.GetLastAnswer());
        Assert.Equal(new List<string> { "Apple", "Pear" }, categories.GetAnswerList());
        categories.ClearAnswers();
        // Clearing the answers lets an earlier answer count again.
        Assert.True(categories.RegisterAnswer("apple"));
    }

    [Fact]
    public void StatisticsGiveTitlesNemesisAndTarget()
    {
        GameObject lobbyObject = new GameObject("UILobby");
        UILobby lobby = lobbyObject.AddComponent<UILobby>();
        foreach (uint id in new uint[] { 1, 2, 3 })
        {
            // Three players with ids 1 to 3; the returned statistics keep this order.
            lobby.playerList.Add(new PlayerData { playerName = "P" + id, playerId = id });
        }
        Statistics statistics = lobbyObject.AddComponent<Statistics>();
        statistics.InitializeStatistics();
        statistics.UpdateStats(1, "totalDrinks", 10);
        statistics.UpdateStats(2, "totalDrinks", 4);
        statistics.UpdateStats(2, "timesSnitched", 2);
        statistics.UpdateStats(3, "totalDrinks", 1);
        // Player 2 gives player 1 five drinks, and player 3 votes once for player 1 and twice for
        // player 2.
        statistics.UpdateInteractions(2, 1, "giveDrinks", 5);
        statistics.UpdateInteractions(3, 1, "giveVotes", 1);
        statistics.UpdateInteractions(3, 2, "giveVotes", 1);
        statistics.UpdateInteractions(3, 2, "giveVotes", 1);

        List<PlayerStats> stats = statistics.GetPlayerStatistics();
        Assert.Equal(" the Drunk", stats[0].title);
        Assert.Equal(" the Snitch", stats[1].title);
        Assert.Equal(" the Sober", stats[2].title);
        // Player 2 gave player 1 the most drinks and player 3 gave the only vote, while player 3's
        // target is player 2, who got two votes against one.
        Assert.Equal(2u, stats[0].nemesis);
        Assert.Equal(2u, stats[0].mostDrinksFrom);
        Assert.Equal(3u, stats[0].mostVotesFrom);
        Assert.Equal(1u, stats[1].target);
        Assert.Equal(2u, stats[2].target);
        // Nobody gave anything to player 3, so the nemesis holds 999999 instead of a player id.
        Assert.Equal(999999u, stats[2].nemesis);
    }
}
