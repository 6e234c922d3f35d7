/*
 * Runs the admin side of the lobby: admin login, creating, listing, joining, saving and closing
 * rooms, kicking players, and building the starting game state. Each request method sets m_action
 * and then calls m_AdminLobbyForm.StartGetDataFromServer, and LobbyFormCallBack branches on that
 * same m_action to read the reply, so the code must be set before every request. While m_isInRoom
 * is true, Update polls room data, and GetRoomDataFromServer keeps currPlayerList, the player
 * slots and the chat recipients in step. When the game has started, the settings and game name go
 * into PlayerPrefs and the game scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;

public class AdminLobbyManager : LobbyManager
{
    [Header("Admin Variables")]
    public string m_gameSettingsToBeSend;
    public string m_playerToKick;
    public int m_roomSize;
    public AdminLobbyForm m_AdminLobbyForm;

    public static AdminLobbyManager current;

    /// <summary>
    /// Sets the static reference used by other scripts and clears GameManager.adminJustStart, which
    /// only StartGame sets back to true.
    /// </summary>
    private void Awake()
    {
        current = this;
        GameManager.adminJustStart = false;
    }

    [Header("Admin Main Panel References")]
    public GameObject m_adminLoginPanel;
    public GameObject m_mainUIPanelObj;
    public GameObject SuccessLogin;
    public GameObject FailedLogin;

    [Header("Admin Room Display")]
    public GameObject CreateGamePanel;
    public GameObject GameCreateFailed;
    public GameObject GameCreateOtherFailed;
    public GameObject GameSettingSaveFailed;
    public GameObject GameSettings;
    public RoomDisplayUI roomDisplayUI;

    public InputField gamenameInput;
    public InputField passwordInput;

    public InputField adminNameInput;
    public InputField adminPasswordInput;

    public Toggle[] IslandMode;

    /// <summary>
    /// Candidate enchanted blueprint ids. CompileNewGameData picks between two and four distinct
    /// ids from these twelve.
    /// </summary>
    private readonly List<int> possibleEnchantedBlueprints = new List<int>(new int[]
    {
        1, 5, 10, 17, 19, 20, 23, 25, 31, 33, 37, 43
    });

    [Header("Admin Control Button")]
    public List<Button> AdminControlButton;

    public ToolTip tooltip;

    // Start is called before the first frame update
    void Start()
    {
        PlayerPrefs.SetString("ipadd", "https://apps.example");
        // Both helper components are added at runtime. m_getRoomDataFromServer serves the room
        // polling in GetRoomDataFromServer.
        m_AdminLobbyForm = gameObject.AddComponent<AdminLobbyForm>();
        m_getRoomDataFromServer = gameObject.AddComponent<GetRoomDataFromServer>();

        // An open socket is taken to mean the admin has already logged in, so the login panel is
        // skipped and the control buttons are enabled. Otherwise IsAdmin is cleared to 0 and the
        // buttons stay greyed out until case 9 of LobbyFormCallBack succeeds.
        if (SocketManager.current.m_socketConnected)
        {
            m_adminLoginPanel.SetActive(false);
            SuccessLogin.SetActive(true);
            m_mainUIPanelObj.SetActive(true);
            FailedLogin.SetActive(false);

            foreach (Button button in AdminControlButton)
            {
                button.interactable = true;
                Color color;
                ColorUtility.TryParseHtmlString("#f4edd3", out color);
                button.GetComponentInChildren<Text>().color = color;
            }
        }
        else
        {
            m_adminLoginPanel.SetActive(true);
            SuccessLogin.SetActive(false);
            FailedLogin.SetActive(false);
            PlayerPrefs.SetInt("IsAdmin", 0);

            foreach (Button button in AdminControlButton)
            {
                button.GetComponentInChildren<Text>().color = new Color(0.16f, 0.16f, 0.16f);
                button.interactable = false;
            }
        }

        m_username = PlayerPrefs.GetString("username", "");
        m_gameName = "";
    }

    // Update is called once per frame
    void Update()
    {
        // The timer keeps counting outside a room and is reset only after a poll, so the first
        // poll after entering a room happens on the next frame.
        m_pollTimer += Time.deltaTime;
        if (m_pollTimer > m_pollRate && m_isInRoom)
        {
            GetRoomDataFromServer();
            m_pollTimer = 0;
        }

        // Enter submits the admin login only until the socket is connected.
        if (!SocketManager.current.m_socketConnected)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                ValidateAdmin();
            }
        }
    }

    /// <summary>
    /// Routes a server reply by the m_action that the last request set. A reply containing "error"
    /// in any letter case goes to the error branch, whatever the action was.
    /// </summary>
    public void LobbyFormCallBack(string returnString)
    {
        if (returnString.ToLowerInvariant().IndexOf("error") < 0)
        {
            switch (m_action)
            {
                case 1: // Create Room
                    Debug.Log("Room Creation Success");
                    m_isInRoom = true;
                    // The local here has the GameSettings type and is parsed from the JSON that
                    // CompileNewGameSettings produced. GameSettings.SetActive refers to the panel
                    // field that has the same name.
                    GameSettings gameSettings = JsonConvert.DeserializeObject<GameSettings>(m_gameSettingsToBeSend);
                    GameSettings.SetActive(true);
                    CreateGamePanel.SetActive(false);
                    roomDisplayUI.SetGameSettingsAfterCreate(gameSettings, 6, m_gameName, passwordInput.text);
                    PopulatePlayerList();
                    LobbyChatScript.current.SwitchToRoom();
                    LobbyChatScript.current.updateToOptions(new List<string>());
                    break;
                case 2: // Get Rooms List
                    // The old room buttons were destroyed in GetExistingGames before the request,
                    // so this code only adds buttons. Each room's playerlist is itself a JSON
                    // string array and is parsed only to count its players.
                    List<PlayerRoomData> playerRoomData = JsonConvert.DeserializeObject<List<PlayerRoomData>>(returnString);
                    m_roomListPanel.SetActive(true);

                    foreach (PlayerRoomData data in playerRoomData)
                    {
                        GameObject button = Instantiate(roomButtonPrefab, roomButtonContainer);
                        int numPlayers = JsonConvert.DeserializeObject<string[]>(data.playerlist).Length;
                        button.GetComponent<RoomButton>().SetRoomButtonText(data.gamename, numPlayers, data.roomsize, data.gamestart == 1, true);
                    }

                    break;
                case 3: // Join Existing Game | m_gameSetting received
                    // gamesettings arrives as a JSON string inside the reply, so it is parsed a
                    // second time. A started game goes straight to the game scene with its
                    // settings and name in PlayerPrefs. Otherwise the room panel is shown and the
                    // player slots are built.
                    AdminRoomData adminRoomData = JsonConvert.DeserializeObject<AdminRoomData>(returnString);

                    gameSettingsData = JsonConvert.DeserializeObject<GameSettings>(adminRoomData.gamesettings);

                    if (adminRoomData.gamestart == 1)
                    {
                        LobbyChatScript.current.SwitchToRoom();
                        PlayerPrefs.SetString("gameSettingStr", adminRoomData.gamesettings);
                        PlayerPrefs.SetString("gamename", m_gameName);
                        SceneManager.LoadScene("Prod_GameScene");
                        Debug.Log("Game Already Started");
                    }
                    else
                    {
                        m_roomsPanel.SetActive(true);
                        m_isInRoom = true;
                        roomDisplayUI.SetGameSettings(gameSettingsData, adminRoomData.roomsize, m_gameName, adminRoomData.password);
                        SwitchChat();
                        PopulatePlayerList();
                        LobbyChatScript.current.updateToOptions(new List<string>());
                    }
                    break;
                case 4: // KickPLayer - should not get here
                    Debug.Log(returnString);
                    break;
                case 5: // Save To Server
                    Debug.Log(returnString);
                    break;
                case 6: // Start Game
                    Debug.Log(returnString);
                    break;
                case 7: // Store to PlayerPref
                    Debug.Log(returnString);
                    break;
                case 8: // Close Room
                    Debug.Log(returnString);
                    // Closing from the settings panel only hides that panel. Closing from the room
                    // view returns to the room list and refreshes it.
                    if (GameSettings.activeInHierarchy)
                    {
                        GameSettings.SetActive(false);
                    } else
                    {
                        BackFromRoom();
                    }
                    break;
                case 9: // Check Admin
                    // The check is case-sensitive, and a reply that has neither "Success" nor
                    // "error" leaves the login panel as it is. The name is read from
                    // adminNameInput at this point, so that field must still hold it when the
                    // reply arrives.
                    if (returnString.Contains("Success"))
                    {
                        m_adminLoginPanel.SetActive(false);
                        SuccessLogin.SetActive(true);
                        FailedLogin.SetActive(false);
                        m_mainUIPanelObj.SetActive(true);
                        PlayerPrefs.SetInt("IsAdmin", 1);

                        // Stored with a prefix, so "host" becomes "[Admin]host".
                        m_username = "[Admin]" + adminNameInput.text;
                        PlayerPrefs.SetString("username", m_username);

                        if (!SocketManager.current.m_socketConnected)
                        {
                            SocketManager.current.StartConnect();
                        }

                        foreach (Button button in AdminControlButton)
                        {
                            button.interactable = true;
                            button.GetComponentInChildren<Text>().color = new Color(0.976f, 0.957f, 0.855f);
                        }
                    }
                    break;
            }
        }
        else
        {
            Debug.LogError(returnString);

            // With no socket open, any error is treated as a failed admin login. If the create
            // panel is open, it also shows the raw reply.
            if (!SocketManager.current.m_socketConnected)
            {
                FailedLogin.SetActive(true);
            }

            if(CreateGamePanel.activeInHierarchy) {
                GameCreateOtherFailed.GetComponentInChildren<Text>().text = "ERROR: " + returnString;
                GameCreateOtherFailed.SetActive(true);
            }
            
        }
    }

    public void CreateNewRoom()
    {
        // Both fields must be non-blank after trimming, otherwise nothing is sent.
        if (gamenameInput.text.Trim() == "" ||
            passwordInput.text.Trim() == "")
        {
            Debug.LogError("cannot have empty game name");
            return;
        }

        // SpecifyKind only relabels the local clock time as UTC and does not convert it. The
        // 12-digit stamp, year down to minute, is put in front of the typed name, so the same name
        // typed in different minutes gives different m_gameName values.
        DateTime myDate = DateTime.SpecifyKind(System.DateTime.Now, DateTimeKind.Utc);
        string dateString = myDate.ToString("yyyyMMddHHmm");

        m_action = 1;
        m_gameName = dateString + "_" + gamenameInput.text;
        m_password = passwordInput.text;

        GameSettings.SetActive(false);
        // The settings are compiled into m_gameSettingsToBeSend before the request, and case 1 of
        // the callback parses them back.
        CompileNewGameSettings();
        m_AdminLobbyForm.StartGetDataFromServer();
    }

    public void Reset()
    {
        gamenameInput.text = "";
        passwordInput.text = "";
        roomDisplayUI.Reset();
    }

    public void GetExistingGames()
    {
        m_action = 2;

        // Clears the previous list so that the buttons added in case 2 don't pile up on repeated
        // visits.
        foreach (Transform child in roomButtonContainer)
        {
            Destroy(child.gameObject);
        }

        m_AdminLobbyForm.StartGetDataFromServer();

        SwitchChat();
    }

    public void JoinExistingGame(string gameName)
    {
        m_action = 3;        // Join Game
        m_gameName = gameName;
        PlayerPrefs.SetString("gamename", gameName);
        m_AdminLobbyForm.StartGetDataFromServer();
    }
    
    public void KickPlayer(string playerToKick)
    {
        m_action = 4;

        m_playerToKick = playerToKick;

        // Only a name found in currPlayerList triggers a request; a null list or an unknown name
        // sends nothing. The break right after Remove is required, because moving the enumerator
        // on after the list has changed would throw InvalidOperationException.
        if (currPlayerList != null)
        {
            foreach (string player in currPlayerList)
            {
                if (player == playerToKick)
                {
                    currPlayerList.Remove(player);
                    m_AdminLobbyForm.StartGetDataFromServer();
                    break;
                }
            }
        }
    }

    public void SaveGameSettings(GameSettings gameSettings, int roomSize)
    {
        // The settings are kept both as JSON for the request and as gameSettingsData, which
        // CompileNewGameData reads when the game starts.
        m_action = 5;
        m_gameSettingsToBeSend = JsonConvert.SerializeObject(gameSettings);
        gameSettingsData = gameSettings;
        m_roomSize = roomSize;
        m_AdminLobbyForm.StartGetDataFromServer();
        m_roomsPanel.SetActive(true);
        GameSettings.SetActive(false);

    }

    public void StartGame()
    {
        // CompileNewGameData runs before the request and fills m_jsonDataToBeSend from
        // currPlayerList and gameSettingsData.
        GameManager.adminJustStart = true;
        m_action = 6;
        CompileNewGameData();
        PlayerPrefs.SetString("gamename", m_gameName);
        m_AdminLobbyForm.StartGetDataFromServer();
    }

    public void CloseRoom()
    {
        // The room is closed on the server only once no slot is active. Otherwise ClearPlayer
        // kicks everyone and calls back here, and this repeats until the count is zero.
        if (ReturnActionPlayer() == 0)
        {
            m_action = 8;
            m_AdminLobbyForm.StartGetDataFromServer();
        }
        else
        {
            StartCoroutine(ClearPlayer());
        }
    }

    /// <summary>
    /// Walks the slots from last to first, kicking each active entry and waiting one frame for each
    /// slot that has a PlayerEntry. If any slot is still active afterwards, it starts over in a new
    /// coroutine. Otherwise it waits one more frame and calls CloseRoom again.
    /// </summary>
    IEnumerator ClearPlayer()
    {
        for (int i = playerEntryContainer.childCount - 1; i >= 0; i--)
        {
            if (playerEntryContainer.GetChild(i).GetComponentInChildren<PlayerEntry>() != null)
            {
                if (playerEntryContainer.GetChild(i).GetComponentInChildren<PlayerEntry>().isActive)
                {
                    playerEntryContainer.GetChild(i).GetComponentInChildren<PlayerEntry>().KickPlayer();
                }
                yield return null;
            }
           
        }
         
        if (ReturnActionPlayer() > 0)
        {
            StartCoroutine(ClearPlayer());
            yield break;
        }

        
        yield return null;

        CloseRoom();
    }

    /// <summary>
    /// Counts the slots whose PlayerEntry is active, so every child of playerEntryContainer is
    /// expected to carry a PlayerEntry.
    /// </summary>
    public int ReturnActionPlayer()
    {
        int i = 0;

        foreach (Transform player in playerEntryContainer)
        {
            if (player.GetComponentInChildren<PlayerEntry>().isActive)
            {
                i++;
            }
        }

        return i;
    }

    public void ValidateAdmin()
    {
        // The password travels in m_password, and the admin name is read later in the callback.
        m_action = 9;
        m_password = adminPasswordInput.text;
        m_AdminLobbyForm.StartGetDataFromServer();
    }

    public void BackFromRoomList()
    {
        m_roomListPanel.SetActive(false);
        m_mainUIPanelObj.SetActive(true);
        
    }

    /// <summary>
    /// Clears the room state before GetExistingGames refreshes the list. Setting currPlayerList to
    /// null makes the next room's first poll adopt its list without any comparison.
    /// </summary>
    public void BackFromRoom()
    {
        m_isInRoom = false;
        currPlayerList = null;
        m_roomsPanel.SetActive(false);
        m_roomListPanel.SetActive(true);
        m_gameName = "";
        SwitchChat();
        GetExistingGames();
    }

    public void GetRoomDataFromServer()
    {
        // The reply is matched against the exact text "Room not found", which sends the admin back
        // to the room list.
        m_getRoomDataFromServer.StartGetRoomDataFromServer( (string data) =>
        {
            if(data == "Room not found")
            {
                BackFromRoom();
                return;
            }


            // playerlist and gamesettings are JSON strings nested inside the reply, so each one is
            // parsed separately.
            AdminRoomData adminRoomData = JsonConvert.DeserializeObject<AdminRoomData>(data);
            List<string> playerList = JsonConvert.DeserializeObject<List<string>>(adminRoomData.playerlist);
            gameSettingsData = JsonConvert.DeserializeObject<GameSettings>(adminRoomData.gamesettings);
            
            // Execution continues after LoadScene, so the player list below is still updated
            // during this callback.
            if (adminRoomData.gamestart == 1)
            {
                Debug.LogWarning(adminRoomData.gamesettings);
                PlayerPrefs.SetString("gameSettingStr", adminRoomData.gamesettings);
                PlayerPrefs.SetString("gamename", m_gameName);

                LobbyChatScript.current.SwitchToRoom();
                SceneManager.LoadScene("Prod_GameScene");
            }

            // Counts the slots that currently show an active player, which reveals when the slots
            // lag behind currPlayerList.
            int currPlayerCount = 0;

            foreach (Transform entry in playerEntryContainer)
            {
                if (entry.GetComponentInChildren<PlayerEntry>() != null)
                {
                    if (entry.GetComponentInChildren<PlayerEntry>().isActive)
                    {
                        currPlayerCount++;
                    }
                }
            }

            // A changed list is adopted here, but the slots are redrawn on the next poll, when the
            // active count no longer matches. For example, with [A] shown and [A, B] received,
            // both counts are 1, so only the list becomes [A, B]. On the next poll the counts are
            // 1 and 2, PopulatePlayerList runs, and the sorted lists then match.
            if (currPlayerList != null)
            {
                if (currPlayerCount != currPlayerList.Count)
                {
                    PopulatePlayerList();
                }

                // The comparison ignores order, so [B, A] and [A, B] count as unchanged.
                if (currPlayerList.OrderBy(t => t).SequenceEqual(playerList.OrderBy(t => t))) // same content, no need to change
                {
                    return;
                }
            }

            currPlayerList = playerList;

            Debug.Log(currPlayerList.Count);

            // An empty list resets all slots right away instead of waiting for the next poll.
            if (currPlayerList.Count == 0)
            {
                clearPlayerList();
            }

            LobbyChatScript.current.updateToOptions(playerList);
        });
    }

    /// <summary>
    /// Acts only while the room panel is shown. When the slot count differs from roomsize, the
    /// slots are rebuilt to match it; otherwise the existing slots are reset. Then names from
    /// currPlayerList fill the slots in order and are flagged isAdmin, and any names beyond
    /// roomsize are not shown.
    /// </summary>
    public void PopulatePlayerList()
    {   
        if (m_roomsPanel.activeInHierarchy)
        {
            if (playerEntryContainer.childCount != roomDisplayUI.m_gameSettings.roomsize)
            {
                foreach(Transform child in playerEntryContainer)
                {
                    Destroy(child.gameObject);
                }

                for (int i = 0; i < roomDisplayUI.m_gameSettings.roomsize; i++)
                {
                    Instantiate(playerEntryPrefab, playerEntryContainer);
                }
            }

            //Reset All First
            else
            {
                foreach(Transform child in playerEntryContainer)
                {
                    if (child.GetComponentInChildren<PlayerEntry>() != null)
                    {
                        child.GetComponentInChildren<PlayerEntry>().Reset();
                    }
                }
            }
            
            //Restore based on currPlayerList
            for (int i = 0; i < roomDisplayUI.m_gameSettings.roomsize; i++)
            {
                // A null or short list leaves the remaining slots reset.
                if (currPlayerList != null )
                {
                    if (currPlayerList.Count > i)
                    {
                        playerEntryContainer.GetChild(i).GetComponent<PlayerEntry>().isAdmin = true;
                        playerEntryContainer.GetChild(i).GetComponent<PlayerEntry>().SetPlayerEntryText(currPlayerList[i]);
                    }
                }
            }
        }
    }

    private void clearPlayerList()
    {
        foreach (Transform entry in playerEntryContainer)
        {
            if (entry.GetComponentInChildren<PlayerEntry>() != null) {
                entry.GetComponentInChildren<PlayerEntry>().Reset();
            }
        }
    }

    /// <summary>
    /// Builds the starting game state, beginning with islandmode taken from IslandToggles. With [2]
    /// off it is 0. With [2] on, it is 2 when neither [0] nor [1] is on, 1 or 2 at random when both
    /// are on, 2 when only [0] is on and 1 when only [1] is on.
    /// </summary>
    void CompileNewGameData()
    {
        int islandmode = 0;
        if (gameSettingsData.IslandToggles[2])
        {
            int numIslandMode = 0;

            if (gameSettingsData.IslandToggles[0])
            {
                numIslandMode++;
            }
            
            if (gameSettingsData.IslandToggles[1])
            {
                numIslandMode++;
            }

            if (numIslandMode == 0)
            {
                islandmode = 2;
            }
            else if (numIslandMode == 2)
            {
                islandmode = UnityEngine.Random.Range(1, 3);
            }
            else if (gameSettingsData.IslandToggles[0])
            {
                islandmode = 2;
            }
            else
            {
                islandmode = 1;
            }
        }
        else
        {
            islandmode = 0;
        }

        // The default data file is parsed first and then replaced by the _LDI file for island mode
        // 1 or the _RDI file for island mode 2.
        DataJson data = JsonConvert.DeserializeObject<DataJson>(m_jsonDataText.text);

        if (islandmode == 1)
        {
            data = JsonConvert.DeserializeObject<DataJson>(m_jsonDataText_LDI.text);
        } else if (islandmode == 2)
        {
            data = JsonConvert.DeserializeObject<DataJson>(m_jsonDataText_RDI.text);
        }

        data.diIslandState = islandmode;

        data.GameName = m_gameName;
        data.GameEnd = 0;
        data.Round = 1;
        // Random.Range with ints excludes the maximum, so this gives 0 to 7.
        data.WheelFortune = UnityEngine.Random.Range(0, 8);

        data.gameSettings = gameSettingsData;

        System.Random rnd = new System.Random();

        // Builds every unordered pair of allegiances 0 to 6 with the smaller one first, 21 pairs
        // in all: (5, 6), (4, 6) and so on down to (0, 1).
        List<AllegianceSet> allegiances = new List<AllegianceSet>();
        for (int a = 6; a >= 0; a--)
        {
            for (int b = a - 1; b >= 0; --b)
            {
                allegiances.Add(new AllegianceSet(b, a));
            }
        }

        // Fisher-Yates Card Shuffling Algorithm
        int n = allegiances.Count;  // The number of items left to shuffle (loop invariant).
        for (int i = 0; i < n; i++)
        {
            // NextDouble is always below 1, so r falls between i and n - 1, and each remaining
            // item is equally likely to land at i.
            int r = i + (int)(rnd.NextDouble() * (n - i));
            AllegianceSet t = allegiances[r];
            allegiances[r] = allegiances[i];
            allegiances[i] = t;
        }

        List<int> cardPool = new List<int>();
        for (int i = 0; i < m_cardPoolSize; ++i)
        {
            // Inserting at index i into a list of length i appends, so the list holds 0 to
            // m_cardPoolSize - 1 in order before the shuffle.
            cardPool.Insert(i, i);
        }

        // Fisher-Yates Card Shuffling Algorithm
        for (int i = 0; i < m_cardPoolSize; i++)
        {
            int r = i + (int)(rnd.NextDouble() * (m_cardPoolSize - i));
            int t = cardPool[r];
            cardPool[r] = cardPool[i];
            cardPool[i] = t;
        }
        data.Decks = cardPool;

        data.cardCostChanges = new Dictionary<int, List<(int, int, int)>>();
        data.protectedCards = new List<int>();

        // This gives two to four, since the int maximum is excluded. Ordering by random keys and
        // then taking the first few yields distinct ids.
        int numOfEnchantedBlueprints = UnityEngine.Random.Range(2, 5);

        List<int> enchantedBlueprintIds = possibleEnchantedBlueprints.OrderBy(x => rnd.Next())
            .Take(numOfEnchantedBlueprints)
            .ToList();

        data.enchantedBlueprints = enchantedBlueprintIds;

        int counter = 0;
        // Players follow currPlayerList order. The first player gets Turn 1, avatars are numbered
        // from 0, and each player takes the shuffled pair at index data.Players.Count, so every
        // added player gets the next pair.
        foreach (string playerName in currPlayerList)
        {
            PlayerJson player = new PlayerJson();

            player = new PlayerJson();
            if (counter == 0)
            {
                player.Turn = 1;
            }

            player.PlayerName = playerName;
            player.PlayerAvatar = counter++;
            player.TotalAllegianceCount = 0;
            player.MainAllegiance = allegiances[data.Players.Count].mainAllegiance;
            player.MainAllegianceCount = 0;
            player.SecondaryAllegiance = allegiances[data.Players.Count].secondaryAllegiance;
            player.SecondaryAllegianceCount = 0;
            player.GoldCount = gameSettingsData.StartingGold;
            player.InitGold = gameSettingsData.StartingGold;
            player.Income = gameSettingsData.StartingIncome;
            player.CurrentRound = 0;
            // Every player begins with 3 actions and with gold equal to StartingGold.
            player.ActionsCount = 3;
            player.rechargeMainFPusage();
            player.rechargeSecondFPusage();

            data.Players.Add(player);
        }

        data.gameSettings = gameSettingsData;
        m_jsonDataToBeSend = JsonConvert.SerializeObject(data);
    }

    /// <summary>
    /// Caps the selection at two. Once two toggles are on, the toggles that are off become
    /// non-interactable, and when fewer than two are on, all toggles are enabled again.
    /// </summary>
    public void SetupIslandMode()
    {
        int count = 0;
        foreach (Toggle toggle in IslandMode)
        {
            if (toggle.isOn)
            {
                count += 1;
            }
        }

        if (count == 2)
        {
            foreach (Toggle toggle in IslandMode)
            {
                if (!toggle.isOn)
                {
                    toggle.interactable = false;
                }
            }
        }
        else
        {
            foreach (Toggle toggle in IslandMode)
            {
                toggle.interactable = true;
            }
        }
    }

    void CompileNewGameSettings()
    {
        // Default settings for a new room. Because IslandToggles[2] is false, CompileNewGameData
        // uses island mode 0 unless the settings are changed and saved.
        GameSettings data = new GameSettings
        {
            StartingGold = 5,
            StartingIncome = 3,
            TurnTimerDuration = 90,
            IslandToggles = new List<bool> { true, true, false },
            FactionPowers = new List<bool> { false, false, false, false, false, false, false },
            BuildingPowers = new List<bool> { false, false, false, false, false, false },
            RandomEvents = 0,
        };

        m_gameSettingsToBeSend = JsonConvert.SerializeObject(data);
    }

    public void QuitGame()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
}
