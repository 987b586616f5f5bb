/*
 * Runs the card events of a multiplayer card game on Mirror networking. When a card is drawn,
 * EventStarted on the server reads the card's value and shows an announcement. After a delay it
 * opens windows on clients or starts a minigame. Client-side wrapper methods forward players'
 * choices through the local player's PlayerManager, and server methods here such as PlaceVote,
 * AnswerGiven and PlaceHorseBet mark progress in eventPlayerData and collect losers in
 * losingPlayers. Most events close in EventEnded, which announces results, updates statistics and
 * lady drinks, clears the per-event state, advances the turn and counts down the deck.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using System;
using System.Linq;

public class EventHandler : NetworkBehaviour
{
    //multiplayer stuff
    public bool eventInProgress;
    /// <summary>
    /// Net id of the player who called bust in the categories game; BustAgreementGiven makes this
    /// player lose when too few players agree.
    /// </summary>
    private uint busterId;
    /// <summary>
    /// Player id picked first during a lady split; AssignLady uses it to refuse giving the second
    /// lady to the same player.
    /// </summary>
    private uint firstChosenLady;

    TheLadyScript theLady;
    private Announcements announcements;
    private UILobby lobby;
    private SlapperButton slapperButton;
    private ViewManager viewManager;
    private SceneMgr sceneManager;
    private KingRuleManager kingRules;
    private Waterfall waterfall;
    private Pyramid pyramid;
    private Categories categoryScript;
    private Statistics statistics;

    //General settings
    private string cardSuit, cardValue, cardName;
    private string announcementText;

    private int playerAmount;
    private int currentPlayer;
    private GameObject currentPlayerGameObj;

    private GameObject[] players;
    private int player2, player3;
    private string playerName, player2Name, player3Name;

    private PlayerData currentPlayerData;
    /// <summary>
    /// Entry in eventPlayerData for the turn player, taken at event start; used by cases that make
    /// the turn player lose, by NewLady and by the KingRule text.
    /// </summary>
    private EventPlayerInfo currentplayerEventData;
    /// <summary>
    /// Connections resolved from the Player-tagged objects by netId. currentConnection receives the
    /// turn player's windows, the player2 and player3 connections serve only the 1-2-3 card, and
    /// playerConnection is rewritten for each recipient in ShowTargetedAnnouncement.
    /// </summary>
    private NetworkConnection currentConnection, player2Connection, player3Connection, playerConnection;
    /// <summary>
    /// Connections of everyone except the turn player, rebuilt at each event start; the categories
    /// flow sends them the waiting and chosen-category messages.
    /// </summary>
    List<NetworkConnection> otherPlayerConns = new List<NetworkConnection>();

    private PlayerManager playerManager;

    /// <summary>
    /// Per-player progress for the running event, kept in lobby order. That order decides who comes
    /// next in categories and waterfall, wrapping from the last entry to the first.
    /// </summary>
    List<EventPlayerInfo> eventPlayerData = new List<EventPlayerInfo>();
    List<string> playerNames = new List<string>();
    /// <summary>
    /// Lady names handed over by SplitTheLadies; AssignLady empties each one once it is given, and
    /// an empty splitlady1 tells it the first pick is already done.
    /// </summary>
    private string splitlady1 = "", splitlady2 = "";

    //EventSpecificData
    private int waterfallPlayersLeft;
    /// <summary>
    /// Net id of a card 8 held by a player, kept so the Slapper ending can tell clients that card
    /// is finished.
    /// </summary>
    private uint maneeriCardId;
    private string chosenCategory;
    /// <summary>
    /// Net id of the player who must answer next in categories; set to 0 when the categories event
    /// ends.
    /// </summary>
    private uint playerInTurn;
    /// <summary>
    /// Players who lose the current event, filled by the event handlers and read by EventEnded.
    /// EventEnded indexes entries 0, 1 and 2 for some events and clears the list afterwards.
    /// </summary>
    List<EventPlayerInfo> losingPlayers = new List<EventPlayerInfo>();
    /// <summary>
    /// Ties counted in the current vote; the second tie switches to a random loser, and EventEnded
    /// resets the count for Voting.
    /// </summary>
    int revotingAmount = 0;
    /// <summary>
    /// Flag and stopwatch for the waterfall: CountdownStarted starts it, and CountdownCanceled and
    /// the last waterfall turn stop it.
    /// </summary>
    bool timerActive = false;
    float currentTime = 0f;
    /// <summary>
    /// True while a slapper started by ManeeriStarted runs, so that EventEnded notifies clients
    /// about that card.
    /// </summary>
    private bool maneeriSlapper = false;
    /// <summary>
    /// Drinks each lady receives when an event makes ladies drink; also the count shown in each
    /// lady's own window.
    /// </summary>
    private int ladyDrinkAmount = 2;
    /// <summary>
    /// Seconds that ShowEventAnnouncement waits before it runs an event's follow-up action.
    /// </summary>
    float announcementTimer = 4f; //measure the announcement.
    /// <summary>
    /// Drinks per broken rule in ProcessSnitching; the target is told amount times this, so 2
    /// breaks give 6.
    /// </summary>
    private int ruleBreakDrinks = 3;

    /// <summary>
    /// Looks up the scene's components once. NetworkClient.connection.identity must already be the
    /// local player here, because its PlayerManager is the route for every client-side wrapper
    /// method below.
    /// </summary>
    void Awake()
    {
        theLady = FindObjectOfType<TheLadyScript>();
        announcements = FindObjectOfType<Announcements>();
        lobby = FindObjectOfType<UILobby>();
        viewManager = FindObjectOfType<ViewManager>();
        slapperButton = FindObjectOfType<SlapperButton>();
        sceneManager = FindObjectOfType<SceneMgr>();
        kingRules = FindObjectOfType<KingRuleManager>();
        var player = NetworkClient.connection.identity;
        playerManager = player.GetComponent<PlayerManager>();
        waterfall = FindObjectOfType<Waterfall>();
        pyramid = FindObjectOfType<Pyramid>();
        categoryScript = FindObjectOfType<Categories>();
        statistics = FindObjectOfType<Statistics>();

        // Refreshed again in EventStarted before each event's netId lookups.
        players = GameObject.FindGameObjectsWithTag("Player");
    }
    void Start()
    {
        // Builds one blank progress entry per lobby player, in lobby order. Later code replaces
        // entries but never adds or removes them, so every player must already be in
        // lobby.playerList when Start runs.
        foreach(PlayerData PlayerData in lobby.playerList)
        {
            eventPlayerData.Add(new EventPlayerInfo { playerName = PlayerData.playerName, playerId = PlayerData.playerId, completed = false, suit = "", targetPlayer = 0, votesReceived = 0, agreed = false});
        }
    }

    /// <summary>
    /// Returns null when the id is not spawned on this side or when its identity is gone.
    /// </summary>
    private GameObject findGOByNetId(uint objectId) //we pass the objectId and attempt to find the gameobject that matches that id.
    {
        return NetworkClient.spawned.TryGetValue(objectId, out NetworkIdentity identity) && identity != null ? identity.gameObject : null;
    }
    /// <summary>
    /// Shows the card announcement, waits announcementTimer seconds (4 by default), then runs the
    /// event's follow-up action; a null callback is skipped.
    /// </summary>
    IEnumerator ShowEventAnnouncement(uint objectId, string announcementText, Action callback)
    {
        announcements.AnnounceCard(objectId, announcementText);
        yield return new WaitForSeconds(announcementTimer);
        callback?.Invoke();
        StopCoroutine("ShowEventAnnouncement");

    }

    /// <summary>
    /// Because requiresAuthority is false, any client can send this. The eventInProgress check in
    /// EventStarted is what keeps a second card from starting an overlapping event.
    /// </summary>
    [Command(requiresAuthority = false)] //we call this on the client side NOT on the server. this means that we pass down the task to server to execute, it might not be ideal for certain commands.
    public void CmdEventStarted(uint objectId) //execute command
    {
        EventStarted(objectId); //execute code on server
    }

    [Server] //this method is run on the server.
    public void EventStarted(uint objectId)
    {
        // Stays null unless a case sets a follow-up; case 4 sets none and starts the slapper at
        // once.
        Action action = null;

        // A card drawn while an event runs is ignored rather than queued, so only one card event
        // runs at a time.
        if (eventInProgress == true)
        {
            return;
        }
        // Cards that are not spawned or that lack Selectable return before eventInProgress is set,
        // so they do not lock out later events.
        var card = findGOByNetId(objectId);
        if (card == null || card.GetComponent<Selectable>() == null)
        {
            return;
        }
        eventInProgress = true;
        cardSuit = card.GetComponent<Selectable>().suit;
        cardValue = card.GetComponent<Selectable>().valueString;
        cardName = card.name;
        Debug.Log("starting event for card: " + cardName);
        // theLady.playerTurn is used as an index into lobby.playerList, so the lady script's turn
        // order and the lobby list must line up.
        playerAmount = theLady.playerAmount;
        currentPlayer = theLady.playerTurn; //get reference to who is the current player (index of the list in ladyscript)
        currentPlayerData = lobby.playerList[currentPlayer]; // get the playerObject from the list
        players = GameObject.FindGameObjectsWithTag("Player");
        currentplayerEventData = eventPlayerData.Find(i => i.playerId == currentPlayerData.playerId);
        // The turn player's connection and object are picked out by netId. Every other
        // Player-tagged object's connection goes into otherPlayerConns, which is cleared first so
        // entries from earlier events do not pile up.
        otherPlayerConns.Clear();
        foreach (GameObject go in players)
        {
            if (currentPlayerData.playerId == go.GetComponent<NetworkIdentity>().netId)
            {
                currentConnection = go.GetComponent<NetworkIdentity>().connectionToClient;
                currentPlayerGameObj = go;
            }
            else
            {
                otherPlayerConns.Add(go.GetComponent<NetworkIdentity>().connectionToClient);
            }
        }
        // Each card value maps to one event. Most cases show the announcement and hand the rest of
        // the work to ShowEventAnnouncement's callback.
        switch (cardValue)
        {
            case "A":
                announcementText = currentPlayerData.playerName + ", pick a player to drink 3.";
                // A: the turn player picks someone to drink 3 in the GiveDrinks window;
                // DrinksGiven records the chosen player as loser and ends the event with
                // GiveDrinks.
                action = () => { TargetShowWindow(currentConnection, "GiveDrinks", 3, ""); };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "2":
                announcementText = currentPlayerData.playerName + ", Drink 3";
                // 2: the turn player is the loser at once, and EventEnded runs with DirectDrinks
                // after the announcement delay.
                losingPlayers.Add(currentplayerEventData);
                action = () => { EventEnded("DirectDrinks", 3); };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "3":
                // Picks the next two seats after the turn player, wrapping to index 0. With 4
                // players and currentPlayer 3, player2 is 0 and player3 is 1. With 2 players,
                // player3 wraps back to the turn player.
                if (currentPlayer < playerAmount - 1)
                {
                    player2 = currentPlayer + 1;
                }
                else
                {
                    player2 = 0;
                }

                if (player2 < playerAmount - 1)
                {
                    player3 = player2 + 1;
                }
                else
                {
                    player3 = 0;
                }
                player2Name = lobby.playerList[player2].playerName;
                player3Name = lobby.playerList[player3].playerName;
                announcementText = "1-2-3, starting from " + currentPlayerData.playerName;
                // Finds the two other players' connections by matching netIds against the tagged
                // objects.
                foreach (GameObject go in players)
                {
                    if (lobby.playerList[player2].playerId == go.GetComponent<NetworkIdentity>().netId)
                    {
                        player2Connection = go.GetComponent<NetworkIdentity>().connectionToClient;
                    }
                    if (lobby.playerList[player3].playerId == go.GetComponent<NetworkIdentity>().netId)
                    {
                        player3Connection = go.GetComponent<NetworkIdentity>().connectionToClient;
                    }
                }

                action = () =>
                {

                    // Losers are added in 1-2-3 order because EventEnded gives drinks by index:
                    // loser 0 drinks 1, loser 1 drinks 2 and loser 2 drinks 3.
                    losingPlayers.Add(currentplayerEventData);
                    losingPlayers.Add(eventPlayerData.Find(i => i.playerId == lobby.playerList[player2].playerId));
                    losingPlayers.Add(eventPlayerData.Find(i => i.playerId == lobby.playerList[player3].playerId));

                    // Each of the three gets a window with their own count; EventEnded then shows
                    // one more window to each loser.
                    TargetShowWindow(currentConnection, "ReceiveDrinks", 1, "");
                    TargetShowWindow(player2Connection, "ReceiveDrinks", 2, "");
                    TargetShowWindow(player3Connection, "ReceiveDrinks", 3, "");

                    EventEnded("123", 3);
                };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "4":
                announcementText = "Slapper!";
                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    // 4: every progress entry is reset so that SlapperPlayerDone can tell who has
                    // not pressed yet.
                    eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = false, suit = "", targetPlayer = 0, votesReceived = 0, agreed = false };
                }
                RpcStartSlapper();
                // This announcement goes out without the delay, at the same moment the slapper
                // starts on clients.
                announcements.AnnounceCard(objectId, announcementText);
                break;

            case "5":
                // 5: suit D or H lets the turn player give 5 drinks; any other suit makes them
                // drink 5.
                if (cardSuit == "D" || cardSuit == "H")
                {
                    announcementText = currentPlayerData.playerName + ", pick a player to drink 5.";
                    action = () => { TargetShowWindow(currentConnection, "GiveDrinks", 5, ""); };
                    StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                }
                else
                {
                    announcementText = currentPlayerData.playerName + ", Drink 5";
                    losingPlayers.Add(currentplayerEventData);
                    action = () => { EventEnded("DirectDrinks", 5); };
                    StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                }
                break;


            case "6":
                announcementText = currentPlayerData.playerName + ", pick a category!";
                // Answers from an earlier categories round are cleared before the new round
                // starts.
                categoryScript.ClearAnswers();
                action = () =>
                {
                    TargetShowWindow(currentConnection, "Categories", 3, "");
                    // playerInTurn is set only once the delayed action runs; UpdateEvent and
                    // CategoryTimeOut both read it.
                    playerInTurn = currentPlayerData.playerId;
                    foreach (NetworkConnection conn in otherPlayerConns)
                        {
                            // Reassigning announcementText here does not change the main
                            // announcement, which the coroutine was already given.
                            announcementText = "Waiting for " + currentPlayerData.playerName + " to choose a category";
                            announcements.TargetAnnouncement(conn, announcementText, false);
                        }
                    };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "7":
                announcementText = "Player " + currentPlayerData.playerName + " gets to start the Waterfall";
                // Sets the turns still to be ended to player count minus one. With 4 players, the
                // third call to WaterfallTurnEnded finishes the waterfall.
                waterfallPlayersLeft = eventPlayerData.Count - 1;
                action = () =>
                {
                    // Every client gets the start player's index, but only the turn player's
                    // client gets the start button.
                    RpcStartWaterfall(currentPlayer);
                    TargetGiveWaterfallStartButton(currentConnection);
                };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "8":
                announcementText = currentplayerEventData.playerName + " gets a slapper card! Use it wisely";
                action = () =>
                {
                    // Cards 8 and Q give the card to the turn player and clear eventInProgress in
                    // the callback instead of going through EventEnded. As a result these cards do
                    // not advance the turn, lower cardsLeftInDeck or clear losingPlayers here.
                    AssignCardToPlayer(cardValue, currentPlayer, cardName, card.GetComponent<NetworkIdentity>().netId, currentPlayerGameObj);
                    eventInProgress = false;
                };
                Debug.Log("starting coroutine");
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "9":
                announcementText = "Get ready to place your bets! It's time to race!";
                // 9: entries are reset so that PlaceHorseBet can track who has bet; SceneMgr
                // starts the race scene itself.
                for(int i = 0; i < eventPlayerData.Count; i++)
                {
                    eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = false, suit = "", targetPlayer = 0, votesReceived = 0, agreed = false };
                }

                action = () =>
                {
                    sceneManager.StartRaceScene();
                };
                Debug.Log("starting coroutine");
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "10":
                announcementText = currentPlayerData.playerName + " gets to play Pyramid";
                // 10: the turn player is registered as the loser in advance, so the pyramid result
                // is reported for them at index 0.
                foreach(EventPlayerInfo eventPlayerInfo in eventPlayerData)
                {
                    if(eventPlayerInfo.playerId == currentPlayerData.playerId)
                    {
                        losingPlayers.Add(eventPlayerInfo);
                        break;
                    }
                }
                action = () =>
                {
                    pyramid.startPyramid(currentConnection);
                };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "J":
                announcementText = "Let the voting begin!";
                action = () => {
                    // J: the voting window opens on every client; PlaceVote counts the ballots.
                    RpcShowWindow("Voting", 3);
                };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "Q":
                announcementText = "A new Lady is in the house!";
                action = () =>
                {
                    AssignCardToPlayer(cardValue, currentPlayer, cardName, card.GetComponent<NetworkIdentity>().netId, currentPlayerGameObj);
                    eventInProgress = false;
                };
                Debug.Log("starting coroutine");
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

            case "K":
                announcementText = "Give us a new rule, King " + currentPlayerData.playerName + "!";
                action = () =>
                {
                    // K: the turn player writes a rule, and AddNewRule ends the event with zero
                    // drinks.
                    TargetShowWindow(currentConnection, "KingRule", 0, "");
                };
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, action));
                break;

        }
    }


    /// <summary>
    /// Moves the card onto the player's placeholder on every client and records the assignment in
    /// the lobby.
    /// </summary>
    private void AssignCardToPlayer(string cardValue, int currentPlayer, string cardName, uint cardId, GameObject currentPlayerGameObj)
    {
        RpcPlaceCardInPlaceholder(cardId, cardValue, currentPlayerGameObj);
        lobby.CardAssignedToPlayer(cardValue, currentPlayer, cardName);
    }

    /// <summary>
    /// Opens the same window on every client, looking the view manager up again if the cached
    /// reference is missing.
    /// </summary>
    [ClientRpc]
    void RpcShowWindow(string eventType, int amount)
    {
        if (!viewManager) { viewManager = FindObjectOfType<ViewManager>(); }
        viewManager.ShowWindow(eventType, amount, "");
    }

    /// <summary>
    /// Mirror runs this only on the client that owns target; the parameter only selects the
    /// connection.
    /// </summary>
    [TargetRpc]
    void TargetShowWindow(NetworkConnection target, string eventType, int amount, string input)
    {
        if (!viewManager) { viewManager = FindObjectOfType<ViewManager>(); }
        viewManager.ShowWindow(eventType, amount, input);
    }

    /// <summary>
    /// Closes an event in a fixed order. The switch builds the shared text, the log entry and the
    /// loser's own message. Lady drinks come next, then the announcement and one FailedTask window
    /// per loser with totalDrinks recorded. After that it clears the losers and progress, logs the
    /// entry, moves to the next player and takes one card off the deck. drinks defaults to 3.
    /// </summary>
    [Server]
    public void EventEnded(string eventType, int drinks = 3, string eventInfo = "")
    {
        string infoText = "";
        string historyLogEntry = "";
        string personalAnnouncementText = "";
        bool ladiesHaveToDrink = false;
        // Most cases read losingPlayers[0], so callers must add at least one loser first. Race,
        // Waterfall and KingRule are the exceptions.
        switch (eventType)
        {
            case "Slapper":
                ladiesHaveToDrink = true;
                infoText = losingPlayers[0].playerName + " was the slowest. Drink " + drinks;
                // Only a slapper started by ManeeriStarted notifies clients that its card is
                // finished. The flag is reset so a later card-4 slapper does not notify them.
                if (maneeriSlapper)
                {
                    RpcManeeriFinished(maneeriCardId);
                    maneeriSlapper = false;
                }
                historyLogEntry += "Slapper: " + losingPlayers[0].playerName + " drinks " + drinks;
                personalAnnouncementText = "You were the slowest. Drink " + drinks;
                break;

            case "Race":
                if (losingPlayers.Count > 0)
                {
                    ladiesHaveToDrink = true;
                    historyLogEntry += "Race losers: ";
                    for (int j = 0; j < losingPlayers.Count; j++)
                    {
                        // Example: losers A and B give infoText "A,\r\nB,\r\nyou lost the bet.
                        // Drink 3" and the log entry "Race losers: A,B. Drink 3".
                        infoText = infoText + losingPlayers[j].playerName + ",\r\n";
                        if (j == losingPlayers.Count - 1)
                        {
                            historyLogEntry += losingPlayers[j].playerName + ".";
                        }
                        else
                        {
                            historyLogEntry += losingPlayers[j].playerName + ",";
                        }
                    }
                    infoText = infoText + "you lost the bet. Drink " + drinks;
                    historyLogEntry += " Drink " + drinks;
                    personalAnnouncementText = "You lost the bet. Drink " + drinks;
                }
                else
                {
                    infoText += "Everyone got it right!";
                    historyLogEntry += "Race: Everyone got it right!";
                }
                break;
            case "GiveDrinks":
                // A player may pick themselves, which only changes the public text.
                if (currentPlayerData.playerId == losingPlayers[0].playerId)
                {
                    infoText = infoText + currentPlayerData.playerName + " has given " + drinks + " drinks to.. themselves?\r\nI guess they are thirsty.";
                }
                else
                {
                    infoText = infoText + currentPlayerData.playerName + " has given " + drinks + " drinks to " + losingPlayers[0].playerName + ".\r\nEnjoy!";
                }
                historyLogEntry += currentPlayerData.playerName + " gave " + drinks + " drinks to " + losingPlayers[0].playerName;
                // Given and received drink stats are recorded only in this case; the loser's
                // totalDrinks is added in the loop below.
                statistics.UpdateStats(currentPlayerData.playerId, "drinksGiven", drinks);
                statistics.UpdateStats(losingPlayers[0].playerId, "drinksReceived", drinks);
                statistics.UpdateInteractions(currentPlayerData.playerId, losingPlayers[0].playerId, "giveDrinks", drinks);
                personalAnnouncementText = currentPlayerData.playerName + " gave you " + drinks + " drinks.";
                break;

            case "Voting":
                infoText = infoText + losingPlayers[0].playerName + ",\r\n";
                // A revotingAmount of 2 means CheckVoteResults picked the loser at random after
                // the second tie.
                if (revotingAmount < 2)
                {
                    infoText += "you received the most votes. Drink " + drinks;
                    historyLogEntry += losingPlayers[0].playerName + " was voted to drink " + drinks;
                    personalAnnouncementText = "You received the most votes. Drink " + drinks;
                }
                else
                {
                    infoText += "you were chosen randomly because of everyone's incompetency to get a proper vote out. Drink " + drinks;
                    historyLogEntry += losingPlayers[0].playerName + " was chosen randomly to drink " + drinks;
                    personalAnnouncementText = "You were randomly selected. Drink " + drinks;
                }
                // Reset so that the next vote starts with no ties counted.
                revotingAmount = 0;

                break;

            case "123":
                // 123 needs exactly three losers in order; each loser's drink count is set later
                // from their index.
                infoText = losingPlayers[0].playerName + " Drink 1,\r\n";
                infoText = infoText + losingPlayers[1].playerName + " Drink 2,\r\n";
                infoText = infoText + losingPlayers[2].playerName + " Drink 3";
                historyLogEntry += "1,2,3 drinks to " + losingPlayers[0].playerName + ", " + losingPlayers[1].playerName + ", " + losingPlayers[2].playerName;
                break;

            case "TheLady":
                infoText = losingPlayers[0].playerName + " has become a Lady! \r\n";
                infoText += "May the booze be with you!";
                historyLogEntry += losingPlayers[0].playerName + " has become a Lady!";
                personalAnnouncementText = "Congratulations! You're now a Lady!";
                break;

            case "SplitLadies":
                infoText = losingPlayers[0].playerName + " has become the older Lady and \r\n";
                infoText = infoText + losingPlayers[1].playerName + " is now the younger Lady.\r\n";
                infoText += "May the booze be with you!";
                // Index 0 is the older lady because LadySplitDone inserts the first lady at the
                // front of the list.
                historyLogEntry += currentPlayerData.playerName + " split ladies to " + losingPlayers[0].playerName + " and " + losingPlayers[1].playerName;
                personalAnnouncementText = currentPlayerData.playerName + " has made you a Lady! Enjoy!";
                break;

            case "Waterfall":
                // Rounds to two decimals, so 12.3456 seconds becomes 12.35.
                float roundedTime = Mathf.Round(currentTime * 100f) / 100f;
                infoText = "This waterfall took " + roundedTime + " seconds.";
                historyLogEntry += "Waterfall started by " + currentPlayerData.playerName + " took " + roundedTime + " seconds.";
                // The stopwatch restarts from zero for the next waterfall.
                currentTime = 0;
                break;

            case "Pyramid":
                ladiesHaveToDrink = true;
                // The public text depends on the total: under 5 (for example 4) is lucky, over 20
                // (for example 21) is R.I.P., and 5 through 20 get the plain message.
                if (drinks < 5)
                {
                    infoText = losingPlayers[0].playerName + " got through with " + drinks + " drinks. Lucky bastard!";
                }
                else if (drinks > 20)
                {
                    infoText = losingPlayers[0].playerName + " earned " + drinks + " drinks. R.I.P.";
                }
                else
                {
                    infoText = losingPlayers[0].playerName + " has cleared the Pyramid and was rewarded with " + drinks + " drinks.";
                }
                historyLogEntry += losingPlayers[0].playerName + " played the Pyramid for " + drinks;
                personalAnnouncementText = "Good job! You earned " + drinks + " drinks!";
                break;

            case "DirectDrinks":
                infoText += losingPlayers[0].playerName + " gets to drink " + drinks;
                historyLogEntry += losingPlayers[0].playerName + " had to drink " + drinks;
                personalAnnouncementText = "Tough luck. Drink " + drinks;
                break;

            case "KingRule":
                infoText = infoText + "King " + currentplayerEventData.playerName + " has degreed a new rule: \r\n";
                infoText += eventInfo;
                historyLogEntry = historyLogEntry + "King " + currentplayerEventData.playerName + " added a new rule.";
                break;

            case "Categories":
                ladiesHaveToDrink = true;
                // Hides the bust button on all clients and sets playerInTurn to 0 so that no one
                // counts as answering.
                RpcDisableBustButton();
                infoText = infoText + losingPlayers[0].playerName + " could not keep it up and gets to drink " + drinks;
                playerInTurn = 0;
                categoryScript.ClearAnswers();
                historyLogEntry += losingPlayers[0].playerName + " lost in the categories and had to drink " + drinks;
                personalAnnouncementText = "You lost. Drink " + drinks;
                break;
        }

        // Statistics may be looked up late here, before AssignLadyDrinks and the loop below use
        // it.
        if (!statistics)
        {
            statistics = FindObjectOfType<Statistics>();
        }
        // roundOver is true here, so every lady's roundsAsLady rises at each event end, even when
        // ladies do not drink. The extra line is added only when a lady exists and the event makes
        // ladies drink.
        bool ladiesAssigned = AssignLadyDrinks(ladiesHaveToDrink, drinks, true);
        if (ladiesAssigned && ladiesHaveToDrink)
        {
            infoText += "\r\nAnd the ladies drink " + ladyDrinkAmount + "!";
        }
        ladiesHaveToDrink = false;


        announcements.MakeAnnouncement("EventEnded", infoText);
        // Each loser is matched to a Player-tagged object by netId to reach their client. A loser
        // with no matching object still gets totalDrinks but no window.
        for (int i = 0; i < losingPlayers.Count; i++)
        {
            if (eventType == "123")
            {
                // For 123 the count comes from the loser's position: indexes 0, 1 and 2 drink 1, 2
                // and 3.
                drinks = i + 1;
                personalAnnouncementText = "1-2-3: Drink " + drinks;
            }
            statistics.UpdateStats(losingPlayers[i].playerId, "totalDrinks", drinks);
            foreach (GameObject go in players)
            {
                if (losingPlayers[i].playerId == go.GetComponent<NetworkIdentity>().netId)
                {
                    var connToClient = go.GetComponent<NetworkIdentity>().connectionToClient;
                    TargetShowWindow(connToClient, "FailedTask", drinks, personalAnnouncementText);
                    break;
                }
            }
        }
        // Clearing here lets the next event start with no losers and blank progress.
        losingPlayers.Clear();
        clearEventPlayerData();
        RpcUpdateEventLog(historyLogEntry);

        // The turn advances and a card is removed only here. When the count reaches exactly 0,
        // every client shows the final ranking.
        theLady.SetNextPlayer();
        theLady.cardsLeftInDeck = theLady.cardsLeftInDeck - 1;
        eventInProgress = false;

        if (theLady.cardsLeftInDeck == 0)
        {
            List<PlayerStats> playerStats = statistics.GetPlayerStatistics();
            RpcShowGameOverScreen(playerStats); // This method will be called on clients to show the game over screen with the ranking
        }
    }

    /// <summary>
    /// Runs on every client with the ranking sent from the server.
    /// </summary>
    [ClientRpc]
    private void RpcShowGameOverScreen(List<PlayerStats> playerStats)
    {
        viewManager.ShowGameOverScreen(playerStats);
    }

    /// <summary>
    /// Walks the lobby's players and handles each lady. A lady who is also a loser gets the event's
    /// drinks credited as lady drinks, since EventEnded adds her totalDrinks. When ladiesDrink is
    /// true, a lady who is not a loser gets ladyDrinkAmount added to both counts, and every lady
    /// gets the drink window. Returns whether any lady exists.
    /// </summary>
    [Server]
    private bool AssignLadyDrinks(bool ladiesDrink, int drinks, bool roundOver)
    {
        bool ladiesExist = false;
        List<PlayerData> localPlayerList = lobby.getPlayerList();
        foreach (PlayerData player in localPlayerList)
        {
            if (player.isLady == true)
            {
                if (roundOver)
                {
                    statistics.UpdateStats(player.playerId, "roundsAsLady", 1);
                }
                ladiesExist = true;
                // Losing ladies are found by id in losingPlayers; their drinksAsLady update
                // happens even when ladiesDrink is false.
                bool lady_lost = false;
                foreach (EventPlayerInfo eventPlayerInfo in losingPlayers)
                {
                    if (eventPlayerInfo.playerId == player.playerId)
                    {
                        Debug.Log("Lady was a loser. Only updating drinks as lady");
                        lady_lost = true;
                        statistics.UpdateStats(player.playerId, "drinksAsLady", drinks);
                        break;
                    }
                }
                if (ladiesDrink)
                {
                    if (lady_lost == false)
                    {
                        Debug.Log("Lady was not a loser. giving drinks here");
                        statistics.UpdateStats(player.playerId, "drinksAsLady", ladyDrinkAmount);
                        statistics.UpdateStats(player.playerId, "totalDrinks", ladyDrinkAmount);
                    }

                    foreach (GameObject go in players)
                    {
                        if (player.playerId == go.GetComponent<NetworkIdentity>().netId)
                        {
                            var connToClient = go.GetComponent<NetworkIdentity>().connectionToClient;
                            TargetShowWindow(connToClient, "FailedTask", ladyDrinkAmount, "Ladies drink up! " + ladyDrinkAmount + " drinks!");
                            break;
                        }
                    }
                }
            }
        }
        return ladiesExist;
    }
    /// <summary>
    /// Sends progress text during events that several players take part in. For Slapper, HorseBets
    /// and Voting, players who are done get the list of those still pending, and unfinished players
    /// get nothing. GiveDrinks goes to everyone through MakeAnnouncement.
    /// </summary>
    [Server]
    private void UpdateEvent(string eventType) //just to add people to the 'announcement'.
    {
        string infoText;
        // Holds up to five recipient ids; slots that are not filled stay 0.
        uint[] playerIds = new uint[5];
        int indexCounter = 0;
        switch (eventType)
        {
            case "Slapper":
                infoText = "Waiting for player(s): \r\n";
                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (!eventPlayerData[i].completed)
                    {
                        infoText = infoText + eventPlayerData[i].playerName + "\r\n";
                    }
                    else
                    {
                        playerIds[indexCounter] = eventPlayerData[i].playerId;
                        indexCounter++;
                    }
                }
                infoText += "to find the button...";
                ShowTargetedAnnouncement(playerIds, infoText, false);
                break;
            
            case "HorseBets":
                infoText = "Waiting for player(s): \r\n";
                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (!eventPlayerData[i].completed)
                    {
                        infoText = infoText + eventPlayerData[i].playerName + "\r\n";
                    }
                    else
                    {
                        playerIds[indexCounter] = eventPlayerData[i].playerId;
                        indexCounter++;
                    }
                }
                infoText += "to place their bets...";
                ShowTargetedAnnouncement(playerIds, infoText, false);
                break;

            case "GiveDrinks":
                infoText = "Waiting for " + currentPlayerData.playerName + " to give drinks.";
                announcements.MakeAnnouncement("EventProgress", infoText);
                break;

            case "Voting":
                infoText = "Waiting for player(s): \r\n";
                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (!eventPlayerData[i].completed)
                    {
                        infoText = infoText + eventPlayerData[i].playerName + "\r\n";
                    }
                    else
                    {
                        playerIds[indexCounter] = eventPlayerData[i].playerId;
                        indexCounter++;
                    }
                }
                infoText += "to vote...";
                ShowTargetedAnnouncement(playerIds, infoText, false);
                break;
                
            case "Categories":
                // Categories: everyone except the player in turn gets the waiting text, the last
                // answer and a visible bust button.
                int secondindexCounter = 0;
                string targetPlayerName = "";
                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (eventPlayerData[i].playerId == playerInTurn)
                    {
                        targetPlayerName = eventPlayerData[i].playerName;


                    }
                    else
                    {
                        playerIds[secondindexCounter] = eventPlayerData[i].playerId;
                        secondindexCounter++;
                    }
                }
                infoText = "Waiting for " + targetPlayerName + " to answer. \r\n";
                infoText = infoText + "Last answer was: " + categoryScript.GetLastAnswer();
                ShowTargetedAnnouncement(playerIds, infoText, true);
                break;
                
        }
    }

    /// <summary>
    /// Matches each Player-tagged object's netId against the array and sends at most one
    /// announcement per object.
    /// </summary>
    private void ShowTargetedAnnouncement(uint[] playerIdArray, string announcement, bool showBustButton)
    {
        foreach (GameObject go in players)
        {
            for (int i = 0; i < playerIdArray.Length; i++)
            {
                if (playerIdArray[i] == go.GetComponent<NetworkIdentity>().netId)
                {
                    playerConnection = go.GetComponent<NetworkIdentity>().connectionToClient;
                    announcements.TargetAnnouncement(playerConnection, announcement, showBustButton);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Closes the waiting announcement on all clients once everyone has bet or voted.
    /// </summary>
    [ClientRpc]
    void RpcEndAnnouncement()
    {
        viewManager.EndAnnouncement();
    }

    /// <summary>
    /// Runs on every client, and Mirror resolves the GameObject argument through its
    /// NetworkIdentity. Card 8 goes to child 1 of the player object and is marked as placed, Q goes
    /// to child 0, and other values move nothing.
    /// </summary>
    [ClientRpc]
    public void RpcPlaceCardInPlaceholder(uint objectId, string cardValue, GameObject currentPlayerGameObj)
    {
        var card = findGOByNetId(objectId); //we pass the objectId and attempt to find the gameobject that matches that id.
        if (cardValue == "8") //THE MANEERI CARD
        {
            card.transform.position = currentPlayerGameObj.transform.GetChild(1).position; //the position of the ManeeriPlaceholder in the Player object
            card.transform.rotation = currentPlayerGameObj.transform.GetChild(1).rotation;
            card.GetComponent<Maneeri>().cardInPlaceholder = true;
        }
        else if (cardValue == "Q") //THE LADY CARD
        {
            card.transform.position = currentPlayerGameObj.transform.GetChild(0).position; //the position of the ladyoplaceholder in the Player object
            card.transform.rotation = currentPlayerGameObj.transform.GetChild(0).rotation;
        }
    }

    [ClientRpc]
    void RpcUpdateEventLog(string eventLogEntry)
    {
        viewManager.UpdateEventLog(eventLogEntry);
    }
    /// <summary>
    /// Every client builds and shows the slapper; SlapperPlayerDone takes each press on the server.
    /// </summary>
    [ClientRpc]
    void RpcStartSlapper()
    {
        slapperButton.GenerateSlapper();
        slapperButton.ShowCanvas();
    }

    /// <summary>
    /// Marks the caller as done and checks everyone else. The caller whose press leaves no one else
    /// unfinished is the loser: if A, B and C press in that order, C loses. Each call rescans the
    /// whole list.
    /// </summary>
    [Server]
    public void SlapperPlayerDone(uint playerId)
    {
        bool lastPerson = true;
        EventPlayerInfo currentPlayer = new EventPlayerInfo();
        {
            for (int i = 0; i < eventPlayerData.Count; i++)
            {
                if (eventPlayerData[i].playerId == playerId)
                {
                    // Entries are replaced with a fresh value rather than edited in place; every
                    // progress change in this class follows this pattern.
                    eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = true, suit = "", targetPlayer = 0, votesReceived = 0, agreed = false };
                    currentPlayer = eventPlayerData[i];
                }
                else
                {
                    if (!eventPlayerData[i].completed)
                    {
                        lastPerson = false;
                    }
                }
            }
            // If the id is not in the list and everyone else is done, the default EventPlayerInfo
            // created above is added as the loser.
            if (lastPerson)
            {
                losingPlayers.Add(currentPlayer);
                EventEnded("Slapper");
            }
            else
            {
                UpdateEvent("Slapper");
            }
        }
    }

    /// <summary>
    /// Client-side: forwards the chosen suit through the local player's PlayerManager, which was
    /// fetched in Awake.
    /// </summary>
    public void PlaceBets(string suit)
    {
        playerManager.CmdPlaceBets(suit);
    }

    /// <summary>
    /// Stores the bet suit in the caller's entry. When no one else is left the waiting announcement
    /// closes; otherwise the waiting list is refreshed. raceEndedResults later reads these suits.
    /// </summary>
    [Server]
    public void PlaceHorseBet(uint playerId, string suit)
    {
        bool lastPerson = true;
        EventPlayerInfo currentPlayer = new EventPlayerInfo();
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = true, suit = suit, targetPlayer = 0, votesReceived = 0, agreed = false };
                currentPlayer = eventPlayerData[i];
            }
            else
            {
                if (!eventPlayerData[i].completed)
                {
                    lastPerson = false;
                }
            }
        }
        if (lastPerson)
        {
            RpcEndAnnouncement();
        }
        else
        {
            UpdateEvent("HorseBets");
        }
    }

    /// <summary>
    /// Every entry whose suit differs from the winning suit loses, including a player who never bet
    /// and so has an empty suit. No losers leads to the "Everyone got it right" text.
    /// </summary>
    public void raceEndedResults(string suit)
    {
        foreach (EventPlayerInfo eventPlayerInfo in eventPlayerData)
        {
            if (eventPlayerInfo.suit != suit)
            {
                losingPlayers.Add(eventPlayerInfo);
            }
        }
        EventEnded("Race");
    }

    public void GiveDrinks(uint playerId, int drinks)
    {
        playerManager.CmdGiveDrinks(playerId, drinks);
    }

    /// <summary>
    /// Adds the chosen player as the only loser and ends GiveDrinks with the given count; an id not
    /// in the list adds no loser.
    /// </summary>
    [Server]
    public void DrinksGiven(uint targetPlayer, int drinks)
    {
        foreach (EventPlayerInfo eventPlayerInfo in eventPlayerData)
        {
            if (eventPlayerInfo.playerId == targetPlayer)
            {
                losingPlayers.Add(eventPlayerInfo);
                break;
            }
        }
        EventEnded("GiveDrinks", drinks);
    }

    public void GiveVotes(uint playerId)
    {
        playerManager.CmdGiveVotes(playerId);
    }

    /// <summary>
    /// Records the vote in statistics at once, then stores the target in the voter's entry. When
    /// the last voter is in, clients close the waiting text and CheckVoteResults decides the loser.
    /// </summary>
    [Server]
    public void PlaceVote(uint playerId, uint targetId)
    {
        bool lastPerson = true;
        if (!statistics)
        {
            statistics = FindObjectOfType<Statistics>();
        }
        statistics.UpdateInteractions(playerId, targetId, "giveVotes", 1);
        statistics.UpdateStats(targetId, "votesReceived", 1);
        EventPlayerInfo currentPlayer = new EventPlayerInfo();
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = true, suit = "", targetPlayer = targetId, votesReceived = 0, agreed = false };
                currentPlayer = eventPlayerData[i];
            }
            else
            {
                if (!eventPlayerData[i].completed)
                {
                    lastPerson = false;
                }
            }
        }
        if (lastPerson)
        {
            RpcEndAnnouncement();
            CheckVoteResults();
        }
        else
        {
            UpdateEvent("Voting");
        }
    }
    /// <summary>
    /// Tallies votes from each entry's targetPlayer, finds the highest count and checks whether
    /// anyone else shares it. With four voters choosing A, A, B, C, A has 2 votes, there is no tie
    /// and A loses. With A, A, B, B there is a tie and voting restarts; a second tie picks a random
    /// player.
    /// </summary>
    [Server]
    void CheckVoteResults()
    {
        //calculate votes
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            for (int j = 0; j < eventPlayerData.Count; j++)
            {
                if (eventPlayerData[j].playerId == eventPlayerData[i].targetPlayer)
                {
                    // Only votesReceived grows; name, id and target carry over, while suit and
                    // agreed are rewritten and completed stays true.
                    eventPlayerData[j] = new EventPlayerInfo { playerName = eventPlayerData[j].playerName, playerId = eventPlayerData[j].playerId, completed = true, suit = "", targetPlayer = eventPlayerData[j].targetPlayer, votesReceived = eventPlayerData[j].votesReceived + 1, agreed = false };
                    break;
                }
            }
        }
        int maxVotes = 0;
        // A starting value that the first player with more than zero votes replaces, since
        // maxVotes starts at 0.
        EventPlayerInfo targetPlayer = new EventPlayerInfo { playerName = "placeholder", playerId = 1241, completed = true, suit = "", targetPlayer = 1231, votesReceived = 0, agreed = false };
        bool tie = false;
        foreach (EventPlayerInfo playerInfo in eventPlayerData)
        {
            if (playerInfo.votesReceived > maxVotes)
            {
                maxVotes = playerInfo.votesReceived;
                targetPlayer = playerInfo;
            }
        }
        // Any other player with the same count as the leader makes a tie.
        foreach (EventPlayerInfo playerInfo in eventPlayerData)
        {
            if (playerInfo.votesReceived == maxVotes && playerInfo.playerId != targetPlayer.playerId)
            {
                tie = true;
            }
        }
        if (!tie)
        {
            losingPlayers.Add(targetPlayer);
            EventEnded("Voting");
        }
        else
        {
            revotingAmount++;
            // After the first tie, progress entries are reset and the voting window reopens on
            // every client.
            if (revotingAmount < 2)
            {
                clearEventPlayerData();
                announcementText = "It's a tie! Voting starting again!";
                announcements.MakeAnnouncement("EventStarting", announcementText); // show announcements
                RpcShowWindow("Voting", 3);
            }
            else
            {
                announcementText = "It's a tie again! Assigning a random player instead!";
                announcements.MakeAnnouncement("EventStarting", announcementText);
                // A random index over all players, including those who received no votes.
                System.Random Rnd = new System.Random();
                int index = Rnd.Next(eventPlayerData.Count);
                losingPlayers.Add(eventPlayerData[index]);
                EventEnded("Voting");
            }
        }
    }
    /// <summary>
    /// Resets every entry to not done, with no bet, target, votes or agreement, keeping only the
    /// name and id.
    /// </summary>
    private void clearEventPlayerData()
    {
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = false, suit = "", targetPlayer = 0, votesReceived = 0, agreed = false };
        }
    }
    /// <summary>
    /// Starts a slapper round for a card 8 held by a player. It remembers the card id and sets the
    /// flag so the Slapper ending notifies clients, resets progress and starts the slapper on all
    /// clients. It does not set eventInProgress.
    /// </summary>
    [Server]
    public void ManeeriStarted(uint objectId)
    {
        maneeriCardId = objectId;
        maneeriSlapper = true;
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = false, suit = "", targetPlayer = 0, votesReceived = 0, agreed = false };
        }
        RpcStartSlapper();
    }

    /// <summary>
    /// Looks up the card on each client and calls its ManeeriFinished.
    /// </summary>
    [ClientRpc]
    void RpcManeeriFinished(uint maneeriCardId)
    {
        var card = findGOByNetId(maneeriCardId); //we pass the objectId and attempt to find the gameobject that matches that id.
        card.GetComponent<Maneeri>().ManeeriFinished();
    }

    public void ChooseCategory(string category)
    {
        playerManager.CmdChooseCategory(category);
    }

    /// <summary>
    /// Tells the other players the category, registers it and gives the turn player the
    /// first-answer window.
    /// </summary>
    [Server]
    public void CategoryChosen(string category)
    {
        chosenCategory = category;

        foreach (NetworkConnection conn in otherPlayerConns)
        {
            announcementText = currentPlayerData.playerName + " has chosen the category " + chosenCategory;
            announcements.TargetAnnouncement(conn, announcementText, false);
        }

        if (!categoryScript)
        {
            categoryScript = FindObjectOfType<Categories>();
        }
        categoryScript.RegisterCategory(category);

        TargetShowWindow(currentConnection, "CategoryFirstAnswer", 0, chosenCategory);
    }
    public void SubmitAnswer(string answer)
    {
        playerManager.CmdGiveAnswer(answer);
    }

    /// <summary>
    /// A correct answer passes the turn to the next entry in lobby order, wrapping from the last to
    /// the first: with four entries, the fourth passes to the first. That player gets a window with
    /// the answer and a timer, and the others see the waiting text. A wrong answer makes the
    /// answering player lose.
    /// </summary>
    [Server]
    public void AnswerGiven(uint netId, string answer)
    {
        if (!categoryScript)
        {
            categoryScript = FindObjectOfType<Categories>();
        }

        bool answerIsCorrect = categoryScript.RegisterAnswer(answer);
        if (answerIsCorrect)
        {
            categoryScript.RegisterLastPlayer(netId);
            uint nextPlayerId = 0;
            // Falls back to the turn player's connection if no tagged object matches the next id.
            NetworkConnection targetPlayerConn = currentConnection;
            for (int i = 0; i < eventPlayerData.Count; i++)
            {
                if (netId == eventPlayerData[i].playerId)
                {
                    if (i + 1 < eventPlayerData.Count)
                    {
                        nextPlayerId = eventPlayerData[i + 1].playerId;
                    }
                    else
                    {
                        nextPlayerId = eventPlayerData[0].playerId;
                    }
                }
            }
            playerInTurn = nextPlayerId;
            foreach (GameObject go in players)
            {
                if (nextPlayerId == go.GetComponent<NetworkIdentity>().netId)
                {
                    targetPlayerConn = go.GetComponent<NetworkIdentity>().connectionToClient;
                }
            }
            TargetShowWindow(targetPlayerConn, "CategoryAnswer", 0, answer);
            TargetStartTimer(targetPlayerConn);
            UpdateEvent("Categories");
        }
        else
        {
            foreach (EventPlayerInfo eventPlayerInfo in eventPlayerData)
            {
                if (eventPlayerInfo.playerId == netId)
                {
                    losingPlayers.Add(eventPlayerInfo);
                    break;
                }
            }
            EventEnded("Categories");
        }
    }

    /// <summary>
    /// Starts the answer timer only on the targeted client.
    /// </summary>
    [TargetRpc]
    void TargetStartTimer(NetworkConnection playerConn)
    {
        if (!viewManager) { viewManager = FindObjectOfType<ViewManager>(); }
        viewManager.StartTimer();
    }

    public void CategoryTimeUp()
    {
        playerManager.CmdCategoryTimeOut();
    }
    /// <summary>
    /// The player in turn loses when time runs out; if playerInTurn matches no entry, no loser is
    /// added.
    /// </summary>
    [Server]
    public void CategoryTimeOut()
    {
        foreach (EventPlayerInfo eventPlayerInfo in eventPlayerData)
            {
                if (eventPlayerInfo.playerId == playerInTurn)
                {
                    losingPlayers.Add(eventPlayerInfo);
                    break;
                }
            }
            EventEnded("Categories");
        
    }
    [ClientRpc]
    void RpcDisableBustButton()
    {
        viewManager.HideBustButton();
    }
    public void BustPlayer()
    {
        playerManager.CmdBustPlayer();
    }

    /// <summary>
    /// Remembers who called bust, finds the name of the last player who answered, and shows every
    /// client the answer list, the last answer and that name.
    /// </summary>
    [Server]
    public void PlayerBusted(uint playerId)
    {
        busterId = playerId;
        List<string> answerList = categoryScript.GetAnswerList();
        string lastAnswer = categoryScript.GetLastAnswer();
        uint lastPlayerNetId = categoryScript.GetLastPlayer();
        string lastPlayerName = "";
        foreach (EventPlayerInfo eventPlayerInfo in eventPlayerData)
        {
            if (eventPlayerInfo.playerId == lastPlayerNetId)
            {
                lastPlayerName = eventPlayerInfo.playerName;
                break;
            }
        }
        RpcPlayerBusted(answerList, lastAnswer, lastPlayerName);
    }
    [ClientRpc]
    void RpcPlayerBusted(List<string> answerList, string lastAnswer, string lastPlayerName)
    {
        viewManager.ShowEventResults(answerList, lastAnswer, lastPlayerName);
    }
    public void BustAgreement(bool agreement)
    {
        playerManager.CmdBustAgree(agreement);
    }
    /// <summary>
    /// Collects agreement votes after a bust. Once every other player is done, agreements are
    /// compared with half the player count. Enough agreements make the last answerer lose;
    /// otherwise the player who called bust loses.
    /// </summary>
    [Server]
    public void BustAgreementGiven(uint playerId, bool agreement)
    {
        int agreements = 0;
        bool lastPerson = true;
        EventPlayerInfo lastAnswerGiver = new EventPlayerInfo();
        EventPlayerInfo busted = new EventPlayerInfo();
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo { playerName = eventPlayerData[i].playerName, playerId = eventPlayerData[i].playerId, completed = true, suit = "", targetPlayer = 0, votesReceived = 0, agreed = agreement };
            }
            else
            {
                if (!eventPlayerData[i].completed)
                {
                    lastPerson = false;
                }
            }
            // Counted after this player's entry is replaced, so their own answer is included.
            if (eventPlayerData[i].agreed == true)
            {
                agreements++;
            }
            if (eventPlayerData[i].playerId == categoryScript.GetLastPlayer())
            {
                lastAnswerGiver = eventPlayerData[i];
            }
            if (eventPlayerData[i].playerId == busterId)
            {
                busted = eventPlayerData[i];
            }
        }
        if (lastPerson)
        {
            // Float division means exactly half is enough: 2 of 4 agreements suffice, and with 3
            // players it takes 2, since 2 >= 1.5.
            if (agreements >= eventPlayerData.Count / 2f)
            {
                losingPlayers.Add(lastAnswerGiver);

                EventEnded("Categories");
            }
            else
            {
                losingPlayers.Add(busted);
                EventEnded("Categories");
            }
        }
    }
    public void AddRule(string newRule)
    {
        playerManager.CmdAddRule(newRule);
    }

    /// <summary>
    /// Sends the rule to every client's rule manager, then ends KingRule with 0 drinks and the rule
    /// as the text.
    /// </summary>
    [Server]
    public void AddNewRule(string newRule)
    {
        RpcNewRule(newRule);
        EventEnded("KingRule", 0, newRule);
    }

    [ClientRpc]
    void RpcNewRule(string newRule)
    {
        if (!kingRules)
        {
            kingRules = FindObjectOfType<KingRuleManager>();
        }
        kingRules.SetNewRule(newRule);
    }

    /// <summary>
    /// Makes the turn player the loser entry so that TheLady's text names them, with 0 drinks.
    /// </summary>
    public void NewLady()
    {
        losingPlayers.Add(currentplayerEventData);
        EventEnded("TheLady", 0);
    }

    /// <summary>
    /// Stores the two lady names and asks the turn player to pick the first recipient.
    /// </summary>
    [Server]
    public void SplitTheLadies(string lady1, string lady2)
    {
        splitlady1 = lady1;
        splitlady2 = lady2;
        TargetShowWindow(currentConnection, "SplitLadies", 0, "");
    }
    public void ChooseLady(uint playerId)
    {
        playerManager.CmdChooseLady(playerId);
    }
    /// <summary>
    /// A two-step choice. The first call gives splitlady1 and asks for a second player. Later calls
    /// give splitlady2, unless the same player is picked again, in which case the second window
    /// reopens.
    /// </summary>
    [Server]
    public void AssignLady(uint playerId)
    {
        if (splitlady1 != "")
        {
            lobby.LadyGivenToPlayer(playerId, currentPlayerData.playerId, splitlady1);
            splitlady1 = "";
            firstChosenLady = playerId;
            TargetShowWindow(currentConnection, "SplitLadies2", 0, "");
        }
        else
        {
            if (playerId == firstChosenLady)
            {
                TargetShowWindow(currentConnection, "SplitLadies2", 0, "");
            }
            else
            {
                lobby.LadyGivenToPlayer(playerId, currentPlayerData.playerId, splitlady2);
                splitlady2 = "";
            }
        }
    }

    /// <summary>
    /// Orders the losers so the first lady sits at index 0 and the second comes after, whatever
    /// their order in eventPlayerData. EventEnded's SplitLadies text depends on this order.
    /// </summary>
    [Server]
    public void LadySplitDone(uint firstLady, uint secondLady)
    {
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (eventPlayerData[i].playerId == firstLady)
            {
                losingPlayers.Insert(0, eventPlayerData[i]);
            }
            else if (eventPlayerData[i].playerId == secondLady)
            {
                losingPlayers.Add(eventPlayerData[i]);
            }
        }
        EventEnded("SplitLadies");
    }

    public void StartCountdown()
    {
        playerManager.CmdStartCountdown();
    }

    /// <summary>
    /// Starts the countdown on all clients and the server stopwatch that Update advances.
    /// </summary>
    [Server]
    public void CountdownStarted()
    {
        RpcStartCountdown();
        timerActive = true;
    }

    [ClientRpc]
    void RpcStartCountdown()
    {
        waterfall.startCountdown();
    }

    public void CancelCountdown()
    {
        playerManager.CmdCancelCountdown();
    }

    /// <summary>
    /// Stops the stopwatch and zeroes it, so a new countdown starts from 0.
    /// </summary>
    [Server]
    public void CountdownCanceled()
    {
        RpcCancelCountdown();
        timerActive = false;
        currentTime = 0;
    }

    [ClientRpc]
    public void RpcCancelCountdown()
    {
        waterfall.CancelCountdown();
    }

    public void StopWaterfallTurn()
    {
        playerManager.CmdStopWaterfallTurn();
    }

    /// <summary>
    /// Sends the server's progress list and the starting index to every client's Waterfall.
    /// </summary>
    [ClientRpc]
    void RpcStartWaterfall(int currentPlayer)
    {
        waterfall.startWaterfall(eventPlayerData, currentPlayer);
    }

    [TargetRpc]
    void TargetGiveWaterfallStartButton(NetworkConnection target)
    {
        waterfall.giveStartButton();
    }

    /// <summary>
    /// Counts down the turns left. While turns remain, the player after the caller in lobby order
    /// gets the turn. After the last turn the stopwatch stops, 5 seconds are taken off the time,
    /// the event ends and clients are told the waterfall is over. Clients hear the turn end in both
    /// cases, after EventEnded on the last turn.
    /// </summary>
    [Server]
    public void WaterfallTurnEnded(uint playerId)
    {
        waterfallPlayersLeft -= 1;
        if (waterfallPlayersLeft > 0)
        {
            NetworkConnection nextPlayerConn = FindNextPlayerConnection(playerId);
            TargetWaterfallNextPlayer(nextPlayerConn);
        }
        else
        {
            timerActive = false;
            currentTime = currentTime - 5;
            EventEnded("Waterfall", 3);
             RpcWaterfallFinished();
        }
        RpcWaterfallTurnEnded(playerId);
    }
    /// <summary>
    /// Returns the connection for the entry after the given id, wrapping to the first entry;
    /// returns null if no tagged object has that id.
    /// </summary>
    [Server]
    NetworkConnection FindNextPlayerConnection(uint playerId)
    {
        uint nextPlayerId = 0;
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (playerId == eventPlayerData[i].playerId)
            {
                if (i + 1 < eventPlayerData.Count)
                {
                    nextPlayerId = eventPlayerData[i + 1].playerId;
                }
                else
                {
                    nextPlayerId = eventPlayerData[0].playerId;
                }
            }
        }
        foreach (GameObject go in players)
        {
            if (nextPlayerId == go.GetComponent<NetworkIdentity>().netId)
            {
                return go.GetComponent<NetworkIdentity>().connectionToClient;
            }
        }
        return null;
    }

    [TargetRpc]
    public void TargetWaterfallNextPlayer(NetworkConnection target)
    {
        waterfall.nextPlayerInTurn();
    }

    [ClientRpc]
    void RpcWaterfallTurnEnded(uint playerId)
    {
        waterfall.turnEnded(playerId);
    }

    [ClientRpc]
    void RpcWaterfallFinished()
    {
        waterfall.WaterfallEnded();
    }

    public void Snitch(uint targetId, int ruleNumber, int amount)
    {
        playerManager.CmdSnitch(targetId, ruleNumber, amount);
    }

    /// <summary>
    /// Records the rulesBroken and timesSnitched stats, then swaps in a list holding only the
    /// target so that AssignLadyDrinks treats the target as the loser. The event's own losers are
    /// restored afterwards, and roundOver is false so roundsAsLady is not counted.
    /// </summary>
    public void ProcessSnitching(uint playerId, uint targetId, int ruleNumber, int amount)
    {
        statistics.UpdateStats(targetId, "rulesBroken", amount);
        statistics.UpdateStats(playerId, "timesSnitched", amount);
        string targetName = "";
        List<EventPlayerInfo> eventLosingPlayers = losingPlayers;
        losingPlayers = new List<EventPlayerInfo>();
        foreach (EventPlayerInfo eventPlayerInfo in eventPlayerData)
        {
            if (eventPlayerInfo.playerId == targetId)
            {
                losingPlayers.Add(eventPlayerInfo);
                targetName = eventPlayerInfo.playerName;
            }
        }
        // Ladies drink ladyDrinkAmount. A lady who is the target gets ruleBreakDrinks (3) credited
        // as lady drinks, not amount times it.
        AssignLadyDrinks(true, ruleBreakDrinks, false);
        losingPlayers = eventLosingPlayers;
        NetworkConnection targetConn = null;
        // The target gets a FailedTask window with a count of 0 and text naming amount times
        // ruleBreakDrinks (2 breaks give 6 drinks); everyone else gets a timed announcement naming
        // the target.
        foreach (GameObject go in players)
        {
            targetConn = go.GetComponent<NetworkIdentity>().connectionToClient;
            if (targetId == go.GetComponent<NetworkIdentity>().netId)
            {
                TargetShowWindow(targetConn, "FailedTask", 0, "You broke the rule: #" + ruleNumber + "\r\n" + amount + " times. Drink " + (amount * ruleBreakDrinks));
            }
            else
            {
                announcements.TargetedAnnouncementWithTimer(targetConn, targetName + " broke the rule #" + ruleNumber + ". They get to drink " + (amount * ruleBreakDrinks));
            }
        }
    }
    /// <summary>
    /// While the stopwatch runs, adds each frame's time; EventEnded reads this total for Waterfall.
    /// </summary>
    private void Update()
    {
        if (timerActive)
        {
            currentTime += Time.deltaTime;
        }
    }
}
