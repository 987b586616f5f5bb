/*
 * Walks through the menu and lobby: naming, hosting and joining, readiness and starting, leaving
 * and quitting, and where players are seated at the table. Program.Start begins again at the start
 * menu, which is how the tests check what carries over between runs. Get reads a private field by
 * name.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class LobbyTests : Session
{
    [Fact]
    public void HostNeedsANameAndRemembersIt()
    {
        Assert.Contains("Please enter a name.", Run("click Host", "show"));
        Assert.DoesNotContain("Please enter a name.", Run("click OK", "show"));
        Assert.Contains("Alice\nWaiting.. (gray)", Run("type NameInput Alice", "click Host", "show"));
        Program.Start();
        // After the restart, the name field still holds Alice.
        Assert.Contains("The Lady\nAlice\nHost", Run("show"));
    }

    [Fact]
    public void JoinEntersTheServedGameOrReturnsToTheMenu()
    {
        Assert.Contains("Please enter a name.", Run("click Join", "show"));
        // With nothing served at that address, joining falls back to the menu and the join button
        // is usable again.
        Assert.Contains("Host\nJoin", Run("type NameInput Carol", "type AddressInput 127.0.0.1", "click Join", "show"));
        Assert.Equal("127.0.0.1", NetworkManager.singleton.networkAddress);
        Assert.True(Find<UnityEngine.UI.Button>().interactable);
        Assert.Contains("Carol\nWaiting.. (gray)", Run("serve", "click Join", "show"));
    }

    [Fact]
    public void ReadyTogglesAndStartNeedsTwoReadyPlayers()
    {
        Lobby();
        // One ready player is not enough to start.
        Assert.Contains("Start is not usable now", Run("click Ready", "click Start"));
        Run("join Bob");
        Assert.Contains("Alice (green)\nBob\n", Run("show"));
        Assert.Contains("Start is not usable now", Run("click Start"));
        // SetReady toggles, so two calls leave Bob not ready.
        Assert.Contains("Bob\n", Run("as Bob SetReady", "as Bob SetReady", "show"));
        Run("as Bob SetReady", "type LadyCount 1", "click Start", "wait 3");
        // The lobby panel, the lobby object's first child, is hidden once the game starts.
        Assert.False(Find<UILobby>().transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(1, Get<int>(Find<UILobby>(), "numberOfLadies"));
        Assert.Contains("Deal\nAlice\nBob", Run("show"));
    }

    [Fact]
    public void LeavingDropsThePlayerAndQuitReturnsToTheMenu()
    {
        Lobby("Bob", "Carol");
        // When Bob leaves, Carol moves up and the list shrinks to two.
        Assert.Contains("Alice\nCarol\nWaiting.. (gray)", Run("leave Bob", "show"));
        Assert.Equal(2, Find<UILobby>().playerList.Count);
        Assert.Contains("The Lady\nAlice\nHost\nJoin", Run("click Quit", "show"));
        Assert.Empty(Resources.FindObjectsOfTypeAll<UILobby>());
        Table("Dave");
        // After quitting and hosting again, there is one TheLadyScript and one deck of 52 cards.
        Assert.Single(Object.FindObjectsOfType<TheLadyScript>());
        Assert.Equal(52, GameObject.FindGameObjectsWithTag("Card").Length);
    }

    [Fact]
    public void PlayersArePlacedAroundTheTable()
    {
        // One row per table size, from two to six players, holding x and y for each seat in
        // player-list order.
        float[][] places =
        {
            new[] { -25f, 15.5f, -25f, 22.5f },
            new[] { -25f, 15.5f, -30f, 22.5f, -22f, 22.5f },
            new[] { -25f, 15.5f, -34.5f, 18.5f, -25f, 22.5f, -20f, 18.5f },
            new[] { -25f, 15.5f, -34.5f, 18.5f, -30f, 22.5f, -22f, 22.5f, -20f, 18.5f },
            new[] { -30f, 15.5f, -34.5f, 18.5f, -30f, 22.5f, -22f, 22.5f, -20f, 18.5f, -22f, 15.5f },
        };
        string[] others = { "Bob", "Carol", "Dave", "Eve", "Fred" };
        foreach (float[] expected in places)
        {
            Program.Start();
            // Each row has two numbers per player, one of whom is Alice; for example, 8 numbers
            // mean 4 players, Alice and the first 3 others.
            Table(others.Take(expected.Length / 2 - 1).ToArray());
            UILobby lobby = Find<UILobby>();
            for (int i = 0; i < lobby.playerList.Count; i++)
            {
                Vector3 position = NetworkServer.spawned[lobby.playerList[i].playerId].transform.position;
                Assert.Equal(new Vector3(expected[2 * i], expected[2 * i + 1], 0), position);
            }
        }
    }

    /// <summary>
    /// Only non-public instance fields are searched.
    /// </summary>
    static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
}
