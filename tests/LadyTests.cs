/*
 * Checks how queens make and move Ladies at a three-player table, reading each player's Lady
 * status from the lobby's player list. Slapper plays one slap round: it draws the card, slaps in
 * the given order (Alice by clicking, the others by command) and returns the event log text.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class LadyTests : Session
{
    static bool IsLady(string name) => Find<UILobby>().playerList.First(p => p.playerName == name).isLady;

    static string Slapper(string card, params string[] order)
    {
        Draw(card);
        // The last name in the order slaps last; in the first round that is Carol, who drinks 3.
        foreach (string name in order) Run(name == "Alice" ? "click SLAP!" : "as " + name + " CmdSlapperDone");
        return Run("click Event log", "show", "click Close event log");
    }

    [Fact]
    public void AQueenMakesThePlayerALadyWhoDrinksBesideTheLosers()
    {
        Table3();
        Assert.Contains("Congratulations! You're now a Lady!", Draw("HQ"));
        Assert.True(IsLady("Alice"));
        uint alice = Find<UILobby>().playerList[0].playerId;
        // The player's first child, the lady placeholder, sits at the queen card's position.
        Assert.Equal(NetworkServer.spawned[alice].transform.GetChild(0).position, GameObject.Find("HQ").transform.position);
        Assert.Contains("Slapper: Carol drinks 3", Slapper("H4", "Alice", "Bob", "Carol"));
        // While Carol loses, Alice drinks 2 as the Lady; when Alice loses herself she drinks 3
        // more.
        Assert.Equal(2, Stats("Alice").totalDrinks);
        Assert.Equal(2, Stats("Alice").drinksAsLady);
        Slapper("D4", "Bob", "Carol", "Alice");
        Assert.Equal(2 + 3, Stats("Alice").totalDrinks);
        Assert.Equal(2 + 3, Stats("Alice").drinksAsLady);
        Assert.Equal(3, Stats("Alice").roundsAsLady);
    }

    [Fact]
    public void AThirdQueenDropsTheOldestLadyOrInOneLadyPlayTheOldLady()
    {
        Table3();
        Draw("HQ");
        Draw("DQ");
        Draw("SQ");
        // With the default of two ladies, the third queen drops the oldest, Alice, and her queen
        // goes to the discard pile.
        Assert.False(IsLady("Alice"));
        Assert.True(IsLady("Bob") && IsLady("Carol"));
        Assert.True(GameObject.Find("HQ").GetComponent<Selectable>().inDiscardPile);

        Program.Start();
        Lobby("Bob", "Carol");
        Run("click Ready", "as Bob SetReady", "as Carol SetReady", "type LadyCount 1", "click Start", "wait 3", "click Deal");
        // The turn is reset to Alice, so she draws the first queen and Bob the second, which
        // replaces her when only one lady is allowed.
        Find<TheLadyScript>().playerTurn = 0;
        Draw("HQ");
        Draw("DQ");
        Assert.False(IsLady("Alice"));
        Assert.True(IsLady("Bob"));
    }

    [Fact]
    public void ALadyWhoDrawsAQueenGivesBothLadiesAway()
    {
        Table3();
        Draw("HQ");
        Draw("H2");
        Draw("D2");
        Assert.Contains("Pick the first lady!", Draw("SQ"));
        Assert.Contains("Pick the second lady!", Run("click Carol", "show"));
        // Picking Carol again leaves the prompt on the second lady, so one player cannot take
        // both.
        Assert.Contains("Pick the second lady!", Run("click Carol", "show"));
        string split = Run("click Alice", "click Event log", "show");
        Assert.Contains("Alice split ladies to Carol and Alice", split);
        Assert.True(IsLady("Alice") && IsLady("Carol") && !IsLady("Bob"));
    }
}
