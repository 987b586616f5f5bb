/*
 * Drives the client-side waterfall window, where the players are listed in turn order from the
 * starting player, a five-second countdown runs, and then a drink timer counts up while each
 * player's row is marked done. The button handlers (onStartWaterfall, onCountdownCanceled,
 * onStopDrinking) forward to EventHandler. startCountdown, CancelCountdown, turnEnded,
 * nextPlayerInTurn and WaterfallEnded change only this window's UI and timer state. Update
 * advances the countdown and drink timer from Time.deltaTime. WaterfallEnded destroys the rows and
 * resets the counters so the window can be set up again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class Waterfall : MonoBehaviour
{
    //Variables
    private EventHandler eventHandler;
    [SerializeField] private GameObject waterfallWindow;
    [SerializeField] private GameObject playerItemPrefab;
    [SerializeField] private GameObject startButton;
    [SerializeField] private GameObject cancelButton;
    [SerializeField] private GameObject stopButton;
    [SerializeField] private GameObject statusText;
    [SerializeField] private GameObject drinkTimer;

    private bool countdownActive = false;
    private bool drinkingInProgress = false;
    private float timeLeft = 5; //Countdown is 5 seconds before the start of the waterfall
    /// <summary>
    /// Seconds elapsed since the countdown finished, added up in Update and shown as minutes and
    /// seconds.
    /// </summary>
    private float timePast = 0;

    private EventPlayerInfo startingPlayer;
    private List<GameObject> playerItemList = new List<GameObject>();
    [SerializeField] private Sprite DONE;
    private int donePlayerCount = 0;
    private int playerCount;
    private bool isStartingPlayer = false;

    private void onStart()
    {
        eventHandler = FindObjectOfType<EventHandler>();
    }

    //--------------------------------------- Setup ---------------------------------------
    public void startWaterfall(List<EventPlayerInfo> playerList, int currentPlayer)
    {
        // currentPlayer must be a valid index into playerList, or this throws before any rows are
        // built.
        startingPlayer = playerList[currentPlayer];
        setupWaterfallWindow(playerList, currentPlayer);
    }

    public void giveStartButton()
    {
        startButton.SetActive(true);
        isStartingPlayer = true;
    }

    private void setupWaterfallWindow(List<EventPlayerInfo> playerList, int currentPlayer)
    {
        int playerNumber = 0;
        playerCount = playerList.Count;
        // Rotates the list so the starting player is row 0: with 4 players and currentPlayer 2,
        // rows are players 2, 3, 0, 1.
        for (int i = currentPlayer; i < playerCount; i++)
        {
            setupPlayerListItem(playerList[i], playerNumber);
            playerNumber++;
        }
        for (int i = 0; i < currentPlayer; i++)
        {
            setupPlayerListItem(playerList[i], playerNumber);
            playerNumber++;
        }
        waterfallWindow.SetActive(true);
        statusText.GetComponent<Text>().fontSize = 40;
        statusText.GetComponent<Text>().text = "Waiting for " + startingPlayer.playerName + "\nto start the waterfall ...";
    }
    
    private void setupPlayerListItem(EventPlayerInfo player, int playerNumber)
    {
        var playerListItem = Instantiate(playerItemPrefab);
        
        playerListItem.transform.SetParent(waterfallWindow.transform);
        // Rows stay hidden until onCountdownFinished activates every item in playerItemList.
        playerListItem.SetActive(false);
        // The WF prefix plus id is the name turnEnded uses to find this row again.
        playerListItem.name = "WF" + player.playerId;
        playerListItem.transform.GetChild(0).GetComponent<Text>().text = player.playerName;

        Vector2 pos = new Vector2(0, 0);
        // Rows step down 40 units from y 135; a sixth or later player index (6 and up) keeps
        // position (0, 0).
        switch (playerNumber)
        {
            case 0:
                pos = new Vector2(0, 135);
                break;
            case 1:
                pos = new Vector2(0, 95);
                break;
            case 2:
                pos = new Vector2(0, 55);
                break;
            case 3:
                pos = new Vector2(0, 15);
                break;
            case 4:
                pos = new Vector2(0, -25);
                break;
            case 5:
                pos = new Vector2(0, -65);
                break;
        }

        playerListItem.transform.localPosition = pos;

        playerItemList.Add(playerListItem);
    }

    //--------------------------------------- Waterfall start ---------------------------------------
    public void onStartWaterfall()
    {
        // Looks up EventHandler on first use if the field is still empty.
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        startButton.SetActive(false);
        cancelButton.SetActive(true);
        eventHandler.StartCountdown();
    }

    public void startCountdown()
    {
        countdownActive = true;
        // Shows 5 at once; from the next frame Update rewrites the text from timeLeft.
        statusText.GetComponent<Text>().text = "5";
        statusText.GetComponent<Text>().fontSize = 70;
    }

    public void onCountdownFinished()
    {
        cancelButton.SetActive(false);
        statusText.SetActive(false);

        foreach (var player in playerItemList)
        {
            player.SetActive(true);
        }

        drinkTimer.SetActive(true);
        drinkingInProgress = true;

        // Only the client that received giveStartButton gets the stop button here; other clients
        // get it through nextPlayerInTurn.
        if (isStartingPlayer)
        {
            stopButton.SetActive(true);
        }
    }

    public void onCountdownCanceled()
    {
        cancelButton.SetActive(false);
        startButton.SetActive(true);

        eventHandler.CancelCountdown();
    }

    public void CancelCountdown()
    {
        countdownActive = false;
        // Restoring 5 makes a restarted countdown run its full length.
        timeLeft = 5;
        statusText.GetComponent<Text>().text = "Countdown canceled. \nWaiting for " + startingPlayer.playerName + "\nto start the waterfall ...";
        statusText.GetComponent<Text>().fontSize = 40;
    }

    public void onStopDrinking()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.StopWaterfallTurn();
        stopButton.SetActive(false);
    }

    public void turnEnded(uint playerId)
    {
        Transform playerItem = waterfallWindow.transform.Find("WF" + playerId);
        // Child 1 of the row holds the Image that switches to the DONE sprite.
        playerItem.GetChild(1).GetComponent<Image>().sprite = DONE;

        donePlayerCount++;

        // With playerCount 4, the drink timer stops when the third turn ends, i.e. once all but
        // one player are done.
        if (donePlayerCount > playerCount-2)
        {
            drinkingInProgress = false;
        }
    }

    public void nextPlayerInTurn()
    {
        stopButton.SetActive(true);
    }

    public void WaterfallEnded()
    {
        waterfallWindow.SetActive(false);
        foreach (var player in playerItemList)
        {
            Destroy(player);
        }
        playerItemList.Clear();

        // Resets the countdown and counters so the next startWaterfall begins from a fresh state.
        timeLeft = 5;
        timePast = 0;
        donePlayerCount = 0;

        statusText.SetActive(true);
        drinkTimer.SetActive(false);
        stopButton.SetActive(false);
        startButton.SetActive(false);
        isStartingPlayer = false;
    }

    //--------------------------------------- Other ---------------------------------------

    private void Update()
    {
        if (countdownActive)
        {
            // The countdown ends on the first frame where timeLeft is no longer positive; that
            // frame clamps it to 0 and calls onCountdownFinished once.
            if (timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                updateTimer(timeLeft);
            }
            else
            {
                timeLeft = 0;
                countdownActive = false;
                onCountdownFinished();
            }
        }

        if (drinkingInProgress)
        {
            timePast += Time.deltaTime;
            updateDrinkingTime(timePast);
        }
    }

    void updateTimer(float currentTime)
    {
        // Adding 1 before flooring makes the display read 5 down to 1: timeLeft 4.3 shows 5, and
        // 0.2 shows 1.
        currentTime += 1;

        float seconds = Mathf.FloorToInt(currentTime % 60);
        statusText.GetComponent<Text>().text = "" + seconds;
    }

    void updateDrinkingTime(float currentTime)
    {
        float minutes = Mathf.FloorToInt(currentTime / 60);
        float seconds = Mathf.FloorToInt(currentTime % 60);

        // For example, timePast 75.4 gives minutes 1 and seconds 15, shown as "01 : 15".
        drinkTimer.GetComponent<Text>().text = string.Format("{0:00} : {1:00}", minutes, seconds);
    }
}
