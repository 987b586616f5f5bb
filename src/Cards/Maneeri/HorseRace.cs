/*
 * Runs a networked card race in which four aces, one per suit, move along a track as cards are
 * flipped. The server builds, shuffles and spawns a 52-card deck. It then tells every client to
 * place five checkpoint cards, switch to the race camera and open the betting window. Each
 * CardFlip call moves the matching ace on the clients and counts that suit's position on the
 * server. When every suit has passed a checkpoint, that checkpoint turns face up and the ace of
 * its suit steps back. The server and each client keep their own positions and claimed flags, so a
 * reset must clear both.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class HorseRace : NetworkBehaviour
{
    /// <summary>
    /// Indexed in the order GenerateDeck produces, because HorseCardRenderer picks a card's face by
    /// that card's slot in an unshuffled deck.
    /// </summary>
    public Sprite[] cardFaces;
    public GameObject cardPrefab;
    Announcements announcements;
    TheLadyScript theLady;
    EventHandler eventHandler;
    ViewManager viewManager;

    [SerializeField]
    private GameObject basicUI;

    [SerializeField]
    private GameObject eventCanvas;

    [SerializeField]
    public GameObject bettingwindow;

    public int cardsLeftInDeck = 52;
    public float discardPileStack = 0f;

    public int playerAmount = 5;

    /// <summary>
    /// GenerateDeck joins suit then value, so card names look like "CA", "D10" or "SK". The suit
    /// letters are the ones CardFlip and the ace RPCs switch on.
    /// </summary>
    public static string[] suits = new string[] { "C", "D", "H", "S" };
    public static string[] values = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    public List<string> deck;
    /// <summary>
    /// Spawned card objects in deal order. RpcAssignCheckPoints reads indices 43 to 47, so this
    /// list must hold at least 48 cards before that call.
    /// </summary>
    public List<GameObject> cardsInDeck;

    /// <summary>
    /// racing aces
    /// </summary>
    private GameObject AceHearts;
    private GameObject AceSpades;
    private GameObject AceDiamonds;
    private GameObject AceClubs;

    /// <summary>
    /// checkpoints in field
    /// </summary>
    public GameObject Checkpoint1;
    public GameObject Checkpoint2;
    public GameObject Checkpoint3;
    public GameObject Checkpoint4;
    public GameObject Checkpoint5;

    /// <summary>
    /// positions in the "race"
    /// </summary>
    private int spadePosition = 0;
    /// <summary>
    /// Forward steps counted per suit. Reaching 6 wins in CardFlip, and a flipped checkpoint of
    /// that suit takes one away.
    /// </summary>
    private int heartPosition = 0;
    private int diamondPosition = 0;
    private int clubPosition = 0;

    /// <summary>
    /// bools for if a checkpoint has been claimed already
    /// </summary>
    private  bool checkpoint1Claimed = false;
    /// <summary>
    /// Each flag lets its checkpoint flip only once per race, although CheckPointCheck runs after
    /// every forward arrival of an ace.
    /// </summary>
    private  bool checkpoint2Claimed = false;
    private  bool checkpoint3Claimed = false;
    private  bool checkpoint4Claimed = false;
    private  bool checkpoint5Claimed = false;

    private GameObject[] PlayerList;

    private void Start()
    {
        // The aces are found by object name, so the scene needs objects with exactly these names.
        AceHearts = GameObject.Find("AceOfHearts");
        AceSpades = GameObject.Find("AceOfSpades");
        AceDiamonds = GameObject.Find("AceOfDiamonds");
        AceClubs = GameObject.Find("AceOfClubs");

        announcements = FindObjectOfType<Announcements>();
        eventHandler = FindObjectOfType<EventHandler>();
        viewManager = FindObjectOfType<ViewManager>();
        // Replaces any serialized betting window and event canvas with the ones held by the
        // ViewManager.
        bettingwindow = viewManager.raceVoteWindow;
        eventCanvas = viewManager.eventCanvas;
    }

    /// <summary>
    /// Server-only start of the first race: deal the deck, then move clients to the race view and
    /// open betting. Shuffle runs before RaceDeal, so the checkpoint indices land on random cards.
    /// </summary>
    [Server]
    public void SetupRace()
    {
        //Generate the cards for race
        deck = GenerateDeck();
        Shuffle(deck);
        RaceDeal();
        cardsLeftInDeck = 52;

        RpcMoveToRaceScene();

        RpcStartBetting();
    }

    [ClientRpc]
    private void RpcStartBetting()
    {
        // If either reference is missing, both are fetched again from the ViewManager before they
        // are used.
        if (!bettingwindow || !eventCanvas)
        {
            bettingwindow = viewManager.raceVoteWindow;
            eventCanvas = viewManager.eventCanvas;
        }

        eventCanvas.SetActive(true);
        bettingwindow.SetActive(true);

        viewManager.gameType = "Voting";
        viewManager.StartTimer();
    }

    /// <summary>
    /// Server-only restart. It removes the previous race's cards, zeroes the race state on the
    /// server and the clients, then repeats the SetupRace sequence.
    /// </summary>
    [Server]
    public void ResetRace()
    {
        //destroy remaining cards
        GameObject[] remainingCardOBJ = GameObject.FindGameObjectsWithTag("RaceCard");
        foreach (var cardObj in remainingCardOBJ)
        {
            Destroy(cardObj);
        }
        // Cleared before RaceDeal appends the new cards. Otherwise indices 43 to 47 would still
        // point at the destroyed cards from the last race.
        cardsInDeck.Clear();

        //Reset the server's positions and checkpoints
        spadePosition = heartPosition = diamondPosition = clubPosition = 0;
        // Clients get the same reset through RpcResetCheckPointsAndAces, since each keeps its own
        // copies of these fields.
        checkpoint1Claimed = checkpoint2Claimed = checkpoint3Claimed = checkpoint4Claimed = checkpoint5Claimed = false;
        RpcResetCheckPointsAndAces();

        //Generate the cards for race
        deck = GenerateDeck();
        Shuffle(deck);
        RaceDeal();
        cardsLeftInDeck = 52;

        RpcMoveToRaceScene();

        RpcStartBetting();
    }

    /// <summary>
    /// Builds the 52 names suit by suit: indices 0-12 are clubs, 13-25 diamonds, 26-38 hearts and
    /// 39-51 spades.
    /// </summary>
    public List<string> GenerateDeck()
    {
        List<string> newDeck = new List<string>();
        foreach (string s in suits)
        {
            foreach (string v in values)
            {
                newDeck.Add(s + v);
            }
        }
        return newDeck;
    }

    /// <summary>
    /// Runs on each client. It puts all four aces back at the start and clears that client's copy
    /// of positions and claimed checkpoints.
    /// </summary>
    [ClientRpc]
    private void RpcResetCheckPointsAndAces()
    {
        //Reset Aces positions
        AceHearts.GetComponent<MoveAce>().ResetAce();
        AceSpades.GetComponent<MoveAce>().ResetAce();
        AceDiamonds.GetComponent<MoveAce>().ResetAce();
        AceClubs.GetComponent<MoveAce>().ResetAce();

        //Reset checkpoints
        checkpoint1Claimed = false;
        checkpoint2Claimed = false;
        checkpoint3Claimed = false;
        checkpoint4Claimed = false;
        checkpoint5Claimed = false;

        //Reset positions
        spadePosition = 0;
        heartPosition = 0;
        diamondPosition = 0;
        clubPosition = 0;
    }

    [ClientRpc]
    private void RpcMoveToRaceScene()
    {


        // theLady is never set in Start, and basicUI may be unassigned, so both are found on first
        // use.
        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }

        if (!basicUI)
        {
            basicUI = GameObject.Find("BasicUI");
        }
        // setCameras is called before mainCamera and raceCamera are toggled here.
        theLady.setCameras();
        theLady.mainCamera.enabled = false;
        theLady.raceCamera.enabled = true;
        basicUI.SetActive(false);
    }

    [ClientRpc]
    private void RpcMoveOutOfRaceScene()
    {
        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }

        if (!basicUI)
        {
            basicUI = GameObject.Find("BasicUI");
        }
        // Reverses RpcMoveToRaceScene: the main camera comes back on and BasicUI is shown again.
        theLady.mainCamera.enabled = true;
        theLady.raceCamera.enabled = false;
        basicUI.SetActive(true);
    }

    /// <summary>
    /// Fisher-Yates shuffle in place. As n counts down from Count, a random slot in 0..n-1 is
    /// swapped into slot n-1, fixing one slot from the end each pass. For 52 cards that is 51
    /// swaps.
    /// </summary>
    [Server]
	private void Shuffle<T>(List<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1)
        {
            int k = rng.Next(n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    [Server]
    private void RaceDeal()
    {
        // y grows by 0.03 per card, so card i sits at z minus 0.03*(i+1). The first card lands at
        // z-0.03 and the 52nd at z-1.56, giving each card its own depth.
        float y = 0.03f;
        int offsetY = 1;
        foreach (string card in deck)
        {
            GameObject rc = Instantiate(cardPrefab, new Vector3(-84.9f, 14.4f, transform.position.z - y), Quaternion.identity);
            rc.name = card;
            y += 0.03f;

            //Set card identity
            rc.GetComponent<Selectable>().cardName = card;
            rc.GetComponent<Selectable>().inDeckPile = true;
            NetworkServer.Spawn(rc);

            cardsInDeck.Add(rc);
            offsetY += 1;
        }
        // Checkpoint placement is sent to clients only after all 52 cards are spawned.
        RpcAssignCheckPoints(cardsInDeck);
    }

    /// <summary>
    /// Lays five dealt cards sideways across the track. Index 47 goes to x -90.4 as Checkpoint1,
    /// and each lower index goes 2.5 further, ending with index 43 at -80.4 as Checkpoint5. These x
    /// values equal MoveAce steps 1 to 5, so checkpoint n sits at ace step n.
    /// </summary>
    [ClientRpc]
    private void RpcAssignCheckPoints(List<GameObject> cardsInDeck)
    {
        //position for checkpoints 1-5
        cardsInDeck[47].transform.position = new Vector3(-90.4f, 21.9f, 0);
        cardsInDeck[47].transform.Rotate(0f, 0f, 90f, Space.Self);
        Checkpoint1 = cardsInDeck[47];

        cardsInDeck[46].transform.position = new Vector3(-87.9f, 21.9f, 0);
        cardsInDeck[46].transform.Rotate(0f, 0f, 90f, Space.Self);
        Checkpoint2 = cardsInDeck[46];

        cardsInDeck[45].transform.position = new Vector3(-85.4f, 21.9f, 0);
        cardsInDeck[45].transform.Rotate(0f, 0f, 90f, Space.Self);
        Checkpoint3 = cardsInDeck[45];

        cardsInDeck[44].transform.position = new Vector3(-82.9f, 21.9f, 0);
        cardsInDeck[44].transform.Rotate(0f, 0f, 90f, Space.Self);
        Checkpoint4 = cardsInDeck[44];

        cardsInDeck[43].transform.position = new Vector3(-80.4f, 21.9f, 0);
        cardsInDeck[43].transform.Rotate(0f, 0f, 90f, Space.Self);
        Checkpoint5 = cardsInDeck[43];
    }

    /// <summary>
    /// Server-only handler for a revealed race card. The ace of the given suit moves on clients,
    /// and the server's count for that suit rises by one. Reaching 6, the last MoveAce step, ends
    /// the race: clients leave the race view, the winner is announced and the event handler gets
    /// the suit letter. Letters other than H, S, C or D change nothing.
    /// </summary>
    [Server]
    public void CardFlip(string cardSuit)
    {
        //Move Ace of right suit
        RpcMoveAceForwards(cardSuit);

        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        
        switch (cardSuit)
        {
            case "H":
                heartPosition++;
                if (heartPosition == 6)
                {
                    RpcMoveOutOfRaceScene();
                    announcements.MakeAnnouncement("RaceResults", "Hearts win!");
                    eventHandler.raceEndedResults("H");
                }
                break;
            case "S":
                spadePosition++;
                if (spadePosition == 6)
                {
                    RpcMoveOutOfRaceScene();
                    announcements.MakeAnnouncement("RaceResults", "Spades win!");
                    eventHandler.raceEndedResults("S");
                }
                break;
            case "C":
                clubPosition++;
                if (clubPosition == 6)
                {
                    RpcMoveOutOfRaceScene();
                    announcements.MakeAnnouncement("RaceResults", "Clubs win!");
                    eventHandler.raceEndedResults("C");
                }
                break;
            case "D":
                diamondPosition++;
                if (diamondPosition == 6)
                {
                    RpcMoveOutOfRaceScene();
                    announcements.MakeAnnouncement("RaceResults", "Diamonds win!");
                    eventHandler.raceEndedResults("D");
                }
                break;
        }
    }

    [ClientRpc]
    public void RpcMoveAceForwards(string cardSuit)
    {
        switch (cardSuit)
        {
            case "H":
                AceHearts.GetComponent<MoveAce>().moveAceForwards();
                break;
            case "C":
                AceClubs.GetComponent<MoveAce>().moveAceForwards();
                break;
            case "S":
                AceSpades.GetComponent<MoveAce>().moveAceForwards();
                break;
            case "D":
                AceDiamonds.GetComponent<MoveAce>().moveAceForwards();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Turns up checkpoint n once all four suit positions are at least n, and only once per race
    /// thanks to the claimed flags. MoveAce calls this after every completed forward move.
    /// </summary>
    public void CheckPointCheck()
    {
        Debug.Log("Checking checkpoints");
        if (clubPosition >= 1 && diamondPosition >= 1 && heartPosition >= 1 && spadePosition >= 1 && !checkpoint1Claimed)
        {
            checkpoint1Claimed = true;
            RpcCheckPointFlip(Checkpoint1);
        }

        if (clubPosition >= 2 && diamondPosition >= 2 && heartPosition >= 2 && spadePosition >= 2 && !checkpoint2Claimed)
        {
            checkpoint2Claimed = true;
            RpcCheckPointFlip(Checkpoint2);
        }

        if (clubPosition >= 3 && diamondPosition >= 3 && heartPosition >= 3 && spadePosition >= 3 && !checkpoint3Claimed)
        {
            checkpoint3Claimed = true;
            RpcCheckPointFlip(Checkpoint3);
        }

        if (clubPosition >= 4 && diamondPosition >= 4 && heartPosition >= 4 && spadePosition >= 4 && !checkpoint4Claimed)
        {
            checkpoint4Claimed = true;
            RpcCheckPointFlip(Checkpoint4);
        }

        if (clubPosition >= 5 && diamondPosition >= 5 && heartPosition >= 5 && spadePosition >= 5 && !checkpoint5Claimed)
        {
            checkpoint5Claimed = true;
            RpcCheckPointFlip(Checkpoint5);
        }
    }

    /// <summary>
    /// On each client, turns the checkpoint card face up and pushes back the ace whose suit matches
    /// the card. For example, a heart checkpoint sends the hearts ace one step back.
    /// </summary>
    [ClientRpc]
    private void RpcCheckPointFlip(GameObject checkpoint)
    {
        Debug.Log("Flipping checkpoint");
        checkpoint.GetComponent<Selectable>().faceUp = true;
        CheckPointMove(checkpoint.GetComponent<Selectable>().suit);
    }

    /// <summary>
    /// Lowers the matching suit position and starts that ace's backward move. A suit letter other
    /// than H, S, C or D does nothing.
    /// </summary>
    private void CheckPointMove(string checkpointSuit)
    {
        Debug.Log("Moving card after checkpoint");
        if (checkpointSuit == "H")
        {
            heartPosition--;
            AceHearts.GetComponent<MoveAce>().moveAceBackwards();
        }
        if (checkpointSuit == "S")
        {
            spadePosition--;
            AceSpades.GetComponent<MoveAce>().moveAceBackwards();
        }
        if (checkpointSuit == "C")
        {
            clubPosition--;
            AceClubs.GetComponent<MoveAce>().moveAceBackwards();
        }
        if (checkpointSuit == "D")
        {
            diamondPosition--;
            AceDiamonds.GetComponent<MoveAce>().moveAceBackwards();
        }
    }
}
