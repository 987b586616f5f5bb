/*
 * Plays single cards at a scripted three-player table and checks what each rule card shows and
 * records. Draw lays a named card and returns the screen text. Run executes scripted clicks,
 * typing, waits and remote commands and returns the text shown. Stats reads a player's recorded
 * numbers. Turns pass from Alice to Bob to Carol, and the drink counts below depend on that order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests : Session
{
    [Fact]
    public void TwosAndBlackFivesMakeThePlayerDrinkAndThreeIsOneTwoThree()
    {
        Table3();
        Assert.Contains("Tough luck. Drink 3", Draw("H2"));
        Assert.Contains("Tough luck. Drink 5", Draw("C5"));
        Draw("D3");
        Assert.Contains("1,2,3 drinks to Carol, Alice, Bob", Run("click Event log", "show"));
        // Alice drank 3 from H2 and 2 from the count on D3; Bob drank 5 from C5 and 3 from D3;
        // Carol drank 1.
        Assert.Equal(3 + 2, Stats("Alice").totalDrinks);
        Assert.Equal(5 + 3, Stats("Bob").totalDrinks);
        Assert.Equal(1, Stats("Carol").totalDrinks);
    }

    [Fact]
    public void AcesAndRedFivesGiveDrinksToThePickOrAtRandom()
    {
        Table3();
        Assert.Contains("Give 3 drinks to a player", Draw("HA"));
        Assert.Contains("Alice gave you 3 drinks.", Run("click Carol", "show"));
        Assert.Equal(3, Stats("Alice").drinksGiven);
        Assert.Equal(3, Stats("Carol").drinksReceived);
        Assert.Equal(Stats("Carol").playerId, Stats("Alice").target);
        string giveFive = Draw("D5");
        Assert.Contains("Give 5 drinks to a player", giveFive);
        Assert.Single(giveFive.Split('\n'), line => line == "Random");
        // Nobody picks within the 20-second timer, so the five drinks go to a random player.
        Assert.Contains("Bob gave you 5 drinks.", Run("wait 20", "show"));
        Assert.Equal(5, Stats("Bob").drinksGiven);
    }

    [Fact]
    public void VotingMakesTheMostVotedDrinkAndTiesVoteAgain()
    {
        Table3();
        Assert.Contains("Vote for a player to drink 3.", Draw("HJ"));
        // Alice votes Bob, Bob votes Carol and Carol votes Alice: one vote each, so it is a tie
        // and voting restarts.
        Run("click Bob", "as Bob CmdGiveVotes Carol");
        Assert.Contains("It's a tie! Voting starting again!", Run("as Carol CmdGiveVotes Alice", "show"));
        // A second identical tie ends in a random pick instead of a third vote.
        Assert.Contains("You were randomly selected. Drink 3", Run("click Bob", "as Bob CmdGiveVotes Carol", "as Carol CmdGiveVotes Alice", "show"));
        Draw("SJ");
        Run("click Carol", "as Bob CmdGiveVotes Carol", "as Carol CmdGiveVotes Alice");
        Assert.Contains("Carol was voted to drink 3", Run("click Event log", "show"));
        Assert.Equal(Stats("Bob").playerId, Stats("Carol").mostVotesFrom);
        // Carol got one vote in each tied round and two in the last, 1 + 1 + 2 = 4; Bob voted for
        // her in all three rounds, more often than anyone else.
        Assert.Equal(4, Stats("Carol").votesReceived);
    }

    [Fact]
    public void TheKingsRuleAppearsInTheKingRulesWindow()
    {
        Table3();
        Assert.Contains("Give a new rule", Draw("HK"));
        Assert.Contains("King Alice has degreed a new rule:  / No phones", Run("type InputField No phones", "click Submit", "show"));
        Assert.Contains("Rule 1: No phones", Run("click Close", "click King rules", "show"));
        Assert.DoesNotContain("Rule 1: No phones", Run("click Close king rules", "show"));
        Assert.Contains("Break a king's rule", Run("click Basic rules", "show"));
        Assert.DoesNotContain("Break a king's rule", Run("click Close basic rules", "show"));
    }

    [Fact]
    public void SnitchingMakesTheRuleBreakerDrinkThreeATime()
    {
        Table3();
        Draw("HK");
        Run("type InputField No phones", "click Submit", "click Close", "click Snitch", "click Carol", "click Rule 2", "type RulesBrokenInput 2");
        // Only one rule exists, so snitching on rule 2 keeps the window open, and so does a count
        // that is not a number.
        Assert.Contains("Close snitching", Run("click Snitch!", "show"));
        Assert.Contains("Close snitching", Run("click Rule 1", "type RulesBrokenInput two", "click Snitch!", "show"));
        string snitched = Run("type RulesBrokenInput 2", "click Snitch!", "show");
        // Two breaks at three drinks each make 6.
        Assert.Contains("Carol broke the rule #1. They get to drink 6", snitched);
        Assert.Contains("You broke the rule: #1 / 2 times. Drink 6", snitched);
        Assert.DoesNotContain("Close snitching", snitched);
        // The timed announcement is gone once its four seconds have passed.
        Assert.DoesNotContain("Carol broke the rule", Run("wait 4", "show"));
        Assert.Equal(2, Stats("Carol").rulesBroken);
        Assert.Equal(2, Stats("Alice").timesSnitched);
        Run("click Close", "click H2", "click Snitch", "click Carol", "click Rule 1", "type RulesBrokenInput 1", "click Snitch!");
        Assert.Contains("Bob had to drink 3", Run("wait 5", "click Event log", "show"));
    }

    [Fact]
    public void WhenTheDeckIsUsedUpEveryoneSeesTheGameOverList()
    {
        Table3();
        Draw("HA");
        Run("click Bob");
        // With one card left, the next draw is the last one and ends the game.
        Find<TheLadyScript>().cardsLeftInDeck = 1;
        string over = Draw("H2");
        Assert.Contains("Game over!", over);
        // Columns follow the header: Alice gave Bob 3 drinks, so Bob is both her target and her
        // most-drinks-to; Bob's 6 drinks are the 3 he received plus 3 from his own H2.
        Assert.Contains("Alice the Queen\n0\n3\n0\n0\n0\n0\n0\n-\nBob\n-\n-\n-\nBob", over);
        Assert.Contains("Bob the Drunk\n6\n0\n3\n0\n0\n0\n0\nAlice\n-\n-\nAlice\n-\n-", over);
        Assert.Contains("Carol the Average Joe\n0\n0\n0", over);
    }

    [Fact]
    public void ResetDealsANewDeck()
    {
        Table3();
        Draw("H2");
        Run("click Reset", "wait 1");
        GameObject[] cards = GameObject.FindGameObjectsWithTag("Card");
        // Reset deals 52 fresh cards, and every one of them is back in the deck.
        Assert.Equal(52, cards.Length);
        Assert.All(cards, c => Assert.True(c.GetComponent<Selectable>().inDeckPile));
        Assert.Contains("Tough luck. Drink 3", Draw("H2"));
    }

    [Fact]
    public void TheLoadingScreenHidesAfterThreeSeconds()
    {
        Lobby("Bob");
        // The loading screen is still shown at 2.5 seconds and gone by 3.
        Assert.Contains("Loading...", Run("click Ready", "as Bob SetReady", "click Start", "wait 2.5", "show"));
        Assert.DoesNotContain("Loading...", Run("wait 0.5", "show"));
    }
}
