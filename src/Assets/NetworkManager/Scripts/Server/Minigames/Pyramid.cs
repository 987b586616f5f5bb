/*
 * Runs a pyramid card minigame over Mirror: the server builds and shuffles a 52-card deck, spawns
 * every card, and lays the last 15 spawned cards out as a five-row pyramid, while cards from the
 * front of the list serve as refills. Play climbs from the five-card bottom row (level 1) to the
 * single top card (level 5): the playing connection picks a highlighted card and guesses red or
 * black. A right guess moves play up a level, while a wrong guess adds the level number to the
 * drink count, drops play back to the lowest unfinished level and, after a half-second timer in
 * Update, swaps in a refill card. Client-side methods forward picks and guesses through the local
 * PlayerManager's commands, and the server answers with ClientRpc calls that move cameras, cards,
 * highlights and the drink counter. startPyramid must run first, because it sets the connection,
 * deck and card positions that every later step reads.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Mirror;

public class Pyramid : NetworkBehaviour
{
    /// <summary>
    /// Index into cardsInDeck of the next refill card; refills are taken from index 0 upward, away
    /// from the pyramid cards at the end of the list.
    /// </summary>
    private int nextRefillCard = 0;
    /// <summary>
    /// Seconds left before a wrong guess's card is replaced; Update counts it down only while
    /// timerActive is set.
    /// </summary>
    private float timer = 0.5f;
    /// <summary>
    /// Height of the discard pile, raised by 0.03 for each discarded card so that later discards
    /// sit on top.
    /// </summary>
    private float pyramidDiscardPile = 0.0F;
    private bool timerActive = false;


    // Event VARIABLES
    private TheLadyScript theLady;
    private EventHandler eventHandler;
    private GameObject basicUI;
    /// <summary>
    /// Pyramid level in play, from 1 (bottom row of positions 11–15) to 5 (top card at position 1).
    /// </summary>
    private int currentLevel = 1;
    private int pyramidDrinks = 0;
    /// <summary>
    /// Cards in each row not yet guessed correctly; a right guess decrements the row's counter, and
    /// checkNextLevel skips rows whose counter is zero.
    /// </summary>
    private int cardsLeftInLevel1 = 5;
    private int cardsLeftInLevel2 = 4;
    private int cardsLeftInLevel3 = 3;
    private int cardsLeftInLevel4 = 2;

    // prefabs
    public GameObject cardPrefab;

    // The suit and values as static string[] variables
    public static string[] suits = new string[] { "C", "D", "H", "S" };
    public static string[] values = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    // Client and server decks
    public List<string> deck;
    public List<GameObject> cardsInDeck;
    public List<GameObject> cardsInClientDeck;

    // CARD COLOR DECLARATION
    private GameObject selectedCard;
    private Mirror.NetworkConnection playerConn;
    public string selectedCardColor;

    //PlayerManagerSetup
    PlayerManager playerManager;

    //VieManager Setup
    ViewManager viewManager;

    private void Awake()
    {
        theLady = FindObjectOfType<TheLadyScript>();

        basicUI = GameObject.Find("BasicUI");

        // Expects a client connection with a player identity to exist when this object wakes,
        // because the local player's PlayerManager is used to send commands.
        NetworkIdentity identity = NetworkClient.connection.identity;
        playerManager = identity.GetComponent<PlayerManager>();

        viewManager = FindObjectOfType<ViewManager>();

        eventHandler = FindObjectOfType<EventHandler>();
    }

    /// <summary>
    /// Server entry point for one round, played by playerConnection. Order matters: the deck must
    /// be dealt before cards are highlighted and before the card list is sent to clients.
    /// </summary>
    [Server]
    public void startPyramid(Mirror.NetworkConnection playerConnection)
    {
        // if there are any cards from previous pyramid games, destroy and remove them.
        if (cardsInDeck.Count > 0)
        {
            Debug.Log("Removing old cards");
            foreach (GameObject card in cardsInDeck)
            {
                NetworkServer.Destroy(card);
            }
            foreach (GameObject card in cardsInDeck)
            {
                Debug.Log(card.name);
            }
            // The reset below only runs when an earlier round left cards behind; on the first
            // round the field initialisers supply the same values.
            cardsInDeck.Clear();

            // reset important variables for head drink game
            currentLevel = 1;
            nextRefillCard = 0;
            pyramidDiscardPile = 0.0F;
            selectedCard = null;
            cardsLeftInLevel1 = 5;
            cardsLeftInLevel2 = 4;
            cardsLeftInLevel3 = 3;
            cardsLeftInLevel4 = 2;
            pyramidDrinks = 0;
        }


        // assign player connection
        playerConn = playerConnection;
        // set up deck
        deck = GenerateDeck();
        Shuffle(deck);
        // deals the cards to the table for the player
        PyramidDeal();
        RpcMoveToPyramidScene();

        FindCardsToHighlight(1);

        RpcSetupCardsForClients(cardsInDeck);

    }

    /// <summary>
    /// Builds 52 names, one for each suit and value pair, such as "C" + "A" = "CA" or "H" + "10" =
    /// "H10", ordered suit by suit.
    /// </summary>
    [Server]
    public List<string> GenerateDeck()
    {
        List<string> newDeck = new List<string>();

        //Creates cards by combining suits with values
        foreach (string s in suits)
        {
            foreach (string v in values)
            {
                newDeck.Add(s + v);
            }
        }

        return newDeck;
    }
    // Fisher-Yates algorithm


    [Server]
    void Shuffle<T>(List<T> list)
    {
        System.Random r = new System.Random();


        int n = list.Count;
        while (n > 1)
        {
            int k = r.Next(n);
            n--;
            T temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }

    }

    [Server]
    void PyramidDeal()
    {
        // Each card is spawned 0.03 lower in z than the one before, so the cards form a visible
        // stack at one x,y point.
        float cardTableHeight = 0.03F;

        foreach (string card in deck)
        {
            //Clone a card - still needs name, etc to give it value
            GameObject c = Instantiate(cardPrefab, new Vector3(-94f, 44.5f, transform.position.z) - new Vector3(0, 0, cardTableHeight), Quaternion.identity);
            c.name = card;

            cardTableHeight += 0.03F;

            c.GetComponent<Selectable>().cardName = card;

            c.GetComponent<Selectable>().inDeckPile = true;

            // Spawned with playerConn as the owning connection.
            NetworkServer.Spawn(c, playerConn);

            cardsInDeck.Add(c);
        }

        // The last 15 cards go to pyramid positions 1–15, so index 51 takes position 1 and index
        // 37 takes position 15. The refills use the front of the same list.
        for (int i = 0; i < 15; i++)
        {
            int currentCardIndex = 52 - i - 1; //We use the opposite side of the stack so we don't have to delete cards
            RpcAssignCardToPyramid(cardsInDeck[currentCardIndex], i + 1);
        }

    }

    /// <summary>
    /// Gives every client its own copy of the server's card list, which RpcHighlightNextLevel
    /// iterates.
    /// </summary>
    [ClientRpc]
    void RpcSetupCardsForClients(List<GameObject> cardsInDeck)
    {
        cardsInClientDeck.Clear();
        foreach (GameObject card in cardsInDeck)
        {
            Debug.Log(card.name);
            cardsInClientDeck.Add(card);
        }
    }

    /// <summary>
    /// Records the card's pyramid position on its PyramidCardLogic, then moves it to that slot.
    /// Positions are laid out as rows of 1, 2, 3, 4 and 5 cards, each 2 units apart in x and 1.75
    /// units lower in y than the row above. Any position outside 1–15 keeps the default target.
    /// </summary>
    [ClientRpc]
    void RpcAssignCardToPyramid(GameObject card, int position)
    {

        Vector3 targetPosition = new Vector3(-100, 50, 0);
        card.GetComponent<PyramidCardLogic>().setPosition(position);
        switch (position)
        {
            case 1:
                targetPosition = new Vector3(-100, 48, 0);
                break;
            case 2:
                targetPosition = new Vector3(-101, 46.25F, 0);
                break;
            case 3:
                targetPosition = new Vector3(-99, 46.25F, 0);
                break;
            case 4:
                targetPosition = new Vector3(-102, 44.5F, 0);
                break;
            case 5:
                targetPosition = new Vector3(-100, 44.5F, 0);
                break;
            case 6:
                targetPosition = new Vector3(-98, 44.5F, 0);
                break;
            case 7:
                targetPosition = new Vector3(-103, 42.75F, 0);
                break;
            case 8:
                targetPosition = new Vector3(-101, 42.75F, 0);
                break;
            case 9:
                targetPosition = new Vector3(-99, 42.75F, 0);
                break;
            case 10:
                targetPosition = new Vector3(-97, 42.75F, 0);
                break;
            case 11:
                targetPosition = new Vector3(-104, 41, 0);
                break;
            case 12:
                targetPosition = new Vector3(-102, 41, 0);
                break;
            case 13:
                targetPosition = new Vector3(-100, 41, 0);
                break;
            case 14:
                targetPosition = new Vector3(-98, 41, 0);
                break;
            case 15:
                targetPosition = new Vector3(-96, 41, 0);
                break;

        }

        card.GetComponent<PyramidCardLogic>().MoveToPyramid(targetPosition);
    }

    /// <summary>
    /// Switches each client to the pyramid camera, hides BasicUI and shows the drink counter. The
    /// lady script and UI object are looked up again if Awake did not find them.
    /// </summary>
    [ClientRpc]
    void RpcMoveToPyramidScene()
    {

        if (theLady == null)
        {
            theLady = FindObjectOfType<TheLadyScript>();   
        }

        if (basicUI == null)
        {
            basicUI = GameObject.Find("BasicUI");
        }

        //Remember the main camera setup in the camera list if you add more scenes.

        if (theLady.mainCamera == null || theLady.pyramidCamera == null)
        {
            theLady.setCameras();
        }

        theLady.mainCamera.enabled = false;
        theLady.pyramidCamera.enabled = true;

        basicUI.SetActive(false);

        viewManager.showDrinkCounter();

    }

    [ClientRpc]
    void RpcMoveOutOfPyramidScene()
    {
        theLady.mainCamera.enabled = true;
        theLady.pyramidCamera.enabled = false;
        basicUI.SetActive(true);
    }

    /// <summary>
    /// Client side: sends the clicked card's netId and pyramid position to the server through the
    /// local PlayerManager command.
    /// </summary>
    public void SelectCard(GameObject card, int position)
    {
        playerManager.CmdSelectCard(card.GetComponent<NetworkIdentity>().netId, position);
    }

    /// <summary>
    /// Accepts a pick only from playerConn and only in the row for currentLevel. An accepted pick
    /// is stored, highlighted, given a colour and followed by the guess controls shown to that
    /// player alone.
    /// </summary>
    [Server]
    public void CardSelected(uint objectId, int position, NetworkConnection connection)
    {

        // This local variable shadows the field; the stored selection is always referred to as
        // this.selectedCard.
        GameObject selectedCard = NetworkServer.spawned[objectId].gameObject;

        //The card was selected by the wrong player - this should not happen
        if (connection != playerConn)
        {
            return;
        }

        //Clean up any highlights
        if (this.selectedCard)
        {
            RpcHighlightCard(this.selectedCard, false);
        }

        bool cardSelected = false;

        switch (currentLevel)
        {
            case 1:
                if (position >= 11) //Level 1
                {
                    cardSelected = true;
                }
                break;
            case 2:
                if (position >= 7 && position < 11) //Level 2
                {
                    cardSelected = true;
                }
                break;
            case 3:
                if (position >= 4 && position < 7) //Level 3
                {
                    cardSelected = true;
                }
                break;
            case 4:
                if (position == 2 || position == 3) //Level 4
                {
                    cardSelected = true;
                }
                break;
            case 5:
                if (position == 1) //Level 5
                {
                    cardSelected = true;
                }
                break;
            default:
                break;
        }

        if (cardSelected == true)
        {

            this.selectedCard = selectedCard;

            // Hearts and Diamonds count as red, and any other suit counts as black.
            if (selectedCard.GetComponent<Selectable>().suit == "H" || selectedCard.GetComponent<Selectable>().suit == "D")
            {
                selectedCardColor = "Red";
            }
            else
            {
                selectedCardColor = "Black";
            }

            //make the card highlighted
            RpcHighlightCard(this.selectedCard, true);

            TargetShowControls(playerConn);
        }
    }

    [ClientRpc]
    void RpcHighlightCard(GameObject card, bool isHighlighted)
    {
        // The Halo component is fetched by type name and its enabled property is set through
        // reflection, because no Halo type is referenced at compile time.
        Component halo = card.GetComponent("Halo");
        halo.GetType().GetProperty("enabled").SetValue(halo, isHighlighted, null);
    }

    /// <summary>
    /// Shrinks every client card to 0.2 scale and enlarges to 0.22 those whose netId is in the
    /// list, marking the row that can be picked.
    /// </summary>
    [ClientRpc]
    void RpcHighlightNextLevel(uint[] highlightedCards)
    {

        foreach (GameObject card in cardsInClientDeck)
        {
            card.transform.localScale = new Vector3(0.2f, 0.2f, 0);

            for (int i = 0; i < highlightedCards.Length; i++)
            {
                if (card.GetComponent<NetworkIdentity>().netId == highlightedCards[i])
                {
                    card.transform.localScale = new Vector3(0.22f, 0.22f, 0);
                    break;

                }
            }
        }
    }

    [Server]
    private void FindCardsToHighlight(int level)
    {

        // Sized for the widest row of five cards. Unused slots stay 0; at level 5, for example,
        // the array holds one netId and four zeros.
        uint[] highlightedCards = new uint[5];
        int i = 0;
        foreach (GameObject card in cardsInDeck) //For each card in the playing deck currently
        {
            //Find its position and test if it is in the relevant columns for the current pyramid level
            int currentCard_Position = card.GetComponent<PyramidCardLogic>().getPosition();

            if (currentCard_Position >= 11 && level == 1)
            {
                highlightedCards[i] = card.GetComponent<NetworkIdentity>().netId;
                i++;
            }
            else if (currentCard_Position >= 7 && currentCard_Position < 11 && level == 2)
            {
                highlightedCards[i] = card.GetComponent<NetworkIdentity>().netId;
                i++;
            }
            else if (currentCard_Position >= 4 && currentCard_Position < 7 && level == 3)
            {
                highlightedCards[i] = card.GetComponent<NetworkIdentity>().netId;
                i++;
            }
            else if ((currentCard_Position == 2 || currentCard_Position == 3) && level == 4)
            {
                highlightedCards[i] = card.GetComponent<NetworkIdentity>().netId;
                i++;
            }
            else if (currentCard_Position == 1 && level == 5)
            {
                highlightedCards[i] = card.GetComponent<NetworkIdentity>().netId; 
                i++;
            }

            
        }

        RpcHighlightNextLevel(highlightedCards);
    }

    [TargetRpc]
    void TargetShowControls(NetworkConnection target)
    {
        if (viewManager == null)
        {
            viewManager = FindObjectOfType<ViewManager>();   
        }

        viewManager.ShowPyramidControls();
    }

    /// <summary>
    /// Client side: forwards the red or black guess through the local PlayerManager command.
    /// </summary>
    public void MakeChoice(bool isRed)
    {
        playerManager.CmdMakePyramidChoice(isRed);
    }

    /// <summary>
    /// Resolves a guess against selectedCardColor, so a card must have been picked first. The two
    /// outer branches mirror each other. A right guess finishes at level 5 or else marks the card
    /// done and moves up a level. A wrong guess adds currentLevel drinks; for example, a miss at
    /// level 3 adds 3. It then ends the event if refills are exhausted, or else starts the
    /// replacement timer and returns to the lowest unfinished level.
    /// </summary>
    [Server]
    public void MakeBet(bool isRed)
    {
        //Make it so that the card does stuff after it has landed
        RpcFlipCard(selectedCard);

        if (selectedCardColor == "Red")
        {
            if (isRed)
            {
                if (currentLevel == 5)
                {
                    eventHandler.EventEnded("Pyramid", pyramidDrinks, "");
                    RpcEndEvent();
                }
                else
                {
                    removeCardsFromTracker(currentLevel);
                    checkNextLevel(currentLevel + 1);
                }
            }
            else
            {
                //add current level number of drinks
                pyramidDrinks = pyramidDrinks + currentLevel;
                RpcUpdateDrinkCounter(pyramidDrinks);
                
                //Stop the game if there are no more cards to pick. Stop the game as well because we need that card
                if (nextRefillCard >= 36)
                {
                    eventHandler.EventEnded("Pyramid", pyramidDrinks, "");
                    RpcEndEvent();
                    return;
                }

                //Refill the same card; set the level to 1
                timerActive = true;
                checkNextLevel(1);
            }
        }
        else
        {
            if (isRed)
            {
                pyramidDrinks = pyramidDrinks + currentLevel;
                RpcUpdateDrinkCounter(pyramidDrinks);
                
                //Stop the game if there are no more cards to pick. Stop the game as well because we need that card
                if (nextRefillCard >= 36)
                {
                    eventHandler.EventEnded("Pyramid", pyramidDrinks, "");
                    RpcEndEvent();
                    return;
                }

                //Refill the same card; set the level to 1
                timerActive = true;
                checkNextLevel(1);
            }
            else
            {
                if (currentLevel == 5)
                {
                    eventHandler.EventEnded("Pyramid", pyramidDrinks, "");
                    RpcEndEvent();
                }
                else
                {
                    removeCardsFromTracker(currentLevel);
                    checkNextLevel(currentLevel + 1);
                }
            }
        }
    }

    [ClientRpc]
    void RpcFlipCard(GameObject selectedCard)
    {
        selectedCard.GetComponent<Selectable>().faceUp = true;
    }

    /// <summary>
    /// Decrements the counter for the given level; level 5 and any other value leave all counters
    /// unchanged.
    /// </summary>
    private void removeCardsFromTracker(int currentLevel)
    {
        switch (currentLevel)
        {

            case 1:
                cardsLeftInLevel1--;
                break;
            case 2:
                cardsLeftInLevel2--;
                break;
            case 3:
                cardsLeftInLevel3--;
                break;
            case 4:
                cardsLeftInLevel4--;
                break;
            default:
                break;
        }
    }

    [ClientRpc]
    private void RpcUpdateDrinkCounter(int pyramidDrinks)
    {
        viewManager.UpdatePyramidDrinkCounter(pyramidDrinks);
    }

    /// <summary>
    /// Moves the refill card at nextRefillCard into the wrongly guessed card's slot, advances the
    /// refill index, and sends the old card to the discard pile at the current height before
    /// raising the pile. It then clears the old card's halo and re-highlights the current row.
    /// </summary>
    [Server]
    private void ReplaceCard()
    {
        int selectedCardPosition = selectedCard.GetComponent<PyramidCardLogic>().getPosition();
        RpcAssignCardToPyramid(cardsInDeck[nextRefillCard], selectedCardPosition);
        nextRefillCard++;
        RpcDiscard(selectedCard, pyramidDiscardPile);
        pyramidDiscardPile = pyramidDiscardPile + 0.03F;
        RpcHighlightCard(selectedCard, false);

        FindCardsToHighlight(currentLevel);
    }

    [ClientRpc]
    void RpcDiscard(GameObject card, float pileHeight)
    {
        card.GetComponent<PyramidCardLogic>().Discard(pileHeight);
    }

    /// <summary>
    /// timerActive is only set by the server in MakeBet, so the replacement only starts where the
    /// guess was resolved. It fires on the first frame on which timer is zero or below, then the
    /// timer is reset to 0.5.
    /// </summary>
    void Update()
    {
        if (timerActive)
        {
            if (timer > 0)
            {
                timer = timer - Time.deltaTime;
            }
            else
            {
                timer = 0.5f;
                timerActive = false;
                ReplaceCard();
            }
        }
    }

    /// <summary>
    /// Chooses the first level, from initialLevel upward, whose row still has cards left, falling
    /// back to 5. Level 1 is chosen only when initialLevel is 1. For example, a right guess at
    /// level 2 calls this with 3: if cardsLeftInLevel3 is 0 and cardsLeftInLevel4 is 2, play moves
    /// to level 4. After a wrong guess it is called with 1; if row 1 is cleared but row 2 is not,
    /// play drops to level 2.
    /// </summary>
    private void checkNextLevel(int initialLevel)
    {
        // Kan man gøre mere elegant men KISS (Keep it simple stupid)
        if (cardsLeftInLevel1 != 0 && initialLevel == 1)
        {
            currentLevel = 1;
        }
        else if (cardsLeftInLevel2 != 0 && initialLevel <= 2)
        {
            currentLevel = 2;
        }
        else if (cardsLeftInLevel3 != 0 && initialLevel <= 3)
        {
            currentLevel = 3;
        }
        else if (cardsLeftInLevel4 != 0 && initialLevel <= 4)
        {
            currentLevel = 4;
        }
        else
        {
            currentLevel = 5;
        }

        FindCardsToHighlight(currentLevel);
    }

    /// <summary>
    /// Returns every client to the main camera and BasicUI and hides the drink counter; the drink
    /// total has already been passed to the event handler on the server.
    /// </summary>
    [ClientRpc]
    void RpcEndEvent()
    {
        theLady.mainCamera.enabled = true;
        theLady.pyramidCamera.enabled = false;
        basicUI.SetActive(true);

        viewManager.hideDrinkCounter();
    }
}
