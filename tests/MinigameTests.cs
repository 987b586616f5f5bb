/*
 * Drives the minigames of a three-player table through scripted commands: the slapper, the Maneeri
 * card, categories, the waterfall, the horse race and the pyramid. Each test starts from Table3,
 * draws the card that opens a minigame, then acts as Alice by clicking or as Bob and Carol through
 * their commands. It checks the shown text, scene objects and the drinks counted in the
 * statistics. Several tests overwrite playerTurn directly so that a known player is in turn before
 * a draw.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class MinigameTests : Session
{
    /// <summary>
    /// Looks up the player's spawned network object through the lobby entry's playerId, so index
    /// follows the lobby order, with 0 as the host Alice.
    /// </summary>
    static GameObject Player(int index) => NetworkServer.spawned[Find<UILobby>().playerList[index].playerId].gameObject;

    [Fact]
    public void TheSlowestToSlapDrinks()
    {
        Table3();
        string slapper = Draw("H4");
        Assert.Contains("SLAP!", slapper);
        // Each of the 13 listed local positions is accepted, so the test passes wherever the
        // button was placed among them.
        Vector3[] places = { new Vector3(160, 30), new Vector3(160, -30), new Vector3(0, -30), new Vector3(0, 30), new Vector3(80, 0), new Vector3(-80, 0), new Vector3(-80, 130), new Vector3(-80, -130), new Vector3(80, -130), new Vector3(100, 0), new Vector3(-200, 0), new Vector3(-50, 100), new Vector3(-50, -100) };
        Assert.Contains(GameObject.Find("Slap").transform.localPosition, places);
        // Clicking SLAP! as Alice leaves only Bob and Carol on the waiting list, and each
        // CmdSlapperDone then removes that player, so Carol, the last one, is the slowest.
        Assert.Contains("Waiting for player(s):  / Bob / Carol / to find the button...", Run("click SLAP!", "show"));
        Assert.Contains("Waiting for player(s):  / Carol / to find the button...", Run("as Bob CmdSlapperDone", "show"));
        Assert.Contains("You were the slowest. Drink 3", Run("as Carol CmdSlapperDone", "show"));
        Assert.Equal(3, Stats("Carol").totalDrinks);
    }

    [Fact]
    public void TheManeeriCardWaitsForItsHolderToStartASlapper()
    {
        Table3();
        Draw("H8");
        GameObject card = GameObject.Find("H8");
        // The drawn card sits on the second child of Alice's player object, and the turn has not
        // moved on.
        Assert.Equal(Player(0).transform.GetChild(1).position, card.transform.position);
        Assert.Equal(0, Find<TheLadyScript>().playerTurn);
        // Bob's click on the card starts nothing, because the card is held by Alice.
        Assert.DoesNotContain("SLAP!", Run("as Bob CmdManeeriClicked H8 H8", "show"));
        Assert.Contains("SLAP!", Run("click H8", "show"));
        Run("click SLAP!", "as Bob CmdSlapperDone", "as Carol CmdSlapperDone");
        // Once every player has slapped, the card leaves the placeholder for the discard pile and
        // the turn passes to Bob.
        Assert.True(card.GetComponent<Selectable>().inDiscardPile);
        Assert.False(card.GetComponent<Maneeri>().cardInPlaceholder);
        Assert.Equal(1, Find<TheLadyScript>().playerTurn);
    }

    [Fact]
    public void CategoriesGoRoundUntilAnAnswerFailsOrIsBusted()
    {
        Table3();
        Assert.Contains("Choose a category.", Draw("H6"));
        string first = Run("type InputField Fruits", "click Submit", "show");
        Assert.Contains("Give first answer for category: Fruits", first);
        Assert.Contains("Previous answer : Apple", Run("type InputField Apple", "click Submit", "show"));
        // After Alice's Apple and Bob's Pear the turn is Carol's, and the Bust button shows beside
        // the last answer.
        Assert.Contains("Waiting for Carol to answer.  / Last answer was: Pear\nBust", Run("as Bob CmdGiveAnswer Pear", "show"));
        string busted = Run("as Carol CmdBustPlayer", "show");
        Assert.Contains("Bob was busted for the answer: Pear\nAgree\nDisagree\nApple\nPear", busted);
        // One agree against two disagree rejects the bust, so the buster Carol loses instead of
        // Bob.
        Run("click Agree", "as Bob CmdBustAgree false", "as Carol CmdBustAgree false");
        Assert.Contains("Carol lost in the categories", Run("click Event log", "show", "click Close event log"));

        Draw("D6");
        Run("type InputField Fruits", "click Submit", "type InputField Apple", "click Submit", "as Bob CmdGiveAnswer Pear");
        // In the second round Alice is the buster, and Apple must appear exactly once in the
        // answer list.
        Assert.Single(Run("as Alice CmdBustPlayer", "show").Split('\n'), line => line == "Apple");
        // Two agree against one disagree upholds the bust, so Bob loses, and both losers have
        // drunk 3 each.
        Run("click Agree", "as Bob CmdBustAgree false", "as Carol CmdBustAgree true");
        Assert.Contains("Bob lost in the categories", Run("click Event log", "show", "click Close event log"));
        Assert.Equal(3, Stats("Carol").totalDrinks);
        Assert.Equal(3, Stats("Bob").totalDrinks);
    }

    [Fact]
    public void ACategoryAnswerLosesWhenRepeatedEmptyOrLate()
    {
        Table3();
        // Each round loses in a different way: a repeat of Apple in other case with spaces, an
        // empty answer, and twenty seconds of silence.
        string[][] rounds =
        {
            new[] { "as Bob CmdGiveAnswer  APPLE " },
            new[] { "as Bob CmdGiveAnswer " },
            new[] { "wait 20" },
        };
        int round = 0;
        foreach (string[] losing in rounds)
        {
            Find<TheLadyScript>().playerTurn = 0;
            // round++ inside the index picks H6, D6 and S6 in turn, and the wait 1 lets the
            // announcement show before the view is read.
            Assert.Contains("Alice, pick a category!", Run("click " + new[] { "H6", "D6", "S6" }[round++], "wait 1", "show", "wait 4"));
            Run("type InputField Fruits", "click Submit", "type InputField Apple", "click Submit");
            Run(losing);
            Assert.Contains("Bob lost in the categories", Run("click Event log", "show", "click Close event log"));
            // After the increment round counts finished rounds, so Bob's total goes 3, 6, 9.
            Assert.Equal(3 * round, Stats("Bob").totalDrinks);
            // Lets the finished round close before the next card is drawn.
            Run("wait 25");
        }
        Assert.Equal(0, Stats("Alice").totalDrinks);
    }

    [Fact]
    public void TheWaterfallGoesRoundFromThePlayerInTurnAndIsTimed()
    {
        Table3();
        Find<TheLadyScript>().playerTurn = 1;
        string waterfall = Draw("H7");
        Assert.Contains("Waiting for Bob / to start the waterfall ...\nStart waterfall", waterfall);
        // Cancelling two seconds into the countdown returns to waiting for Bob.
        Assert.Contains("Countdown canceled.  / Waiting for Bob", Run("click Start waterfall", "wait 2", "click Cancel", "show"));
        string drinking = Run("click Start waterfall", "wait 6", "show");
        // After six seconds the countdown is over and the clock shows one second.
        Assert.Contains("00 : 01\nStop", drinking);
        // The order starts from Bob, who is in turn, and wraps round to Alice.
        Assert.Contains("Bob\nCarol\nAlice", drinking);
        Run("wait 1", "as Bob CmdStopWaterfallTurn");
        Transform window = GameObject.Find("WaterfallWindow").transform;
        uint bob = Find<UILobby>().playerList[1].playerId;
        // Bob's row in the window is found by "WF" plus his player id, and its second child shows
        // the Done sprite.
        Assert.Equal("Done", window.Find("WF" + bob).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Stop is still offered, since Alice has not stopped her own turn.
        Assert.Contains("Stop", Run("show"));
        string ended = Run("wait 1", "as Carol CmdStopWaterfallTurn", "show");
        // One second shown, then one before Bob stops and one before Carol stops, gives a run of
        // three seconds and a fraction; Carol's stop ends it without one from Alice.
        Assert.Matches("This waterfall took 3[.][0-9]+ seconds.", ended);
        Assert.DoesNotContain("Start waterfall", ended);
        Assert.False(window.gameObject.activeSelf);
    }

    /// <summary>
    /// Turns an ace's x position into a whole step of 2.5 units counted from -92.9; an ace at -80.4
    /// is at step 5, and step 6 is the finish.
    /// </summary>
    static int Step(string suit) =>
        (int)System.Math.Round((GameObject.Find("AceOf" + new[] { "Clubs", "Diamonds", "Hearts", "Spades" }["CDHS".IndexOf(suit)]).transform.position.x + 92.9f) / 2.5f);

    [Fact]
    public void TheHorseRaceIsWonByTheFirstAceHome()
    {
        Table3();
        Assert.Contains("Place your bets!", Draw("H9"));
        Assert.True(Find<TheLadyScript>().raceCamera.enabled);
        // Alice bets on Hearts, Bob on Spades and Carol on Diamonds; the losers line below depends
        // on these pairs.
        Run("click Hearts", "as Bob CmdPlaceBets S", "as Carol CmdPlaceBets D");
        HorseRace race = Find<HorseRace>();
        Selectable[] checkpoints = new[] { race.Checkpoint1, race.Checkpoint2, race.Checkpoint3, race.Checkpoint4, race.Checkpoint5 }.Select(c => c.GetComponent<Selectable>()).ToArray();
        string suits = "CDHS";
        while (Find<TheLadyScript>().raceCamera.enabled)
        {
            // The top of the deck is the deck card with the lowest z that is not a checkpoint.
            Selectable top = race.cardsInDeck.Select(c => c.GetComponent<Selectable>()).Where(c => c.inDeckPile && !checkpoints.Contains(c)).OrderBy(c => c.transform.position.z).First();
            int[] before = suits.Select(c => Step(c.ToString())).ToArray();
            Selectable[] down = checkpoints.Where(c => !c.faceUp).ToArray();
            Run("click " + top.name, "wait 0.5");
            Selectable claimed = down.FirstOrDefault(c => c.faceUp);
            for (int i = 0; i < 4; i++)
            {
                string suit = suits[i].ToString();
                // A drawn suit moves its ace one step forward, and the suit of a checkpoint that
                // turned face up in the same draw moves back one.
                int moved = (suit == top.suit ? 1 : 0) - (claimed && claimed.suit == suit ? 1 : 0);
                Assert.Equal(before[i] + moved, Step(suit));
            }
            int slowest = suits.Min(c => Step(c.ToString()));
            for (int k = 1; k <= 5; k++)
            {
                // Checkpoint k may be face up only once every ace has reached k - 1, and face down
                // only while some ace is below k. With the slowest ace at step 2, checkpoints 1
                // and 2 must be up, 4 and 5 down, and 3 may be either.
                Assert.True(checkpoints[k - 1].faceUp ? slowest >= k - 1 : slowest < k);
            }
        }
        // The race stops when the race camera turns off, and exactly one ace must then stand at
        // step 6.
        string winner = suits.Select(c => c.ToString()).Single(c => Step(c) == 6);
        string losers = string.Join(",", new[] { ("Alice", "H"), ("Bob", "S"), ("Carol", "D") }.Where(b => b.Item2 != winner).Select(b => b.Item1));
        Assert.Contains("Race losers: " + losers + ". Drink 3", Run("click Event log", "show", "click Close event log"));
        Assert.True(Find<TheLadyScript>().mainCamera.enabled);

        Find<TheLadyScript>().playerTurn = 0;
        // A second race card resets every ace to step 0, turns all checkpoints face down and keeps
        // all 52 race cards.
        Draw("D9");
        Assert.All(suits, c => Assert.Equal(0, Step(c.ToString())));
        Assert.All(new[] { race.Checkpoint1, race.Checkpoint2, race.Checkpoint3, race.Checkpoint4, race.Checkpoint5 }, c => Assert.False(c.GetComponent<Selectable>().faceUp));
        Assert.Equal(52, GameObject.FindGameObjectsWithTag("RaceCard").Length);
    }

    /// <summary>
    /// Pyramid positions for each level: level 1 holds the five positions 11 to 15 and level 5 only
    /// position 1.
    /// </summary>
    static readonly int[][] levels = { new[] { 11, 12, 13, 14, 15 }, new[] { 7, 8, 9, 10 }, new[] { 4, 5, 6 }, new[] { 2, 3 }, new[] { 1 } };

    /// <summary>
    /// Returns the first face-down card at the level, so after a card turns up the next call gives
    /// another one.
    /// </summary>
    static Selectable PyramidCard(int level) => Object.FindObjectsOfType<PyramidCardLogic>()
        .Where(c => levels[level - 1].Contains(c.getPosition()) && !c.GetComponent<Selectable>().faceUp).Select(c => c.GetComponent<Selectable>()).First();

    static string Guess(Selectable card, bool right)
    {
        bool red = card.suit == "H" || card.suit == "D";
        // Chooses the colour that matches the card's suit when right is true and the other colour
        // when it is false.
        return Run("click " + card.name, "click " + (red == right ? "Red" : "Black"), "wait 1", "show");
    }

    [Fact]
    public void ThePyramidIsClimbedLevelByLevel()
    {
        Table3();
        Assert.Contains("Drinks: 0", Draw("H10"));
        Assert.True(Find<TheLadyScript>().pyramidCamera.enabled);
        Assert.Equal(15, Object.FindObjectsOfType<PyramidCardLogic>().Count(c => c.getPosition() > 0));
        // A level 2 card offers no colour choice while level 1 is unsolved, and Bob's selection
        // offers none either.
        Assert.DoesNotContain("Red", Run("click " + PyramidCard(2).name, "show"));
        Assert.DoesNotContain("Red", Run("as Bob CmdSelectCard " + PyramidCard(1).name + " " + PyramidCard(1).GetComponent<PyramidCardLogic>().getPosition(), "show"));
        Selectable first = PyramidCard(1);
        Assert.Contains("Red\nBlack", Run("click " + first.name, "show"));
        // The selected card is marked with its Halo component.
        Assert.True(((Behaviour)first.GetComponent("Halo")).enabled);
        Run("click " + (first.suit == "H" || first.suit == "D" ? "Red" : "Black"));
        Assert.True(first.faceUp);

        Selectable wrong = PyramidCard(2);
        int position = wrong.GetComponent<PyramidCardLogic>().getPosition();
        Assert.Contains("Drinks: 2", Guess(wrong, false));
        // A wrong card gets position 0, and exactly one face-down card takes its old position.
        Assert.Equal(0, wrong.GetComponent<PyramidCardLogic>().getPosition());
        Assert.Single(Object.FindObjectsOfType<PyramidCardLogic>(), c => c.getPosition() == position && !c.GetComponent<Selectable>().faceUp);
        // After the miss a level 2 card is refused again, so the climb starts over from level 1.
        Assert.DoesNotContain("Red", Run("click " + PyramidCard(2).name, "show"));
        for (int level = 1; level <= 4; level++)
        {
            Guess(PyramidCard(level), true);
        }
        Assert.Contains("Good job! You earned 2 drinks!", Guess(PyramidCard(5), true));
        Assert.Contains("Alice played the Pyramid for 2", Run("click Event log", "show", "click Close event log"));
        Assert.True(Find<TheLadyScript>().mainCamera.enabled);

        Find<TheLadyScript>().playerTurn = 0;
        // A second pyramid card starts again at 0 drinks, with 52 pyramid cards, all 15 positions
        // face down and level 1 open.
        Assert.Contains("Drinks: 0", Draw("D10"));
        Assert.Equal(52, GameObject.FindGameObjectsWithTag("PyramidCard").Length);
        Assert.Equal(15, Object.FindObjectsOfType<PyramidCardLogic>().Count(c => c.getPosition() > 0 && !c.GetComponent<Selectable>().faceUp));
        Assert.Contains("Red", Run("click " + PyramidCard(1).name, "show"));
    }
}
