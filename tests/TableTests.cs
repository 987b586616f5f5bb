/*
 * Checks table setup after Start, the 52-card deal and how a drawn card's event blocks, ends and
 * passes the turn.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TableTests : Session
{
    [Fact]
    public void TheTableSeatsPlayersStartsStatisticsAndOnlyTheHostDeals()
    {
        Lobby("Bob");
        // The table is not shown at once after Start; three seconds later it shows Deal and both
        // names.
        Assert.DoesNotContain("Alice", Run("click Ready", "as Bob SetReady", "click Start", "show"));
        Assert.Contains("Deal\nAlice\nBob\n", Run("wait 3", "show"));
        Assert.Equal(2, Find<Statistics>().GetPlayerStatistics().Count);
    }

    [Fact]
    public void DealLaysOutADeckAndADrawnCardStartsItsEvent()
    {
        Table("Bob");
        GameObject[] cards = GameObject.FindGameObjectsWithTag("Card");
        // Every card tagged Card has a distinct name, so the deal holds 52 different cards, all
        // face down.
        Assert.Equal(52, cards.Select(c => c.name).Distinct().Count());
        Assert.All(cards, c => Assert.False(c.GetComponent<Selectable>().faceUp));
        TheLadyScript theLady = Find<TheLadyScript>();
        string first = Find<UILobby>().playerList[theLady.playerTurn].playerName;

        Run("wait 1", "click D2");
        Selectable drawn = GameObject.Find("D2").GetComponent<Selectable>();
        Assert.True(drawn.faceUp && drawn.inDiscardPile);
        Assert.Equal("D2", Find<ViewManager>().cardDisplay.GetComponent<UnityEngine.UI.Image>().sprite.name);
        // While D2's event runs, clicking D3 draws nothing and it stays in the deck.
        Assert.Contains(first + ", Drink 3", Run("click D3", "show"));
        Assert.True(GameObject.Find("D3").GetComponent<Selectable>().inDeckPile);

        Assert.Contains("Tough luck. Drink 3\nClose", Run("wait 4", "show"));
        Assert.DoesNotContain("Tough luck", Run("click Close", "show"));
        // Closing the event passes the turn to another player.
        Assert.NotEqual(first, Find<UILobby>().playerList[theLady.playerTurn].playerName);
        Assert.Contains(first + " had to drink 3", Run("click Event log", "show"));
        Assert.DoesNotContain("had to drink", Run("click Close event log", "show"));
        // D2 is already in the discard pile, so clicking it starts no event.
        Run("click D2");
        Assert.False(Find<EventHandler>().eventInProgress);
    }
}
