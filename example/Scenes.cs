// Unity's part for the example: the assets, prefabs and the three scenes of the game, built in code as the editor
// would have laid them out, with every serialized field and button wired.
using System;
using System.Collections.Generic;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code every object the game's scenes expect, and wires each serialized field and button
/// handler the components read. Build makes the shared templates once under an inactive root that
/// is kept across scene loads. It also creates the NetworkManager that names the player template
/// and the online and offline scenes, and registers StartMenu, Lobby and MainScene under the scene
/// names that manager uses. Each scene builder lays out its objects with the small factories at the
/// bottom and gives private fields their values through Set. Build must therefore run before any
/// scene is built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Parent of every template object; assigned at the start of Build, before Card or any other
    /// template factory uses it.
    /// </summary>
    static Transform prefabs;
    static GameObject cardPrefab, raceCardPrefab, pyramidCardPrefab, theLadyPrefab, horseRacePrefab;
    static GameObject buttonPrefab, textPrefab, gameOverRowPrefab, waterfallItemPrefab;
    /// <summary>
    /// One sprite per card name, in the order TheLadyScript.GenerateDeck returns them; the same
    /// array goes to TheLadyScript, HorseRace and SceneMgr, so index i names the same card for all
    /// three.
    /// </summary>
    static Sprite[] cardFaces;
    /// <summary>
    /// A single back sprite shared by the updateSprite and HorseCardRenderer templates.
    /// </summary>
    static Sprite cardBack = new Sprite("CardBack");

    // Assets live for the whole run, as prefabs do in Unity.
    public static void Build()
    {
        // The root is made inactive before any template is parented to it, so the templates are
        // not active in the hierarchy; DontDestroyOnLoad keeps them across the scene changes the
        // NetworkManager drives.
        GameObject root = new GameObject("Prefabs");
        root.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(root);
        prefabs = root.transform;

        List<Sprite> faces = new List<Sprite>();
        foreach (string card in TheLadyScript.GenerateDeck())
        {
            faces.Add(new Sprite(card));
        }
        cardFaces = faces.ToArray();

        // The three card templates share Card's base and differ in tag and behaviour: the deck
        // card is drawn by clicking it, the race card is rendered by HorseCardRenderer, and the
        // pyramid card carries its own logic and a halo that starts disabled.
        cardPrefab = Card("Card", "Card");
        cardPrefab.AddComponent<updateSprite>().cardBack = cardBack;
        cardPrefab.AddComponent<DragNDrop>();
        cardPrefab.AddComponent<Maneeri>();
        raceCardPrefab = Card("RaceCard", "RaceCard");
        raceCardPrefab.AddComponent<HorseCardRenderer>().cardBack = cardBack;
        raceCardPrefab.AddComponent<UserInput>();
        pyramidCardPrefab = Card("PyramidCard", "PyramidCard");
        pyramidCardPrefab.AddComponent<updateSprite>().cardBack = cardBack;
        pyramidCardPrefab.AddComponent<PyramidCardLogic>();
        pyramidCardPrefab.AddComponent<Halo>().enabled = false;

        // The two networked game templates later handed to the lobby's Spawner; each gets a
        // NetworkIdentity, the shared faces and the card template it deals from.
        theLadyPrefab = Obj("TheLady", prefabs);
        theLadyPrefab.AddComponent<NetworkIdentity>();
        TheLadyScript theLady = theLadyPrefab.AddComponent<TheLadyScript>();
        theLady.cardFaces = cardFaces;
        theLady.cardPrefab = cardPrefab;
        horseRacePrefab = Obj("HorseRace", prefabs);
        horseRacePrefab.AddComponent<NetworkIdentity>();
        HorseRace race = horseRacePrefab.AddComponent<HorseRace>();
        race.cardFaces = cardFaces;
        race.cardPrefab = raceCardPrefab;

        // Button, text, row and item templates handed to ViewManager and Waterfall in MainScene.
        buttonPrefab = Btn("PlayerButton", prefabs, "", null).gameObject;
        textPrefab = Label("CategoryText", prefabs, "").gameObject;
        gameOverRowPrefab = Obj("PlayerRow", prefabs);
        // Fourteen columns, one for each of the fourteen headings in the game-over header built in
        // MainScene; the two counts must stay equal for the rows to line up.
        for (int i = 0; i < 14; i++)
        {
            Label("Column" + i, gameOverRowPrefab.transform, "");
        }
        waterfallItemPrefab = Obj("PlayerItem", prefabs);
        Label("PlayerName", waterfallItemPrefab.transform, "");
        Obj("Status", waterfallItemPrefab.transform).AddComponent<Image>();

        // The player template is tagged Player; LadyPlaceholder is added first, so it is child 0,
        // which LadyTests compares with the drawn queen's position.
        GameObject player = Obj("Player", prefabs);
        player.tag = "Player";
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<PlayerManager>();
        Obj("LadyPlaceholder", player.transform);
        Obj("ManeeriPlaceholder", player.transform);

        // Created outside the Prefabs root, so it stays active; StartMenu reads it through
        // NetworkManager.singleton, and these scene names must match the names registered below.
        NetworkManager manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        manager.playerPrefab = player;
        manager.onlineScene = "Lobby";
        manager.offlineScene = "StartMenu";

        // Each builder is registered under the scene name the manager loads, so loading Lobby or
        // StartMenu runs the matching method.
        StandIn.RegisterScene("StartMenu", StartMenu);
        StandIn.RegisterScene("Lobby", Lobby);
        StandIn.RegisterScene("MainScene", MainScene);
    }

    static void StartMenu()
    {
        Transform canvas = Obj("Canvas", null).transform;
        UIStartMenu menu = canvas.gameObject.AddComponent<UIStartMenu>();
        Label("Title", canvas, "The Lady");
        // Set reaches private fields by name, so each string must equal a field declared on
        // UIStartMenu; otherwise GetField returns null and the call throws.
        Set(menu, "nameInput", Field("NameInput", canvas));
        InputField address = Field("AddressInput", canvas);
        // The typed address reaches SetIP when editing ends, before Join uses it; LobbyTests
        // checks that it lands in networkAddress.
        address.onEndEdit.AddListener(menu.SetIP);
        Set(menu, "joinMatchInput", address);
        Set(menu, "hostButton", Btn("Host", canvas, "Host", menu.Host));
        Set(menu, "joinButton", Btn("Join", canvas, "Join", menu.Join));
        // The alert is filled with its text and OK button, then hidden, so it starts closed.
        GameObject alert = Obj("NameAlert", canvas);
        Label("AlertText", alert.transform, "Please enter a name.");
        Btn("CloseAlert", alert.transform, "OK", menu.CloseNameAlert);
        alert.SetActive(false);
        Set(menu, "nameAlert", alert);
        // Relies on Build having already created the manager.
        menu.networkManager = NetworkManager.singleton;
    }

    static void Lobby()
    {
        GameObject lobbyObject = Obj("UILobby", null);
        UILobby lobby = lobbyObject.AddComponent<UILobby>();
        Spawner spawner = lobbyObject.AddComponent<Spawner>();
        Set(spawner, "theLadyPrefab", theLadyPrefab);
        Set(spawner, "horseRacePrefab", horseRacePrefab);
        Transform panel = Obj("LobbyPanel", lobbyObject.transform).transform;
        List<LobbyPlayerCard> cards = new List<LobbyPlayerCard>();
        // Six player cards, numbered 1 to 6; their list order is the order UILobby receives them
        // in.
        for (int i = 1; i <= 6; i++)
        {
            GameObject card = Obj("LobbyPlayerCard" + i, panel);
            LobbyPlayerCard playerCard = card.AddComponent<LobbyPlayerCard>();
            card.AddComponent<Image>();
            Set(playerCard, "playerBackground", card);
            Set(playerCard, "playerNameText", Label("PlayerName" + i, card.transform, "").gameObject);
            cards.Add(playerCard);
        }
        Set(lobby, "lobbyPlayerCards", cards.ToArray());
        Set(lobby, "readyButton", Btn("Ready", panel, "Ready", lobby.ToggleReady));
        Set(lobby, "startGameButton", Btn("Start", panel, "Start", lobby.StartGame));
        Label("LadyCountLabel", panel, "Ladies (1 or 2):");
        Set(lobby, "LadyCountField", Field("LadyCount", panel));
        Set(lobby, "quitGameButton", Btn("Quit", lobbyObject.transform, "Quit", lobby.Disconnect));
        // Marked as a scene object only after the whole lobby hierarchy and its components are in
        // place.
        NetworkServer.MarkSceneObject(lobbyObject);
    }

    static void MainScene()
    {
        // Three cameras look at separate areas of one world: the table near x -28, the horse race
        // near x -85 and the pyramid near x -100.
        Camera("Main Camera", -28, 19);
        Camera("Race Camera", -85, 18);
        Camera("PyramidCamera", -100, 45);
        GameObject discardPile = Obj("DiscardPile", null, new Vector3(-24f, 19.54f));
        Obj("RaceDiscardPile", null, new Vector3(-80f, 10f));
        string[] aces = { "AceOfHearts", "AceOfSpades", "AceOfDiamonds", "AceOfClubs" };
        for (int i = 0; i < aces.Length; i++)
        {
            // The aces stack downward two units apart: for i from 0 to 3, y is 19.5, 17.5, 15.5
            // and 13.5, all at x -92.9.
            GameObject ace = Obj(aces[i], null, new Vector3(-92.9f, 19.5f - 2 * i));
            ace.AddComponent<SpriteRenderer>();
            ace.AddComponent<MoveAce>();
        }

        // One GameManager object carries the ViewManager together with the rule, waterfall,
        // snitching, button and statistics components.
        GameObject manager = Obj("GameManager", null);
        ViewManager view = manager.AddComponent<ViewManager>();
        SceneMgr sceneMgr = manager.AddComponent<SceneMgr>();
        sceneMgr.cardFaces = cardFaces;
        KingRuleManager kingRules = manager.AddComponent<KingRuleManager>();
        Waterfall waterfall = manager.AddComponent<Waterfall>();
        SnitchingButton snitching = manager.AddComponent<SnitchingButton>();
        UIButtons buttons = manager.AddComponent<UIButtons>();
        manager.AddComponent<Statistics>();
        view.DiscardPile = discardPile;
        view.unselectedSprite = new Sprite("Unselected");
        view.selectedSprite = new Sprite("Selected");

        Transform canvas = Obj("Canvas", null).transform;
        Transform basicUI = Obj("BasicUI", canvas).transform;
        // The deal button starts hidden, and the same object is given to both SceneMgr and
        // ViewManager.
        Button deal = Btn("Deal", basicUI, "Deal", sceneMgr.onDealCardsButtonClicked);
        deal.gameObject.SetActive(false);
        Set(sceneMgr, "dealCardsButton", deal.gameObject);
        Set(view, "dealCardsButton", deal.gameObject);
        // Eight seat labels, each stored on ViewManager in a field with the label's own name, so
        // renaming only one side makes Set throw.
        string[] places = { "PlayerBottomMidName", "PlayerBottomLeftName", "PlayerLeftName", "PlayerTopLeftName", "PlayerTopMidName", "PlayerTopRightName", "PlayerRightName", "PlayerBottomRightName" };
        foreach (string place in places)
        {
            GameObject name = Label(place, basicUI, "").gameObject;
            name.SetActive(false);
            Set(view, place, name);
        }
        Btn("Reset", basicUI, "Reset", buttons.ResetScene);
        Btn("OpenEventLog", basicUI, "Event log", view.OpenEventLogWindow);
        Btn("OpenKingRules", basicUI, "King rules", buttons.OpenKingRules);
        Btn("OpenBasicRules", basicUI, "Basic rules", buttons.OpenBasicRules);
        Btn("OpenSnitch", basicUI, "Snitch", snitching.OpenSnitchWindow);

        GameObject kingRulesWindow = Obj("KingRulesWindow", canvas);
        // Ten empty labels, KingRules1 to KingRules10, inside the king rules window.
        for (int i = 1; i <= 10; i++)
        {
            Label("KingRules" + i, kingRulesWindow.transform, "");
        }
        GameObject closeKingRules = Btn("CloseKingRules", kingRulesWindow.transform, "Close king rules", buttons.CloseKingRules).gameObject;
        kingRulesWindow.SetActive(false);
        Set(kingRules, "_kingRulesWindow", kingRulesWindow);
        GameObject basicRulesWindow = Obj("BasicRulesWindow", canvas);
        Label("BasicRules", basicRulesWindow.transform, "Draw a card in turn and do what it says. Break a king's rule and you drink.");
        Btn("CloseBasicRules", basicRulesWindow.transform, "Close basic rules", buttons.CloseBasicRules);
        basicRulesWindow.SetActive(false);

        GameObject snitchWindow = Obj("SnitchingWindow", canvas);
        Transform playerButtons = Obj("PlayerButtons", snitchWindow.transform).transform;
        // Six player buttons and ten rule buttons are created here without a click handler.
        for (int i = 1; i <= 6; i++)
        {
            Btn("SnitchPlayer" + i, playerButtons, "", null);
        }
        Transform ruleButtons = Obj("RuleButtons", snitchWindow.transform).transform;
        for (int i = 1; i <= 10; i++)
        {
            Btn("Rule" + i, ruleButtons, "Rule " + i, null);
        }
        Label("RulesBrokenLabel", snitchWindow.transform, "Times broken:");
        Field("RulesBrokenInput", snitchWindow.transform);
        Btn("SubmitSnitch", snitchWindow.transform, "Snitch!", view.SubmitSnitching);
        Btn("CloseSnitch", snitchWindow.transform, "Close snitching", snitching.CloseSnitchWindow);
        snitchWindow.SetActive(false);
        Set(view, "SnitchingWindow", snitchWindow);
        // SnitchingButton and UIButtons receive the same four fields, so both types must declare
        // every one of these names.
        foreach (object rulesButtons in new object[] { snitching, buttons })
        {
            Set(rulesButtons, "_kingRulesWindow", kingRulesWindow);
            Set(rulesButtons, "_snitchingWindow", snitchWindow);
            Set(rulesButtons, "_closeKingRulesButton", closeKingRules);
            Set(rulesButtons, "_basicRulesWindow", basicRulesWindow);
        }

        GameObject eventCanvas = Obj("EventCanvas", canvas);
        view.eventCanvas = eventCanvas;
        // Window adds a header label and hides the window, so every event window starts closed;
        // the timer labels start at 20.
        GameObject selectPlayer = Window("SelectPlayerWindow", eventCanvas.transform, "");
        Set(view, "selectPlayerTimer", Label("SelectPlayerTimer", selectPlayer.transform, "20").gameObject);
        view.playerSelectWindow = selectPlayer;
        GameObject textInput = Window("TextInputWindow", eventCanvas.transform, "");
        InputField inputField = Field("InputField", textInput.transform);
        // InputHelper is given the very field it is attached to.
        inputField.gameObject.AddComponent<InputHelper>().field = inputField;
        Btn("Submit", textInput.transform, "Submit", null);
        Set(view, "textAnswerTimer", Label("TextAnswerTimer", textInput.transform, "20").gameObject);
        Set(view, "textInputWindow", textInput);
        GameObject raceVote = Window("RaceVoteWindow", eventCanvas.transform, "Place your bets!");
        string[] suits = { "H", "C", "S", "D", "R" };
        string[] suitNames = { "Hearts", "Clubs", "Spades", "Diamonds", "Random bet" };
        // The suit code is copied into a local on each pass so each lambda keeps its own value;
        // capturing the loop variable i instead would leave every button reading 5 and indexing
        // past the array.
        for (int i = 0; i < suits.Length; i++)
        {
            string suit = suits[i];
            Btn(suit, raceVote.transform, suitNames[i], () => view.OnPlaceBets(suit));
        }
        Set(view, "voteTimer", Label("VoteTimer", raceVote.transform, "20").gameObject);
        view.raceVoteWindow = raceVote;
        GameObject results = Window("EventResultsScreen", eventCanvas.transform, "");
        GameObject resultList = Obj("ResultScrollView", results.transform);
        Btn("Agree", results.transform, "Agree", view.BustAgree);
        Btn("Disagree", results.transform, "Disagree", view.BustDisagree);
        Set(view, "eventResultsScreen", results);
        Set(view, "resultScrollView", resultList);
        GameObject pyramidControls = Obj("PyramidControls", eventCanvas.transform);
        Btn("Red", pyramidControls.transform, "Red", view.ChoosePyramidOptionRed);
        Btn("Black", pyramidControls.transform, "Black", view.ChoosePyramidOptionBlack);
        pyramidControls.SetActive(false);
        Set(view, "pyramidControls", pyramidControls);
        GameObject drinkCounter = Label("PyramidDrinkCounter", eventCanvas.transform, "Drinks: 0").gameObject;
        drinkCounter.SetActive(false);
        Set(view, "pyramidDrinkCounter", drinkCounter);
        GameObject eventLog = Window("EventLogWindow", eventCanvas.transform, "Event log");
        GameObject eventLogList = Obj("EventLogScrollView", eventLog.transform);
        Btn("CloseEventLog", eventLog.transform, "Close event log", view.CloseEventLogWindow);
        Set(view, "eventLogWindow", eventLog);
        Set(view, "EventLogScrollView", eventLogList);
        GameObject gameOver = Window("GameOverScreen", eventCanvas.transform, "Game over!");
        GameObject gameOverList = Obj("GameOverScrollView", gameOver.transform);
        // The fourteen headings, in the column order EventTests reads rows in.
        Label("GameOverHeader", gameOverList.transform, "Player | Drinks | Given | Received | Rounds as Lady | Drinks as Lady | Rules broken | Snitched | Nemesis | Target | Most votes from | Most drinks from | Most votes to | Most drinks to");
        Set(view, "GameOverScreen", gameOver);
        Set(view, "GameOverScrollView", gameOverList);
        Set(view, "GameOverPlayerRowPrefab", gameOverRowPrefab);
        Set(view, "buttonPrefab", buttonPrefab);
        Set(view, "CategoryTextPrefab", textPrefab);

        GameObject waterfallWindow = Window("WaterfallWindow", canvas, "Waterfall");
        Set(waterfall, "waterfallWindow", waterfallWindow);
        Set(waterfall, "playerItemPrefab", waterfallItemPrefab);
        Set(waterfall, "statusText", Label("StatusText", waterfallWindow.transform, "").gameObject);
        // Hidden returns its argument after deactivating it, so the timer and the three waterfall
        // buttons are stored already hidden.
        Set(waterfall, "drinkTimer", Hidden(Label("DrinkTimer", waterfallWindow.transform, "00 : 00").gameObject));
        Set(waterfall, "startButton", Hidden(Btn("WaterfallStart", waterfallWindow.transform, "Start waterfall", waterfall.onStartWaterfall).gameObject));
        Set(waterfall, "cancelButton", Hidden(Btn("WaterfallCancel", waterfallWindow.transform, "Cancel", waterfall.onCountdownCanceled).gameObject));
        Set(waterfall, "stopButton", Hidden(Btn("WaterfallStop", waterfallWindow.transform, "Stop", waterfall.onStopDrinking).gameObject));
        Set(waterfall, "DONE", new Sprite("Done"));

        GameObject announcementScreen = Obj("AnnouncementScreen", canvas);
        GameObject popUp = Obj("AnnouncementPopUp", announcementScreen.transform);
        Label("PopUpText", popUp.transform, "");
        view.cardDisplay = Obj("CardDisplay", popUp.transform);
        view.cardDisplay.AddComponent<Image>();
        // The bust button starts hidden; TargetAnnouncement shows it through ViewManager when
        // asked to.
        Set(view, "BustButton", Hidden(Btn("Bust", popUp.transform, "Bust", view.BustAPlayer).gameObject));
        popUp.SetActive(false);
        GameObject messageBox = Obj("AnnouncementTextWindow", announcementScreen.transform);
        Label("MessageText", messageBox.transform, "");
        Btn("Close", messageBox.transform, "Close", buttons.CloseWindow);
        messageBox.SetActive(false);
        // The pop-up and message box are deactivated on their own before the whole screen is, so
        // activating the screen alone reveals neither.
        announcementScreen.SetActive(false);
        view.announcementScreen = announcementScreen;
        view.announcementPopUp = popUp;
        view.announcementTextWindow = messageBox;

        GameObject slapperCanvas = Obj("SlapperCanvas", canvas);
        SlapperButton slapper = slapperCanvas.AddComponent<SlapperButton>();
        Set(slapper, "slapperDimmer", Hidden(Obj("SlapperDimmer", slapperCanvas.transform)));
        // One slap button, created hidden, is shared by SlapperButton and ViewManager.
        GameObject slap = Hidden(Btn("Slap", slapperCanvas.transform, "SLAP!", slapper.OnButtonSlap).gameObject);
        Set(slapper, "slapperButton", slap);
        Set(view, "slapperButton", slap);

        GameObject loading = Obj("LoadingScreen", canvas);
        loading.AddComponent<LoadingScreen>();
        Label("LoadingText", loading.transform, "Loading...");

        // The Table object holds the networked game logic; Pyramid deals from the pyramid card
        // template, and the object is marked as a scene object after every component is attached.
        GameObject table = Obj("Table", null);
        table.AddComponent<EventHandler>();
        table.AddComponent<Announcements>();
        table.AddComponent<Pyramid>().cardPrefab = pyramidCardPrefab;
        table.AddComponent<Categories>();
        NetworkServer.MarkSceneObject(table);
    }

    /// <summary>
    /// Sets the parent first and then the world position, which defaults to the origin; a null
    /// parent leaves the object at the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 position = default)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Deactivates the object and returns it, so a factory call can be wrapped inline.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Base of every card template, parented under the inactive Prefabs root; the tests find the
    /// deck cards through the Card tag, and each variant differs only in what Build adds
    /// afterwards.
    /// </summary>
    static GameObject Card(string name, string tag)
    {
        GameObject card = Obj(name, prefabs);
        card.tag = tag;
        card.AddComponent<NetworkIdentity>();
        card.AddComponent<SpriteRenderer>();
        card.AddComponent<BoxCollider2D>();
        card.AddComponent<Selectable>();
        return card;
    }

    /// <summary>
    /// Places a camera at the given x and y, pulled back to z -10.
    /// </summary>
    static void Camera(string name, float x, float y)
    {
        Obj(name, null, new Vector3(x, y, -10)).AddComponent<UnityEngine.Camera>();
    }

    /// <summary>
    /// The header label is named after the window plus "Header", and the window is returned hidden.
    /// </summary>
    static GameObject Window(string name, Transform parent, string header)
    {
        GameObject window = Obj(name, parent);
        Label(name + "Header", window.transform, header);
        window.SetActive(false);
        return window;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button is an Image, a Button and a child label named after it plus "Label"; a null onClick
    /// leaves the button without a listener.
    /// </summary>
    static Button Btn(string name, Transform parent, string label, Action onClick)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        Label(name + "Label", go.transform, label);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// The child label becomes the field's textComponent, so the typed text has a label to show in.
    /// </summary>
    static InputField Field(string name, Transform parent)
    {
        InputField field = Obj(name, parent).AddComponent<InputField>();
        field.textComponent = Label(name + "Text", field.transform, "");
        return field;
    }

    // The editor's inspector: serialized fields are set by name.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
