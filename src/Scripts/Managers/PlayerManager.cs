/*
 * Each Cmd method here is a Mirror command: a player's machine sends it and it runs on the server,
 * passing the sender's netId or its arguments to the lobby, EventHandler, HorseRace or Pyramid
 * found in the loaded scene. On its own machine the object becomes localPlayer and joins the lobby
 * under the name kept in PlayerPrefs; when the server stops or removes it, the lobby is told that
 * netId left. Lobby and event handler are found by search and cached.
 */
using Mirror;
using UnityEngine;

public class PlayerManager : NetworkBehaviour
{
    public static PlayerManager localPlayer;

    private UILobby lobby;
    private EventHandler eventHandler;

    void Start()
    {
        // Keeps the player object through scene loads, so the same object and netId last across
        // scene changes.
        DontDestroyOnLoad(gameObject);
    }

    public override void OnStartLocalPlayer()
    {
        localPlayer = this;
        CmdJoinLobby(PlayerPrefs.GetString("PlayerName"));
    }

    public override void OnStopServer()
    {
        // The lobby may be missing when the server stops, and then nothing is told.
        if (FindLobby())
        {
            lobby.PlayerDisconnected(netId);
        }
    }

    private UILobby FindLobby()
    {
        // A destroyed lobby tests false, so after a scene change the cache is refilled by a fresh
        // search; none found gives null.
        if (!lobby)
        {
            lobby = FindObjectOfType<UILobby>();
        }
        return lobby;
    }

    private EventHandler FindEventHandler()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        return eventHandler;
    }

    [Command]
    public void CmdJoinLobby(string playerName)
    {
        // The lobby records this object's netId as the player's id, which Program looks up in
        // NetworkServer.spawned to find the object again.
        FindLobby().newPlayerJoined(playerName, netId);
    }

    // - LOBBY -
    public void SetReady()
    {
        CmdSetReady();
    }

    [Command]
    void CmdSetReady()
    {
        FindLobby().TogglePlayerReady(netId);
    }

    public void DisconnectGame()
    {
        // A host shuts down the server together with its own client; a client only leaves.
        if (isServer)
        {
            NetworkManager.singleton.StopHost();
        }
        else
        {
            NetworkManager.singleton.StopClient();
        }
    }

    // - EVENTS -
    [Command]
    public void CmdGiveDrinks(uint playerId, int drinks)
    {
        FindEventHandler().DrinksGiven(playerId, drinks);
    }

    [Command]
    public void CmdGiveVotes(uint playerId)
    {
        FindEventHandler().PlaceVote(netId, playerId);
    }

    [Command]
    public void CmdChooseLady(uint playerId)
    {
        FindEventHandler().AssignLady(playerId);
    }

    [Command]
    public void CmdChooseCategory(string category)
    {
        FindEventHandler().CategoryChosen(category);
    }

    [Command]
    public void CmdGiveAnswer(string answer)
    {
        FindEventHandler().AnswerGiven(netId, answer);
    }

    [Command]
    public void CmdCategoryTimeOut()
    {
        FindEventHandler().CategoryTimeOut();
    }

    [Command]
    public void CmdBustPlayer()
    {
        FindEventHandler().PlayerBusted(netId);
    }

    [Command]
    public void CmdBustAgree(bool agreement)
    {
        FindEventHandler().BustAgreementGiven(netId, agreement);
    }

    [Command]
    public void CmdAddRule(string newRule)
    {
        FindEventHandler().AddNewRule(newRule);
    }

    [Command]
    public void CmdStartCountdown()
    {
        FindEventHandler().CountdownStarted();
    }

    [Command]
    public void CmdCancelCountdown()
    {
        FindEventHandler().CountdownCanceled();
    }

    [Command]
    public void CmdStopWaterfallTurn()
    {
        FindEventHandler().WaterfallTurnEnded(netId);
    }

    [Command]
    public void CmdSnitch(uint targetId, int ruleNumber, int amount)
    {
        FindEventHandler().ProcessSnitching(netId, targetId, ruleNumber, amount);
    }

    [Command]
    public void CmdPlaceBets(string suit)
    {
        FindEventHandler().PlaceHorseBet(netId, suit);
    }

    [Command]
    public void CmdSlapperDone()
    {
        FindEventHandler().SlapperPlayerDone(netId);
    }

    [Command]
    public void CmdManeeriClicked(string cardName, uint cardId)
    {
        foreach (PlayerData player in FindLobby().playerList)
        {
            // Only the sender's own lobby entry is checked, by substring, for the clicked card's
            // name; with no match nothing starts.
            if (player.playerId == netId && player.placeholder8.Contains(cardName))
            {
                FindEventHandler().ManeeriStarted(cardId);
                return;
            }
        }
    }

    // - MINIGAMES -
    [Command]
    public void CmdClickRaceCard(uint cardId)
    {
        GameObject card = NetworkServer.spawned[cardId].gameObject;
        // Only a card still in the deck pile flips; clients are told to flip it and the race is
        // given its suit.
        if (card.GetComponent<Selectable>().inDeckPile)
        {
            card.GetComponent<UserInput>().RpcFlipRaceStackCard(cardId);
            FindObjectOfType<HorseRace>().CardFlip(card.GetComponent<Selectable>().suit);
        }
    }

    [Command]
    public void CmdSelectCard(uint cardId, int position)
    {
        FindObjectOfType<Pyramid>().CardSelected(cardId, position, connectionToClient);
    }

    [Command]
    public void CmdMakePyramidChoice(bool isRed)
    {
        FindObjectOfType<Pyramid>().MakeBet(isRed);
    }
}
