/*
 * Drives the lobby. It keeps the player's name, the chosen room and the pending action, starts
 * server requests through LobbyForm, and handles their replies in LobbyFormCallBack by rebuilding
 * the room list, entering or leaving a room, or loading the game scene. While the player is in a
 * room, Update polls room data at a fixed rate. The reply refreshes the player slots and chat
 * targets, and sends the player back when the room is gone or no longer lists this player.
 * Creating a game first builds the full starting state as JSON in CompileNewGameData. Other
 * scripts reach this class through the static current instance.
 */
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Pair of allegiance indices handed to one player; CompileNewGameData only builds pairs whose
/// secondaryAllegiance is greater than mainAllegiance.
/// </summary>
public class AllegianceSet {
    public int mainAllegiance;
    public int secondaryAllegiance;

    public AllegianceSet(int mainAlly, int secAlly) {
        Debug.Log("New AL Set: " + mainAlly.ToString() + " " + secAlly.ToString());
        mainAllegiance = mainAlly;
        secondaryAllegiance = secAlly;
    }
}

public class LobbyManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so other scripts can use it only after this object has woken; a later
    /// LobbyManager that wakes replaces it.
    /// </summary>
    public static LobbyManager current;

    void Awake() {
        current = this;
    }

    public string m_username;
    public string m_gameName;
    public string m_password;
    public int m_roomsize;

    public GameObject UserNameError;

    public GameSettings gameSettingsData;

    /// <summary>
    /// Code of the request in flight, stored as the int value of Action. LobbyForm and
    /// LobbyFormCallBack both read it, so it selects both the form fields and the meaning of the
    /// reply.
    /// </summary>
    public int m_action;
    /// <summary>
    /// Starting-state templates: the base one, plus the two alternatives that CompileNewGameData
    /// picks when its di value is 1 or 2.
    /// </summary>
    public TextAsset m_jsonDataText;
    public TextAsset m_jsonDataText_LDI;
    public TextAsset m_jsonDataText_RDI;

    public string m_jsonDataToBeSend;

    /// <summary>
    /// Number of card ids in the shuffled deck, which holds 0 to m_cardPoolSize - 1.
    /// </summary>
    public int m_cardPoolSize;

    public LobbyForm m_lobbyForm;

    /// <summary>
    /// Values start at 1 and are sent to the server as plain integers, so reordering the members
    /// changes the codes sent.
    /// </summary>
    public enum Action {
        GetFriendList = 1,
        CreateNewGame,
        JoinExistingGame,
        RegisterUsername,
        GetExistingGames,
        JoinExistingGameWithPassword,
        LeaveRoom,
        KickPlayer
    };

    public GameObject m_friendsPrefab;
    public Transform m_friendsListPanel;

    float m_timeTaken;
    bool m_startTimer;

    void Start() {
        GetPlayerPrefs();
        // Writes the host preference that LobbyForm reads on every request, so every later request
        // in this session uses it.
        PlayerPrefs.SetString("ipadd", "https://apps.example");

        m_mainUIPanel.UpdateDisplay();

        // Both request components are added at runtime here, so m_lobbyForm and
        // m_getRoomDataFromServer can be used only after Start.
        m_lobbyForm = gameObject.AddComponent<LobbyForm>();
        m_getRoomDataFromServer = gameObject.AddComponent<GetRoomDataFromServer>();

        PlayerPrefs.SetInt("IsAdmin", 0);
        m_gameName = "";
        // With a socket already connected, the login panel is hidden and the room list is
        // requested at once. Otherwise, after the chat switch, the room list is hidden and the
        // login panel shown.
        if (SocketManager.current.m_socketConnected) {
            m_mainUIPanel.gameObject.SetActive(false);
            GetExistingGames();
        } 

        // m_gameName was just cleared, so when a chat script exists this puts the chat into lobby
        // mode.
        SwitchChat();
        if (!SocketManager.current.m_socketConnected) {
            m_roomListPanel.SetActive(false);

            m_mainUIPanel.gameObject.SetActive(true);
        }
    }

    private void Update() {
        if (m_startTimer) {
            m_timeTaken += Time.deltaTime;
        }

        if(m_isCreditScrolling) {
            m_creditScroll.value -= m_creditScrollRate * Time.deltaTime;
        }

        // The poll timer keeps growing outside a room and is reset only after a poll. After the
        // player has been outside a room for longer than m_pollRate, the first poll therefore
        // comes on the next frame instead of a full interval later.
        m_pollTimer += Time.deltaTime;
        if (m_pollTimer > m_pollRate && m_isInRoom) {
            Debug.Log("Updating");
            GetRoomDataFromServer();
            m_pollTimer = 0;
        }
    }

    /// <summary>
    /// Clears the chat history, then picks lobby chat with an empty option list when no room is
    /// chosen (empty m_gameName), or room chat otherwise. It does nothing when no chat script
    /// exists.
    /// </summary>
    internal void SwitchChat()
    {
        if (LobbyChatScript.current == null) return;

        Debug.LogWarning("SwitchChat");
        LobbyChatScript.current.ClearChatHistory();

        if (m_gameName == "")
        {
            Debug.Log("lobbychat");
            LobbyChatScript.current.SwitchToLobby();
            LobbyChatScript.current.updateToOptions(new List<string>());
            return;
        }

        Debug.Log("room chat " + m_gameName);

        LobbyChatScript.current.SwitchToRoom();
    }

    /// <summary>
    /// Strips a 12-character prefix and its underscore from room names for display; for example,
    /// "abcdefghijkl_Castle" becomes "Castle". Names whose first segment has another length are
    /// shown unchanged. Replace removes every occurrence of that prefix plus underscore, not only
    /// the leading one.
    /// </summary>
    string displayGameName(string inputStr) {
        if (inputStr.Contains("_")) {
            String[] splitInput = inputStr.Split('_');
            if (splitInput[0].Length == 12) {
                return inputStr.Replace(splitInput[0] + "_", "");
            }
        }

        return inputStr;
    }

    /// <summary>
    /// Reads each reply by the action stored in m_action, not by the reply text alone. Any reply
    /// that contains "error" in any letter case goes to the error branch.
    /// </summary>
    public void LobbyFormCallBack(string returnString) {
        if (returnString.ToLowerInvariant().IndexOf("error") < 0) {
            switch (m_action) {
                case (int)Action.GetFriendList:

                    Debug.Log("GetFriendList Success: Time Taken - " + m_timeTaken.ToString());

                    Debug.Log(returnString);
                    break;

                // The game state built by CompileNewGameData went out with this request, so
                // success only needs to load the game scene.
                case (int)Action.CreateNewGame:

                    Debug.Log("Creating New Game Success: Time Taken - " + m_timeTaken.ToString());
                    SceneManager.LoadScene("Prod_GameScene");

                    break;

                case (int)Action.JoinExistingGame:

                    Debug.Log("Joining Existing Game Success: Time Taken - " + m_timeTaken.ToString());
                    Debug.Log(returnString);
                    SceneManager.LoadScene("Prod_GameScene");

                    break;

                case (int)Action.RegisterUsername:

                    Debug.Log("Registering Username Success: Time Taken - " + m_timeTaken.ToString());

                    // After login the room list is requested at once, which starts a new request
                    // and replaces m_action.
                    GetExistingGames();
                    UserNameError.SetActive(false);

                    break;

                case (int)Action.GetExistingGames:

                    Debug.Log("CASE 5:\n" + returnString);
                    // The reply is a JSON array of rooms. Each room's playerlist is itself a
                    // JSON-encoded string array, so it is decoded a second time only to count its
                    // players.
                    List<PlayerRoomData> allData;
                    allData = JsonConvert.DeserializeObject<List<PlayerRoomData>>(returnString);
                    
                    // All old buttons are removed before the new ones are built, so the list
                    // matches the latest reply exactly.
                    for (int i = roomButtonContainer.childCount - 1; i >= 0; i--) {
                        Destroy(roomButtonContainer.GetChild(i).gameObject);
                    }

                    foreach (PlayerRoomData d in allData) {
                        GameObject button = Instantiate(roomButtonPrefab, roomButtonContainer);

                        int count = ( JsonConvert.DeserializeObject<String[]>(d.playerlist)).Length;
                        // isAdmin is passed as false, so clicks on these buttons go back to
                        // LobbyManager rather than AdminLobbyManager.
                        button.GetComponent<RoomButton>().SetRoomButtonText(d.gamename, count, d.roomsize, d.gamestart == 1 ? true : false, false);
                    }
                    break;

                case (int)Action.JoinExistingGameWithPassword:

                    Debug.Log("CASE 6: \n" + returnString);
                    // A reply that contains "Success" or "Already" counts as entering the room;
                    // this also covers the plain "Success" passed in by
                    // JoinExistingGameWithoutPassword. Setting m_isInRoom starts the polling in
                    // Update.
                    if (returnString.Contains("Success") || returnString.Contains("Already")) {
                        m_isInRoom = true;

                        m_roomsPanel.SetActive(true);
                        SwitchChat();
                        m_roomsPanel.GetComponent<RoomDisplayUI>().roomNameText.text = displayGameName(m_gameName);
                        break;
                    }

                    // On any other reply the chosen room is forgotten, so chat and later requests
                    // stay in lobby mode.
                    m_gameName = "";

                    Debug.Log("failed to join room");

                    break;

                case (int)Action.LeaveRoom:
                    if (returnString.Contains("Success")) {
                        BackFromRoom();
                        break;
                    }

                    Debug.Log("failed to leave room");

                    break;

                case (int)Action.KickPlayer:

                    Debug.Log(returnString);


                    break;
            }
        } else {
            // An already registered name is treated as a successful login. The callback re-enters
            // with a success string and runs whatever case m_action holds; for a login request,
            // that case fetches the room list.
            if (returnString == "Error: username has been registered already") {
                LobbyFormCallBack("Registering Username Success");
                m_gameName = "";
            } else {
                Debug.LogError("CASE " + m_action + " Error: " + returnString);
            }

            // This is checked apart from the branch above, so a wrong-password reply is both
            // logged and shown on the password panel.
            if( returnString == "Error: Wrong password") {
                ErrorEnterPassword.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The game state is built before the request because LobbyForm sends m_jsonDataToBeSend for
    /// this action.
    /// </summary>
    public void CreateNewGame() {
        m_action = (int)Action.CreateNewGame;
        CompileNewGameData();
        m_timeTaken = 0.0f;
        m_startTimer = true;
        m_lobbyForm.StartGetDataFromServer();
    }

    public void JoinExistingGame(string GameName) {
        m_action = (int)Action.JoinExistingGame;
        m_timeTaken = 0.0f;
        m_startTimer = true;

        m_gameName = GameName;

        CompileNewGameData();
        m_lobbyForm.StartGetDataFromServer();
    }

    public void RegisterUsername() {
        m_action = (int)Action.RegisterUsername;
        m_timeTaken = 0.0f;
        m_startTimer = true;
        m_lobbyForm.StartGetDataFromServer();
    }

    /// <summary>
    /// The room list panel is shown at once; its buttons appear only when the reply arrives.
    /// </summary>
    public void GetExistingGames() {
        m_action = (int)Action.GetExistingGames;
        m_roomListPanel.SetActive(true);
        m_lobbyForm.StartGetDataFromServer();
    }

    public void LoginGame() {
        RegisterUsername();
    }

    public void JoinExistingGameWithPassword(string gameName, string roomPassword) {
        m_action = (int)Action.JoinExistingGameWithPassword;
        m_gameName = gameName;
        m_password = roomPassword;
        m_lobbyForm.StartGetDataFromServer();
    }

    /// <summary>
    /// Enters the room locally without a server request. The callback is fed "Success" under the
    /// password-join action, which marks the player as in a room and starts polling.
    /// </summary>
    public void JoinExistingGameWithoutPassword(string gameName) {
        m_action = (int)Action.JoinExistingGameWithPassword;
        m_gameName = gameName;

        LobbyFormCallBack("Success"); // just go in
    }

    public void LeaveRoom() {
        m_action = (int)Action.LeaveRoom;
        
        m_lobbyForm.StartGetDataFromServer();
    }

    /// <summary>
    /// Only remembers the room and opens the password panel; the join request is sent later from
    /// onClickEnterPassword with the typed password.
    /// </summary>
    public void OnClickRoomButton(string gameName, int playerCount, int roomSize, bool isGameStarted) {
        m_gameName = gameName;
        enterRoomPassword_Panel.SetActive(true);
    }

    public void onClickEnterPassword() {
        current.JoinExistingGameWithPassword(m_gameName, enterRoomPassword_Input.text);
    }

    /// <summary>
    /// Restores the name and room from PlayerPrefs when present. Start clears m_gameName right
    /// after this call, so only the username carries over.
    /// </summary>
    void GetPlayerPrefs() {
        if (PlayerPrefs.HasKey("username")) {
            m_username = PlayerPrefs.GetString("username");
        }

        if (PlayerPrefs.HasKey("gamename")) {
            m_gameName = PlayerPrefs.GetString("gamename");
        }
    }

    [Header("Main Panel References")]
    public MainUIPanel m_mainUIPanel;
    public GameObject m_roomListPanel;

    [Header("Lobby Display")]
    public GameObject roomButtonPrefab;

    public Transform roomButtonContainer;

    public GameObject enterRoomPassword_Panel;
    public InputField enterRoomPassword_Input;
    public GameObject ErrorEnterPassword;

    public GameObject m_roomsPanel;
    [Header("Room Display")]
    public GameObject playerEntryPrefab;
    public Transform playerEntryContainer;

    /// <summary>
    /// Leaving the room list also disconnects the socket, so the next login through MainUIPanel
    /// connects again.
    /// </summary>
    public void BackFromRoomList() {
        m_roomListPanel.SetActive(false);
        m_mainUIPanel.gameObject.SetActive(true);
        SocketManager.current.Disconnect();
    }

    /// <summary>
    /// Resets all in-room state. It stops polling and sets currPlayerList to null, so the next
    /// room's first poll always counts as a change. It also clears the room name, switches chat
    /// back to lobby and reloads the room list.
    /// </summary>
    public void BackFromRoom() {
        m_isInRoom = false;
        currPlayerList = null;
        
        m_roomsPanel.SetActive(false);
        m_roomListPanel.SetActive(true);


        enterRoomPassword_Panel.SetActive(false);
        m_gameName = "";
        SwitchChat();
        GetExistingGames();
    }

    [Header("Poll rates")]
    public float m_pollRate = 1f;
    public GetRoomDataFromServer m_getRoomDataFromServer;
    /// <summary>
    /// Seconds since the last room poll, compared with m_pollRate in Update.
    /// </summary>
    internal float m_pollTimer;
    internal bool m_isInRoom;

    /// <summary>
    /// Last player list seen from the server; it is null after leaving a room.
    /// </summary>
    internal List<string> currPlayerList = new List<string>();

    /// <summary>
    /// Polls the current room and handles the reply in the callback. "Room not found", or a reply
    /// that cannot be read as JSON, sends the player back to the room list. Otherwise
    /// gameSettingsData is overwritten with the room's settings, so a later CompileNewGameData uses
    /// them.
    /// </summary>
    public void GetRoomDataFromServer()
    {
        m_getRoomDataFromServer.StartGetRoomDataFromServer((string data) => {

            if (data == "Room not found")
            {
                BackFromRoom();
                return;
            }

            try
            {
                PlayerRoomData roomData = JsonConvert.DeserializeObject<PlayerRoomData>(data);
                var currentPlayerlist = JsonConvert.DeserializeObject<List<string>>(roomData.playerlist);
                gameSettingsData = JsonConvert.DeserializeObject<GameSettings>(roomData.gameSettings);

                // A started game stores the name, room and raw settings string in PlayerPrefs,
                // then loads the game scene.
                if (roomData.gamestart == 1)
                {
                    PlayerPrefs.SetString("username", m_username);
                    PlayerPrefs.SetString("gamename", m_gameName);
                    PlayerPrefs.SetString("gameSettingStr", roomData.gameSettings);
                    SceneManager.LoadScene("Prod_GameScene");
                }

                // The slots are redrawn from the previous list first, so they refresh on every
                // poll even when nothing changed.
                PopulatePlayer();

                if (currPlayerList != null )
                {
                    // Order is ignored because both lists are sorted before comparing; for
                    // example, ["b","a"] equals ["a","b"], and the rest of the callback is
                    // skipped.
                    if (currPlayerList.OrderBy(t => t).SequenceEqual(currentPlayerlist.OrderBy(t => t))) return;
                }

                // Reached only when the list changed. Each listed player's location is requested
                // and logged, chat targets are set to the new list, and the slots are redrawn from
                // it.
                currentPlayerlist.ForEach((username) => {
                    StartCoroutine(SocketManager.current.GetLocation(username, (string strMsg) => Debug.Log(username + ": " + strMsg)));
                });

                LobbyChatScript.current.updateToOptions(currentPlayerlist);
                currPlayerList = currentPlayerlist;
                PopulatePlayer();

                Debug.Log(currPlayerList.Count);

                // A list that no longer holds m_username sends this player back to the room list.
                if (!currPlayerList.Contains(m_username))
                {
                    BackFromRoom();
                }
            }
            catch (JsonReaderException) {
                BackFromRoom();
            }
        });
    }

    /// <summary>
    /// Rebuilds the slot objects only when their count differs from m_roomsize and resets the
    /// existing ones otherwise. It then fills the first slots in list order, so names beyond
    /// m_roomsize are not shown.
    /// </summary>
    void PopulatePlayer() {
        Debug.Log("Populate Player");

        if (playerEntryContainer.childCount != m_roomsize)
        {
            foreach (Transform player in playerEntryContainer)
            {
                Destroy(player.gameObject);
            }
            // Destroy takes effect later, so detaching first makes childCount zero at once. The
            // new slots then get the indices 0 to m_roomsize - 1 that GetChild uses below.
            playerEntryContainer.DetachChildren();

            for (int i = 0; i < m_roomsize; ++i)
            {
                Instantiate(playerEntryPrefab, playerEntryContainer);
            }
        }
        else
        {
            foreach (Transform player in playerEntryContainer)
            {
                if (player.GetComponentInChildren<PlayerEntry>() != null)
                {
                    player.GetComponentInChildren<PlayerEntry>().Reset();
                }
            }
        }

        for (int i = 0; i < m_roomsize; ++i)
        {
            if (currPlayerList != null && currPlayerList.Count > i)
            {
                Debug.Log(currPlayerList[i]);
                // isAdmin is cleared first, so SetPlayerEntryText colours the slot as self or
                // other and hides the kick button.
                playerEntryContainer.GetChild(i).GetComponent<PlayerEntry>().isAdmin = false;
                playerEntryContainer.GetChild(i).GetComponent<PlayerEntry>().SetPlayerEntryText(currPlayerList[i]);
            }
        }
    }

    /// <summary>
    /// Ids from which 2 to 4 enchanted blueprints are drawn for each new game.
    /// </summary>
    private readonly List<int> possibleEnchantedBlueprints  = new List<int>{
        1,
        5,
        10,
        17,
        19,
        20,
        23,
        25,
        31,
        33,
        37,
        43,
    };

    /// <summary>
    /// Builds the starting game state sent with a create request. It picks a template, then sets
    /// round data, a shuffled allegiance pair per player, a shuffled deck, random enchanted
    /// blueprints and one entry per name in currPlayerList.
    /// </summary>
    void CompileNewGameData() {
        int di = 0;
        // With island toggle 2 on: no other toggle gives di 2; both others give 1 or 2 at random,
        // since integer Random.Range excludes its upper bound; only toggle 0 gives 2; only toggle
        // 1 gives 1. With toggle 2 off, di is 0. IslandToggles must hold at least three entries.
        if (gameSettingsData.IslandToggles[2])
        {
            int used = 0;
            if (gameSettingsData.IslandToggles[0]) used += 1;
            if (gameSettingsData.IslandToggles[1]) used += 1;

            if (used == 0) di = 2;
            else if (used == 2) di = Random.Range(1, 3);
            else if (gameSettingsData.IslandToggles[0]) di = 2;
            else di = 1;
        }
        else di = 0;


        // The base template is always parsed first and then replaced when di is 1 or 2.
        DataJson tempData = JsonConvert.DeserializeObject<DataJson>(m_jsonDataText.text);

        if (di == 1)
        {
            tempData = JsonConvert.DeserializeObject<DataJson>(m_jsonDataText_LDI.text);
        }
        else if (di == 2)
        {
            tempData = JsonConvert.DeserializeObject<DataJson>(m_jsonDataText_RDI.text);
        }

        tempData.diIslandState = di;
        tempData.GameName = m_gameName;
        tempData.GameEnd = 0;
        tempData.Round = 1;

        // Integer Random.Range excludes the maximum, so this yields 0 to 7.
        tempData.WheelFortune = Random.Range(0, 8);

        tempData.gameSettings = gameSettingsData;

        var rnd = new System.Random();

        var allegientSet = new List<AllegianceSet>();
        int index = 0;
        int allegianceSize = 6;

        // Produces every pair of allegiances 0 to 6 with main below secondary: 6+5+4+3+2+1 = 21
        // pairs, from (5,6) first to (0,1) last. index only grows, so each Insert appends.
        for (int i = allegianceSize; i >= 0; --i) {
            for (int j = i - 1; j >= 0; --j) {
                allegientSet.Insert(index, new AllegianceSet(j, i));
                index++;
            }
        }

        int n = allegientSet.Count;
        // Fisher-Yates shuffle: toGetIndex falls between i and n - 1, so each position takes a
        // random pair from those not yet placed.
        for (int i = 0;  i < n; ++i) {
            int toGetIndex = i + (int)(rnd.NextDouble() * (n - i));
            AllegianceSet swapper = allegientSet[toGetIndex];
            allegientSet[toGetIndex] = allegientSet[i];
            allegientSet[i] = swapper;
        }

        List<int> cardPool = new List<int>();
        // The deck holds 0 to m_cardPoolSize - 1, shuffled the same way; it is empty when the size
        // is 0.
        for (int i = 0; i < m_cardPoolSize; i++) {
            cardPool.Insert(i, i);
        }

        for (int i = 0; i < m_cardPoolSize; i++) {
            int pick = i + (int)(rnd.NextDouble() * (m_cardPoolSize - i));
            int swapper = cardPool[pick];
            cardPool[pick] = cardPool[i];
            cardPool[i] = swapper;
        }

        tempData.Decks = cardPool;
        tempData.cardCostChanges = new Dictionary<int, List<(int card1, int card2, int discount)>>();
        tempData.protectedCards = new List<int>();
        System.Random rnd2 = new System.Random();
        // Draws 2 to 4 entries (the upper bound is excluded) by ordering the list on random keys
        // and taking the first EnchantedCount.
        var EnchantedCount = UnityEngine.Random.Range(2, 5);
        var selected = possibleEnchantedBlueprints.OrderBy(x => rnd2.Next()).Take(EnchantedCount).ToList();
        tempData.enchantedBlueprints = selected;


        int playerCounter = 0;
        // Adds one player per name in list order; the first gets Turn 1, and avatars are numbered
        // 0, 1, 2 by position. Each player takes the shuffled pair at the index equal to the
        // number of players already added, so players get different pairs while that index stays
        // below 21.
        foreach (var username in currPlayerList)
        {
            PlayerJson p = new PlayerJson();
            p = new PlayerJson();
            if (playerCounter == 0) p.Turn = 1; // starting player
            p.PlayerName = username;
            p.PlayerAvatar = playerCounter++;
            p.TotalAllegianceCount = 0;
            p.MainAllegiance = allegientSet[tempData.Players.Count].mainAllegiance;
            p.MainAllegianceCount = 0;
            p.SecondaryAllegiance = allegientSet[tempData.Players.Count].secondaryAllegiance;
            p.SecondaryAllegianceCount = 0;
            p.GoldCount = gameSettingsData.StartingGold;
            p.Income = gameSettingsData.StartingIncome;
            p.CurrentRound = 0;
            p.ActionsCount = 3;

            p.rechargeMainFPusage();
            p.rechargeSecondFPusage();

            tempData.Players.Add(p);
        }

        tempData.gameSettings = gameSettingsData;

        // This becomes the string that LobbyForm posts as "datatocreate".
        m_jsonDataToBeSend = JsonConvert.SerializeObject(tempData);
    }

    public void QuitGame() {
        Application.Quit();
    }

    public bool m_isCreditScrolling;
    public float m_creditScrollRate = 0.01f;
    public Scrollbar m_creditScroll;
    /// <summary>
    /// Toggles the credit scroll; while it is on, Update lowers the scrollbar value by
    /// m_creditScrollRate per second.
    /// </summary>
    public void CreditScrolling() {
        m_isCreditScrolling = !m_isCreditScrolling;
    }

    /// <summary>
    /// Clears the chosen room, so chat and later requests treat the player as in the lobby.
    /// </summary>
    public void BackToLobbyFromPassword()
    {
        m_gameName = "";
    }
}
