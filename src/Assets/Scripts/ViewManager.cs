/*
 * Shows and hides the game's UI panels and turns player input into calls on EventHandler, Pyramid
 * and related scene objects. ShowWindow is the main entry point. It picks a panel by event type,
 * writes its header, and either wires the text input's submit button or builds one button per
 * player. It may also start a 20-second countdown that Update ticks each frame. Player choices and
 * category answers hide the panels, forward the choice and reset the countdown; if time runs out
 * first, TimeIsUp makes a default choice chosen by gameType. List panels place their rows using
 * running y offsets kept in fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewManager : MonoBehaviour
{
    [SerializeField] public GameObject eventCanvas;
    [SerializeField] public GameObject playerSelectWindow;
    [SerializeField] private GameObject textInputWindow;
    [SerializeField] public GameObject announcementScreen;
    [SerializeField] public GameObject announcementTextWindow;
    [SerializeField] public GameObject announcementPopUp;
    [SerializeField] public GameObject cardDisplay;
    [SerializeField] public GameObject raceVoteWindow;
    [SerializeField] private GameObject buttonPrefab;
    [SerializeField] private GameObject dealCardsButton;
    [SerializeField] public GameObject DiscardPile;
    private UILobby lobby;
    public int drinkAmount;
    /// <summary>
    /// Decides what TimeIsUp does when the countdown ends: "SelectPlayer" picks a random player,
    /// "Voting" places a random bet, and "Categories" reports a category timeout.
    /// </summary>
    public string gameType = "";
    /// <summary>
    /// Event type from the last ShowWindow call; TimeIsUp passes it to ChooseRandomPlayer so a
    /// timeout resolves the same way a button press for that event would.
    /// </summary>
    private string currentEventType;
    private string header;
    /// <summary>
    /// Amount from the last ShowWindow call, sent on by GiveDrinks once a player is picked.
    /// </summary>
    private int drinks = 0;
    private string HeaderText;
    private Announcements announcements;
    private KingRuleManager kingRules;
    private EventHandler eventHandler;
    /// <summary>
    /// Refilled from the lobby each time the player-select window is built; the Random button and
    /// timeouts choose from this list.
    /// </summary>
    public List<PlayerData> localPlayerList = new List<PlayerData>();
    /// <summary>
    /// Buttons created for the current player-select window, kept so the next build can destroy
    /// them before creating new ones.
    /// </summary>
    private List<GameObject> playerButtonList = new List<GameObject>();

    // pyramid stuff
    private Pyramid pyramid;
    [SerializeField] private GameObject pyramidControls;
    [SerializeField] private GameObject pyramidDrinkCounter;
    [SerializeField] private GameObject slapperButton;

    // timer stuff
    [SerializeField] private GameObject textAnswerTimer;
    [SerializeField] private GameObject selectPlayerTimer;
    [SerializeField] private GameObject voteTimer;
    /// <summary>
    /// Countdown in seconds. Update lowers it only while timerActive is true, and ResetTimer
    /// restores it to 20.
    /// </summary>
    private bool timerActive = false;
    private float timer = 20.00f;

    // event screen stuff
    [SerializeField] private GameObject eventResultsScreen;
    [SerializeField] private GameObject resultScrollView;
    [SerializeField] private GameObject CategoryTextPrefab;
    [SerializeField] private GameObject BustButton;

    [SerializeField] private GameObject eventLogWindow;
    [SerializeField] private GameObject EventLogScrollView;
    /// <summary>
    /// Local y for the next event log entry. It only moves down, 35 per entry, so entries stack for
    /// as long as this object lives.
    /// </summary>
    private float eventLogListHeight = -30.0f;

    [SerializeField] private GameObject SnitchingWindow;

    /// <summary>
    /// 999 here and in ruleNumber means nothing has been chosen yet in the snitching window;
    /// SubmitSnitching refuses to send while either value is still 999.
    /// </summary>
    private uint playerToSnitchOn = 999;
    private int ruleNumber = 999;

    [SerializeField] public GameObject PlayerBottomMidName;
    [SerializeField] public GameObject PlayerBottomLeftName;
    [SerializeField] public GameObject PlayerLeftName;
    [SerializeField] public GameObject PlayerTopLeftName;
    [SerializeField] public GameObject PlayerTopMidName;
    [SerializeField] public GameObject PlayerTopRightName;
    [SerializeField] public GameObject PlayerRightName;
    [SerializeField] public GameObject PlayerBottomRightName;

    [SerializeField] private GameObject GameOverScreen;
    [SerializeField] private GameObject GameOverScrollView;
    [SerializeField] private GameObject GameOverPlayerRowPrefab;

    public Sprite unselectedSprite;
    public Sprite selectedSprite;

    /// <summary>
    /// Suit codes that OnPlaceBets draws from when a random suit is requested.
    /// </summary>
    private string[] suits = { "H", "C", "S", "D"};
    /// <summary>
    /// Local y for the next answer row in the results list; ShowEventResults sets it back to -30 on
    /// each call.
    /// </summary>
    private float categoryListHeight = -30.0f;

    /// <summary>
    /// Currently highlighted buttons in the snitching window, at most one per group; null when
    /// nothing in that group is highlighted.
    /// </summary>
    private Button selectedPlayerButton;
    private Button selectedRuleButton;

    /// <summary>
    /// Caches scene objects. Several methods look these up again if the reference is still missing
    /// when they run.
    /// </summary>
    void Start()
    {
        kingRules = FindObjectOfType<KingRuleManager>();
        lobby = FindObjectOfType<UILobby>();
        eventHandler = FindObjectOfType<EventHandler>();
        pyramid = FindObjectOfType<Pyramid>();
    }

    public void ShowDealCardsButton()
    {
        dealCardsButton.SetActive(true);
    }

    /// <summary>
    /// Opens the panel for eventType. Listeners are cleared first so the text input's submit button
    /// fires only the handler added by this call. For example, "GiveDrinks" with amount 3 shows
    /// "Give 3 drinks to a player" above one button per player and starts the countdown.
    /// "Waterfall" and unlisted types change only drinks and currentEventType.
    /// </summary>
    public void ShowWindow(string eventType, int amount, string input)
    {
        drinks = amount;
        currentEventType = eventType;
        textInputWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        switch (eventType)
        {
            case "GiveDrinks":
                // set text to pick player
                header = "Give " + amount.ToString() + " drinks to a player";
                gameType = "SelectPlayer";
                updateText(playerSelectWindow, header);
                setupPlayerSelectWindow(eventType);
                timerActive = true;
                break;
            case "ReceiveDrinks":
                header = "Drink " + amount.ToString() + ".";
                ShowAnnouncement("messagebox", header);
                break;
            case "FailedTask":
                header = input;
                ShowAnnouncement("messagebox", header);
                break;
            case "Categories":
                header = "Choose a category.";
                updateText(textInputWindow, header);
                textInputWindow.GetComponentInChildren<Button>().onClick.AddListener(SubmitCategory);
                break;
            // Both category-answer cases set gameType so a timeout reports a category timeout
            // instead of picking a player.
            case "CategoryFirstAnswer":
                gameType = "Categories";
                header = "Give first answer for category: " + input;
                updateText(textInputWindow, header);
                textInputWindow.GetComponentInChildren<Button>().onClick.AddListener(SubmitAnswer);
                timerActive = true;
                break;
            case "CategoryAnswer":
                gameType = "Categories";
                header = "Previous answer : " + input;
                updateText(textInputWindow, header);
                textInputWindow.GetComponentInChildren<Button>().onClick.AddListener(SubmitAnswer);
                timerActive = true;
                // Hides the popup announcement while the answer is being typed.
                EndAnnouncement();
                break;
            case "Waterfall":
                break;
            // Voting reuses the player-select flow, so its gameType is "SelectPlayer" and a
            // timeout casts a vote for a random player.
            case "Voting":
                gameType = "SelectPlayer";
                header = "Vote for a player to drink " + amount.ToString() + ".";
                updateText(playerSelectWindow, header);
                setupPlayerSelectWindow(eventType);
                timerActive = true;
                break;
            case "SplitLadies":
                header = "Pick the first lady!";
                gameType = "SelectPlayer";
                updateText(playerSelectWindow, header);
                setupPlayerSelectWindow(eventType);
                timerActive = true;
                break;
            case "SplitLadies2":
                header = "Pick the second lady!";
                gameType = "SelectPlayer";
                updateText(playerSelectWindow, header);
                setupPlayerSelectWindow(eventType);
                timerActive = true;
                break;
            // Like "Categories", this text case does not start the countdown.
            case "KingRule":
                header = "Give a new rule";
                updateText(textInputWindow, header);
                textInputWindow.GetComponentInChildren<Button>().onClick.AddListener(SubmitKingRule);
                break;
        }
    }

    /// <summary>
    /// Hides all three input panels at once, so callers need not know which one the current event
    /// opened.
    /// </summary>
    public void HideWindow()
    {
        playerSelectWindow.SetActive(false);
        textInputWindow.SetActive(false);
        raceVoteWindow.SetActive(false);
    }

    /// <summary>
    /// The first Text component in the window's hierarchy receives the header, and then the window
    /// is shown.
    /// </summary>
    public void updateText(GameObject window, string header)
    {
        window.GetComponentInChildren<Text>().text = header;
        window.SetActive(true);
    }

    /// <summary>
    /// Called by a player button or by ChooseRandomPlayer. Hides the panels, sends the stored drink
    /// amount to the chosen player, and stops the countdown so TimeIsUp cannot make a second choice
    /// afterwards.
    /// </summary>
    public void GiveDrinks(uint playerId)
    {
        HideWindow();
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.GiveDrinks(playerId, drinks);
        ResetTimer();
    }

    /// <summary>
    /// Same flow as GiveDrinks, but forwards a vote for the chosen player.
    /// </summary>
    public void GiveVote(uint playerId)
    {
        HideWindow();
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.GiveVotes(playerId);
        ResetTimer();
    }

    /// <summary>
    /// Same flow as GiveDrinks; the chosen player is forwarded as a lady for both the first and
    /// second pick.
    /// </summary>
    public void ChooseLady(uint playerId)
    {
        HideWindow();
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.ChooseLady(playerId);
        ResetTimer();
    }

    /// <summary>
    /// Reads the typed category from the Text under the child named "InputField", forwards it, and
    /// clears the field through InputHelper. Removing listeners leaves the button inert until
    /// ShowWindow attaches the next handler.
    /// </summary>
    public void SubmitCategory()
    {
        HideWindow();
        Transform InputField = textInputWindow.transform.Find("InputField");
        string CategoryToSend = InputField.GetComponentInChildren<Text>().text;
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        textInputWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        eventHandler.ChooseCategory(CategoryToSend);
        InputField.GetComponent<InputHelper>().clearInput();
    }

    /// <summary>
    /// Reads and clears the field the same way as SubmitCategory, and also stops the countdown
    /// before the answer goes to EventHandler.
    /// </summary>
    public void SubmitAnswer()
    {
        HideWindow();
        Transform InputField = textInputWindow.transform.Find("InputField");
        string AnswerToSend = InputField.GetComponentInChildren<Text>().text;
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        textInputWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        ResetTimer();
        eventHandler.SubmitAnswer(AnswerToSend);
        InputField.GetComponent<InputHelper>().clearInput();
    }

    /// <summary>
    /// Forwards the typed rule to EventHandler.AddRule, then clears the field and removes the
    /// submit listener.
    /// </summary>
    public void SubmitKingRule()
    {
        HideWindow();
        Transform InputField = textInputWindow.transform.Find("InputField");
        string ruleToSend = InputField.GetComponentInChildren<Text>().text;
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.AddRule(ruleToSend);
        InputField.GetComponent<InputHelper>().clearInput();
        textInputWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
    }

    /// <summary>
    /// "popup" fills the popup and "messagebox" fills the text window; any other type only shows
    /// the backdrop screen. Update hides the backdrop again once the popup, the text window and the
    /// slapper button are all inactive.
    /// </summary>
    public void ShowAnnouncement(string type, string content = "")
    {
        announcementScreen.SetActive(true);
        if (type == "popup")
        {
            announcementPopUp.SetActive(true);
            announcementPopUp.GetComponentInChildren<Text>().text = content;
        }
        else if (type == "messagebox")
        {
            announcementTextWindow.SetActive(true);
            announcementTextWindow.GetComponentInChildren<Text>().text = content;
        }
    }

    /// <summary>
    /// Hides only the message box; Update then removes the backdrop if nothing else on it is
    /// active.
    /// </summary>
    public void CloseAnnouncement()
    {
        announcementTextWindow.SetActive(false);
    }

    public void EndAnnouncement()
    {
        announcementPopUp.SetActive(false);
    }

    /// <summary>
    /// "R" is replaced by one of the four suit codes, each with equal chance; any other code is
    /// passed through unchanged. The countdown is stopped but its value is not reset to 20.
    /// </summary>
    public void OnPlaceBets(string suit)
    {
        if (suit == "R")
        {
            System.Random rnd = new System.Random();
            int index = rnd.Next(4);
            suit = suits[index];
        }
        HideWindow();
        FindObjectOfType<EventHandler>().PlaceBets(suit);
        timerActive = false;
    }

    /// <summary>
    /// Rebuilds the player buttons. Old ones are destroyed and the list is read fresh from the
    /// lobby. Each button gets a click handler matching eventType, so one window serves giving
    /// drinks, voting and choosing ladies.
    /// </summary>
    private void setupPlayerSelectWindow(string eventType)
    {
        if (!playerSelectWindow)
        {
            playerSelectWindow = GameObject.Find("SelectPlayerWindow");
        }
        if (!lobby)
        {
            lobby = FindObjectOfType<UILobby>();
        }
        localPlayerList = lobby.getPlayerList();
        foreach (GameObject oldButton in playerButtonList)
        {
            Destroy(oldButton);
        }
        playerButtonList.Clear();
        for (int i = 0; i < localPlayerList.Count; i++)
        {
            GameObject button = Instantiate(buttonPrefab);
            playerButtonList.Add(button);
            button.transform.SetParent(playerSelectWindow.transform);
            // Declared inside the loop so each lambda keeps its own player id rather than sharing
            // one variable.
            uint targetId = localPlayerList[i].playerId;
            if (eventType == "GiveDrinks")
            {
                button.GetComponent<Button>().onClick.AddListener(() => GiveDrinks(targetId));
            }
            else if (eventType == "Voting")
            {
                button.GetComponent<Button>().onClick.AddListener(() => GiveVote(targetId));
            }
            else if (eventType == "SplitLadies" || eventType == "SplitLadies2")
            {
                button.GetComponent<Button>().onClick.AddListener(() => ChooseLady(targetId));
            }
            button.transform.GetChild(0).GetComponent<Text>().text = localPlayerList[i].playerName;
            Vector2 position = new Vector2(0, 0);

            // Lays buttons out in two columns at x -165 and 135 and three rows at y 55, -20 and
            // -95, filling left to right. A seventh player or later stays at (0, 0).
            switch (i)
            {
                case 0:
                    position = new Vector2(-165, 55);
                    break;
                case 1:
                    position = new Vector2(135, 55);
                    break;
                case 2:
                    position = new Vector2(-165, -20);
                    break;
                case 3:
                    position = new Vector2(135, -20);
                    break;
                case 4:
                    position = new Vector2(-165, -95);
                    break;
                case 5:
                    position = new Vector2(135, -95);
                    break;
            }
            button.transform.localPosition = position;
        }
        // Add a random button
        Vector2 randomButtonPos = new Vector2(0, 0);
        // With 1, 3 or 5 players, Random fills the empty right slot of the last row. For example,
        // 3 players take (-165,55), (135,55) and (-165,-20), so Random goes to (135,-20). Other
        // counts place it at (0,-165).
        if (localPlayerList.Count == 1)
        {
            randomButtonPos = new Vector2(135, 55);
        }
        else if (localPlayerList.Count == 3)
        {
            randomButtonPos = new Vector2(135, -20);
        }
        else if (localPlayerList.Count == 5)
        {
            randomButtonPos = new Vector2(135, -95);
        }
        else
        {
            randomButtonPos = new Vector2(0, -165);
        }

        GameObject randomButton = Instantiate(buttonPrefab);
        playerButtonList.Add(randomButton);
        randomButton.transform.SetParent(playerSelectWindow.transform);
        randomButton.transform.localPosition = randomButtonPos;
        // The lambda reads the localPlayerList field when clicked, so it uses whatever list the
        // latest rebuild stored.
        randomButton.GetComponent<Button>().onClick.AddListener(() => ChooseRandomPlayer(localPlayerList, eventType));
        randomButton.transform.GetChild(0).GetComponent<Text>().text = "Random";
    }

    /// <summary>
    /// Picks a uniform index in [0, Count) and routes that player's id through the same method a
    /// button would call, so the list must hold at least one player. For event types other than the
    /// handled ones, nothing is sent.
    /// </summary>
    private void ChooseRandomPlayer(List<PlayerData> playerList, string eventType)
    {
        System.Random rnd = new System.Random();
        int index = rnd.Next(playerList.Count);
        if (eventType == "GiveDrinks")
        {
            GiveDrinks(playerList[index].playerId);
        }
        else if (eventType == "Voting")
        {
            GiveVote(playerList[index].playerId);
        }
        else if (eventType == "SplitLadies" || eventType == "SplitLadies2")
        {
            ChooseLady(playerList[index].playerId);
        }
    }

    ////////////// Pyramid functions
    public void ShowPyramidControls()
    {
        pyramidControls.SetActive(true);
    }
    /// <summary>
    /// Red sends true and black sends false to Pyramid.MakeChoice. Either choice hides the controls
    /// until ShowPyramidControls is called again.
    /// </summary>
    public void ChoosePyramidOptionRed()
    {
        if (!pyramid)
        {
            pyramid = FindObjectOfType<Pyramid>();
        }
        pyramid.MakeChoice(true);
        pyramidControls.SetActive(false);
    }

    public void ChoosePyramidOptionBlack()
    {
        if (!pyramid)
        {
            pyramid = FindObjectOfType<Pyramid>();
        }
        pyramid.MakeChoice(false);
        pyramidControls.SetActive(false);
    }


    public void showDrinkCounter()
    {
        pyramidDrinkCounter.SetActive(true);
    }

    /// <summary>
    /// Also resets the label to zero so the counter reads "Drinks: 0" when shown again.
    /// </summary>
    public void hideDrinkCounter()
    {
        pyramidDrinkCounter.SetActive(false);
        pyramidDrinkCounter.GetComponent<Text>().text = "Drinks: 0";
    }

    /// <summary>
    /// The parameter shadows the drinks field; only the label changes.
    /// </summary>
    public void UpdatePyramidDrinkCounter(int drinks)
    {
        pyramidDrinkCounter.GetComponent<Text>().text = "Drinks: " + drinks.ToString();
    }

    public void ShowBustButton()
    {
        BustButton.SetActive(true);
    }

    public void HideBustButton()
    {
        BustButton.SetActive(false);
    }

    /// <summary>
    /// Forwards the bust request to the cached EventHandler.
    /// </summary>
    public void BustAPlayer()
    {
        eventHandler.BustPlayer();
    }

    //Event display functions 
    public void ShowEventResults(List<string> answerList, string lastAnswer, string lastPlayerName)
    {
        ResetTimer();
        textInputWindow.SetActive(false);
        eventResultsScreen.SetActive(true);
        BustButton.SetActive(false);
        announcementPopUp.SetActive(false);
        eventResultsScreen.transform.GetChild(0).gameObject.GetComponent<Text>().text = lastPlayerName + " was busted for the answer: " + lastAnswer;
        for (int i = 0; i < resultScrollView.transform.childCount; i++)
        {
            Destroy(resultScrollView.transform.GetChild(i).gameObject);
        }
        // Rows start at y -30 and step 35 down, so three answers land at -30, -65 and -100. The
        // content height grows by 35 per row so the scroll view can reach them.
        categoryListHeight = -30.0f;
        if (answerList.Count > 0)
        {
            foreach (string answer in answerList)
            {
                Vector3 answerPosition = new Vector3(216.5f, categoryListHeight, 0);
                GameObject categoryText = Instantiate(CategoryTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                categoryText.transform.SetParent(resultScrollView.transform);
                categoryText.GetComponent<Text>().text = answer;
                categoryText.transform.localPosition = answerPosition;
                float textHeight = 35.0f;
                categoryListHeight -= textHeight;
                RectTransform ContentHeight = resultScrollView.GetComponent<RectTransform>();
                Vector2 newSizeDelta = ContentHeight.sizeDelta;
                newSizeDelta.y += textHeight;
                ContentHeight.sizeDelta = newSizeDelta;
            }
        }
    }

    /// <summary>
    /// Appends one entry 35 units below the previous one and grows the scroll content by the same
    /// amount.
    /// </summary>
    public void UpdateEventLog(string eventLogEntry)
    {
        Vector3 logEntryPosition = new Vector3(216.50f, eventLogListHeight, 0);
        GameObject logEntryText = Instantiate(CategoryTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        logEntryText.transform.SetParent(EventLogScrollView.transform);
        logEntryText.GetComponent<Text>().text = eventLogEntry;
        logEntryText.transform.localPosition = logEntryPosition;
        float textHeight = 35.0f;
        eventLogListHeight -= textHeight;
        RectTransform ContentHeight = EventLogScrollView.GetComponent<RectTransform>();
        Vector2 newSizeDelta = ContentHeight.sizeDelta;
        newSizeDelta.y += textHeight;
        ContentHeight.sizeDelta = newSizeDelta;
    }

    public void OpenEventLogWindow()
    {
        eventLogWindow.SetActive(true);
    }

    public void CloseEventLogWindow()
    {
        eventLogWindow.SetActive(false);
    }

    /// <summary>
    /// Sends agreement with the bust and closes the results screen; BustDisagree does the same but
    /// sends false.
    /// </summary>
    public void BustAgree()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.BustAgreement(true);
        eventResultsScreen.SetActive(false);
    }

    public void BustDisagree()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.BustAgreement(false);
        eventResultsScreen.SetActive(false);
    }

    /// <summary>
    /// Adds one row per player under the scroll view, using the x of its first existing child. Rows
    /// start at y -70 and continue at -105, -140 and so on. Children 0 to 7 show the player's own
    /// figures, and children 8 to 13 show names of related players.
    /// </summary>
    public void ShowGameOverScreen(List<PlayerStats> playerStats)
    {
        GameOverScreen.SetActive(true);
        Vector3 firstRowScrollPosition = GameOverScrollView.transform.GetChild(0).localPosition;
        float rowHeight = -70.0f;

        foreach (PlayerStats stats in playerStats)
        {
            GameObject statRow = Instantiate(GameOverPlayerRowPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            statRow.transform.SetParent(GameOverScrollView.transform);
            statRow.transform.localPosition = new Vector3(firstRowScrollPosition.x, rowHeight, 0);
            rowHeight -= 35;

            statRow.transform.GetChild(0).GetComponent<Text>().text = stats.playerName + stats.title;
            statRow.transform.GetChild(1).GetComponent<Text>().text = stats.totalDrinks.ToString();
            statRow.transform.GetChild(2).GetComponent<Text>().text = stats.drinksGiven.ToString();
            statRow.transform.GetChild(3).GetComponent<Text>().text = stats.drinksReceived.ToString();
            statRow.transform.GetChild(4).GetComponent<Text>().text = stats.roundsAsLady.ToString();
            statRow.transform.GetChild(5).GetComponent<Text>().text = stats.drinksAsLady.ToString();
            statRow.transform.GetChild(6).GetComponent<Text>().text = stats.rulesBroken.ToString();
            statRow.transform.GetChild(7).GetComponent<Text>().text = stats.timesSnitched.ToString();

            // Resolves the six related-player ids to names by scanning the stats list. An id of
            // 999999 shows "-". An id that matches no entry leaves that cell as the prefab had it.
            foreach (var playerStat in playerStats)
            {
                if (stats.nemesis == 999999)
                {
                    statRow.transform.GetChild(8).GetComponent<Text>().text = "-";
                }
                else if (playerStat.playerId == stats.nemesis)
                {
                    statRow.transform.GetChild(8).GetComponent<Text>().text = playerStat.playerName;
                }

                if (stats.target == 999999)
                {
                    statRow.transform.GetChild(9).GetComponent<Text>().text = "-";
                }
                else if (playerStat.playerId == stats.target)
                {
                    statRow.transform.GetChild(9).GetComponent<Text>().text = playerStat.playerName;
                }

                if (stats.mostVotesFrom == 999999)
                {
                    statRow.transform.GetChild(10).GetComponent<Text>().text = "-";
                }
                else if (playerStat.playerId == stats.mostVotesFrom)
                {
                    statRow.transform.GetChild(10).GetComponent<Text>().text = playerStat.playerName;
                }

                if (stats.mostDrinksFrom == 999999)
                {
                    statRow.transform.GetChild(11).GetComponent<Text>().text = "-";
                }
                else if (playerStat.playerId == stats.mostDrinksFrom)
                {
                    statRow.transform.GetChild(11).GetComponent<Text>().text = playerStat.playerName;
                }

                if (stats.mostVotesTo == 999999)
                {
                    statRow.transform.GetChild(12).GetComponent<Text>().text = "-";
                }
                else if (playerStat.playerId == stats.mostVotesTo)
                {
                    statRow.transform.GetChild(12).GetComponent<Text>().text = playerStat.playerName;
                }

                if (stats.mostDrinksTo == 999999)
                {
                    statRow.transform.GetChild(13).GetComponent<Text>().text = "-";
                }
                else if (playerStat.playerId == stats.mostDrinksTo)
                {
                    statRow.transform.GetChild(13).GetComponent<Text>().text = playerStat.playerName;
                }
            }
        }
    }

    /// <summary>
    /// Labels the first playerList.Count player buttons and hides the rest. Rule buttons map to
    /// rule numbers starting at 1, so the third button selects rule 3.
    /// </summary>
    public void SetupSnitchingWindow(List<PlayerData> playerList)
    {
        Transform playerButtons = SnitchingWindow.transform.Find("PlayerButtons");
        for (int i = 0; i < playerButtons.childCount; i++)
        {
            if (i < playerList.Count)
            {
                GameObject button = playerButtons.GetChild(i).gameObject;
                button.GetComponentInChildren<Text>().text = playerList[i].playerName;
                uint playerId = playerList[i].playerId;
                button.GetComponent<Button>().onClick.AddListener(() => SnitchSelectPlayer(playerId, button.GetComponent<Button>()));
            }
            else
            {
                playerButtons.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Set up rule button callbacks
        Transform ruleButtons = SnitchingWindow.transform.Find("RuleButtons");
        for (int i = 0; i < ruleButtons.childCount; i++)
        {
            int ruleNum = i + 1;
            GameObject button = ruleButtons.GetChild(i).gameObject;
            button.GetComponent<Button>().onClick.AddListener(() => SnitchSetRuleNumber(ruleNum, button.GetComponent<Button>()));
        }
    }

    /// <summary>
    /// Restores any previously chosen player button, then marks the pressed one with the selected
    /// sprite and moves its label to y -10, so only one player looks selected. The id is stored for
    /// SubmitSnitching.
    /// </summary>
    public void SnitchSelectPlayer(uint playerId, Button button)
    {
        if (selectedPlayerButton)
        {
            ResetSnitchPlayerButton();
        }
        selectedPlayerButton = button;
        Transform buttonText = selectedPlayerButton.gameObject.transform.GetChild(0);
        buttonText.localPosition = new Vector3(buttonText.localPosition.x, -10, buttonText.localPosition.z);
        selectedPlayerButton.image.sprite = selectedSprite;
        playerToSnitchOn = playerId;
    }

    /// <summary>
    /// Uses the same selection pattern as SnitchSelectPlayer, but for rule buttons, and stores the
    /// rule number.
    /// </summary>
    public void SnitchSetRuleNumber(int number, Button button)
    {
        if (selectedRuleButton)
        {
            ResetSnitchRuleButton();
        }
        selectedRuleButton = button;
        Transform buttonText = selectedRuleButton.gameObject.transform.GetChild(0);
        buttonText.localPosition = new Vector3(buttonText.localPosition.x, -10, buttonText.localPosition.z);
        selectedRuleButton.image.sprite = selectedSprite;
        ruleNumber = number;
    }

    /// <summary>
    /// Sends only when the count field parses as an integer and both a player and a rule have been
    /// picked. A rule number above KingRuleManager.ruleCount returns without clearing anything, so
    /// another rule can be picked. On success, highlights, stored choices and the count field are
    /// reset and the window is closed.
    /// </summary>
    public void SubmitSnitching()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        string inputField = SnitchingWindow.transform.Find("RulesBrokenInput").gameObject.GetComponent<InputField>().text;
        int rulesBroken;
        if (int.TryParse(inputField, out rulesBroken) && playerToSnitchOn != 999 && ruleNumber != 999)
        {
            int maxRuleCount = FindObjectOfType<KingRuleManager>().ruleCount;
            Debug.Log(maxRuleCount);
            Debug.Log(ruleNumber);
            if (ruleNumber > maxRuleCount)
            {
                return;
            }
            eventHandler.Snitch(playerToSnitchOn, ruleNumber, rulesBroken);
            ResetSnitchRuleButton();
            ResetSnitchPlayerButton();
            selectedRuleButton = null;
            selectedPlayerButton = null;
            ruleNumber = 999;
            playerToSnitchOn = 999;
            SnitchingWindow.transform.Find("RulesBrokenInput").gameObject.GetComponent<InputField>().text = "";
            FindObjectOfType<SnitchingButton>().CloseSnitchWindow();
        }
        else
        {
            Debug.Log("Not an integer. Received: " + inputField);
        }
    }

    /// <summary>
    /// Restores the unselected sprite and moves the label back to y 10; selectedRuleButton must be
    /// set when this runs.
    /// </summary>
    private void ResetSnitchRuleButton()
    {
        selectedRuleButton.image.sprite = unselectedSprite;
        Transform buttonText = selectedRuleButton.gameObject.transform.GetChild(0);
        buttonText.localPosition = new Vector3(buttonText.localPosition.x, 10, buttonText.localPosition.z);
    }

    /// <summary>
    /// Mirror of ResetSnitchRuleButton for the player group; selectedPlayerButton must be set when
    /// this runs.
    /// </summary>
    private void ResetSnitchPlayerButton()
    {

        selectedPlayerButton.image.sprite = unselectedSprite;
        Transform buttonText = selectedPlayerButton.gameObject.transform.GetChild(0);
        buttonText.localPosition = new Vector3(buttonText.localPosition.x, 10, buttonText.localPosition.z);
    }

    /// <summary>
    /// Resumes counting from the current timer value without resetting it to 20.
    /// </summary>
    public void StartTimer()
    {
        timerActive = true;
    }

    /// <summary>
    /// Stops counting and writes 20 to all three timer labels, so whichever panel opens next starts
    /// from 20.
    /// </summary>
    public void ResetTimer()
    {
        timerActive = false;
        timer = 20.00f;
        textAnswerTimer.GetComponent<Text>().text = timer.ToString();
        voteTimer.GetComponent<Text>().text = timer.ToString();
        selectPlayerTimer.GetComponent<Text>().text = timer.ToString();
    }

    /// <summary>
    /// Shows whole seconds, so 19.7 remaining displays as 19. The modulo 60 changes nothing while
    /// the timer starts at 20.
    /// </summary>
    void UpdateTimer(float currentTime)
    {
        float seconds = Mathf.FloorToInt(currentTime % 60);
        textAnswerTimer.GetComponent<Text>().text = seconds.ToString();
        voteTimer.GetComponent<Text>().text = seconds.ToString();
        selectPlayerTimer.GetComponent<Text>().text = seconds.ToString();
    }

    /// <summary>
    /// Makes the default choice for the open window: a random player for "SelectPlayer", a random
    /// suit for "Voting", or a category timeout reported to EventHandler. The final ResetTimer
    /// stops counting, so this runs once per expiry.
    /// </summary>
    void TimeIsUp()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        if (gameType == "SelectPlayer")
        {
            ChooseRandomPlayer(localPlayerList, currentEventType);
            playerSelectWindow.SetActive(false);
        }
        else if (gameType == "Voting")
        {
            OnPlaceBets("R");
        }
        else if (gameType == "Categories")
        {
            eventHandler.CategoryTimeUp();
            textInputWindow.SetActive(false);
        }
        ResetTimer();
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the announcement backdrop up only while the popup, the message box or the slapper
        // button is active.
        if (!announcementPopUp.activeSelf && !announcementTextWindow.activeSelf && !slapperButton.activeSelf)
        {
            announcementScreen.SetActive(false);
        }
        // Counts down by frame time; the first frame on which timer is 0 or less calls TimeIsUp
        // instead of decrementing again.
        if (timerActive == true)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                UpdateTimer(timer);
            }
            else
            {
                TimeIsUp();
            }
        }
    }
}
