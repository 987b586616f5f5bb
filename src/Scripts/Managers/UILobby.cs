/*
 * Keeps the lobby and in-game seating state for a networked card game. The server owns a
 * synchronized list of player records, and each client draws that list onto the lobby cards every
 * frame; the start button is enabled only on the server when at least two players are all ready.
 * Starting loads the main scene on every client, and this object survives the load so its list
 * carries over. Server methods then assign seat positions and track up to two Q-card holders in
 * two slots. They push each change into the list by replacing the whole record, and move or
 * discard card objects on clients by name.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILobby : NetworkBehaviour
{
    /// <summary>
    /// The quit button is only made visible by RpcStartGame.
    /// </summary>
    [SerializeField]
    private Button readyButton, startGameButton, quitGameButton;
    [SerializeField]
    private InputField LadyCountField;
    [SerializeField]
    private PlayerData firstLady, secondLady;
    /// <summary>
    /// Only read by the Q-card logic: 1 means a new holder replaces the old one, while any other
    /// value keeps two holders and rotates them. On the server it can change only in StartGame.
    /// </summary>
    [SerializeField] int numberOfLadies = 2;

    /// <summary>
    /// Cards are index-aligned with playerList; cards past the player count are disabled every
    /// frame.
    /// </summary>
    [SerializeField]
    private LobbyPlayerCard[] lobbyPlayerCards;
    private int playerCount;
    /// <summary>
    /// Server-authoritative record list. Its order is the seat order used by PlacePlayers,
    /// EnablePlayerNames and CardAssignedToPlayer's index argument.
    /// </summary>
    [SerializeField]
    public readonly SyncList<PlayerData> playerList = new SyncList<PlayerData>();
    /// <summary>
    /// A single buffer that getPlayerList clears and refills on every call, so every caller gets
    /// the same instance.
    /// </summary>
    public List<PlayerData> normalPlayerList = new List<PlayerData>();

    private bool objectsSpawned = false;

    /// <summary>
    /// Set on the server after the start RPC is sent; the SyncVar copies it to clients.
    /// </summary>
    [SyncVar]
    public bool gameInProgress = false;



    // - SINGLETON INSTANCE - 
    public static UILobby instance;

    // - FUNCTION TO START GAME -
    public void StartGame()
    {
        // On a client, StartGame returns without effect; only the server can start the game.
        if (!isServer)
        {
            return;
        }
        // For example, "1" sets a one-lady game, while "abc" or an empty field keeps the current
        // value (2 unless changed).
        if (int.TryParse(LadyCountField.text, out int ladies))
            numberOfLadies = ladies;
       RpcStartGame();
        gameInProgress = true;
    }

    /// <summary>
    /// Runs on every client, including the host. LoadSceneMode.Single unloads the lobby scene, so
    /// this relies on the DontDestroyOnLoad set in Start. Child 0 is the lobby panel that gets
    /// hidden.
    /// </summary>
    [ClientRpc]
    private void RpcStartGame()
    {
        // Load the game scene.
        SceneManager.LoadScene("MainScene", LoadSceneMode.Single);
        // Hide the Lobby.
        transform.GetChild(0).gameObject.SetActive(false);
        // activate the quit button
        quitGameButton.gameObject.SetActive(true);
    }
    // -- END

    // - NETWORKING -

    private void Start()
    {
        // The most recent Start wins the static reference; UIStartMenu destroys a leftover lobby
        // so that a fresh one can take it.
        instance = this;

        // Keeps this object, its synced list and its sceneLoaded subscription alive when
        // RpcStartGame replaces the scene.
        DontDestroyOnLoad(this.gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    /// <summary>
    /// Both are cached lazily on first use with FindObjectOfType, because they live in the loaded
    /// game scene rather than with this object.
    /// </summary>
    private EventHandler eventHandler;
    private ViewManager viewManager;

    // - show the players on the lobby cards -
    private void Update()
    {
        // Example: with 3 players and 6 cards, cards 0 to 2 show players 0 to 2 and cards 3 to 5
        // are disabled.
        for (int i = 0; i < lobbyPlayerCards.Length; i++)
        {
            if (i < playerList.Count)
                lobbyPlayerCards[i].UpdatePlayerCard(playerList[i]);
            else
                lobbyPlayerCards[i].DisablePlayerCard();
        }
        // Clients always see the start button disabled; on the server it needs IsEveryoneReady.
        startGameButton.interactable = isServer && IsEveryoneReady();
    }

    #region toggle server-client syncing
    
    // - LOBBY READY SYNCING -
    public void ToggleReady()
    {
        // Readiness is not changed here; the local player's PlayerManager handles it.
        PlayerManager.localPlayer.SetReady();
    }
    /// <summary>
    /// Scratch value that PlacePlayers overwrites for each seat before copying it into the record.
    /// </summary>
    private Vector3 newPosition;
    private GameObject playerMatch;


    // - NEW SCENE LOADED - 
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // if we are in the main game scene after all players are ready
        if (scene.name == "MainScene")
        {
            // Spawning the networked objects
            NetworkServer.SpawnObjects();
        }
        // Runs after every scene load, not only MainScene, and gives the ViewManager found after
        // the load a fresh copy of the list.
        FindObjectOfType<ViewManager>().SetupSnitchingWindow(getPlayerList());
    }
    // - Toggle player ready state. Can only be routed to server. -
    [Server]
    public void TogglePlayerReady(uint netId)
    {
        // since playerdata is a struct we need to copy values and reasign struct
        for (int i = 0; i < playerList.Count; i++)
        {
            // Players are matched by network id; an unknown id leaves the list unchanged.
            if (playerList[i].playerId == netId)
            {
                PlayerData tempPlayer = new PlayerData
                {
                    playerName = playerList[i].playerName,
                    playerId = playerList[i].playerId,
                    isReady = !playerList[i].isReady,
                    playerPos = playerList[i].playerPos,
                    placeholderQ = playerList[i].placeholderQ,
                    placeholder8 = playerList[i].placeholder8,
                    isLady = playerList[i].isLady
                };
                // Assigning through the indexer is what makes the SyncList record the change and
                // send it to clients; changing a copied struct alone would not.
                playerList[i] = tempPlayer;
                return;
            }
        }
    }

    // - check if all players are ready -
    private bool IsEveryoneReady()
    {
        // A single host can never start alone; at least two players are required.
        if(playerList.Count < 2) 
        {
            return false;
        }

        foreach (PlayerData player in playerList)
        {
            if (!player.isReady)
            {
                return false;
            }
        }
        return true;
    }

    // - new player joined lobby, update syn list with synced data -
    [Server]
    public void newPlayerJoined(string name, uint netId)
    {
        // create a blank player, Server -> Client
        bool isReady = false;
        // A new record starts not ready, with no cards, no lady status and a zero position;
        // PlacePlayers later sets the real seat.
        Vector3 playerPos = new Vector3(0, 0, 0);
        string placeholderQ = "";
        string placeholder8 = "";
        bool isLady = false;

        PlayerData player = new PlayerData
        {
            playerName = name,
            playerId = netId,
            isReady = isReady,
            playerPos = playerPos,
            placeholderQ = placeholderQ,
            placeholder8 = placeholder8,
            isLady = isLady
        };

        // Appending puts players in join order, which becomes their seat index.
        playerList.Add(player);
    }
    // - clicking the disconnect button call this to disconnect OnClick -
    public void Disconnect()
    {
        PlayerManager.localPlayer.DisconnectGame();
    }

    // - called when a player leaves the lobby -
    [Server]
    public void PlayerDisconnected(uint netId)
    {
        // RemoveAt shifts every later player down one index, so their lobby card and later seat
        // change too.
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].playerId == netId)
            {
                playerList.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Assigns each player a seat position from a fixed table keyed by list index and player count,
    /// then tells clients to move their objects. Example with 4 players: index 0 gets (-25,15.5),
    /// index 1 (-34.5,18.5), index 2 (-25,22.5) and index 3 (-20,18.5). An index above 5 matches no
    /// branch and reuses the previous player's position.
    /// </summary>
    [Server]
    public void PlacePlayers()
    {
        for(int i=0;i<playerList.Count;i++) 
        {
          // Only six players use (-30,15.5) for seat 0; every other count uses (-25,15.5).
          if(i == 0) {
            if(playerList.Count == 6) {
              newPosition = new Vector3(-30, 15.5f, 0);
            } else {
              newPosition = new Vector3(-25, 15.5f, 0);
            }
          } else if(i == 1) {
            if(playerList.Count == 2) {
              newPosition = new Vector3(-25, 22.5f, 0);
            } else if (playerList.Count == 3) {
              newPosition = new Vector3(-30, 22.5f, 0);
            } else {
              newPosition = new Vector3(-34.5f, 18.5f, 0);
            }
          } else if(i == 2) {
            if(playerList.Count == 3) {
              newPosition = new Vector3(-22, 22.5f, 0);
            } else if(playerList.Count == 4) {
              newPosition = new Vector3(-25, 22.5f, 0);
            } else {
              newPosition = new Vector3(-30, 22.5f, 0);
            }
          } else if(i == 3) {
            if(playerList.Count == 4) {
              newPosition = new Vector3(-20, 18.5f, 0);
            } else {
              newPosition = new Vector3(-22, 22.5f, 0);
            }
          } else if(i == 4) {
            newPosition = new Vector3(-20, 18.5f, 0);
          } else if(i == 5) {
            newPosition = new Vector3(-22, 15.5f, 0);
          }

            // copy to temp playerdata, change the value of pos
            PlayerData tempPlayer = new PlayerData
            {
                playerName = playerList[i].playerName,
                playerId = playerList[i].playerId,
                isReady = playerList[i].isReady,
                playerPos = newPosition,
                placeholderQ = playerList[i].placeholderQ,
                placeholder8 = playerList[i].placeholder8,
                isLady = playerList[i].isLady
            };
            
            // update the list
            playerList[i] = tempPlayer;

        }
        // After all the players has their new potitions. 
        RpcPlacePlayers();
    }

    /// <summary>
    /// On each client, finds player objects by the "Player" tag and matches them to records by
    /// network id. It applies the server-chosen position and labels the seats.
    /// </summary>
    [ClientRpc]
    private void RpcPlacePlayers()
    {
       // find all the players to reset their position
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        
        if (!viewManager)
            viewManager = FindObjectOfType<ViewManager>();

        // Labels are set before positions, from the same list and count.
        EnablePlayerNames(playerList.Count);

        for (int i = 0; i < playerList.Count; i++)
        {
            foreach (GameObject player in players)
            {
                uint playerNetId = player.GetComponent<NetworkIdentity>().netId;
                if (playerNetId == playerList[i].playerId)
                {
                    // reset pos with new from server
                    player.transform.position = playerList[i].playerPos;
                    
                    // With 4 players, seats 1 and 3 (the left and right labels) reset to identity
                    // rotation; with 5 or 6 players, seats 1 and 4 do. Every other seat keeps its
                    // current rotation.
                    if(playerList.Count == 4) {
                        if (i == 1 || i == 3) {
                            player.transform.rotation = Quaternion.identity;
                        }
                    } else if (playerList.Count >= 5) {
                        if (i == 1 || i == 4) {
                            player.transform.rotation = Quaternion.identity;
                        }
                    }
                    
                    // Each record matches at most one object, so the search stops at the first
                    // match.
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Maps the player count to a fixed set of name labels and fills them in list order. A count of
    /// 0 or above 6 activates nothing. The lookup here also caches viewManager for later calls.
    /// </summary>
    private void EnablePlayerNames(int playerCount) {
        if(!viewManager) {
            viewManager = FindObjectOfType<ViewManager>();
            Debug.Log(viewManager);
            Debug.Log(viewManager.PlayerBottomMidName);
        }
        switch (playerCount)
        {
            case 1:
                viewManager.PlayerBottomMidName.SetActive(true);
                viewManager.PlayerBottomMidName.GetComponent<Text>().text = playerList[0].playerName;
                break;
            case 2:
                viewManager.PlayerBottomMidName.SetActive(true);
                viewManager.PlayerTopMidName.SetActive(true);

                viewManager.PlayerBottomMidName.GetComponent<Text>().text = playerList[0].playerName;
                viewManager.PlayerTopMidName.GetComponent<Text>().text = playerList[1].playerName;
                break;
            case 3:
                viewManager.PlayerBottomMidName.SetActive(true);
                viewManager.PlayerTopLeftName.SetActive(true);
                viewManager.PlayerTopRightName.SetActive(true);

                viewManager.PlayerBottomMidName.GetComponent<Text>().text = playerList[0].playerName;
                viewManager.PlayerTopLeftName.GetComponent<Text>().text = playerList[1].playerName;
                viewManager.PlayerTopRightName.GetComponent<Text>().text = playerList[2].playerName;
                break;
            case 4:
                viewManager.PlayerBottomMidName.SetActive(true);
                viewManager.PlayerTopMidName.SetActive(true);
                viewManager.PlayerLeftName.SetActive(true);
                viewManager.PlayerRightName.SetActive(true);

                viewManager.PlayerBottomMidName.GetComponent<Text>().text = playerList[0].playerName;
                // For four players, the text order is left, top-mid, right, which differs from the
                // order the labels were activated.
                viewManager.PlayerLeftName.GetComponent<Text>().text = playerList[1].playerName;
                viewManager.PlayerTopMidName.GetComponent<Text>().text = playerList[2].playerName;
                viewManager.PlayerRightName.GetComponent<Text>().text = playerList[3].playerName;
                break;
            case 5:
                viewManager.PlayerBottomMidName.SetActive(true);
                viewManager.PlayerLeftName.SetActive(true);
                viewManager.PlayerTopLeftName.SetActive(true);
                viewManager.PlayerTopRightName.SetActive(true);
                viewManager.PlayerRightName.SetActive(true);

                viewManager.PlayerBottomMidName.GetComponent<Text>().text = playerList[0].playerName;
                viewManager.PlayerLeftName.GetComponent<Text>().text = playerList[1].playerName;
                viewManager.PlayerTopLeftName.GetComponent<Text>().text = playerList[2].playerName;
                viewManager.PlayerTopRightName.GetComponent<Text>().text = playerList[3].playerName;
                viewManager.PlayerRightName.GetComponent<Text>().text = playerList[4].playerName;
                break;
            // Six players use bottom-left and bottom-right instead of the bottom-mid label used
            // for every smaller count.
            case 6:
                viewManager.PlayerBottomLeftName.SetActive(true);
                viewManager.PlayerLeftName.SetActive(true);
                viewManager.PlayerTopLeftName.SetActive(true);
                viewManager.PlayerTopRightName.SetActive(true);
                viewManager.PlayerRightName.SetActive(true);
                viewManager.PlayerBottomRightName.SetActive(true);

                viewManager.PlayerBottomLeftName.GetComponent<Text>().text = playerList[0].playerName;
                viewManager.PlayerLeftName.GetComponent<Text>().text = playerList[1].playerName;
                viewManager.PlayerTopLeftName.GetComponent<Text>().text = playerList[2].playerName;
                viewManager.PlayerTopRightName.GetComponent<Text>().text = playerList[3].playerName;
                viewManager.PlayerRightName.GetComponent<Text>().text = playerList[4].playerName;
                viewManager.PlayerBottomRightName.GetComponent<Text>().text = playerList[5].playerName;
                break;
        }

    }

    #endregion

    #region cardManagement

    /// <summary>
    /// index is a position in playerList, not a network id. An "8" card name is appended to
    /// placeholder8 by string concatenation, so repeated 8s accumulate in one string. A "Q" card
    /// either splits the ladies or makes the player a tracked lady holder. Any other value changes
    /// nothing but still caches eventHandler.
    /// </summary>
    [Server]
    public void CardAssignedToPlayer(string cardValue, int index, string cardName)
    {

        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }

        if (cardValue == "8")
        {
            PlayerData tempPlayer = new PlayerData
            {
                playerName = playerList[index].playerName,
                playerId = playerList[index].playerId,
                isReady = playerList[index].isReady,
                playerPos = playerList[index].playerPos,
                placeholderQ = playerList[index].placeholderQ,
                placeholder8 = playerList[index].placeholder8 + cardName,
                isLady = playerList[index].isLady
            };
      
            playerList[index] = tempPlayer;
        }

        if (cardValue == "Q")
        {
             // A player who already holds a Q triggers a split. Both tracked holders lose status
             // and have their Q discarded on clients, both slots return to empty, and the event
             // handler gets the held Q name and the new one.
             if(playerList[index].isLady == true)
            {
                string tempQCard = playerList[index].placeholderQ;
                RemoveLadyStatus(firstLady);
                RemoveLadyStatus(secondLady);
                firstLady = new PlayerData();
                secondLady = new PlayerData();
                eventHandler.SplitTheLadies(tempQCard, cardName);
        
            }
            else
            {
                // if this is the first lady, add them to fist place
                if (firstLady.Equals(default(PlayerData)))
                {
                    firstLady = playerList[index];
                }
                else
                {
                    // if you are in a one lady game and another lady is given
                    if (numberOfLadies == 1)
                    {
                        RemoveLadyStatus(firstLady);
                        firstLady = playerList[index];
                    }
                    // if you are in a two ladies game and more ladies are given
                    else
                    {
                        // With the second slot empty, the new holder fills it. Otherwise the
                        // oldest holder is dropped: if A is first, B second and C receives a Q,
                        // A's card is discarded, B becomes first and C second.
                        if (!firstLady.Equals(default(PlayerData)) && secondLady.Equals(default(PlayerData)))
                        {
                            secondLady = playerList[index];
                        }
                        else
                        {
                            RemoveLadyStatus(firstLady);
                            firstLady = secondLady;
                            secondLady = playerList[index];
                        }
                    }
                }

                // The player's previous Q name is replaced by the new card, and the player is
                // flagged as a lady.
                PlayerData tempPlayer = new PlayerData
                {
                    playerName = playerList[index].playerName,
                    playerId = playerList[index].playerId,
                    isReady = playerList[index].isReady,
                    playerPos = playerList[index].playerPos,
                    placeholderQ = cardName,
                    placeholder8 = playerList[index].placeholder8,
                    isLady = true
                };

                playerList[index] = tempPlayer;
                // Called only on this non-split path, after the list is updated.
                eventHandler.NewLady();
            }
        }

    }

    /// <summary>
    /// Hands a Q card to playerId and updates the holder slots, using currentPlayerId when the
    /// receiver already holds the first slot's lady. In that case currentPlayerId's record takes
    /// the card and the split completes for those two players. Otherwise the receiver's record
    /// takes the card, and the split completes once the second slot is filled. Only the first
    /// record matching playerId is handled.
    /// </summary>
    [Server]
    public void LadyGivenToPlayer(uint playerId, uint currentPlayerId,string cardName)
    {
    // at this point you are in a three lady play. someone has given one player two ladies, they have to give one of them away
      bool forNextPlayer = false;
      for (int i = 0; i < playerList.Count; i++)
      {
        if (playerId == playerList[i].playerId)
        {
                // We need to know how many ladies has the given player
                if (firstLady.Equals(default(PlayerData)))
                {
                    firstLady = playerList[i];
                }
                else
                {
                    // In a one-lady game with the first slot already taken, the slots are left as
                    // they are, but the receiver still gets the card below.
                    if (numberOfLadies == 1)
                    {
                        // nothing to track in a one lady game
                    }
                    // if you are in a two ladies game and more ladies are given
                    else
                    {
                    if (!firstLady.Equals(default(PlayerData)) && secondLady.Equals(default(PlayerData)))
                    {
                        // what if the player has given both ladies to one player?
                        if (firstLady.playerId == playerId)
                        {
                          // find the current player again
                          for (int j = 0; j < playerList.Count; j++)
                          {
                            if (playerList[j].playerId == currentPlayerId)
                            {
                              secondLady = playerList[j];
                              // Setting this flag skips the receiver update below, so the receiver
                              // does not also get this card.
                              forNextPlayer = true;
                              PlayerData tempPlayer = new PlayerData
                              {
                                  playerName = playerList[j].playerName,
                                  playerId = playerList[j].playerId,
                                  isReady = playerList[j].isReady,
                                  playerPos = playerList[j].playerPos,
                                  placeholderQ = cardName,
                                  placeholder8 = playerList[j].placeholder8,
                                  isLady = true
                              };

                            playerList[j] = tempPlayer;
                            // The card object is moved on clients only after the record change,
                            // using the id just written.
                            moveLadyToPlayer(cardName, playerList[j].playerId);
                            eventHandler.LadySplitDone(firstLady.playerId, currentPlayerId);
                            }
                          }
                        }
                        else {
                          secondLady = playerList[i];
                        }
                    }
                    }
            }
            // This path also runs when both slots are already full: the receiver gets the card,
            // and LadySplitDone fires because the second slot is set.
            if (!forNextPlayer)
            {
                PlayerData tempPlayer = new PlayerData
                {
                    playerName = playerList[i].playerName,
                    playerId = playerList[i].playerId,
                    isReady = playerList[i].isReady,
                    playerPos = playerList[i].playerPos,
                    placeholderQ = cardName,
                    placeholder8 = playerList[i].placeholder8,
                    isLady = true
                };

                playerList[i] = tempPlayer;
                moveLadyToPlayer(cardName, playerList[i].playerId);

                if (!secondLady.Equals(default(PlayerData)))
                {
                    eventHandler.LadySplitDone(firstLady.playerId, playerList[i].playerId);
                }
            }
            return;
        }
      }
    }


    // - sending a list to game manager to set game state -
    public List<PlayerData> getPlayerList()
    {
        // Copies the SyncList into a plain List for callers that take a List; the buffer is
        // shared, and a later call overwrites it.
        normalPlayerList.Clear();
        foreach (PlayerData player in playerList)
        {
            normalPlayerList.Add(player);
        }
        return normalPlayerList;
    }
    public PlayerData getPlayerByPlayerId(uint netId)
    {
        foreach (PlayerData player in playerList)
        {
            if(player.playerId == netId)
            {
                return player;
            }
        }
        // An unknown id yields a default record rather than null, so callers must check the fields
        // to detect a miss.
        return new PlayerData();
    }
    #endregion
    /// <summary>
    /// Finds the holder by playerId only, so a stale copy in a slot still reaches the current
    /// record. It discards that player's Q on clients, then clears placeholderQ and isLady.
    /// </summary>
    [Server]
    private void RemoveLadyStatus(PlayerData player)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].playerId == player.playerId)
            {
                // The discard is sent before the record is cleared because it needs the card name
                // still stored in placeholderQ.
                RpcDiscardPlayerCard(playerList[i].placeholderQ);
                PlayerData tempPlayer = new PlayerData
                {
                    playerName = playerList[i].playerName,
                    playerId = playerList[i].playerId,
                    isReady = playerList[i].isReady,
                    playerPos = playerList[i].playerPos,
                    placeholderQ = "",
                    placeholder8 = playerList[i].placeholder8,
                    isLady = false
                };

                playerList[i] = tempPlayer;
                return;
            }
        }
    }

    [ClientRpc]
    private void RpcDiscardPlayerCard(string cardName)
    {
        // The lookup is by GameObject name, so card objects must be named exactly as the card
        // strings stored in records.
        GameObject card = GameObject.Find(cardName);
        card.GetComponent<DragNDrop>().moveToDiscardPile(card);
    }

    [Server]
    private void moveLadyToPlayer(string cardName, uint playerId)
    {
      // The card and player objects are resolved on the server by name and by network id, and the
      // RPC passes them to clients as object references.
      GameObject card = GameObject.Find(cardName);
      GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
    
      foreach (GameObject player in players)
      {
            if (playerId == player.GetComponent<NetworkIdentity>().netId)
            {
                RpcMoveCardToPlayer(card, player);
                break;
            }
      }
    }

    [ClientRpc]
    private void RpcMoveCardToPlayer(GameObject card, GameObject player)
    {
      // Child 0 of the player object serves as the anchor; the card copies both its position and
      // its rotation.
      card.transform.position = player.transform.GetChild(0).position;
      card.transform.rotation = player.transform.GetChild(0).rotation;
    }
}
