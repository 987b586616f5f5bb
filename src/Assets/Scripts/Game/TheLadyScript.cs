/*
 * Builds, shuffles and spawns a 52-card deck on the server and tracks whose turn it is in synced
 * fields. Start reads the player count from the lobby, enables only the main camera, and shows the
 * deal button only to the host. Dealing, either from that button or from another script's call,
 * runs PlayCards: GenerateDeck, then Shuffle, then LadyDeal spawns one networked card per deck
 * entry in shuffled order. After that, a random starting turn is picked, and SetNextPlayer
 * advances it in a loop.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class TheLadyScript : NetworkBehaviour
{
    [SerializeField]
    private GameObject discardPile = null;
    public Vector2 discardPilePosition;

    private UILobby lobby;

    [SerializeField] public Sprite[] cardFaces = null;
    [SerializeField] public GameObject cardPrefab = null;
    public float discardPileStack = 0;


    [SyncVar] public int cardsLeftInDeck = 52;

    public static string[] suits = new string[] { "C", "D", "H", "S" };
    public static string[] values = new string[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    public List<string> deck;

    [SyncVar]
    public int playerAmount;


    [SyncVar]
    public int playerTurn;


    //cameras
    public Camera mainCamera;
    public Camera raceCamera;
    public Camera pyramidCamera;

    private void Start()
    {
        lobby = FindObjectOfType<UILobby>();

        // The turn index range depends on this count, so a later change to the lobby list is not
        // reflected here.
        playerAmount = lobby.playerList.Count;



        discardPilePosition = FindObjectOfType<ViewManager>().DiscardPile.transform.position;
        setCameras();

        if (mainCamera)
        {
            mainCamera.enabled = true;
        }
        if (raceCamera)
        {
            raceCamera.enabled = false;
        }
        if (pyramidCamera)
        {
            pyramidCamera.enabled = false;
        }

        // Checking if the player is the host
        var playerData = NetworkClient.connection.identity;
        // Clients leave here, so only the host gets the deal button.
        if (!playerData.isServer)
        {
            return;
        }
        FindObjectOfType<ViewManager>().ShowDealCardsButton();


    }



    public Vector2 GetDiscardPilePosition()
    {
        if (discardPilePosition != null)
        {
            return discardPilePosition;
        }
        else
        {
            discardPilePosition = FindObjectOfType<ViewManager>().DiscardPile.transform.position;
            return discardPilePosition;
        }
    }

    public void onDealCardsButtonClicked()
    {
        if (isServer)
        {
            PlayCards();
        }
    }

    public void setCameras()
    {
        Camera[] cams = Camera.allCameras;
        foreach (Camera cam in cams)
        {
            // Names must match exactly; a camera with any other name stays unassigned and the null
            // checks in Start skip it.
            if (cam.name == "Main Camera")
            {
                mainCamera = cam;
            }
            else if (cam.name == "Race Camera")
            {
                raceCamera = cam;
            }
            else if (cam.name == "PyramidCamera")
            {
                pyramidCamera = cam;
            }
        }
    }

    [Server]
    public void PlayCards()
    {


        deck = GenerateDeck();

        Shuffle(deck);

        // shows the cards
        LadyDeal();

        // The synced count is reset after spawning, so every new deal starts from a full deck.
        cardsLeftInDeck = 52;

        // get a random player to go first and syncs it 

        GetPlayerOrder();
    }


    public static List<string> GenerateDeck()
    {
        List<string> newDeck = new List<string>();
        foreach (string suit in suits)
        {
            foreach (string value in values)
            {
                // Names are suit letter then value, e.g. "C"+"A" gives "CA" and "H"+"10" gives
                // "H10"; all clubs come first, 4 x 13 = 52 entries.
                newDeck.Add(suit + value);
            }
        }
        return newDeck;
    }


    // The generic Shuffle method for lists
    private void Shuffle<T>(List<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1)
        {
            // k is drawn before n is decremented, so with 52 cards the first pass picks k in 0..51
            // and swaps it into index 51.
            int k = (rng.Next(0, n));
            n--;
            T temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }

    [Server]
    void LadyDeal()
    {
        float c = 0.03f;
        foreach (string cardName in deck)
        {
            GameObject newCard =
                Instantiate(cardPrefab, new Vector3(-28.41f, 19.54f, transform.position.z - c),
                    Quaternion.identity);

            newCard.name = cardName;
            c = c + 0.03f;
            newCard.GetComponent<Selectable>().inDeckPile = true;
            newCard.GetComponent<Selectable>().cardName = cardName;
            NetworkServer.Spawn(newCard);

            // Sends the server-side card name to clients so their copies carry the same name.
            SetNameClientRpc(newCard, cardName);


        }
    }

    [ClientRpc]
    void SetNameClientRpc(GameObject newCard, string cardName)
    {
        newCard.name = cardName;
    }

    // Get a random player index and sync it to all clients to signalize who's turn it is.
    [Server]
    public void GetPlayerOrder()
    {
        playerTurn = UnityEngine.Random.Range(0, playerAmount);
    }

    // This method set the player turn variable to the next player in order
    [Server]
    public void SetNextPlayer() 
    {
        // Wraps around: with 4 players, turn 3 goes back to 0.
        if (playerTurn < playerAmount-1)
        {
            playerTurn = playerTurn + 1;

        }
        else
        {
            playerTurn = 0;

        }


    }
}
