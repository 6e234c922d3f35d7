/*
 * Runs one match as a scene-wide singleton that owns the shared game state in m_dataJson. Each
 * successful server fetch replaces that state wholesale, and UpdateGameData rebuilds slots, cards,
 * sky, wheel, timer and panels from it. Update drives polling, so admins and players waiting for
 * their turn keep fetching while the player whose turn it is stops and edits m_dataJson locally.
 * Ending or skipping a turn moves the Turn flag, may start a new day with income, a new wheel
 * value and fresh actions, then serializes the whole state and sends it back. Most public mutators
 * write the same change to the slot's card object and to the matching BuildingJson, so the two
 * views stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Other scripts reach this object through the static current field, which Awake assigns, so
/// reading current before this Awake has run yields whatever instance was set earlier, or null.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if two instances exist, the one that woke last is the one everyone talks to.
    /// </summary>
    public static GameManager current;
    /// <summary>
    /// Static, so it survives scene loads; Start reads it only for admins, starts the server timer
    /// once and clears it so a later reload does not restart the timer.
    /// </summary>
    public static bool adminJustStart = false;


    public GameObject m_playerPrefab;
    public GameObject m_cardPoolPrefab;
    public string m_gameName;
    /// <summary>
    /// The working copy of the whole game. UpdateGameData replaces it on every fetch, local actions
    /// edit it in place, and SendDataToServer serializes all of it into m_gameplayData before
    /// posting.
    /// </summary>
    public DataJson m_dataJson;
    /// <summary>
    /// Parsed from the same response string as m_dataJson by UpdateTimerData; besides timer values,
    /// AddIncome reads its Round and gameSettings to decide whether the random event hits this
    /// round.
    /// </summary>
    public timerJson m_timerJson;
    public GameSettings m_settingJson;
    public GetDataFromServer m_getDataFromServer;
    public SendDataToServer m_sendDataToServer;
    public GetTimerDataFromServer m_timerDataFromServer;
    public int m_cardPlace;
    /// <summary>
    /// Seconds elapsed since the last request was started; it grows only while m_startTimer is
    /// true, which the request methods set and their callbacks clear.
    /// </summary>
    float m_timeTaken;
    bool m_startTimer = false;
    /// <summary>
    /// Seconds since the last poll; Update compares it with m_pollRate. SendDataToServer sets it to
    /// -2 so the next poll waits two extra seconds after a send.
    /// </summary>
    float m_pollTimer = 0;
    public float m_pollRate = 1.5f;
    /// <summary>
    /// True while this client should keep fetching full state. UpdateGameData turns it off during
    /// the local player's own turn so a fetch cannot overwrite moves that have not been sent yet.
    /// </summary>
    bool m_startPolling = false;
    /// <summary>
    /// Set by SkipOfflinePlayer; while true, Update advances m_pollTimer_pauseTimer instead of
    /// m_pollTimer, so no polling happens until SendDataToServerCallBack clears it after a
    /// successful send.
    /// </summary>
    bool m_pollTimer_pause = false;
    float m_pollTimer_pauseTimer = 0;
    /// <summary>
    /// Serialized m_dataJson that is about to be sent; written by SendDataToServer and by the admin
    /// end and delete paths.
    /// </summary>
    public string m_gameplayData;
    /// <summary>
    /// Board slots in the same order as m_dataJson.Buildings, so slot i and Buildings[i] describe
    /// the same place. Awake and PrepareIslandsNSlots set each SlotId to its array index.
    /// </summary>
    public SlotScript[] m_slots;
    public SlotsManager m_slotsManager;
    public IslandsManager m_islandsManager;
    public Sprite[] completeSprite;
    public Sprite[] slotAllegiance;
    public Sprite[] cardAllegiance;
    public Color[] cardAllegianceColor;
    public RuntimeAnimatorController[] wheelSpin;
    /// <summary>
    /// True until the first UpdateGameData finishes. The first pass builds islands, the card pool,
    /// barriers and chat recipients; later passes only sync slots. Update does not poll while it is
    /// true.
    /// </summary>
    public bool m_justLoadedGame = true;
    /// <summary>
    /// Guards the per-round wheel spin on the player path of UpdateGameData; it is cleared when the
    /// local player's ActionsCount is 1 so the next round can spin again.
    /// </summary>
    public bool m_sameRoundWheelSpun = false;

    /// <summary>
    /// Undo record for the current turn: the card object placed this turn. It is cleared when a
    /// turn ends, is skipped, is undone, and on every fetch that finds it is the local player's
    /// turn.
    /// </summary>
    public GameObject m_historyForUndo = null;
    public Status m_statusForUndo = null;
    /// <summary>
    /// Position the undo card had in CardPool.m_pool, or -1 when it did not come from the pool;
    /// undo reinserts at this index so the pool order is restored.
    /// </summary>
    public int m_historyPoolIndex = -1;

    /// <summary>
    /// Blueprint panel the undo card was taken from; undo moves the card back into it and parks the
    /// panel's current first child under m_cardPoolCollector.
    /// </summary>
    public GameObject m_historyBlueprintPanel = null;
    public GameObject m_cardPoolCollector = null;
    /// <summary>
    /// Second undo record used when the turn's action replaced a building through a teardown; it
    /// holds the replacement card so undo can return it to the pool and the panel.
    /// </summary>
    public GameObject m_teardownHistoryForUndo = null;
    public bool m_teardownInvested = false;

    /// <summary>
    /// Reset together with the undo fields at each turn boundary and after an undo.
    /// </summary>
    public bool m_actionLocked = false;
    public CardScript m_lockedCard = null;


    public TearDownPanelScript[] m_tearDownPanels;


    public GameObject m_turnPassPanel;
    public GameObject m_endUndoButton;
    public GameObject m_roundIndicator;
    public RuntimeAnimatorController[] m_roundIndicators;
    public Sky m_sky;
    public Sprite[] m_skyBackgrounds;
    public Sprite[] m_clouds;
    public Sprite[] m_islands;
    public RuntimeAnimatorController[] m_movingCloudsAnim;
    public string m_previousPlayerName;
    public string m_currentPlayerName;
    /// <summary>
    /// Set when the current player's name changes; the next UpdateGameData pass shows the turn
    /// banner, raises OnPlayerTurnStartDelegate and clears it.
    /// </summary>
    public bool m_newTurn = true;
    /// <summary>
    /// Round for which the admin view last spun the wheel; starting at -1 makes the first admin
    /// update spin it.
    /// </summary>
    int round = -1;
    /// <summary>
    /// Set when the current player has less than 1 gold; it switches the turn banner to the "has no
    /// gold." text for one pass and is then cleared.
    /// </summary>
    public bool m_autoPass;
    Image m_endActionGlow;
    /// <summary>
    /// Cleared together with CancelInvoke("EndActionGlow") whenever a turn ends, is skipped or is
    /// undone, so any scheduled glow calls stop.
    /// </summary>
    public bool m_glowStarted;

    public GameObject m_playerVictoryStatsPrefab;
    public Transform m_victoryStatsPanel;
    /// <summary>
    /// Set once by GameEnd_IE; it stops the score screen from being built twice and stops the admin
    /// pause button sync in Update.
    /// </summary>
    public bool m_gameEndDisplayed;
    public Image m_throne;
    public List<Sprite> m_throneSprite = new List<Sprite>();
    public Image m_popularityMultiplierTablet;
    public List<Sprite> m_popularityMultiplierSprite = new List<Sprite>();
    public Image m_socialReel;
    public List<Sprite> m_socialReelSprite = new List<Sprite>();
    public AudioSource SelectBluePrint;
    public AudioSource m_audioSource;
    public AudioClip[] m_bgm;

    /// <summary>
    /// Read from the "IsAdmin" PlayerPrefs key in Start; admins poll continuously, never take turns
    /// and get the admin panels instead of the player ones.
    /// </summary>
    bool isAdmin = false;
    public bool IsAdmin { get { return isAdmin; } }

    public AdminLobbyForm m_AdminLobbyForm;
    public GameObject playerStatsPanel;
    public GameObject adminStatsPanel;
    public GameObject adminSpectate;
    public UI_Timer m_Timer;
    public GameObject PauseBtn, ResumeBtn;
    public GameObject m_adminActionBtn;
    /// <summary>
    /// Command string written immediately before each m_timerDataFromServer.StartGetDataFromServer
    /// call; it is not passed as an argument, so it must be set first.
    /// </summary>
    public string timerAction = "";

    public GameObject UIPanel_BuildingInfo;
    public GameObject UIPanel_BuildingCom;
    public GameObject UIPanel_BuildingInfo_DI;
    public UI_BuildingInfo BuildingInfo;
    public UI_BuildingDeReInfo BuildingCom;
    public UI_BuildingDI BuildingInfo_DI;

    public GameObject defaultPopup;
    public GameObject futureBlueprintsButton;

    int checkingTimerCount = 0;
    float previousTimer = 0;
    bool isTimerFinished;
    float finished_totalTimeCount;
    
    /// <summary>
    /// Indices of faction powers switched off in the game settings, filled in Start for players;
    /// CheckUnlistedFP looks them up.
    /// </summary>
    public List<int> UnlistedFP = new List<int>();
    /// <summary>
    /// Copy of the last successful fetch; whenLocationSocketBroken compares it with lastDataString
    /// to see whether server state changed between two checks.
    /// </summary>
    string currentDataString = "";
    string lastDataString = "";
    /// <summary>
    /// Looks up the local player's record in the current snapshot by name on every read; returns
    /// null before the first fetch or if the name is not in the list.
    /// </summary>
    public PlayerJson selfPlayer
    {
        get
        {
            if (m_dataJson == null || m_dataJson.Players == null)
            {
                return null;
            }
            for (int i = 0; i < m_dataJson.Players.Count; i++)
            {
                if (m_dataJson.Players[i].PlayerName == Player.current.m_veryOwnPlayer.PlayerName)
                {
                    return m_dataJson.Players[i];
                }
            }
            return null;
        }
    }

    public Slider SFXSlider;
    public GameObject gameBoard, uiBoard, scoreBoard;
    public GameObject LostConnection;
    public GameObject TurnBlock;
    public GameObject ComfirmFPBox;
    public GameObject ConfirmCardFPBox;
    public Transform SelectedSlotFP, SelectedBuildingFP, SelectedSlotBuildingFP;
    public Button ConfirmFP, ConfirmCardFP;
    public GameObject ConfirmEndGamePanel;
    public GameObject NotEnoughGoldEndGame;
    public GameObject DataInvalidPanel;
    public PlayerStatusManager plyStatusMng;

    /// <summary>
    /// Once true, UpdateTimerData returns at once; it is set the first time timer data reports the
    /// game has ended, so end handling runs a single time.
    /// </summary>
    bool doneFirstUpdate = false;
    /// <summary>
    /// Set when SendDataToServer refuses to send invalid data; StartTimer checks it so the server
    /// timer is not restarted for a turn that was not sent.
    /// </summary>
    bool stopUpdate = false;
    /// <summary>
    /// While true, endTurn_IE stops before doing anything, so an end-turn request made during a
    /// blocking step is dropped.
    /// </summary>
    public bool endTurnBlock = false;
    int endTurnBlockCount = 0;
    /// <summary>
    /// Count of end-turn requests still waiting in endTurn_IE; only the request that brings it back
    /// to 0 actually ends the turn.
    /// </summary>
    int endTurnCalled = 0;


    public GameObject StudentScoreBtn;
    
    /// <summary>
    /// While true, isTimeUp ignores ticks so one time-out produces a single action;
    /// actionTakenCountDown clears it after a successful send.
    /// </summary>
    bool timeUp_actionTaken;

    private void Awake()
    {
        // Publishes this instance before any other script's Start can ask for current.
        current = this;
        for (int i = 0; i < m_slots.Length; i++)
        {
            // SlotId equals the array index, which is also the index into m_dataJson.Buildings
            // used throughout this class.
            m_slots[i].SlotId = i;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Opens the socket first; location checks and undo logging use this connection later.
        if (!SocketManager.current.m_socketConnected)
        {
            SocketManager.current.StartConnect();
        }
        // Later lines read Player.current, so the player prefab is created before them.
        Instantiate(m_playerPrefab);
        m_turnPassPanel = GameObject.Find("TextPanel");
        // Game name and settings come from PlayerPrefs keys written before this scene loads; the
        // settings string is a JSON GameSettings object.
        m_gameName = PlayerPrefs.GetString("gamename");
        m_settingJson = JsonConvert.DeserializeObject<GameSettings>(PlayerPrefs.GetString("gameSettingStr"));

        Debug.Log("====== Game Setting ======\n" + m_settingJson?.ToString());
        // Network helpers are attached to this object at run time, and the first fetch starts
        // right after so its callback can build the board.
        m_getDataFromServer = gameObject.AddComponent<GetDataFromServer>();
        m_sendDataToServer = gameObject.AddComponent<SendDataToServer>();
        m_timerDataFromServer = gameObject.AddComponent<GetTimerDataFromServer>();
        GetDataFromServer();
        // Seeds the previous-player name with the local name; UpdateGameData treats any different
        // current player as a turn change.
        m_previousPlayerName = Player.current.m_playerName;
        // The glow image is found by scene object name, so a renamed object breaks this lookup.
        m_endActionGlow = GameObject.Find("EndActionGlow").GetComponent<Image>();
        isAdmin = (PlayerPrefs.GetInt("IsAdmin") == 1) ? true : false;
        if (isAdmin)
        {
            m_AdminLobbyForm = gameObject.AddComponent<AdminLobbyForm>();
            playerStatsPanel.SetActive(false);
            adminStatsPanel.SetActive(true);
            m_adminActionBtn.SetActive(true);
            // Only an admin entering a fresh game starts the shared server timer.
            if (adminJustStart)
            {
                Debug.Log("XXXX START FIRST TIMER");
                StartTimer();
                adminJustStart = false;
            }
        }
        else
        {
            //check Faction list from gamesetting
            for (int i = 0; i < m_settingJson.FactionPowers.Count; i++)
            {
                // Records each faction power switched off in the settings; for example
                // FactionPowers [true, false, true] gives UnlistedFP [1].
                if(m_settingJson.FactionPowers[i] == false)
                {
                    UnlistedFP.Add(i);
                }
            }
            
            StudentScoreBtn.SetActive(false);
            playerStatsPanel.SetActive(true);
            adminStatsPanel.SetActive(false);
            // Registers this client's location with SocketManager; checkNSkipOfflinePlayer later
            // compares each player's reported location with the game name.
            SocketManager.current.SetLocation();
        }
    }



    /// <summary>
    /// Returns false only when FP is in UnlistedFP; an empty list or an index not listed gives
    /// true. With UnlistedFP [1], FP 1 gives false and FP 2 gives true.
    /// </summary>
    public bool CheckUnlistedFP(int FP){
        if (UnlistedFP.Count > 0)
        {
            if (UnlistedFP.Contains(FP))
            {
                return false;
            }
        }
        else
        {
            return true;
        }
        return true;
    }

    // Update is called once per frame
    void Update()
    {
        // With isProd false these keys act directly on the game: S forces a time-up, Z recharges
        // both faction power uses, M and N save and load the state to PlayerPrefs, P clears other
        // statuses and R raises the invalid-data panel.
        if (!isProd)
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.S))
            {
                test_ForceSkipTurn();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.Z))
            {
                Player.current.m_veryOwnPlayer.rechargeMainFPusage();
                Player.current.m_veryOwnPlayer.rechargeSecondFPusage();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.M))
            {
                savePlayerPrefs();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.N))
            {
                loadPlayerPrefs();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.P))
            {
                ClearOtherStatus();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.R))
            {
                DataInvalidPrompt();
            }

            if (UnityEngine.Input.GetKeyDown(KeyCode.X) || UnityEngine.Input.GetKeyDown(KeyCode.O))
            {
                // GetKeyDown on either key plus GetKey on both means this fires on the frame the
                // second of X and O is pressed while the first is held.
                if (UnityEngine.Input.GetKey(KeyCode.X) && UnityEngine.Input.GetKey(KeyCode.O))
                {
                    Debug.Log("Test Case Activated");
                    for (int i = 0; i < m_slots.Length; i++)
                    {
                        if (m_slots[i].m_cardRef != null)
                        {
                            // Clears the replacement card on every placed building, which makes
                            // SendDataToServer reject any building still marked as replacing.
                            m_slots[i].m_cardRef.m_replacementBuilding = null;
                        }
                    }
                }
            }
        }

        if (m_startTimer)
        {
            m_timeTaken += Time.deltaTime;
        }
        // While polling is paused by SkipOfflinePlayer, the pause timer runs instead, so the poll
        // interval does not expire during the pause.
        if (!m_pollTimer_pause)
        {
            m_pollTimer += Time.deltaTime;
        }
        else
        {
            m_pollTimer_pauseTimer += Time.deltaTime;
        }
        if (isAdmin)
        {
            // Admins poll every m_pollRate seconds once the first load is done and polling is on.
            if (!m_justLoadedGame && m_pollTimer > m_pollRate && m_startPolling)
            {
                GetDataFromServer();
                m_pollTimer = 0;
            }
            if (!m_gameEndDisplayed)
            {
                // Mirrors the timer's pause state into the pause and resume buttons each frame
                // until the end screen is shown.
                if (m_Timer.isPause)
                {
                    SwitchPauseBtn(true);
                }
                else
                {
                    SwitchPauseBtn(false);
                }
            }
        }
        else
        {
            // A player polls full state while waiting for others; during the player's own turn
            // m_startPolling is false and the else branch runs instead.
            if (!m_justLoadedGame && m_pollTimer > m_pollRate)
            {
                if (m_startPolling)
                {
                    GetDataFromServer();
                    m_pollTimer = 0;
                }
                else
                {
                    // On the player's own turn only timer data is fetched, at most every 3
                    // seconds, because a full update would overwrite unsent local moves.
                    if(m_pollTimer > 3)
                    {
                        if (Player.current.m_veryOwnPlayer.Turn == 1)
                        {
                            GetTimerDataFromServer();
                            m_pollTimer = 0;
                        }
                    }
                }
            }
        }

        // Counts ultimate slots whose transform has more than five children and uses the count as
        // the throne sprite index, so m_throneSprite needs one more entry than the number of
        // ultimate slots; two such slots select sprite 2.
        int ulti4lit = 0;
        if (m_islandsManager.ready)
        {
            for (int i = 0; i < m_slotsManager.ultimateSlotIndex.Count; i++)
            {
                if (m_slots[m_slotsManager.ultimateSlotIndex[i]].transform.childCount > 5)
                {
                    ulti4lit++;
                }
            }
        }
        m_throne.sprite = m_throneSprite[ulti4lit];
        
        
        if (isTimerFinished)
        {
            finished_totalTimeCount += Time.deltaTime;
        }


        // The blueprint selection sound follows the SFX slider every frame.
        AdjustBluePrintSFX();
    }
    [ContextMenu("Get Data")]
    public void GetDataFromServer()
    {
        // Restarts the request stopwatch and starts a full-state fetch whose result goes to
        // GetDataFromServerCallBack.
        m_timeTaken = 0;
        m_startTimer = true;
        m_getDataFromServer.StartGetDataFromServer((data) => GetDataFromServerCallBack(data));
    }
    public void GetDataFromServerCallBack(string returnString)
    {
        m_startTimer = false;
        // A response whose text contains "error" in any letter case counts as a failure and shows
        // the lost-connection panel instead of updating.
        if (returnString.ToLowerInvariant().IndexOf("error") < 0)
        {
            // Kept for whenLocationSocketBroken, which only acts when two consecutive checks see
            // the same server state.
            currentDataString = returnString; //check data progress
            if (isAdmin)
            {
                UpdateGameData(returnString);
            }
            else
            {
                // This check sees the record from before the update; polling stops now so no
                // further fetch can land while the player starts acting.
                if (Player.current.m_veryOwnPlayer.Turn == 1)
                {
                    m_startPolling = false;
                    m_pollTimer = 0;
                }
                UpdateGameData(returnString);
                // Player.current.UpdatePlayerDetails runs inside UpdateGameData, so this second
                // check can see the freshly fetched Turn value.
                if (Player.current.m_veryOwnPlayer.Turn == 1)
                {
                    // On the local turn the end and undo buttons slide to a sixth of the screen
                    // width; otherwise they slide off to x = -180. The shifted flag records which
                    // position applies.
                    m_endUndoButton.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 6, Screen.height - (Screen.height / 50), 0), 1, false);
                    Player.current.m_shiftedUndoButtonRight = true;
                    m_Timer.IsMyTurn(true);
                    // Faction power recharges are evaluated on each full fetch that finds it is
                    // the local player's turn.
                    whiteFactionCheck();
                    purpleFactionCheck();
                }
                else
                {
                    m_endUndoButton.GetComponent<RectTransform>().DOMove(new Vector3(-180, Screen.height - (Screen.height / 50), 0), 1, false);
                    Player.current.m_shiftedUndoButtonRight = false;
                    m_Timer.IsMyTurn(false);
                }
            }
            // Timer values and game-end state come from the same response string as the game data.
            UpdateTimerData(returnString);
        }
        else
        {
            Debug.LogError(returnString);
            LostConnection.SetActive(true);
        }
    }
    /// <summary>
    /// Uses the same server request as GetDataFromServer but routes to a callback that skips
    /// UpdateGameData, so unsent local moves stay in m_dataJson.
    /// </summary>
    public void GetTimerDataFromServer()
    {
        m_timeTaken = 0;
        m_startTimer = true;
        m_getDataFromServer.StartGetDataFromServer((data) => GetTimerDataFromServerCallBack(data));
    }
    public void GetTimerDataFromServerCallBack(string returnString)
    {
        m_startTimer = false;
        // Failure here is only logged; unlike the full fetch, it does not show the lost-connection
        // panel.
        if (returnString.ToLowerInvariant().IndexOf("error") < 0)
        {
            if (!isAdmin)
            {
                if (Player.current.m_veryOwnPlayer.Turn == 1)
                {
                    m_endUndoButton.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 6, Screen.height - (Screen.height / 50), 0), 1, false);
                    Player.current.m_shiftedUndoButtonRight = true;
                    m_Timer.IsMyTurn(true);
                }
                else
                {
                    m_endUndoButton.GetComponent<RectTransform>().DOMove(new Vector3(-180, Screen.height - (Screen.height / 50), 0), 1, false);
                    Player.current.m_shiftedUndoButtonRight = false;
                    m_Timer.IsMyTurn(false);
                }
            }
            UpdateTimerData(returnString);
        }
        else
        {
            Debug.LogError(returnString);
        }
    }

    /// <summary>
    /// Starts one location query per player; results are only written to the log.
    /// </summary>
    void checkLocation()
    {
        for(int i = 0; i < m_dataJson.Players.Count; i++)
        {
            string username = m_dataJson.Players[i].PlayerName;
            StartCoroutine(SocketManager.current.GetLocation(username, (strMsg) => {
                Debug.Log("Timer Management Player Location: " + username + ": $" + strMsg);
            }));
        }
    }

    /// <summary>
    /// Fallback used when no player reports being in this game. The first call after the server
    /// state changes only records it and returns, so a skip or resend happens only when two checks
    /// in a row see the same state.
    /// </summary>
    void whenLocationSocketBroken()
    {
        if (lastDataString != currentDataString)
        {
            Debug.Log("PlayerStatus Data: not same");
            lastDataString = currentDataString;
            return;
        }
        else
        {
            // Only the client the status manager allows to act goes further, which keeps several
            // clients from skipping the same turn.
            if (plyStatusMng.allowedToUpdate)
            {
                if (plyStatusMng.amIMostActive(Player.current.m_veryOwnPlayer.PlayerName))
                {
                    plyStatusMng.currentStatuses.Clear();
                    SkipOfflinePlayer();
                }
                else
                {
                    // If this client is not yet the most active, it raises its own activity record
                    // and checks again; if still not the most active, it resends its state instead
                    // of skipping.
                    plyStatusMng.updateAcitiveStatus(Player.current.m_veryOwnPlayer.PlayerName);
                    if (plyStatusMng.amIMostActive(Player.current.m_veryOwnPlayer.PlayerName))
                    {
                        plyStatusMng.currentStatuses.Clear();
                        SkipOfflinePlayer();
                    }
                    else
                    {
                        SendDataToServer();
                    }
                }
                // Marks the time-up as handled so isTimeUp ignores ticks until
                // actionTakenCountDown runs after a successful send.
                timeUp_actionTaken = true;
            }
            else
            {
                Debug.Log("PlayerStatus: not my turn");
            }
        }
    }

    /// <summary>
    /// Queries each player's location one after another, because each yield waits for the query to
    /// finish. lastActiveUser ends as the last player in list order who reports this game, so every
    /// client picks the same player.
    /// </summary>
    IEnumerator checkNSkipOfflinePlayer()
    {
        var isCurrentPlayerOffline = false;
        string lastActiveUser = "";
        string currentPLyName = currentPlayerName();
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            string username = m_dataJson.Players[i].PlayerName;
            yield return StartCoroutine(SocketManager.current.GetLocation(username, (strMsg) =>
            {
                // For players A, B and C with only A and C in this game, lastActiveUser becomes C.
                if (strMsg == m_dataJson.GameName)
                {
                    lastActiveUser = username;
                }
                if (username == currentPLyName)
                {
                    if (strMsg != m_dataJson.GameName)
                    {
                        isCurrentPlayerOffline = true;
                    }
                }
            }));
        }
        Debug.Log("Last Active Player Name: "+lastActiveUser);
        if (string.IsNullOrEmpty(lastActiveUser))
        {
            // No player reports being in the game, so the decision falls to
            // whenLocationSocketBroken.
            Debug.Log("Everyone offline?");
            whenLocationSocketBroken();
        }
        else
        {
            // The turn is skipped only when the player holding it is away, and only by the client
            // whose player is lastActiveUser.
            if (isCurrentPlayerOffline)
            {
                if (lastActiveUser == Player.current.m_veryOwnPlayer.PlayerName)
                {
                    timeUp_actionTaken = true;
                    SkipOfflinePlayer();
                }
                else
                {
                    timeUp_actionTaken = false;
                }
            }
            else
            {
                timeUp_actionTaken = false;
                lastActiveUser = "";
            }
        }
    }
    /// <summary>
    /// Returns the name of the last player in list order with Turn == 1, or an empty string when
    /// nobody holds the turn; every player's Turn is logged on the way.
    /// </summary>
    string currentPlayerName()
    {
        string currentPlayerName = "";
        m_dataJson.Players.ForEach(pl =>
        {
            Debug.Log(pl.PlayerName + " Turn " + pl.Turn);
            if (pl.Turn == 1)
            {
                currentPlayerName = pl.PlayerName;
            }
        });
        return currentPlayerName;
    }

    void UpdateGameData(string dataString)
    {
        int oriActCount = selfPlayer == null ? 0 : selfPlayer.ActionsCount;

        // Keeps the previous snapshot so the sync path can spot buildings that were not completed
        // before and are completed now.
        DataJson originalDataJson = m_dataJson;

        // Old statuses are disabled before the state is replaced and new ones initialized after,
        // so status effects are removed and reapplied around the swap rather than stacking.
        statusDisable();

        m_dataJson = GameUtils.DeserializeInterface<DataJson>(dataString);

        statusInitialized();


        // Each building's card details get their dataCorrection pass before anything reads them.
        GameDataCorrection();

        OtherPlayerStatsUIPanel.current.UpdateUIDisplay();
        BGMChanger();
        // The status manager and the game data share one player-status list, which
        // SendDataToServer copies back before sending.
        plyStatusMng.currentStatuses = m_dataJson.playerStatuses;

        if (!isAdmin)
        {
            Player.current.UpdatePlayerDetails();
            // The per-turn power flag restarts as false after each fetch, so powerUsedEndTurn only
            // ends a turn for a power used since then.
            powerUsed_reset();

        }

        if (m_justLoadedGame && !m_gameEndDisplayed)
        {
            // The island layout chosen by diIslandState rebuilds m_slots, so it must run before
            // anything below indexes slots.
            PrepareIslandsNSlots(m_dataJson.diIslandState);
            Instantiate(m_cardPoolPrefab);
            // On first load, slots named after buildings that carry a BARRIERS status show their
            // barrier object; the match uses Contains on the slot's GameObject name.
            for (int i = 0; i < current.m_dataJson.Buildings.Count; i++)
            {
                foreach (Status status in m_dataJson.Buildings[i].statuses)
                {
                    if (status.m_statusType == StatusType.BARRIERS)
                    {
                        for (int s = 0; s < m_slots.Length; s++)
                        {
                            if (m_slots[s].gameObject.name.Contains(m_dataJson.Buildings[i].SlotName))
                            {
                                m_slots[s].barrierObject.SetActive(true);
                            }
                        }
                    }
                }
            }
            TurnPanelActivate("'s turn");
            // The reel uses sprite 1 when the wheel value is DONATIONS or PROTEST and sprite 0
            // otherwise; the same rule is repeated wherever the wheel spins.
            SocialWheelUIPanel.current.SpinTheWheel(m_dataJson.WheelFortune);
            if (m_dataJson.WheelFortune == (int)SocialType.DONATIONS || m_dataJson.WheelFortune == (int)SocialType.PROTEST)
            {
                m_socialReel.sprite = m_socialReelSprite[1];
            }
            else
            {
                m_socialReel.sprite = m_socialReelSprite[0];
            }
            List<string> playernames = new List<string>();

            // Builds the chat recipient list and refills faction power use lists that are null or
            // empty.
            m_dataJson.Players.ForEach(pj =>
            {
                playernames.Add(pj.PlayerName);
                if (pj.mainFaction_useLeft == null)
                {
                    pj.rechargeMainFPusage();
                }
                else
                {
                    if (pj.mainFaction_useLeft.Count == 0)
                    {
                        pj.rechargeMainFPusage();
                    }
                }
                if (pj.secondFaction_useLeft == null)
                {
                    pj.rechargeSecondFPusage();
                }
                else
                {
                    if (pj.secondFaction_useLeft.Count == 0)
                    {
                        pj.rechargeSecondFPusage();
                    }
                }
            });

            if (isAdmin)
            {
                ChatScript.current.admin_updateToOptions(playernames);
            }
            else
            {
                ChatScript.current.inGame_updateToOptions(playernames);
            }
        }
        else
        {
            // Resets the count of pending end-turn requests so a request still waiting from before
            // this update does not block the next one.
            endTurnCalled = 0;
            // Buildings[i] is treated as the content of m_slots[i], which relies on both lists
            // being in the same order.
            for (int i = 0; i < current.m_dataJson.Buildings.Count; i++)
            {
                // An Id of -1 marks a slot without a building.
                if (current.m_dataJson.Buildings[i].CardDetails.Id != -1)
                {
                    // Marks the first pool card with the same Id as selected, so it is treated as
                    // taken from the pool.
                    for (int j = 0; j < CardPool.current.m_pool.Count; j++)
                    {
                        if (CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Id == current.m_dataJson.Buildings[i].CardDetails.Id)
                        {
                            CardPool.current.m_pool[j].GetComponent<CardScript>().m_selected = true;
                            break;
                        }
                    }


                    // No card object on the slot builds one; the same card Id refreshes it; a
                    // different Id runs the teardown path that swaps in the new building.
                    if (current.m_slots[i].m_cardRef == null)
                    {
                        current.m_slots[i].SetupBuilding();
                    }
                    else
                    {
                        bool sameCard = current.m_slots[i].m_cardRef.m_buildingInfo.CardDetails.Id == current.m_dataJson.Buildings[i].CardDetails.Id;
                        if(sameCard)
                        {
                            current.m_slots[i].UpdateBuilding();
                        }
                        else
                        {
                            Debug.Log("xxx Existing Card on Slot " + i +" : "+ current.m_slots[i].m_cardRef.gameObject.name);
                            current.m_slots[i].TeardownUpdate(current.m_dataJson.Buildings[i]);
                        }

                        // A building missing from the previous snapshot or not completed there,
                        // but completed now, gets its power icon; its statuses are initialized
                        // again only when the card on the slot changed.
                        BuildingJson originalBuilding = originalDataJson.Buildings.Find(x => x.CardDetails.Id == m_dataJson.Buildings[i].CardDetails.Id);
                        if (originalBuilding == null || originalBuilding.Completed == 0)
                        {
                            if(m_dataJson.Buildings[i].Completed == 1)
                            {
                                foreach (Status state in m_dataJson.Buildings[i].statuses)
                                {
                                    if (!sameCard) state.Initialize();
                                }
                                m_slots[i].m_cardRef.AddBuildingPowerIcon();
                            }
                        }
                    }
                }
                else
                {
                    foreach (Status status in m_dataJson.Buildings[i].statuses)
                    {
                        if (status.m_statusType == StatusType.BARRIERS)
                        {
                            for (int s = 0; s < m_slots.Length; s++)
                            {
                                if (m_slots[s].gameObject.name.Contains(m_dataJson.Buildings[i].SlotName))
                                {
                                    m_slots[s].barrierObject.SetActive(true);
                                }
                            }
                        }
                    }
                    // "TornDownStartUp" is the placeholder name endTurn_IE writes when a start-up
                    // slot is cleared, and it triggers the torn-down start-up display.
                    if (current.m_dataJson.Buildings[i].CardDetails.Name == "TornDownStartUp")
                    {
                        current.m_slots[i].TeardownStartUp();
                    }
                }
            }
        }

        // Income and card details are recomputed after the slots are synced because they read the
        // new building data.
        Player.current.UpdateIncomeBasedOnBuilding();
        CardPool.current.UpdateAllCardDetails();
        if (!isAdmin)
        {
            Player.current.UpdatePlayerDetails();
        }

        UpdateStatsUIDisplay();
        UpdateFutureBlueprintsButton();
        if (m_dataJson.GameEnd == 1)
        {
            UI_GameEnd();
        }

        // Day phase comes from the last player's remaining actions minus one, clamped at 0: 3
        // actions give index 2, 1 gives 0, and 0 gives -1 which becomes 0. A negative action count
        // is also written back as 0.
        int playerActionCount = m_dataJson.Players[m_dataJson.Players.Count - 1].ActionsCount;
        int animIndex = playerActionCount - 1;
        if (playerActionCount < 0)
        {
            playerActionCount = 0;
            m_dataJson.Players[m_dataJson.Players.Count - 1].ActionsCount = 0;
        }
        if (animIndex < 0)
        {
            animIndex = 0;
        }
        // The sky, island time and round indicator share this index, so each array must cover the
        // largest action count.
        m_sky.UpdateSkyBackground(animIndex);
        m_islandsManager.updateTime(animIndex);
        m_roundIndicator.GetComponent<Animator>().runtimeAnimatorController = m_roundIndicators[animIndex];


        m_Timer.UpdateDay(current.m_dataJson.Round);

        if (!isAdmin)
        {
            // Players who are waiting keep polling; on the local player's own turn polling stops
            // and the undo record is cleared because the turn starts from server data.
            if (Player.current.m_veryOwnPlayer.Turn != 1)
            {
                m_startPolling = true;
            }
            else
            {
                m_startPolling = false;

                m_historyForUndo = null;
                m_statusForUndo = null;
                m_historyPoolIndex = -1;
                m_historyBlueprintPanel = null;
                m_teardownHistoryForUndo = null;
                m_teardownInvested = false;

                m_actionLocked = false;
                m_lockedCard = null;
            }
        }
        else
        {
            // Admins always keep polling because they never take a turn.
            m_startPolling = true;
        }

        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {

            // The last player with Turn == 1 is taken as current, and a current player with less
            // than 1 gold triggers the no-gold banner.
            if (m_dataJson.Players[i].Turn == 1)
            {
                m_currentPlayerName = m_dataJson.Players[i].PlayerName;
                if (m_dataJson.Players[i].GoldCount < 1)
                {
                    m_autoPass = true;
                }
            }
        }


        // A change of current player marks a new turn; when the turn passes to the local player,
        // open building panels are closed.
        if (m_previousPlayerName != m_currentPlayerName)
        {
            m_newTurn = true;
            m_previousPlayerName = m_currentPlayerName;
            if (m_currentPlayerName == Player.current.m_veryOwnPlayer.PlayerName)
            {
                UIPanel_BuildingCom.SetActive(false);
                UIPanel_BuildingInfo.SetActive(false);
            }
        }

        if (!isAdmin)
        {
            if (m_newTurn)
            {
                // Other clients show "has no gold." for a broke current player; the broke player's
                // own client shows NoGoldAutoPassMessage further down instead.
                if (m_autoPass && m_currentPlayerName != Player.current.m_veryOwnPlayer.PlayerName)
                {
                    TurnPanelActivate(" has no gold.");

                }
                else
                {
                    TurnPanelActivate("'s turn");
                }
                m_autoPass = false;
                m_newTurn = false;
                // Subscribers get the record of the player who now holds the turn.
                if (OnPlayerTurnStartDelegate != null)
                {
                    PlayerJson plj = null;
                    for (int i = 0; i < m_dataJson.Players.Count; i++)
                    {
                        if (m_dataJson.Players[i].Turn == 1)
                        {
                            plj = m_dataJson.Players[i];
                        }
                    }
                    Debug.Log("Hello is My Turn: " + plj.PlayerName);
                    OnPlayerTurnStartDelegate.Invoke(plj);
                }
            }

            //Spin the wheel when new round starts
            if (Player.current.m_veryOwnPlayer.CurrentRound != m_dataJson.Round && m_sameRoundWheelSpun == false)
            {
                SocialWheelUIPanel.current.SpinTheWheel(m_dataJson.WheelFortune);
                m_sameRoundWheelSpun = true;
                Debug.Log("Wheel - " + m_dataJson.WheelFortune + " CurrentRound:" + Player.current.m_veryOwnPlayer.CurrentRound + " SameRound: " + m_sameRoundWheelSpun);
                if (m_dataJson.WheelFortune == (int)SocialType.DONATIONS || m_dataJson.WheelFortune == (int)SocialType.PROTEST)
                {
                    m_socialReel.sprite = m_socialReelSprite[1];
                }
                else
                {
                    m_socialReel.sprite = m_socialReelSprite[0];
                }
            }

            // One action left clears the spin guard, and on the local turn the local round catches
            // up with the server round.
            if (Player.current.m_veryOwnPlayer.ActionsCount == 1)
            {
                m_sameRoundWheelSpun = false;
                if (Player.current.m_veryOwnPlayer.CurrentRound != m_dataJson.Round && Player.current.m_veryOwnPlayer.Turn == 1)
                {
                    Player.current.m_veryOwnPlayer.CurrentRound = m_dataJson.Round;
                }
                else if (Player.current.m_veryOwnPlayer.ActionsCount <= 0)
                {
                    EndTurnActionButtonClicked();
                }
            }

            // A local player with Turn >= 1 and under 1 gold, or with turns left to lose, gets
            // input blocked and a banner whose callback ends the turn about three seconds later;
            // each lost turn used decrements lostTurn.
            if (Player.current.m_veryOwnPlayer.GoldCount < 1 && Player.current.m_veryOwnPlayer.Turn >= 1)
            {
                TurnBlock.SetActive(true);
                NoGoldAutoPassMessage();
            }
            else if (Player.current.m_veryOwnPlayer.Turn >= 1 && Player.current.lostTurn > 0)
            {
                TurnBlock.SetActive(true);
                LostTurnAutoPassMessage();
                Player.current.lostTurn--;
            }
        }
        else
        {
            if (m_newTurn)
            {
                if (m_autoPass)
                {
                   TurnPanelActivate(" has no gold.");
                    
                }
                else
                {
                    TurnPanelActivate("'s turn");
                }
                m_autoPass = false;
                m_newTurn = false;
            }
            // Admins track rounds in the round field and spin the wheel once per new round.
            if (round != m_dataJson.Round)
            {
                round = m_dataJson.Round;

                SocialWheelUIPanel.current.SpinTheWheel(m_dataJson.WheelFortune);
                m_sameRoundWheelSpun = true;
                Debug.Log("Wheel - " + m_dataJson.WheelFortune);
                if (m_dataJson.WheelFortune == (int)SocialType.DONATIONS || m_dataJson.WheelFortune == (int)SocialType.PROTEST)
                {
                    m_socialReel.sprite = m_socialReelSprite[1];
                }
                else
                {
                    m_socialReel.sprite = m_socialReelSprite[0];
                }
            }
        }


        // From now on calls take the sync path.
        m_justLoadedGame = false;
        OtherPlayerStatsUIPanel.current.UpdateUIDisplay();

        // Leeched data is handed to DisruptiveManager after each update.
        DisruptiveManager.instance.leechedDataList = m_dataJson.leechedData;
    }

    /// <summary>
    /// Once game end has been handled here, further timer updates are ignored.
    /// </summary>
    void UpdateTimerData(string dataString)
    {
        if(doneFirstUpdate)
        {
            return;
        }

        m_timerJson = JsonConvert.DeserializeObject<timerJson>(dataString);
        m_Timer.UpdateTimer(m_timerJson.timerexpire, m_timerJson.timerleft);
        // Game end reported by the timer data runs a full UpdateGameData on the same string, which
        // shows the end screen.
        if (m_timerJson.GameEnd == 1)
        {
            Debug.Log("Is Game End when timer");
            UpdateGameData(dataString);
            doneFirstUpdate = true;
        }
        
        // RandomEvents above 999 has 999 taken off to give the event round: 1002 gives 3 and 4
        // stays 4. Values below 0 mean no event.
        int reRound = m_timerJson.gameSettings.RandomEvents;
        if(reRound > 999)
        {
            reRound = m_timerJson.gameSettings.RandomEvents - 999; //island is the same
        }

        if (reRound > -1)
        {
            // In the event round the earthquake is shown on RandomIsland; in any other round the
            // event display is reset.
            if (m_timerJson.Round == reRound)
            {
                UI_RandomEvent.instance.earthQuake(m_timerJson.gameSettings.RandomIsland);
            }
            else
            {
                UI_RandomEvent.instance.reset();
            }
        }

    }

    public void SendDataToServer()
    {
        // A previous refusal is cleared so this attempt starts fresh.
        stopUpdate = false;
        if(m_slots != null)
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                if(m_slots[i]!= null)
                {
                    if (m_slots[i].m_cardRef != null)
                    {
                        CardScript card = m_slots[i].m_cardRef;
                        if(card != null)
                        {
                            // A building marked as being replaced but with no replacement card
                            // makes the state invalid: the prompt freezes the game, stopUpdate
                            // stops StartTimer, and nothing is sent.
                            if (card.m_buildingInfo.isReplacing())
                            {
                                if (card.m_replacementBuilding == null)
                                {
                                    DataInvalidPrompt();
                                    stopUpdate = true;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        m_timeTaken = 0;
        m_startTimer = true;
        // -2 seconds delays the next poll so the send can finish before the next fetch.
        m_pollTimer = -2f;
        if (plyStatusMng != null)
        {
            // Player statuses travel inside m_dataJson, so the status manager's list is copied in
            // before serializing.
            m_dataJson.playerStatuses = plyStatusMng.currentStatuses;
        }
        m_gameplayData = GameUtils.SerializeInterface(m_dataJson);
        // The "isTimeUp" PlayerPrefs key is removed with each send.
        PlayerPrefs.DeleteKey("isTimeUp");
        m_sendDataToServer.StartSendDataToServer();
    }

    public void SendDataToServerCallBack(string returnString)
    {
        m_startTimer = false;
        // Success means the reply contains neither "error" nor "fail" in any letter case.
        if (returnString.ToLowerInvariant().IndexOf("error") < 0 && returnString.ToLowerInvariant().IndexOf("fail") < 0)
        {
            if(m_pollTimer_pause)
            {
                m_pollTimer_pause = false;
            }
            // After a successful send the state is fetched back so every view matches the server,
            // and polling resumes.
            GetDataFromServer();
            m_startPolling = true;
            // timeUp_actionTaken stays set for plyStatusMng.indexSecGap seconds after the send
            // before time-ups are handled again.
            Invoke("actionTakenCountDown", plyStatusMng.indexSecGap);
        }
        else
        {
            Debug.LogError(returnString);
        }
    }

    public void BlockEndTurn()
    {
        endTurnBlock = true;
    }

    public void UnBlockEndTurn()
    {
        endTurnBlock = false;
    }

    public async void EndTurnAction_TimeUp()
    {
        // Time-up ends use a 1 second delay and button ends use 0.2 seconds; both go through the
        // same counter so requests close together collapse into one.
        endTurnCalled++;
        StartCoroutine(endTurn_IE(1));
    }

    public async void EndTurnActionButtonClicked()
    {
        Debug.Log("xxx call end turn");
        endTurnCalled++;
        StartCoroutine(endTurn_IE(0.2f));
    }

    /// <summary>
    /// Each request waits one frame plus its delay, then gives up its place in the counter. Two
    /// clicks 0.1 s apart raise the count to 2; the first to finish sees 1 and stops, the second
    /// sees 0 and ends the turn.
    /// </summary>
    IEnumerator endTurn_IE(float pauseTime){
        yield return null;
        yield return new WaitForSeconds(pauseTime);
        endTurnCalled--;
        
        Debug.Log("xxx End Turn NOW xx Status: "+ endTurnBlock + "\n endTurnCalled: "+ endTurnCalled);
        
        if (endTurnCalled > 0)
        {
            yield break;
        }
        
        if (endTurnBlock)
        {
            yield break;
        }


        // Building panels close even when the end is refused below.
        UIPanel_BuildingInfo.SetActive(false);
        UIPanel_BuildingCom.SetActive(false);
        UIPanel_BuildingInfo_DI.SetActive(false);


        // Admins and players whose turn it is not cannot end a turn.
        if (isAdmin)
        {
            yield break;
        }
        if(Player.current.m_veryOwnPlayer.Turn != 1)
        {
            yield break;
        }

        // The faction power UI is closed and reset so no power selection carries into the next
        // turn.
        if (UI_FactionPower.instance.Content.activeInHierarchy)
        {
            UI_FactionPower.instance.OpenContent(false);
        }
        UI_FactionPower.instance.Reset();


        if (m_historyForUndo != null)
        {
            CardScript cs = m_historyForUndo.GetComponent<CardScript>();

            // A start-up slot whose teardown finished this turn goes back to the "TornDownStartUp"
            // placeholder with Id -1, empty investor lists and no completion. The card returns to
            // the pool showing its info side, and its Id moves to the end of Decks.
            if (m_teardownHistoryForUndo == null)
            {
                if (cs.m_teardownComplete && cs.m_buildingInfo.SlotDistrict.Contains("StartUp"))
                {
                    m_tearDownPanels[cs.m_teardownPanelIndex].DestroyDistributionDisplay();
                    string undoSlot = cs.m_buildingInfo.SlotName;
                    for (int i = 0; i < current.m_dataJson.Buildings.Count; i++)
                    {

                        if (current.m_dataJson.Buildings[i].SlotName == undoSlot)
                        {
                            current.m_dataJson.Buildings[i].BuildingInvestors = new List<string>();
                            current.m_dataJson.Buildings[i].CardDetails = new CardJson();
                            current.m_dataJson.Buildings[i].CardDetails.Name = "TornDownStartUp";
                            current.m_dataJson.Buildings[i].CardDetails.Id = -1;
                            current.m_dataJson.Buildings[i].Completed = 0;
                            current.m_dataJson.Buildings[i].TearDownInProgress = 0;
                            current.m_dataJson.Buildings[i].TearDownReplacementCard = new CardJson();
                            current.m_dataJson.Buildings[i].TeardownInvestors = new List<string>();
                            current.m_dataJson.Buildings[i].ReplacementBuildingInvestor = new List<string>();
                            current.m_dataJson.Buildings[i].TeardownInvestorsPlacement = 0;
                            m_slots[i].m_cardRef = null;
                            CardPool.current.AddToPool(cs.gameObject);
                            m_historyForUndo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                            m_historyForUndo.GetComponent<RectTransform>().localScale = Vector3.one;
                            m_historyForUndo.GetComponent<CardScript>().m_buildingUI.SetActive(false);
                            m_historyForUndo.GetComponent<CardScript>().m_infoUI.SetActive(true);
                            m_historyForUndo.GetComponent<CardScript>().m_teardownIcon.SetActive(false);
                            m_dataJson.Decks.RemoveAt(m_dataJson.Decks.IndexOf(cs.m_cardInfo.Id));
                            m_dataJson.Decks.Add(cs.m_cardInfo.Id);
                        }

                    }
                }


            }
            else
            {
                // With a teardown record, a finished teardown puts the replacement building's card
                // on the slot at m_teardownPanelIndex and resets the history card before pooling
                // it; its Id moves to the end of Decks either way.
                if (cs.m_teardownComplete)
                {
                    m_tearDownPanels[cs.m_teardownPanelIndex].DestroyDistributionDisplay();
                    m_slots[cs.m_teardownPanelIndex].m_cardRef = cs.m_replacementBuilding.GetComponent<CardScript>();
                    Debug.Log("Building Info Set Null");
                    m_historyForUndo.GetComponent<CardScript>().m_buildingInfo = null;
                    m_historyForUndo.GetComponent<CardScript>().m_teardownComplete = false;
                    m_historyForUndo.GetComponent<CardScript>().m_replacementBuilding = null;
                    m_historyForUndo.GetComponent<CardScript>().m_teardownPanelIndex = -1;
                    m_historyForUndo.GetComponent<CardScript>().m_buildingJustCompleted = false;
                    CardPool.current.AddToPool(cs.gameObject);
                    m_historyForUndo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    m_historyForUndo.GetComponent<RectTransform>().localScale = Vector3.one;
                    m_historyForUndo.GetComponent<CardScript>().m_buildingUI.SetActive(false);
                    m_historyForUndo.GetComponent<CardScript>().m_infoUI.SetActive(true);
                    m_historyForUndo.GetComponent<CardScript>().m_teardownIcon.SetActive(false);
                }
                m_dataJson.Decks.RemoveAt(m_dataJson.Decks.IndexOf(cs.m_cardInfo.Id));
                m_dataJson.Decks.Add(cs.m_cardInfo.Id);
            }
        }
        //Update Statistics
        updateStatistic();

        //End Turn Cast
        OnEndTurnDelegate?.Invoke();

        bool reloadIsland = false;
        // Finds the local player's place in turn order. The last player in the list closes the
        // round; anyone else passes the turn to the next index.
        for (int i = 0; i < current.m_dataJson.Players.Count; i++)
        {
            // If Current Player
            if (current.m_dataJson.Players[i].PlayerName == Player.current.m_playerName)
            {
                if (i == current.m_dataJson.Players.Count - 1)
                {
                    // New Day
                    for (int j = 0; j < current.m_dataJson.Players.Count; j++)
                    {
                        // A new day starts only if every player has 0 or fewer actions; the loop
                        // stops at the first positive count. Counts [0, 0, 1] give false and [0,
                        // 0, 0] give true.
                        if (current.m_dataJson.Players[j].ActionsCount <= 0)
                        {
                            reloadIsland = true;
                        }
                        else
                        {
                            reloadIsland = false;
                            break;
                        }
                    }
                    if (reloadIsland)
                    {
                        // Day-end events on placed cards fire before income so they can affect it.
                        foreach (SlotScript slot in m_slots)
                        {
                             if (slot.m_cardRef != null && slot.m_cardRef.endDaysEvent != null)
                            {
                                 slot.m_cardRef.endDaysEvent.Invoke();
                            }
                        }
                        OnDayStartDelegate?.Invoke(null);
                        
                        for (int j = 0; j < m_dataJson.Players.Count; j++)
                        {
                            AddIncome(m_dataJson.Players[j]);
                        }
                        // Sort then Reverse orders players by gold, highest first, so the richest
                        // player opens the new day; List.Sort is not stable, so players with equal
                        // gold may land in any order.
                        current.m_dataJson.Players.Sort(SortByGold);
                        current.m_dataJson.Players.Reverse();
                        current.m_dataJson.Round += 1;

                        // Random.Range with int bounds excludes the maximum, so the wheel lands on
                        // 0 through 7.
                        m_dataJson.WheelFortune = UnityEngine.Random.Range(0, 8);

                        for (int j = 0; j < current.m_dataJson.Players.Count; j++)
                        {
                            // Every player starts the new day with 3 actions.
                            current.m_dataJson.Players[j].ActionsCount = 3;
                        }
                        Debug.Log("Start new day");

                    }
                    else
                    {
                        
                        // When the day does not end, the per-turn event of each placed card fires
                        // instead.
                        foreach (SlotScript slot in m_slots)
                        {
                            if (slot.m_cardRef != null && slot.m_cardRef.everyTurnEvent != null)
                            {
                                slot.m_cardRef.everyTurnEvent.Invoke();
                            }
                        }
                    }


                    // Start From Player 1
                    current.m_dataJson.Players[0].Turn = 1;
                    Player.current.updateVeryOwnPlayer();
                    EndRoundCall();

                    break;
                }
                else
                {
                    // Next Player
                    current.m_dataJson.Players[i + 1].Turn = 1;
                    break;
                }
            }
        }
        TurnPanelActivate("'s turn");

        m_historyForUndo = null;
        m_statusForUndo = null;
        m_historyPoolIndex = -1;
        m_historyBlueprintPanel = null;
        m_teardownHistoryForUndo = null;
        m_teardownInvested = false;

        m_actionLocked = false;
        m_lockedCard = null;

        // Blueprint toggles and pool selections are cleared so the next player starts with nothing
        // selected.
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            s.GetComponent<BlueprintScript>().m_thisToggle.isOn = false;
        }
        for (int i2 = 0; i2 < CardPool.current.m_pool.Count; i2++)
        {
            CardPool.current.m_pool[i2].GetComponent<CardScript>().m_selected = false;
        }

        CancelInvoke("EndActionGlow");
        m_glowStarted = false;


        // On a new day the local state is run through UpdateGameData before sending so sky, wheel
        // and slots show the new round at once.
        if (reloadIsland)
        {
            Debug.Log("End Round Update");

            UpdateGameData(GameUtils.SerializeInterface(m_dataJson));
        }

        // Statuses of type OPPORTUNITY_SLOT apply their effect at the end of each turn.
        for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
        {
            if (m_dataJson.otherStatus[i].m_statusType == StatusType.OPPORTUNITY_SLOT)
            {
                m_dataJson.otherStatus[i].InvokeEffect();
            }
        }
        // StartTimer runs after the send; if the send was refused, stopUpdate makes StartTimer do
        // nothing.
        SendDataToServer();
        StartTimer();
        Debug.Log("Off");

        UIPanel_BuildingInfo.SetActive(false);
        UIPanel_BuildingCom.SetActive(false);

    }

    [ContextMenu("End PPL Turn")]
    void SkipOfflinePlayer(){
        Debug.Log("PlayerStatus Skip Other player Turn: "+ m_dataJson.Round + " " + currentPlayerName());
        m_pollTimer_pause = true;
        m_pollTimer_pauseTimer = 0;

        bool reloadIsland = false;
        for (int i = 0; i < current.m_dataJson.Players.Count; i++)
        {
            // If Current Player
            if (current.m_dataJson.Players[i].Turn == 1)
            {
                for (int j = 0; j < current.m_dataJson.Players.Count; j++)
                {
                    current.m_dataJson.Players[j].Turn = 0;
                }
                if (current.m_dataJson.Players[i].ActionsCount > 0)
                {
                    // With three players and the turn at index 1, the skipped player loses an
                    // action and index 2 gets the turn.
                    current.m_dataJson.Players[i].ActionsCount -= 1;
                }
                if (i == current.m_dataJson.Players.Count - 1)
                {
                    // New Day
                    for (int j = 0; j < current.m_dataJson.Players.Count; j++)
                    {
                        if (current.m_dataJson.Players[j].ActionsCount <= 0)
                        {
                            reloadIsland = true;
                        }
                        else
                        {
                            reloadIsland = false;
                            break;
                        }
                    }
                    // The new day follows the same steps as endTurn_IE, except that
                    // OnDayStartDelegate is raised after actions are refilled and no card day-end
                    // events fire.
                    if (reloadIsland)
                    {
                        for (int j = 0; j < m_dataJson.Players.Count; j++)
                        {
                            AddIncome(m_dataJson.Players[j]);
                        }
                        current.m_dataJson.Players.Sort(SortByGold);
                        current.m_dataJson.Players.Reverse();
                        current.m_dataJson.Round += 1;

                        m_dataJson.WheelFortune = UnityEngine.Random.Range(0, 8);

                        for (int j = 0; j < current.m_dataJson.Players.Count; j++)
                        {
                            current.m_dataJson.Players[j].ActionsCount = 3;
                        }
                        OnDayStartDelegate?.Invoke(null);
                    }

                    // Start From Player 1
                    current.m_dataJson.Players[0].Turn = 1;
                    Player.current.updateVeryOwnPlayer();
                    EndRoundCall();
                    break;
                }
                else
                {
                    // Next Player
                    current.m_dataJson.Players[i + 1].Turn = 1;
                    break;
                }
            }
        }
        TurnPanelActivate("'s turn");

        m_historyForUndo = null;
        m_statusForUndo = null;
        m_historyPoolIndex = -1;
        m_historyBlueprintPanel = null;
        m_teardownHistoryForUndo = null;
        m_teardownInvested = false;

        m_actionLocked = false;
        m_lockedCard = null;

        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            s.GetComponent<BlueprintScript>().m_thisToggle.isOn = false;
        }
        for (int i2 = 0; i2 < CardPool.current.m_pool.Count; i2++)
        {
            CardPool.current.m_pool[i2].GetComponent<CardScript>().m_selected = false;
        }

        CancelInvoke("EndActionGlow");
        m_glowStarted = false;
        if (reloadIsland)
        {
            Debug.Log("End Round Update");
            UpdateGameData(GameUtils.SerializeInterface(m_dataJson));
        }

        SendDataToServer();
        StartTimer();

        UIPanel_BuildingInfo.SetActive(false);
        UIPanel_BuildingCom.SetActive(false);
    }

    void EndRoundCall()
    {
    }

    public void UndoActionButtonClicked()
    {
        Debug.Log("Undo Button Clicked");

        // Only the player whose turn it is can undo.
        if (Player.current.m_veryOwnPlayer.Turn != 1)
        {
            return;
        }
        UIPanel_BuildingCom.SetActive(false);
        UIPanel_BuildingInfo.SetActive(false);

        CancelInvoke("EndActionGlow");
        m_glowStarted = false;

        Dictionary<string, string> logDic = new Dictionary<string, string>();
        logDic["gameName"] = current.m_gameName;
        logDic["logString"] = "=========  UNDO  =========";
        // An undo marker is written to the server's game log when the socket is connected.
        if (SocketManager.current.m_socketConnected)
        {
            SocketManager.current.m_socket.Emit("LogToFile", new JSONObject(logDic));
        }


        // Without a recorded action there is nothing to roll back.
        if (m_historyForUndo == null)
        {
            Debug.Log("History is Null");
            return;
        }

        Debug.Log("Undoing Last card");
        CardScript cs = m_historyForUndo.GetComponent<CardScript>();
        // The teardown icon is hidden first because every branch below leaves the card without a
        // teardown in progress.
        cs.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(false);
        // The first branch covers a card built without coming from the pool or put into a
        // teardown; the second covers a teardown started from a pool card; the third is a normal
        // build from the pool.
        if (m_historyPoolIndex == -1 || m_teardownInvested)
        {
            UnityEngine.Debug.Log("History poolIndex : " + m_historyPoolIndex);
            UnityEngine.Debug.Log("teardown Inves : " + m_teardownInvested);

            // A start-up card gets its original price back from BlueprintDatabase before its
            // investors are reset.
            if (cs.m_buildingInfo.SlotDistrict == "StartUp")
            {
                cs.m_cardInfo.PriceToBuild = BlueprintDatabase.instance.getOriPrice(cs.m_cardInfo.Id);
            }
            cs.ResetInvestorDistribution();
            // For a building mid-teardown, the card is put back as the first child of its slot
            // showing the building side.
            if (cs.m_buildingInfo.TearDownInProgress == 1)
            {
                for (int i = 0; i < m_slots.Length; i++)
                {
                    if (m_slots[i].name == cs.m_buildingInfo.SlotName)
                    {
                        m_tearDownPanels[cs.m_teardownPanelIndex].gameObject.SetActive(false);
                        m_tearDownPanels[cs.m_teardownPanelIndex].ResetDistributionDisplay(cs.m_buildingInfo);
                        cs.transform.SetParent(m_slots[i].transform);
                        cs.transform.SetAsFirstSibling();
                        cs.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        cs.GetComponent<RectTransform>().localScale = Vector3.one;
                        cs.m_buildingUI.SetActive(true);
                        cs.m_infoUI.SetActive(false);
                        cs.gameObject.SetActive(true);
                        // A start-up slot has its distribution display destroyed and any finished
                        // teardown data cleared.
                        if (cs.m_buildingInfo.SlotDistrict.Contains("StartUp"))
                        {
                            m_tearDownPanels[cs.m_teardownPanelIndex].DestroyDistributionDisplay();
                            if (cs.m_teardownComplete == true)
                            {
                                cs.m_teardownComplete = false;
                                cs.m_replacementBuilding = null;
                                cs.m_teardownPanelIndex = -1;
                            }
                        }
                        else
                        {
                            // For other districts the replacement card goes back into the teardown
                            // panel's third child at 0.6 scale, showing its info side.
                            cs.m_replacementBuilding.transform.SetParent(m_tearDownPanels[cs.m_teardownPanelIndex].transform.GetChild(2).transform);
                            cs.m_replacementBuilding.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                            cs.m_replacementBuilding.GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f, 0.6f);
                            cs.m_replacementBuilding.GetComponent<CardScript>().m_buildingUI.SetActive(false);
                            cs.m_replacementBuilding.GetComponent<CardScript>().m_infoUI.SetActive(true);
                            if (cs.m_teardownComplete == true)
                            {
                                // A finished teardown with a record points the slot back at the
                                // original card and returns the replacement card to its blueprint
                                // panel.
                                if (m_teardownHistoryForUndo != null)
                                {
                                    m_slots[i].m_cardRef = cs;
                                    m_tearDownPanels[cs.m_teardownPanelIndex].DestroyDistributionDisplay();
                                    m_teardownHistoryForUndo.transform.GetChild(0).gameObject.SetActive(false);
                                    m_teardownHistoryForUndo.transform.GetChild(1).gameObject.SetActive(true);
                                    m_teardownHistoryForUndo.GetComponent<CardScript>().ResetInvestorDistribution();
                                    // The replacement card rejoins the pool only if no investors
                                    // remain after the reset, at its old index when known and at
                                    // the end otherwise.
                                    if (m_teardownHistoryForUndo.GetComponent<CardScript>().m_buildingInfo.BuildingInvestors.Count == 0)
                                    {
                                        if (m_historyPoolIndex != -1)
                                        {
                                            CardPool.current.m_pool.Insert(m_historyPoolIndex, m_teardownHistoryForUndo);
                                        }
                                        else
                                        {
                                            CardPool.current.m_pool.Add(m_teardownHistoryForUndo);
                                        }
                                    }
                                    // The card now in the blueprint panel is hidden and moved to
                                    // m_cardPoolCollector so the undone card can take its place.
                                    if (m_historyBlueprintPanel != null)
                                    {
                                        m_historyBlueprintPanel.transform.GetChild(0).gameObject.SetActive(false);
                                        m_historyBlueprintPanel.transform.GetChild(0).gameObject.transform.SetParent(m_cardPoolCollector.transform);
                                        m_teardownHistoryForUndo.transform.SetParent(m_historyBlueprintPanel.transform);
                                    }
                                    m_teardownHistoryForUndo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                                    m_teardownHistoryForUndo.GetComponent<RectTransform>().localScale = Vector3.one;
                                    Debug.Log("Building Info Set Null");
                                    cs.m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo = null;
                                    cs.m_teardownComplete = false;
                                    cs.m_teardownPanelIndex = -1;
                                    m_teardownHistoryForUndo = null;
                                }

                                cs.m_teardownComplete = false;
                            }
                        }
                        break;
                    }
                }
                // Runs when the slot loop did not consume the teardown record and returns the
                // replacement card the same way.
                if (m_teardownHistoryForUndo != null)
                {
                    m_tearDownPanels[cs.m_teardownPanelIndex].DestroyDistributionDisplay();
                    m_teardownHistoryForUndo.transform.GetChild(0).gameObject.SetActive(false);
                    m_teardownHistoryForUndo.transform.GetChild(1).gameObject.SetActive(true);
                    m_teardownHistoryForUndo.GetComponent<CardScript>().ResetInvestorDistribution();
                    // When the replacement card has no building data it goes back to the pool
                    // without the investor check.
                    if (m_teardownHistoryForUndo.GetComponent<CardScript>().m_buildingInfo != null)
                    {
                        if (m_teardownHistoryForUndo.GetComponent<CardScript>().m_buildingInfo.BuildingInvestors.Count == 0)
                        {
                            if (m_historyPoolIndex != -1)
                            {
                                CardPool.current.m_pool.Insert(m_historyPoolIndex, m_teardownHistoryForUndo);
                            }
                            else
                            {
                                CardPool.current.m_pool.Add(m_teardownHistoryForUndo);
                            }
                        }
                    }
                    else
                    {
                        if (m_historyPoolIndex != -1)
                        {
                            CardPool.current.m_pool.Insert(m_historyPoolIndex, m_teardownHistoryForUndo);
                        }
                        else
                        {
                            CardPool.current.m_pool.Add(m_teardownHistoryForUndo);
                        }
                    }

                    if (m_historyBlueprintPanel != null)
                    {
                        m_historyBlueprintPanel.transform.GetChild(0).gameObject.SetActive(false);
                        m_historyBlueprintPanel.transform.GetChild(0).gameObject.transform.SetParent(m_cardPoolCollector.transform);
                        m_teardownHistoryForUndo.transform.SetParent(m_historyBlueprintPanel.transform);
                    }
                    m_teardownHistoryForUndo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    m_teardownHistoryForUndo.GetComponent<RectTransform>().localScale = Vector3.one;
                    if (cs.m_teardownComplete == true)
                    {
                        Debug.Log("Building Info Set Null");
                        cs.m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo = null;
                        cs.m_teardownComplete = false;
                        cs.m_teardownPanelIndex = -1;
                    }

                }
            }
            // The card reverts to its construction look: dark tint, completion animation off and
            // construction overlay on.
            cs.m_buildingSprite = getBuildingSprite(cs.m_cardInfo.Id);
            cs.m_buildingImage.color = new Color32(37, 30, 31, 255);
            cs.m_completeMessage.SetBool("startCompletionAnim", false);
            cs.m_construction.SetActive(true);

        }
        else if(cs.m_buildingInfo.TearDownInProgress == 1)
        {
            Debug.Log("Tear Downb In Progress");
            // A teardown started from a pool card puts that card back at its recorded pool index
            // and panel and hides the teardown panel.
            m_tearDownPanels[cs.m_teardownPanelIndex].DestroyDistributionDisplay();
            m_teardownHistoryForUndo.GetComponent<CardScript>().ResetInvestorDistribution();
            m_tearDownPanels[cs.m_teardownPanelIndex].gameObject.SetActive(false);
            m_teardownHistoryForUndo.transform.GetChild(0).gameObject.SetActive(false);
            m_teardownHistoryForUndo.transform.GetChild(1).gameObject.SetActive(true);
            CardPool.current.m_pool.Insert(m_historyPoolIndex, m_teardownHistoryForUndo);
            m_historyBlueprintPanel.transform.GetChild(0).gameObject.SetActive(false);
            m_historyBlueprintPanel.transform.GetChild(0).gameObject.transform.SetParent(m_cardPoolCollector.transform);
            m_teardownHistoryForUndo.transform.SetParent(m_historyBlueprintPanel.transform);
            m_teardownHistoryForUndo.transform.SetAsFirstSibling();
            m_teardownHistoryForUndo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            m_teardownHistoryForUndo.GetComponent<RectTransform>().localScale = Vector3.one;
            // If that teardown had finished, the original card is shown again and its teardown
            // index cleared.
            if (cs.m_teardownComplete == true)
            {
                cs.gameObject.SetActive(true);
                m_tearDownPanels[cs.m_teardownPanelIndex].gameObject.SetActive(false);
                cs.m_teardownComplete = false;
                cs.m_teardownPanelIndex = -1;
            }
        }
        else
        {
            Debug.Log("Was not tearing down");
            if (cs.m_buildingInfo.SlotDistrict == "StartUp")
            {
                cs.m_cardInfo.PriceToBuild = BlueprintDatabase.instance.getOriPrice(cs.m_cardInfo.Id);
            }
            cs.ResetInvestorDistribution();
            // Clears every slot whose card has the same building name as the undone card; the
            // match is by name, not by Id.
            for (int i = 0; i < m_slots.Length; i++)
            {
                if (m_slots[i].m_cardRef != null)
                {
                    if (m_slots[i].m_cardRef.m_buildingInfo.CardDetails.Name == cs.m_buildingInfo.CardDetails.Name)
                    {
                        m_slots[i].m_cardRef = null;
                    }
                }
            }
            cs.m_buildingInfo = null;
            cs.m_selected = false;
            m_historyForUndo.transform.GetChild(0).gameObject.SetActive(false);
            m_historyForUndo.transform.GetChild(1).gameObject.SetActive(true);
            // The card goes back into the pool at its recorded index and into its blueprint panel
            // as the first child.
            CardPool.current.m_pool.Insert(m_historyPoolIndex, m_historyForUndo);
            m_historyBlueprintPanel.transform.GetChild(0).gameObject.SetActive(false);
            m_historyBlueprintPanel.transform.GetChild(0).gameObject.transform.SetParent(m_cardPoolCollector.transform);
            m_historyForUndo.transform.SetParent(m_historyBlueprintPanel.transform);
            m_historyForUndo.transform.SetAsFirstSibling();
            m_historyForUndo.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            m_historyForUndo.GetComponent<RectTransform>().localScale = Vector3.one;
            // The building image is rebuilt from the card Id so a sprite changed this turn is
            // replaced.
            cs.m_buildingSprite = getBuildingSprite(cs.m_cardInfo.Id);
            cs.m_buildingImage.sprite = cs.m_buildingSprite;
            cs.selectedBuildingImg.GetComponent<Image>().sprite = cs.m_buildingImage.sprite;
            cs.selectedSlotImg.GetComponent<Image>().sprite = cs.m_buildingImage.sprite;
            cs.m_buildingImage.color = new Color32(37, 30, 31, 255);
            cs.m_construction.SetActive(true);
        }

        m_historyForUndo = null;
        m_statusForUndo = null;
        m_historyPoolIndex = -1;
        m_historyBlueprintPanel = null;
        m_teardownHistoryForUndo = null;
        m_teardownInvested = false;

        m_actionLocked = false;
        m_lockedCard = null;


        cs.m_selected = false;
        cs.m_buildingJustCompleted = false;
        // The pool is rearranged after the card was reinserted.
        CardPool.current.ArrangeCards();

        //Back to normal for slot blueprint toggels
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            s.GetComponent<BlueprintScript>().m_thisToggle.isOn = false;
        }
        for (int i2 = 0; i2 < CardPool.current.m_pool.Count; i2++)
        {
            CardPool.current.m_pool[i2].GetComponent<CardScript>().m_selected = false;
        }

        // Replaces m_dataJson with the server copy, discarding local edits made since the last
        // send.
        GetDataFromServer();
    }

    static int SortByTotalAllegianceCount(PlayerJson player1, PlayerJson player2)
    {
        return player1.TotalAllegianceCount.CompareTo(player2.TotalAllegianceCount);
    }

    /// <summary>
    /// Ascending by gold; callers Reverse afterward to get highest first.
    /// </summary>
    static int SortByGold(PlayerJson player1, PlayerJson player2)
    {
        return player1.GoldCount.CompareTo(player2.GoldCount);
    }
    static int SortByIncome(PlayerJson player1, PlayerJson player2)
    {
        return player1.Income.CompareTo(player2.Income);
    }

    void AddIncome(PlayerJson player)
    {
        // Income starts at the game's StartingIncome and adds the player's share of each completed
        // building.
        float income = 0;

        income = m_dataJson.gameSettings.StartingIncome;
        int numPopBuilding = 0;
        for (int j = 0; j < current.m_dataJson.Buildings.Count; j++)
        {
            if (current.m_dataJson.Buildings[j].Completed == 1)
            {
                if (current.m_dataJson.Buildings[j].SlotDistrict == "Popularity")
                {
                    numPopBuilding++;
                }
            }
        }

        // The event round is derived from RandomEvents as in UpdateTimerData: 1002 gives 3 and 4
        // stays 4.
        int reRound = m_timerJson.gameSettings.RandomEvents;
        if (reRound > 999)
        {
            reRound = m_timerJson.gameSettings.RandomEvents - 999; //island is the same
        }

        for (int j = 0; j < current.m_dataJson.Buildings.Count; j++)
        {
            bool doEarthquake = false;
            if(reRound > -1)
            {
                if (current.m_dataJson.Buildings[j].Completed == 1)
                {
                    Debug.Log(m_timerJson.Round);
                    Debug.Log(m_dataJson.Buildings[j]);
                    Debug.Log(m_dataJson.Buildings[j].SlotDistrict);
                    Debug.Log(m_dataJson.gameSettings.RandomIsland);
                    // In the event round, completed buildings whose district equals RandomIsland,
                    // ignoring letter case, earn nothing. The round compared is from the last
                    // timer fetch, which is before the Round increment done by the new-day code.
                    if (m_timerJson.Round == reRound && m_dataJson.Buildings[j].SlotDistrict.ToLower() == m_dataJson.gameSettings.RandomIsland?.ToLower())
                    {
                        doEarthquake = true;
                    }
                }
            }
            
            // StartingIncome 5 plus shares of 2 and 1.5 from two buildings gives 8.5.
            if (current.m_dataJson.Buildings[j].Completed == 1 && !doEarthquake)
            {
                income += getBuildingIncome(j, player.PlayerName);
            }
        }
        Debug.Log("Total Income Earn: " + income);
        player.Income = income;
        // While lostMoneyTurn is above 0 one unit is used up and no gold is added, though Income
        // still records what would have been earned.
        if (player.lostMoneyTurn > 0)
        {
            player.lostMoneyTurn--;
        }
        else
        {
            player.GoldCount += income;
        }
        // InitGold holds the gold total at the start of the day.
        player.InitGold = player.GoldCount;
    }
    public float getBuildingIncome(int slotId, string playerName)
    {
        // Decides how many investment units count for playerName, then passes that number to the
        // other overload which turns it into gold.
        bool isMartialI = false;
        bool isStartUp = false;
        string martialOwner = "";

        if (m_dataJson.Buildings[slotId].Completed == 1)
        {
            for(int i = 0; i < m_dataJson.Buildings[slotId].statuses.Count; i++)
            {
                // MARTIALI gives the whole building to the status owner and nothing to anyone
                // else.
                if(m_dataJson.Buildings[slotId].statuses[i].m_statusType == StatusType.MARTIALI)
                {
                    martialOwner = m_dataJson.Buildings[slotId].statuses[i].m_source.identifier;
                    isMartialI = true;

                }
                // A COUPS status switches to rotating shares.
                if(m_dataJson.Buildings[slotId].statuses[i].m_statusType == StatusType.COUPS)
                {
                    isStartUp = true;
                }
                if (isStartUp && isMartialI)
                {
                    break;
                }
            }
        }

        float totalNumberOfInvesmentIntoThisBuilding = 0;
        // Groups investor entries by name: entries [A, A, B] give A 2 and B 1.
        var investorsCount = m_dataJson.Buildings[slotId].BuildingInvestors
                      .Select(investor => investor)
                      .GroupBy(investor => investor)
                      .Select(investor => new { Name = investor.Key, Count = investor.Count() });


        Dictionary<string, int> countByInvestor = investorsCount.ToDictionary(investor => investor.Name, investor => investor.Count);
        // OrderByDescending is stable, so investors with equal counts keep the order in which
        // their names first appear in the list.
        var rankedInvestor = investorsCount.OrderByDescending(investor => investor.Count).Select(investor => investor.Name).ToList();
        var totalPartnerCount = investorsCount.Count();

        if (isMartialI)
        {
            if (martialOwner == playerName)
            {
                // The owner's units equal the full build price, so the owner receives the
                // building's whole income.
                totalNumberOfInvesmentIntoThisBuilding = GetPriceToBuild(m_dataJson.Buildings[slotId].CardDetails.Id);
            }
            else{
                totalNumberOfInvesmentIntoThisBuilding = 0;
            }
        }
        else if (isStartUp)
        {

            // With a single investor nothing rotates.
            if (totalPartnerCount == 1)
            {
                if (countByInvestor.ContainsKey(playerName))
                {
                    totalNumberOfInvesmentIntoThisBuilding = countByInvestor[playerName];
                }
            }
            else
            {
                // With several investors, each reads the count of the investor factor places
                // further down the ranking, where factor is rounds since completion. Ranking A 5,
                // B 3, C 2 and factor 1 gives A 3, B 2 and C 5.
                int factor = m_dataJson.Round - m_dataJson.Buildings[slotId].RoundCompleted;
                if (countByInvestor.ContainsKey(playerName))
                {
                    totalNumberOfInvesmentIntoThisBuilding = countByInvestor[rankedInvestor[(rankedInvestor.IndexOf(playerName) + factor) % rankedInvestor.Count]];
                }
            }
        }
        else{
            if (countByInvestor.ContainsKey(playerName))
            {
                totalNumberOfInvesmentIntoThisBuilding = countByInvestor[playerName];
            }
        }
        

        return getBuildingIncome(slotId, totalNumberOfInvesmentIntoThisBuilding);
    }
    public float getBuildingIncome(int slotId, float totalNumberOfInvesmentIntoThisBuilding)
    {
        // Out-of-range slot ids and unfinished buildings earn 0.
        if (slotId >= m_dataJson.Buildings.Count || slotId < 0)
        {
            return 0;
        }
        if (m_dataJson.Buildings[slotId].Completed != 1)
        {
            return 0;
        }
        BuildingJson mBuilding = m_dataJson.Buildings[slotId];
        float income = mBuilding.CardDetails.Income;

        // DI_lvl above 0 scales income by half the level: level 1 halves it, 2 keeps it and 3
        // raises it by half.
        if (mBuilding.DI_lvl > 0)
        {
            income = income * mBuilding.DI_lvl * 0.5f;
        }

        // A wheel value equal to the building's main allegiance raises income by half.
        if (current.m_dataJson.WheelFortune == mBuilding.CardDetails.MainAllegiance)
        {
            income *= 1.5f;
        }

        // Social-district buildings also gain half again when the wheel is DONATIONS or any later
        // value.
        if (current.m_dataJson.Buildings[slotId].SlotDistrict == "Social" && current.m_dataJson.WheelFortune >= (int)SocialType.DONATIONS)
        {
            income *= 1.5f;
        }

        int numPopBuilding = 0;
        for (int j = 0; j < current.m_dataJson.Buildings.Count; j++)
        {
            if (current.m_dataJson.Buildings[j].Completed == 1)
            {
                if (current.m_dataJson.Buildings[j].SlotDistrict == "Popularity")
                {
                    numPopBuilding++;
                }
            }
        }
      
        // Completed Popularity buildings set the multiplier: under 3 halve income, 3 or 4 keep it,
        // exactly 5 double it, and more than 5 change nothing. The popularity tablet sprite is
        // updated here as a side effect.
        if (current.m_dataJson.Buildings[slotId].SlotDistrict == "Popularity"  && numPopBuilding < 3)
        {
            current.m_popularityMultiplierTablet.sprite = current.m_popularityMultiplierSprite[0];
            income *= 0.5f;
        }
        else if (current.m_dataJson.Buildings[slotId].SlotDistrict == "Popularity" && numPopBuilding < 5)
        {
            income *= 1f;
            current.m_popularityMultiplierTablet.sprite = current.m_popularityMultiplierSprite[1];
        }
        else if (current.m_dataJson.Buildings[slotId].SlotDistrict == "Popularity" && numPopBuilding == 5)
        {
            current.m_popularityMultiplierTablet.sprite = current.m_popularityMultiplierSprite[2];
            income *= 2f;
        }

        float individualIncome = 0;
        if (totalNumberOfInvesmentIntoThisBuilding > 0)
        {
            // The share is units divided by the current build price times income; income 6 raised
            // to 9 by the wheel, with 2 units on a price of 6, gives 3. DI levels 1 and 2 cap a
            // share at 5.
            individualIncome = totalNumberOfInvesmentIntoThisBuilding / current.GetPriceToBuild(mBuilding.CardDetails.Id) * income;
            if(mBuilding.DI_lvl > 0 && mBuilding.DI_lvl < 3 && individualIncome > 5)
            {
                individualIncome = 5;
            }
        }

        return individualIncome;
    }

    public void AddGold(string playerName,int amount)
    {
        // Adds to every player record with the name; nothing happens if none matches.
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                m_dataJson.Players[i].GoldCount += amount;
                
            }
        }
    }

    void TurnPanelActivate(string message)
    {
        PlayerJson currentPlayer = null;
        // The last player with Turn == 1 is named in the banner.
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].Turn == 1)
            {
                currentPlayer = m_dataJson.Players[i];
            }
        }

        // When no one holds the turn, Players[0] is given it in the data as well as in the banner.
        if (currentPlayer == null)
        {
            currentPlayer = m_dataJson.Players[0];
            m_dataJson.Players[0].Turn = 1;
        }
        Debug.Log("m_currentPlayer: " + (currentPlayer == null));
        m_turnPassPanel.transform.GetChild(0).GetComponent<Text>().text = currentPlayer.PlayerName + message;
        // The banner slides to seven eighths of screen height in 0.5 s, stays 2 s, then moves to
        // 1.5 times screen height, which is above the screen.
        Sequence passPanelSequence = DOTween.Sequence();
        Tween passPanelMove = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height / 8) * 7, 0), 0.5f);
        Tween passPanelHide = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height) * 1.5f, 0), 0.5f);
        passPanelSequence.Append(passPanelMove);
        passPanelSequence.AppendInterval(2);
        passPanelSequence.Append(passPanelHide);
    }

    void TurnPanelHide()
    {
        // Waits 2 s and then moves the banner off screen.
        Sequence passPanelSequence = DOTween.Sequence();
        Tween passPanelHide = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height) * 1.5f, 0), 0.5f);
        passPanelSequence.AppendInterval(2);
        passPanelSequence.Append(passPanelHide);
    }

    void NoGoldAutoPassMessage() 
    {
        m_turnPassPanel.transform.GetChild(0).GetComponent<Text>().text = Player.current.m_veryOwnPlayer.PlayerName +" has no gold";
        Sequence passPanelSequence = DOTween.Sequence();
        Tween passPanelMove = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height / 8) * 7, 0), 0.5f);
        Tween passPanelHide = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height) * 1.5f, 0), 0.5f);
        passPanelSequence.Append(passPanelMove);
        passPanelSequence.AppendInterval(2);
        passPanelSequence.Append(passPanelHide);
        // The callback ends the turn once the banner has gone, about three seconds after it
        // appears.
        passPanelSequence.AppendCallback( EndTurnActionButtonClicked);
    }

    void LostTurnAutoPassMessage() 
    {
        m_turnPassPanel.transform.GetChild(0).GetComponent<Text>().text = Player.current.m_veryOwnPlayer.PlayerName +" lost a turn";
        Sequence passPanelSequence = DOTween.Sequence();
        Tween passPanelMove = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height / 8) * 7, 0), 0.5f);
        Tween passPanelHide = m_turnPassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, (Screen.height) * 1.5f, 0), 0.5f);
        passPanelSequence.Append(passPanelMove);
        passPanelSequence.AppendInterval(2);
        passPanelSequence.Append(passPanelHide);
        passPanelSequence.AppendCallback( EndTurnActionButtonClicked);
    }
    public void EndActionGlow()
    {
        // One fade in and out lasting 1 s in total; repeated runs are scheduled by name, which is
        // why the turn-ending paths call CancelInvoke("EndActionGlow").
        Sequence seq = DOTween.Sequence();
        seq.Append(m_endActionGlow.DOFade(1, 0.5f));
        seq.Append(m_endActionGlow.DOFade(0, 0.5f));
    }
    void UI_GameEnd()
    {
        // Input is blocked every time game end is seen, even after the screen has been shown.
        TurnBlock.SetActive(true);

        if (m_gameEndDisplayed == true)
        {
            return;
        }
        StartCoroutine(GameEnd_IE());
    }
    IEnumerator GameEnd_IE()
    {
        // Waits for the card pool to exist and be ready before filling the score screen.
        while (CardPool.current == null)
        {
            yield return null;
        }
        while (!CardPool.current.isReady)
        {
            yield return null;
        }
        UI_ScoreScreen.instance.scoreScreenUpdate(m_dataJson.Players, Player.current.m_veryOwnPlayer.PlayerName, m_dataJson.Round);
        UI_ScoreScreen.instance.scoreScreenUpdate_DI(m_dataJson.leechedData);

        m_gameEndDisplayed = true;

        if (isAdmin)
        {
            // Admins keep only the score screen action button.
            foreach (Transform btn in m_adminActionBtn.transform)
            {
                if(btn.name != "ScorescreenAction")
                {
                    btn.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Players lose the undo and end buttons, the timer leaves turn mode and the score
            // button appears.
            m_endUndoButton.GetComponent<RectTransform>().DOMove(new Vector3(-180, Screen.height - (Screen.height / 50), 0), 1, false);
            m_endUndoButton.SetActive(false);
            Player.current.m_shiftedUndoButtonRight = false;
            m_Timer.IsMyTurn(false);
            StudentScoreBtn.SetActive(true);
        }

        // Waits one frame before hiding the boards.
        yield return null;

        gameBoard.SetActive(false);
        uiBoard.SetActive(false);
    }
    void BGMChanger()
    {
        // Uses the same day phase as the sky: 1 action left plays track 0 with the owl sound, 2 or
        // 3 play track 1 with the rooster. The clip only changes, and the sound only plays, when a
        // different track is needed, so polling does not restart the music.
        int animIndex = current.m_dataJson.Players[current.m_dataJson.Players.Count - 1].ActionsCount - 1 ;
        switch (animIndex)
        {
            case 0:
                {
                    if(m_audioSource.clip != m_bgm[0])
                    {
                        m_audioSource.clip = m_bgm[0];
                        m_audioSource.Play();
                        SFXManagerGamePlay.current.OwlSFX();
                    }
                    break;
                }
            case 1:
            case 2:
                {
                    if (m_audioSource.clip != m_bgm[1])
                    {
                        m_audioSource.clip = m_bgm[1];
                        m_audioSource.Play();
                        SFXManagerGamePlay.current.RoosterSFX();
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    public void StartTimer()
    {
        // Does nothing after SendDataToServer refused to send.
        if (current.stopUpdate)
        {
            return;
        }
        timerAction = "start";
        m_timerDataFromServer.StartGetDataFromServer();
    }

    void actionTakenCountDown()
    {
        // Allows isTimeUp to act again after the send delay set in SendDataToServerCallBack.
        timeUp_actionTaken = false;
    }

    public void isTimeUp(int secondPassed)
    {
        Debug.Log("IS TIME UP: "+secondPassed);
        if (Player.current == null)
        {
            return;
        }
        if(Player.current.m_veryOwnPlayer == null)
        {
            return;
        }
        // A time-up that was already handled, or one after game end, is ignored.
        if (timeUp_actionTaken)
        {
            return;
        }
        if (m_dataJson.GameEnd == 1)
        {
            return;
        }

        if (!isAdmin)
        {
            // The player whose turn it is ends it with the 1 second delay; other players report
            // the elapsed seconds and look for an absent turn holder.
            if (Player.current.m_veryOwnPlayer.Turn == 1)
            {
                Debug.Log("I end my turn");
                timeUp_actionTaken = true;
                //skip my current turn
                EndTurnAction_TimeUp();
            }
            else
            {
                plyStatusMng.updateSeconds(secondPassed, m_dataJson.Players.Count, Player.current.m_veryOwnIndex);
                StartCoroutine(checkNSkipOfflinePlayer());
            }
        }
    }
    /// <summary>
    /// When the local countdown runs out, fresh timer data is fetched unless the game has ended.
    /// </summary>
    public void isTimeUp_Local()
    {
        if (m_dataJson.GameEnd == 1)
        {
            return;
        }
        GetTimerDataFromServer();
    }

    [ContextMenu("TIMER_START")]
    public void test_StartTimer(){
        timerAction = "start";
        m_timerDataFromServer.StartGetDataFromServer();
    }
    [ContextMenu("TIMER_PAUSE")]
    public void test_PauseTimer()
    {
        timerAction = "pause";
        m_timerDataFromServer.StartGetDataFromServer();
    }
    [ContextMenu("TIMER_RESUME")]
    public void test_ResumeTimer()
    {
        timerAction = "resume";
        m_timerDataFromServer.StartGetDataFromServer();
    }
    [ContextMenu("TIMER_STOP")]
    public void test_StopTimer()
    {
        timerAction = "stop";
        m_timerDataFromServer.StartGetDataFromServer();
    }
    [ContextMenu("FORCE SKIP")]
    public void test_ForceSkipTurn()
    {
        Debug.Log("=== === === Force Skip === === ===");
        isTimeUp(0);
    }
    public void Admin_EndGame()
    {
        Debug.Log("Admin End Game");
        if (isAdmin == false)
        {
            return;
        }

        Debug.Log("Admin End Game");
        // Admin_PauseTime toggles the timer state before the game is ended.
        Admin_PauseTime();
        m_dataJson.GameEnd = 1;
        m_gameplayData = GameUtils.SerializeInterface(m_dataJson);
        // The end state runs through UpdateGameData locally, which shows the end screen, and is
        // then sent to everyone.
        UpdateGameData(m_gameplayData);
        SendDataToServer();
        gameBoard.SetActive(false);
        uiBoard.SetActive(false);
        scoreBoard.SetActive(true);
    }
    [ContextMenu("ADMIN_DELETE")]
    public void Admin_DeleteGame()
    {
        Debug.Log("Admin Delete Game");
        if (isAdmin == false)
        {
            return;
        }
        // The end flag is set and serialized before the room is deleted.
        Admin_PauseTime();
        m_dataJson.GameEnd = 1;
        m_gameplayData = GameUtils.SerializeInterface(m_dataJson);
        m_AdminLobbyForm.inGame_DeleteRoom();
    }

    public void Admin_Scorescreen()
    {
        UI_ScoreScreen.instance.scoreScreenUpdate(m_dataJson.Players, Player.current.m_veryOwnPlayer.PlayerName, m_dataJson.Round);
        UI_ScoreScreen.instance.scoreScreenUpdate_DI(m_dataJson.leechedData);
    }

    public void Admin_PauseTime()
    {
        // Toggles the server timer: resumes when paused, pauses otherwise.
        if (m_Timer.isPause == true)
        {
            timerAction = "resume";
            m_timerDataFromServer.StartGetDataFromServer();
        }
        else if (m_Timer.isPause == false)
        {
            timerAction = "pause";
            m_timerDataFromServer.StartGetDataFromServer();
        }
    }
    public void SwitchPauseBtn(bool pause)
    {
        if (pause == true)
        {
            ResumeBtn.SetActive(true);
            PauseBtn.SetActive(false);
        }
        else
        {
            ResumeBtn.SetActive(false);
            PauseBtn.SetActive(true);
        }
    }

    public void UpdateStatsUIDisplay()
    {
        if (isAdmin)
        {
            AdminStatsPanel.current.UpdateUIDisplay();
        }
        else
        {
            PlayerStatsUIPanel.current.UpdateUIDisplay();
        }
    }

    public void UpdateFutureBlueprintsButton()
    {
        if (isAdmin)
        {
            return;
        }

        // The button shows only when the local player has visible upcoming cards and the card pool
        // confirms them; otherwise the future blueprints panel is closed too.
        foreach (PlayerJson p in m_dataJson.Players)
        {
            if (p.PlayerName == Player.current.m_playerName)
            {
                if (p.VisibleCards != null && p.VisibleCards.Count > 0 && CardPool.current.CheckUpcomingCards(p.VisibleCards))
                {
                    futureBlueprintsButton.SetActive(true);
                }
                else
                {
                    CardPool.current.SetFutureBlueprintsPanelActive(false);
                    futureBlueprintsButton.SetActive(false);
                }
            }
        }
    }
    
    //WHITE FACTION CHECK
    void whiteFactionCheck()
    {
        // Sums WHITE victory points over every placed building, finished or not. A higher total
        // than last time recharges the WHITE power; 4 then 6 recharges, 6 then 6 does not.
        if (Player.current.m_veryOwnPlayer.MainAllegiance == (int)AllegianceType.WHITE || Player.current.m_veryOwnPlayer.SecondaryAllegiance == (int)AllegianceType.WHITE)
        {
            int currentVPs = 0;
            for (int i = 0; i < m_dataJson.Buildings.Count; i++)
            {
                if (m_dataJson.Buildings[i].CardDetails != null && m_dataJson.Buildings[i].CardDetails.Id >= 0)
                {
                    currentVPs += m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[(int)AllegianceType.WHITE];
                }
            }
            if (Player.current.m_veryOwnPlayer.previousWhiteFP < currentVPs)
            {
                Debug.Log("Recharged White successful");
                Player.current.m_veryOwnPlayer.rechargeFPusage((int)AllegianceType.WHITE);
            }
            Player.current.m_veryOwnPlayer.previousWhiteFP = currentVPs;
        }
    }

    void purpleFactionCheck()
    {
        bool loanOngoing = false;
        // A PURPLE player regains the PURPLE power use whenever no DEAL_SLOT or DEAL_FAILED status
        // of theirs is present.
        if (Player.current.m_veryOwnPlayer.MainAllegiance == (int)AllegianceType.PURPLE || Player.current.m_veryOwnPlayer.SecondaryAllegiance == (int)AllegianceType.PURPLE)
        {
            for(int i = 0; i < m_dataJson.otherStatus.Count; i++)
            {
                if (m_dataJson.otherStatus[i].m_statusType == StatusType.DEAL_SLOT)
                {
                    if (m_dataJson.otherStatus[i].m_source.identifier == Player.current.m_veryOwnPlayer.PlayerName)
                    {
                        loanOngoing = true;
                    }
                }
                else if(m_dataJson.otherStatus[i].m_statusType == StatusType.DEAL_FAILED)
                {
                    if (m_dataJson.otherStatus[i].m_source.identifier == Player.current.m_veryOwnPlayer.PlayerName)
                    {
                        loanOngoing = true;
                    }
                }
            }
            if (!loanOngoing)
            {
                Debug.Log("No Loan onGoing - recharge");
                Player.current.m_veryOwnPlayer.rechargeFPusage((int)AllegianceType.PURPLE);
            }
        }
    }

    void statusDisable()
    {
        // A null list becomes empty so later loops can run.
        if (m_dataJson.otherStatus == null)
        {
            m_dataJson.otherStatus = new List<Status>();
            return;
        }

        for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
        {
            m_dataJson.otherStatus[i].Disable();
        }
    }

    void statusInitialized()
    {
        // Same null handling as statusDisable, for the newly deserialized state.
        if (m_dataJson.otherStatus == null)
        {
            m_dataJson.otherStatus = new List<Status>(); 
            return;
        }

        for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
        {
            m_dataJson.otherStatus[i].Initialize();
        }
    }

    private void updateStatistic()
    {
        // One statistics entry is expected per entry in the first player's ScoreLog.
        if(m_dataJson.Stats == null)
        {
            m_dataJson.Stats = new List<StatsJson>();
        }
        int countRound = 0;
        if(m_dataJson.Players[0].ScoreLog != null)
        {
            countRound = m_dataJson.Players[0].ScoreLog.Count;
        }
        // Missing entries are filled with one shared StatsJson object holding the current
        // allegiance totals; Stats count 2 and ScoreLog count 4 adds that object twice.
        if (m_dataJson.Stats.Count < countRound)
        {
            int[] allegiancesCount = getAllegiancesCount_All();
            StatsJson newStatJson = new StatsJson();
            newStatJson.AllAP = new List<int>();
            newStatJson.Round = m_dataJson.Round;
            for (int i = 0; i < allegiancesCount.Length; i++)
            {
                newStatJson.AllAP.Add(allegiancesCount[i]);
            }

            while (m_dataJson.Stats.Count < m_dataJson.Players[0].ScoreLog.Count)
            {
                m_dataJson.Stats.Add(newStatJson);
            }
        }
    }

    public int[] getAllegiancesCount_All()
    {
 
        // Array length comes from the first building's victory point list, and only completed
        // buildings are summed.
        int[] allegiancesCount = new int[current.m_dataJson.Buildings[0].CardDetails.AllegiancesVictoryPoint.Count];
        string tmpLog = "";
        for (int i = 0; i < current.m_dataJson.Buildings.Count; i++)
        {
            if (current.m_dataJson.Buildings[i].Completed == 1)
            {
                for (int j = 0; j < current.m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint.Count; j++)
                {
                    allegiancesCount[j] += current.m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[j];
                }
            }
        }
        tmpLog = "ALG COUNT: ";
        for (int a = 0; a < allegiancesCount.Length; a++)
        {
            tmpLog += (" " + allegiancesCount[a]);
        }

        return allegiancesCount;
    }
    #region [Faction Power]

    public int GetPriceToBuild(int cardId)
    {
        // Negative card ids cost 0. Cost changes add their Item2 values to the original price with
        // a floor of 1: price 6 with changes -2 and -5 gives 1.
        if (cardId >= 0)
        {
            if(m_dataJson.cardCostChanges != null && m_dataJson.cardCostChanges.ContainsKey(cardId))
            {
                int finalisedCost = BlueprintDatabase.instance.getOriPrice(cardId);

                foreach ((int, int, int) change in m_dataJson.cardCostChanges[cardId])
                {
                    finalisedCost += change.Item2;
                }

                return Math.Max(finalisedCost, 1);
            }
            else
            {
                return BlueprintDatabase.instance.getOriPrice(cardId);
            }
        }
        else
        {
            return 0;
        }
    }

    public int GetPriceToBuild(CardScript targetCard)
    {
        int cardId = targetCard.m_cardInfo.Id;
        int cost = 0;

        if (cardId >= 0)
        {
            if (m_dataJson.cardCostChanges != null && m_dataJson.cardCostChanges.ContainsKey(cardId))
            {
                int finalisedCost = BlueprintDatabase.instance.getOriPrice(cardId);

                foreach ((int, int, int) change in m_dataJson.cardCostChanges[cardId])
                {
                    finalisedCost += change.Item2;
                }

                cost = Math.Max(finalisedCost, 1);
            }
            else
            {
                cost = BlueprintDatabase.instance.getOriPrice(cardId);
            }
        }
        else
        {
            cost = 0;
        }

        // A building counts as DI when DI_lvl is 0 or more; its price is the card cost plus 10
        // minus DI_discount, floor 1. Cost 6 with discount 4 gives 12.
        bool isDI = false;
        if(targetCard.m_buildingInfo.DI_lvl >= 0)
        {
            isDI = true;
        }
      
        if (isDI)
        {
            return Math.Max((cost + 10) - targetCard.m_buildingInfo.DI_discount, 1);
        }
        else
        {
            return cost;
        }
    }

    public void UpdateCardAllegianceValue(int buildingId, int allegiance, int newValue)
    {
        Debug.Log("Update Card Allegiance Value: " + buildingId + " New Value: " + newValue);
        // Victory points are clamped at 0; the first slot card and the first BuildingJson with the
        // Id both get the new value.
        newValue = Math.Max(newValue, 0);
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    m_slots[i].m_cardRef.m_cardInfo.AllegiancesVictoryPoint[allegiance] = newValue;
                    m_slots[i].m_cardRef.UpdateBuildingAllegianceText();
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[allegiance] = newValue;
                break;
            }
        }
    }

    public void MultiplyCardAllegianceValue(int buildingId, int allegiance, float ratio)
    {
        int newValue = 0;
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    float tmp = m_slots[i].m_cardRef.m_cardInfo.AllegiancesVictoryPoint[allegiance];
                    // A zero value returns before anything changes.
                    if(tmp == 0)
                    {
                        return;
                    }
                    Debug.Log("### Before: " + tmp);
                    tmp = tmp * ratio;
                    // Rounded away from zero: 3 times 0.66666667 gives 2, and 2 times 0.66666667
                    // gives 1.
                    newValue = (int)Math.Round(tmp, MidpointRounding.AwayFromZero);
                    Debug.Log("### After: " + newValue);
                    m_slots[i].m_cardRef.m_cardInfo.AllegiancesVictoryPoint[allegiance] = newValue;
                    m_slots[i].m_cardRef.UpdateBuildingAllegianceText();
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[allegiance] = newValue;
                break;
            }
        }
    }

    public void MultiplyBaseCardAllegianceValue(int buildingId, int allegiance, float ratio)
    {
        int newValue = 0;
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    int id = m_slots[i].m_cardRef.m_cardInfo.Id;
                    // Scales the original value from BlueprintDatabase rather than the current
                    // one, so repeated calls do not compound.
                    newValue = (int)Math.Round(BlueprintDatabase.instance.getOriAllegiance(id, allegiance) * ratio, MidpointRounding.AwayFromZero);
                    m_slots[i].m_cardRef.m_cardInfo.AllegiancesVictoryPoint[allegiance] = newValue;
                    m_slots[i].m_cardRef.UpdateBuildingAllegianceText();
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[allegiance] = newValue;
                break;
            }
        }
    }

    public void TransferInvestor(int buildingId, string newOwner)
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors.Clear();
                    // Fills the investor list with newOwner as many times as the current build
                    // price, giving that player every share.
                    for (int k = 0; k < GetPriceToBuild(buildingId); k++)
                    {
                        m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors.Add(newOwner);
                    }
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                m_dataJson.Buildings[i].BuildingInvestors.Clear();
                for (int k = 0; k < GetPriceToBuild(buildingId); k++)
                {
                    m_dataJson.Buildings[i].BuildingInvestors.Add(newOwner);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Keeps every investor entry that is not loanOwner, writes the same list into the building
    /// data and marks the building not completed. The id arrives as a string and is compared with
    /// the card Id as text.
    /// </summary>
    public void RemoveInvestor(string buildingId, string loanOwner)
    {
        List<string> tmpList = new List<string>();
        tmpList.Clear();
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id.ToString() == buildingId)
                {
                    for (int j = 0; j < m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors.Count; j++)
                    {
                        if (m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors[j] != loanOwner)
                        {
                            tmpList.Add(m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors[j]);
                        }
                    }
                    m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors.Clear();
                    for (int j = 0; j < tmpList.Count; j++)
                    {
                        m_slots[i].m_cardRef.m_buildingInfo.BuildingInvestors.Add(tmpList[j]);
                    }

                    // LOAN RISK - SELF CORRECT DATA
                    m_slots[i].m_cardRef.m_buildingInfo.Completed = 0;
                    break;
                }

            }
        }
        for (int k = 0; k < m_dataJson.Buildings.Count; k++)
        {
            if (m_dataJson.Buildings[k].CardDetails.Id.ToString() == buildingId)
            {
                m_dataJson.Buildings[k].BuildingInvestors.Clear();
                for (int l = 0; l < tmpList.Count; l++)
                {
                    m_dataJson.Buildings[k].BuildingInvestors.Add(tmpList[l]);
                }

                // LOAN RISK - SELF CORRECT DATA
                m_dataJson.Buildings[k].Completed = 0;
                break;
            }
        }
    }
    public void AddEcoInvestor(string buildingId, string ecoOwner)
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id.ToString() == buildingId)
                {
                    // Adds up to 3 ECO investor entries, or one fewer than the price when the
                    // price is 3 or less: price 2 gives 1, price 3 gives 2, price 5 gives 3.
                    int expInvestor = 3;
                    int costToBuilding = GetPriceToBuild(m_slots[i].m_cardRef.m_cardInfo.Id);
                    if (costToBuilding <= expInvestor)
                    {
                        expInvestor = costToBuilding - 1;
                    }
                    // Lists that already hold entries are left alone.
                    if (m_slots[i].m_cardRef.m_buildingInfo.TeardownInvestors.Count == 0)
                    {
                        for (int j = expInvestor; j > 0; j--)
                        {
                            m_slots[i].m_cardRef.m_buildingInfo.TeardownInvestors.Add(ecoOwner);
                            Debug.Log("Add Eco");
                        }
                    }
                    if (m_slots[i].m_cardRef.m_buildingInfo.ReplacementBuildingInvestor.Count == 0)
                    {
                        for (int j = expInvestor; j > 0; j--)
                        {
                            m_slots[i].m_cardRef.m_buildingInfo.ReplacementBuildingInvestor.Add(ecoOwner);
                            Debug.Log("Add Eco");
                        }
                    }
                    break;
                }
            }
        }
        for (int k = 0; k < m_dataJson.Buildings.Count; k++)
        {
            if (m_dataJson.Buildings[k].CardDetails.Id.ToString() == buildingId)
            {
                int expInvestor = 3;
                // The price here is read from the slot at the same index as the building, relying
                // on slots and buildings being in the same order.
                int costToBuilding = GetPriceToBuild(m_slots[k].m_cardRef.m_cardInfo.Id);
                if (costToBuilding <= expInvestor)
                {
                    expInvestor = costToBuilding - 1;
                }
                if (m_dataJson.Buildings[k].TeardownInvestors.Count == 0)
                {
                    for (int i = expInvestor; i > 0; i--)
                    {
                        m_dataJson.Buildings[k].TeardownInvestors.Add(ecoOwner);
                        Debug.Log("Add Eco");
                    }
                }
                if (m_dataJson.Buildings[k].ReplacementBuildingInvestor.Count == 0)
                {
                    for (int i = expInvestor; i > 0; i--)
                    {
                        m_dataJson.Buildings[k].ReplacementBuildingInvestor.Add(ecoOwner);
                        Debug.Log("Add Eco");
                    }
                }
                break;
            }
        }
    }
    public void AddLoanInvestor(string buildingId, string loanInvestor)
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id.ToString() == buildingId)
                {
                    if (m_slots[i].m_cardRef.m_buildingInfo.TearDownInProgress == 1)
                    {
                        int amountPlacedInInvestor = m_slots[i].m_cardRef.m_buildingInfo.TeardownInvestorsPlacement;
                    }
                    break;
                }

            }
        }
    }
    public void AddBuildingStatus(int buildingId, Status newStatus)
    {
        Debug.Log("xxx Building Status: "+newStatus.m_statusType);
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    // The status is added to the slot card's building info and to the matching
                    // BuildingJson.
                    m_slots[i].m_cardRef.m_buildingInfo.AddStatus_Single(newStatus);
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                Debug.Log("Found Building ID: " + buildingId);
                m_dataJson.Buildings[i].AddStatus_Single(newStatus);
                break;
            }
        }
    }

    public void RemoveBuildingStatus(int buildingId, StatusType statusType, string identifier)
    {

        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    Debug.Log("xxx Removing Status for "+buildingId);
                    // Statuses of the given type and identifier are removed from both the slot
                    // card and the data entry.
                    m_slots[i].m_cardRef.m_buildingInfo.RemoveStatusByType(statusType, identifier);
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                Debug.Log("xxx Found Building ID: " + buildingId);
                m_dataJson.Buildings[i].RemoveStatusByType(statusType, identifier);
                break;
            }
        }
    }

    public void ReplaceBuilding(BuildingJson theBuildingJson)
    {
        Debug.Log("XXX Force Try to replace building");

        for (int i = 0; i < m_slots.Length; i++)
        {
            if(m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_buildingInfo.SlotName == theBuildingJson.SlotName)
                {
                    // The old card goes back to the pool carrying the new building data, then the
                    // slot reference is cleared.
                    if (m_slots[i].m_cardRef != null)
                    {
                        CardPool.current.AddToPool(m_slots[i].m_cardRef.gameObject);
                    }
                    m_slots[i].m_cardRef.m_buildingInfo = theBuildingJson;
                    m_slots[i].m_cardRef.CheckConstruction();
                    m_slots[i].m_cardRef = null;
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].SlotName == theBuildingJson.SlotName)
            {
                Debug.Log(i + " XXX Force Found Slot and replacing: " + m_dataJson.Buildings[i].CardDetails.Id + ">>>>"+theBuildingJson.CardDetails.Id);
                m_dataJson.Buildings[i] = theBuildingJson;   
                break;
            }
        }
        // UpdateGameData then finds an empty slot reference and builds the replacement through
        // SetupBuilding.
        UpdateGameData(GameUtils.SerializeInterface(m_dataJson));
    }

    public void UpdateCardIncomeValue(int buildingId, float newIncome)
    {
        Debug.Log("Update Card Income: " + buildingId + " New income " + newIncome);
        // Income is clamped at 0.
        newIncome = Math.Max(newIncome, 0);
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    m_slots[i].m_cardRef.m_cardInfo.Income = newIncome;
                    m_slots[i].m_cardRef.UpdateBuildingIncomeText();
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                m_dataJson.Buildings[i].CardDetails.Income = newIncome;
                break;
            }
        }
    }

    public void ModifyCardCost(int cardId, int difference, int cause = -1, int identifier = -1)
    {
        if (m_dataJson.cardCostChanges == null)
        {
            m_dataJson.cardCostChanges = new Dictionary<int, List<(int, int, int)>>();
        }

        // Each change is kept as a (cause, difference, identifier) entry; GetPriceToBuild sums
        // only the difference.
        if (m_dataJson.cardCostChanges.ContainsKey(cardId))
        {
            m_dataJson.cardCostChanges[cardId].Add((cause, difference, identifier));
        }
        else
        {
            m_dataJson.cardCostChanges[cardId] = new List<(int,int,int)>();
            m_dataJson.cardCostChanges[cardId].Add((cause, difference, identifier));
        }
    }

    public void ModifyUpcomingCardCosts(int numCards, int difference, int cause, int identifier)
    {
        List<int> upcomingCards = CardPool.current.GetUpcomingCards(numCards);

        for (int i = 0; i < upcomingCards.Count; i++)
        {
            // Protected cards keep their price.
            if (!m_dataJson.protectedCards.Contains(upcomingCards[i]))
            {
                ModifyCardCost(upcomingCards[i], difference, cause, identifier);
            }
        }
    
        CardPool.current.UpdateAllCardDetails();
    }

    public void UpdateDIDiscountValue(int buildingId, float discount)
    {
        // The discount is truncated to a whole number.
        int discountCount = (int)discount;
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                if (m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
                {
                    m_slots[i].m_cardRef.m_buildingInfo.DI_discount = discountCount;
                    break;
                }
            }
        }
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            if (m_dataJson.Buildings[i].CardDetails.Id == buildingId)
            {
                m_dataJson.Buildings[i].DI_discount = discountCount;
                break;
            }
        }
    }

    public void AddOtherStatus(Status inputStatus)
    {
        Debug.Log("XXX Add Other Status: "+inputStatus?.ToString());
        m_dataJson.otherStatus.Add(inputStatus);

        // A status aimed at a slot with a numeric identifier immediately notifies all statuses,
        // including this new one, through OnSlotPowerUsed.
        if (inputStatus.m_target.targetType == StatusTargetType.SLOT)
        {
            int slotId = -1;
            if (int.TryParse(inputStatus.m_target.identifier, out slotId))
            {
                OnSlotPowerUsed(slotId);
            }
        }
    }

    public void RemoveOtherStatus(Status inputStatus)
    {
        Debug.Log("XXX Remove Other Status: "+inputStatus.m_statusType);
        // The status is disabled before removal so its effect is undone.
        inputStatus.Disable();
        m_dataJson.otherStatus.Remove(inputStatus);
    }

    void ClearOtherStatus()
    {
        m_dataJson.otherStatus.Clear();
    }

    public Status GetOtherStatusByType(StatusType statusType)
    {
        // Returns the first status of the type owned by the local player, or null.
        for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
        {
            if (m_dataJson.otherStatus[i].m_statusType == statusType && m_dataJson.otherStatus[i].m_source.identifier == Player.current.m_playerName)
            {
                return m_dataJson.otherStatus[i];
            }
        }
        return null;
    }

    public void ModifyFactionCardCosts(FactionType factionType, int difference, int cause, int identifier)
    {
        List<int> upcomingCards = CardPool.current.GetUpcomingCardsOfFaction(factionType);

        for (int i = 0; i < upcomingCards.Count; i++)
        {
            if (!m_dataJson.protectedCards.Contains(upcomingCards[i]))
            {
                ModifyCardCost(upcomingCards[i], difference, cause, identifier);
            }
        }
    
        CardPool.current.UpdateAllCardDetails();
    }

    public void CheckPlayerFaction(string playerName)
    {
        // Works only in INFORMANTS mode and not on the local player.
        if (ModeController.current.modeType != ModeType.INFORMANTS)
        {
            return;
        }

        if (playerName == Player.current.m_playerName)
        {
            return;
        }

        int mainFaction = -1;
        int secondFaction = -1;
        bool isSuccess = false;

        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                mainFaction = m_dataJson.Players[i].MainAllegiance;
                secondFaction = m_dataJson.Players[i].SecondaryAllegiance;
            }
        }

        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == Player.current.m_playerName)
            {
                PlayerJson playerJson = m_dataJson.Players[i];
                if (playerJson.KnownFactions == null)
                {
                    playerJson.KnownFactions = new Dictionary<string, List<int>>();
                }
                // The first use reveals the main faction, the second the secondary one; a third
                // shows a popup and leaves the mode without a reveal.
                if (!playerJson.KnownFactions.ContainsKey(playerName))
                {
                    playerJson.KnownFactions[playerName] = new List<int>();
                    playerJson.KnownFactions[playerName].Add(mainFaction);
                    isSuccess = true;
                    break;
                }
                else if (playerJson.KnownFactions[playerName].Count == 1)
                {
                    playerJson.KnownFactions[playerName].Add(secondFaction);
                    isSuccess = true;
                    break;
                }
                else
                {
                    ShowPopup("All factions of the selected player are already known, please try again on another player");
                    defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        ModeController.current.SetNormalMode();
                    });    
                    return;
                }
            }
        }


        // The chat message names the card recorded in m_historyForUndo, so that record must be set
        // when this runs.
        ChatScript.current.SendSystemMessage("Player " + Player.current.m_playerName + " used Informants power from " + m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name + ".");
        OtherPlayerStatsUIPanel.current.UpdateUIDisplay();
        ModeController.current.SetNormalMode(!isSuccess);
    }

    /// <summary>
    /// Returns the new gold total, or -1 when no player has the name.
    /// </summary>
    public float AddPlayerGold(string playerName, int numGold)
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                m_dataJson.Players[i].GoldCount += numGold;
                return m_dataJson.Players[i].GoldCount;
            }
        }
        return -1;
    }

    public void UpdatePlayerGold(string playerName, int numGold)
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                m_dataJson.Players[i].GoldCount = numGold;
                return;
            }
        }
    }

    /// <summary>
    /// Deducts only when the player can pay the full price; otherwise nothing changes and false is
    /// returned.
    /// </summary>
    public bool PaidPlayerGold(string playerName, int totalPrice)
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName && m_dataJson.Players[i].GoldCount >= totalPrice)
            {
                m_dataJson.Players[i].GoldCount -= totalPrice;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads what the local player knows about playerName: index 0 is the main faction, 1 the
    /// secondary; -1 when not known.
    /// </summary>
    public int GetPlayerFaction(string playerName, int index)
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == Player.current.m_playerName)
            {
                PlayerJson playerJson = m_dataJson.Players[i];
                if (playerJson.KnownFactions == null || !playerJson.KnownFactions.ContainsKey(playerName))
                {
                    return -1;
                }
                else
                {
                    if (playerJson.KnownFactions[playerName].Count < index + 1)
                    {
                        return -1;
                    }
                    else
                    {
                        return playerJson.KnownFactions[playerName][index];
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// choosenFP 1 returns the main allegiance, 2 the secondary, and anything else -1.
    /// </summary>
    public int GetPlayerChoosenFP(string playerName)
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                PlayerJson playerJson = m_dataJson.Players[i];
                if (playerJson.choosenFP == 1)
                {
                    return playerJson.MainAllegiance;
                }
                else if (playerJson.choosenFP == 2)
                {
                    return playerJson.SecondaryAllegiance;
                }
                else
                {
                    return -1;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns 0 when algIndex is the player's main allegiance, 1 when it is the secondary, and -1
    /// otherwise.
    /// </summary>
    public int GetPlayerAlg(string playerName, int algIndex)
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                PlayerJson playerJson = m_dataJson.Players[i];
                if (playerJson.MainAllegiance == algIndex)
                {
                    return 0;
                }
                else if (playerJson.SecondaryAllegiance == algIndex)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }
        return -1;
    }

    public void SetNextCardsVisible(string playerName, int numCards = 5)
    {
        List<int> upcomingCards = CardPool.current.GetUpcomingCards(numCards);

        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == playerName)
            {
                if (m_dataJson.Players[i].VisibleCards == null)
                {
                    m_dataJson.Players[i].VisibleCards = new List<int>();
                }

                // Adds the upcoming cards to the player's visible list without duplicates.
                for (int j = 0; j < upcomingCards.Count; j++)
                {
                    if (!m_dataJson.Players[i].VisibleCards.Contains(upcomingCards[j]))
                    {
                        m_dataJson.Players[i].VisibleCards.Add(upcomingCards[j]);
                    }
                }
            }
        }
    }

    public void ShowUpcomingBlueprints()
    {
        for (int i = 0; i < m_dataJson.Players.Count; i++)
        {
            if (m_dataJson.Players[i].PlayerName == Player.current.m_playerName)
            {
                if (m_dataJson.Players[i].VisibleCards == null || m_dataJson.Players[i].VisibleCards.Count <= 0)
                {
                    return;
                }
                
                CardPool.current.ShowUpcomingCards(m_dataJson.Players[i].VisibleCards);
            }
        }
    }

    public void SelectSlotBarrierTarget(string slotName)
    {
        // Slots named with "Ultimate04" take no barrier and the call returns without a popup.
        if (slotName.Contains("Ultimate04"))
        {
            //no barrier on ultimate var =============
        }
        else
        {
            BuildingJson targetBuildingJson = m_dataJson.Buildings.Find(x => x.SlotName == slotName);

            // A DI_lvl of 0 or more marks the slot as protected.
            if (targetBuildingJson.DI_lvl >= 0)
            {
                ShowPopup("Target slot is protected, please try again on another target");
                defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    ModeController.current.SetNormalMode();
                });
                return;
            }

            // An existing BARRIERS or MARTIALII status blocks another barrier.
            foreach (Status state in targetBuildingJson.statuses)
            {
                if (state.m_statusType == StatusType.BARRIERS)
                {
                    ShowPopup("Target slot already has a barrier, please try again on another target");
                    defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        ModeController.current.SetNormalMode();
                    });
                    return;
                }
                else if(state.m_statusType == StatusType.MARTIALII)
                {
                    ShowPopup("Target slot already has a barrier, please try again on another target");
                    defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
                    {
                        ModeController.current.SetNormalMode();
                    });
                    return;
                }
            }

            Status barrier = new Status(StatusType.BARRIERS, new StatusTarget(StatusTargetType.SLOT, slotName), new StatusTarget(StatusTargetType.BUILDING, m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name));
            // PurgeStatus_Check reverses SANCTIFIED and STARPARTNER boosts before PurgeStatuses
            // removes those statuses, so the boosts are not left behind.
            PurgeStatus_Check(targetBuildingJson);
            targetBuildingJson.PurgeStatuses();
            targetBuildingJson.AddStatus(barrier);

            for (int i = 0; i < m_slots.Length; i++)
            {
                if (m_slots[i].gameObject.name.Contains(slotName))
                {
                    m_slots[i].barrierObject.SetActive(true);
                }
            }
            ChatScript.current.SendSystemMessage("Player " + Player.current.m_playerName + " used Barrier power from " + m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name + " on island slot " + slotName + ".");

            ModeController.current.SetNormalMode(false);
        }
    }

    public void SelectBuildingBarrierTarget(int buildingId)
    {
        // The same checks and purge as the slot version, but the barrier targets the building Id
        // and lights the card's building barrier.
        BuildingJson targetBuildingJson = m_dataJson.Buildings.Find(x => x.CardDetails.Id == buildingId);
        
        if (targetBuildingJson.DI_lvl >= 0)
        {
            ShowPopup("Target slot is protected, please try again on another target");
            defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                ModeController.current.SetNormalMode();
            });
            return;
        }

        foreach (Status state in targetBuildingJson.statuses)
        {
            if (state.m_statusType == StatusType.BARRIERS)
            {
                ShowPopup("Target building already has a barrier, please try again on another target");
                defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    ModeController.current.SetNormalMode();
                });
                return;
            }
            else if(state.m_statusType == StatusType.MARTIALII)
            {
                ShowPopup("Target building already has a barrier, please try again on another target");
                defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    ModeController.current.SetNormalMode();
                });
                return;
            }
        }

        Status barrier = new Status(StatusType.BARRIERS, new StatusTarget(StatusTargetType.BUILDING, buildingId.ToString()), new StatusTarget(StatusTargetType.BUILDING, m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name));
        PurgeStatus_Check(targetBuildingJson);
        targetBuildingJson.PurgeStatuses();
        targetBuildingJson.AddStatus(barrier);

        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null && m_slots[i].m_cardRef.m_cardInfo.Id == buildingId)
            {
                m_slots[i].m_cardRef.buildingBarrier.SetActive(true);
            }
        }
        ChatScript.current.SendSystemMessage("Player " + Player.current.m_playerName + " used Barrier power from " + m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name + " on " + targetBuildingJson.CardDetails.Name + ".");

        ModeController.current.SetNormalMode(false);
    }

    public void SelectCardBarrierTarget(int cardId)
    {
        string cardName = "";
        // A protected card loses all recorded cost changes, and later cost changes skip it.
        if (!m_dataJson.protectedCards.Contains(cardId))
        {
            m_dataJson.protectedCards.Add(cardId);
        }
        else
        {
            ShowPopup("Target card already has a barrier, please try again on another target");
            defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                ModeController.current.SetNormalMode();
            });
            return;
        }

        if (m_dataJson.cardCostChanges != null && m_dataJson.cardCostChanges.Keys.Contains(cardId))
        {
            m_dataJson.cardCostChanges.Remove(cardId);
        }

        GameObject[] slots = GameObject.FindGameObjectsWithTag("Slot");

        // Every blueprint showing the card gets both barrier visuals.
        foreach (GameObject slot in slots)
        {
            BlueprintScript blueprint = slot.GetComponent<BlueprintScript>();
            if (blueprint.m_card != null && blueprint.m_card.GetComponent<CardScript>().m_cardInfo.Id == cardId)
            {
                blueprint.m_card.GetComponent<CardScript>().cardBarrier.SetActive(true);
                blueprint.m_card.GetComponent<CardScript>().buildingBarrier.SetActive(true);
                cardName = blueprint.m_card.GetComponent<CardScript>().m_cardInfo.Name;
            }
        }
        ChatScript.current.SendSystemMessage("Player " + Player.current.m_playerName + " used Barrier power from " + m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name + " on " + cardName + " blueprint.");

        ModeController.current.SetNormalMode(false);
    }

    public int GetPlayerBuildingRank(string slotName)
    {
        // Ranks investors by number of entries, ties going to whoever invested last, and caps the
        // local player's rank at 2; -1 if not invested. Entries [A, B, A, C, B] rank B 0, A 1, C
        // 2.
        BuildingJson bjsn = current.m_dataJson.Buildings.Find(x => x.SlotName == slotName);
        Dictionary<string, int> investorFreq = new Dictionary<string, int>();
        bjsn.BuildingInvestors.ForEach(investor => {
            if (investorFreq.ContainsKey(investor))
            {
                investorFreq[investor] += 1;
            }
            else
            {
                investorFreq.Add(investor, 1);
            }
        });

        if (!investorFreq.ContainsKey(Player.current.m_playerName))
        {
            return -1;
        }
        else
        {
            return Math.Min(investorFreq.Keys.OrderByDescending(x => investorFreq[x])
                .ThenByDescending(x => bjsn.BuildingInvestors.LastIndexOf(x)).ToList().IndexOf(Player.current.m_playerName), 2);
        }
    }
    #endregion

    public BuildingPowerType GetBuildingPower(int cardId)
    {
        BuildingPowerType buildingPowerType = BuildingPowerType.UNKNOWN;

        // Card ids map to power types, each gated by one BuildingPowers flag; cards in
        // enchantedBlueprints fall back to ENCHANTED when flag 4 is on.
        if (cardId == 0 || cardId == 26)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[0] == true)
            {
                buildingPowerType = BuildingPowerType.ALCHEMY;
            }
        }
        else if (cardId == 28 || cardId == 40)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[0] == true)
            {
                buildingPowerType = BuildingPowerType.INVESTMENT;
            }
        }
        else if (cardId == 4 || cardId == 15)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[1] == true)
            {
                buildingPowerType = BuildingPowerType.TOPDOG;
            }
        }
        else if (cardId == 27 || cardId == 13)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[1] == true)
            {
                buildingPowerType = BuildingPowerType.COUPS;
            }
        }
        else if (cardId == 22 || cardId == 2 || cardId == 11 || cardId == 24 || cardId == 39 || cardId == 14)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[2] == true)
            {
                buildingPowerType = BuildingPowerType.CATSDOGS;
            }
        }
        else if (cardId == 32 || cardId == 29 || cardId == 3)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[3] == true)
            {
                buildingPowerType = BuildingPowerType.FUTURE;
            }
        }
        else if (cardId == 6 || cardId == 35 || cardId == 38)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[3] == true)
            {
                buildingPowerType = BuildingPowerType.INFORMANTS;
            }
        }
        else if (cardId == 7 || cardId == 21)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[2] == true)
            {
                buildingPowerType = BuildingPowerType.TRANSPORTATION;
            }
        }
        else if (cardId == 34 || cardId == 12 || cardId == 8 || cardId == 44 || cardId == 36 || cardId == 42 || cardId == 30)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[2] == true)
            {
                buildingPowerType = BuildingPowerType.DEMOKRATIA;
            }
        }
        else if (cardId == 18 || cardId == 41)
        {
            if (current.m_dataJson.gameSettings.BuildingPowers[5] == true)
            {
                buildingPowerType = BuildingPowerType.BARRIERS;
            }
        }
        else if (current.m_dataJson.enchantedBlueprints.Contains(cardId) && current.m_dataJson.gameSettings.BuildingPowers[4] == true)
        {
            buildingPowerType = BuildingPowerType.ENCHANTED;
        }

        return buildingPowerType;
    }

    public void ShowPopup(string popupText)
    {
        defaultPopup.SetActive(true);
        defaultPopup.GetComponentInChildren<Text>().text = popupText;
        // Clears earlier listeners and adds the close action; callers that add their own listener
        // afterward get both.
        defaultPopup.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        defaultPopup.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            defaultPopup.SetActive(false);
        });
    }

    public void backToLobby()
    {
        SceneManager.LoadScene(0);
    }

    public void TimerCallBack(string callback)
    {
        // Timer replies unblock input.
        TurnBlock.SetActive(false);
        Debug.Log("Timer callback:\n" + callback);
    }

    public void AdjustBluePrintSFX()
    {
        if (SelectBluePrint != null)
        {
            SelectBluePrint.volume = SFXSlider.value;
        }

    }

    public void RestartGame()
    {
        // Fetches state to test the connection before reloading.
        m_getDataFromServer.StartGetDataFromServer((data) => tryConnection(data));
    }

    public void tryConnection(string returnString)
    {
        if (returnString.ToLowerInvariant().IndexOf("error") < 0)
        {
            // Time scale returns to 1 because DataInvalidPrompt froze it.
            Time.timeScale = 1;
            SceneManager.LoadScene("BufferScene");
        }
    }

    bool shouldReset = false;
    public void DataInvalidPrompt()
    {
        // Freezes the game and stops the timer until the player restarts or quits.
        shouldReset = true;
        DataInvalidPanel.SetActive(true);
        Time.timeScale = 0;
        m_Timer.StopTimer();
    }

    public void QuitGame()
    {
        SceneManager.LoadScene(0);
    }

    public void ViewGameBoard()
    {
        gameBoard.SetActive(true);
        uiBoard.SetActive(true);
        // Hides the score board and any turn banner so the board can be viewed after the game
        // ends.
        scoreBoard.GetComponent<UI_ScoreScreen>().scoreBoard.SetActive(false);
        TurnPanelHide();
    }

    public delegate void EndTurnDelegate();
    /// <summary>
    /// Static, so subscribers stay attached across scene loads until they unsubscribe.
    /// </summary>
    public static event EndTurnDelegate OnEndTurnDelegate;

    public delegate void PlayerTurnStartDelegate(IStatusTarget target);
    public event PlayerTurnStartDelegate OnPlayerTurnStartDelegate;

    public delegate void DayStartDelegate(IStatusTarget target);
    public event DayStartDelegate OnDayStartDelegate;

    public delegate void BuildingContributedDelegate(BuildingJson building);
    public event BuildingContributedDelegate OnBuildingContributedDelegate;

    public delegate void BuildingCompletedDelegate(BuildingJson building);
    public event BuildingCompletedDelegate OnBuildingCompletedDelegate;

    public delegate void BuildingDemolishedDelegate(BuildingJson building);
    public event BuildingDemolishedDelegate OnBuildingDemolishedDelegate;

    public void OnBuildingContributed(BuildingJson building)
    {
        OnBuildingContributedDelegate?.Invoke(building);
    }

    public void OnBuildingCompleted(BuildingJson building)
    {
        OnBuildingCompletedDelegate?.Invoke(building);
    }

    public void OnBuildingDemolished(BuildingJson building)
    {
        OnBuildingDemolishedDelegate?.Invoke(building);
    }

    public void debug_invokeCount()
    {
        if (OnBuildingCompletedDelegate != null)
        {
            Debug.Log("------On building completed" + OnBuildingCompletedDelegate.GetInvocationList()?.Length);
        }
        if (OnBuildingDemolishedDelegate != null)
        {
            Debug.Log("------On Building Demolished: " + OnBuildingDemolishedDelegate.GetInvocationList()?.Length);
        }
    }
    public void OnBuildingPowerUse(BuildingJson building)
    {
        // Every other status is told which building's power was used.
        for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
        {
            m_dataJson.otherStatus[i].OnBuildingPowerUsed(building);
        }
    }

    public void OnSlotPowerUsed(int SlotId)
    {
        for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
        {
            m_dataJson.otherStatus[i].OnSlotPowerUsed(SlotId);
        }
    }

    public bool checkSneakyAction(BuildingJson building)
    {

        bool ecoBuilding = false;
        string ecoBuildingOwner = "";
        // Records the ECO building owner so ECO entries can be restored after lists are cleared.
        for (int j = 0; j < building.statuses.Count; j++)
        {
            if (building.statuses[j].m_statusType == StatusType.ECO_BUILDING)
            {
                ecoBuilding = true;
                ecoBuildingOwner = building.statuses[j].m_source.identifier;
                break;
            }
        }
        for (int j = 0; j < building.statuses.Count; j++)
        {
            if (building.statuses[j].m_statusType == StatusType.SNEAKY_UNDERCOVER)
            {
                Debug.Log("Source: " + building.statuses[j].m_source.identifier);
                Debug.Log("Target: " + building.statuses[j].m_target.identifier);

                int contributeToBuilding = 0;
                float contributeRate = 0;
                int priceToBuild = current.GetPriceToBuild(building.CardDetails.Id);
                if (building.TearDownReplacementCard != null)
                {
                    int priceToReplace = current.GetPriceToBuild(building.CardDetails.Id);
                    int priceTeardownReplacement = current.GetPriceToBuild(building.TearDownReplacementCard.Id);
                }
                // Uses the first list that has reached the build price: replacement, then
                // teardown, then building investors. The replacement and teardown lists are
                // cleared after counting.
                if (building.ReplacementBuildingInvestor.Count >= priceToBuild)
                {
                    foreach (string ownName in building.ReplacementBuildingInvestor)
                    {
                        Debug.Log("OwnName: " + ownName);
                        if (ownName == building.statuses[j].m_source.identifier)
                        {
                            contributeToBuilding++;
                        }
                    }
                    contributeRate = (float)contributeToBuilding / building.ReplacementBuildingInvestor.Count;
                    Debug.Log("Contribute Rate: " + contributeRate);
                    building.ReplacementBuildingInvestor.Clear();
                }
                else if (building.TeardownInvestors.Count >= priceToBuild)
                {
                    foreach (string ownName in building.TeardownInvestors)
                    {
                        Debug.Log("OwnName: " + ownName);
                        if (ownName == building.statuses[j].m_source.identifier)
                        {
                            contributeToBuilding++;
                        }
                    }
                    contributeRate = (float)contributeToBuilding / building.TeardownInvestors.Count;
                    Debug.Log("Contribute Rate: " + contributeRate);
                    building.TeardownInvestors.Clear();
                }
                else if (building.BuildingInvestors.Count >= priceToBuild)
                {
                    foreach (string ownName in building.BuildingInvestors)
                    {
                        Debug.Log("OwnName: " + ownName);
                        if (ownName == building.statuses[j].m_source.identifier)
                        {
                            contributeToBuilding++;
                        }
                    }
                    contributeRate = (float)contributeToBuilding / building.BuildingInvestors.Count;
                    Debug.Log("Contribute Rate: " + contributeRate);
                }
                // ECO entries are added back, into empty lists only.
                if (ecoBuilding)
                {
                    current.AddEcoInvestor(building.CardDetails.Id.ToString(), ecoBuildingOwner);
                }
                // The source needs at least half the entries: 4 of 6 succeeds and 2 of 6 fails.
                // The effect runs either way with m_success set.
                if (contributeRate >= 0.5f)
                {
                    Debug.Log("Sneaky Success");
                    building.statuses[j].m_success = 1;
                    building.statuses[j].InvokeEffect();
                    return true;
                }
                else
                {
                    Debug.Log("Sneaky Failed : not enough contribution");
                    building.statuses[j].m_success = 0;
                    building.statuses[j].InvokeEffect();
                    return false;
                }
            }
        }

        return false;
    }
    ////////////////// CHOOSE BLUEPRINT CARD UI ///////////////////
    public void PrepareUIChooseCard()
    {
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                BlueprintScript bs = s.GetComponent<BlueprintScript>();
                if (bs.m_card != null)
                {
                    // Blueprint arrows are replaced by confirm and select buttons.
                    bs.m_card.GetComponent<CardScript>().cardArrow.GetComponent<Image>().enabled = false;
                }
                bs.btn_BlueprintConfirm.transform.SetAsFirstSibling();
                bs.cardArrowF.SetActive(true);
                bs.btn_BlueprintSelect.SetActive(true);
            }
        }
    }
    public void PrepareUINotChooseCard()
    {
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                // Every blueprint gets the blackout image.
                s.GetComponent<BlueprintScript>().BlackOutCardImg.SetActive(true);
            }
        }
    }
    public void CardBackToNormal()
    {
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                BlueprintScript bs = s.GetComponent<BlueprintScript>();
                if (bs.m_card != null)
                {
                    // Arrows come back, selection marks and buttons are hidden, and the select
                    // button is made clickable again.
                    bs.m_card.GetComponent<CardScript>().cardArrow.GetComponent<Image>().enabled = true;
                    bs.m_card.GetComponent<CardScript>().CardSelectedImg.SetActive(false);
                }

                bs.BlackOutCardImg.SetActive(false);
                bs.btn_BlueprintConfirm.SetActive(false);
                bs.btn_BlueprintSelect.SetActive(false);
                bs.btn_BlueprintSelect.GetComponent<Button>().interactable = true;
            }
        }
    }
    ////////////////// PASSIVE: CASTLES ///////////////////
    public void PrepareUIChooseLocation(StatusType filteredStatus = StatusType.NONE)
    {
        List<int> filteredSlots = new List<int>();
        // Collects slots already targeted by a status of filteredStatus, whose identifiers are
        // parsed as slot numbers.
        if (filteredStatus != StatusType.NONE && m_dataJson.otherStatus != null)
        {
            for (int i = 0; i < m_dataJson.otherStatus.Count; i++)
            {
                if (m_dataJson.otherStatus[i].m_statusType == filteredStatus)
                {
                    if (m_dataJson.otherStatus[i].m_target.targetType == StatusTargetType.SLOT)
                    {
                        filteredSlots.Add(int.Parse(m_dataJson.otherStatus[i].m_target.identifier));
                    }
                }
            }
        }

        for (int i = 0; i < m_slots.Length; i++)
        {
            bool barrierCheck = false;
            if (m_slots[i].m_cardRef != null)
            {
                foreach (Status state in m_slots[i].m_cardRef.m_buildingInfo.statuses)
                {
                    if (state.m_statusType == StatusType.BARRIERS)
                    {
                        barrierCheck = true;
                    }
                    else if (state.m_statusType == StatusType.MARTIALII)
                    {
                        barrierCheck = true;
                    }
                }
            }
            // DI slots, slots with barriers and slots already targeted show a disabled button;
            // other slots get an active button and arrow.
            if (m_slots[i].isDI)
            {
                m_slots[i].selectLoactionBtn.SetActive(true);
                m_slots[i].arrowObject.GetComponent<Image>().enabled = false;
                m_slots[i].ArrowF.SetActive(false);
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else if(barrierCheck)
            {
                m_slots[i].selectLoactionBtn.SetActive(true);
                m_slots[i].arrowObject.GetComponent<Image>().enabled = false;
                m_slots[i].ArrowF.SetActive(false);
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else if (filteredSlots.Contains(i))
            {
                m_slots[i].selectLoactionBtn.SetActive(true);
                if (m_slots[i].m_cardRef != null)
                {
                    CardScript cs = m_slots[i].m_cardRef;
                    cs.buildingArrow.GetComponent<Image>().enabled = false;
                    cs.buildingArrowF.SetActive(false);
                    cs.btn_BuildingSelect.SetActive(false);
                }
                else
                {
                    m_slots[i].arrowObject.GetComponent<Image>().enabled = false;
                    m_slots[i].ArrowF.SetActive(false);
                }
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else
            {
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = true;
                m_slots[i].selectLoactionBtn.SetActive(true);
                if (m_slots[i].m_cardRef != null)
                {
                    CardScript cs = m_slots[i].m_cardRef;
                    cs.buildingArrow.GetComponent<Image>().enabled = false;
                    cs.buildingArrowF.SetActive(true);
                    cs.btn_BuildingSelect.SetActive(false);
                }
                else
                {
                    m_slots[i].arrowObject.GetComponent<Image>().enabled = false;
                    m_slots[i].ArrowF.SetActive(true);
                }
            }
        }
    }
    public void PrepareNotUIChooseLocation()
    {
        // Every slot's buttons show but cannot be clicked.
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                CardScript cs = m_slots[i].m_cardRef;
                cs.btn_BuildingSelect.SetActive(true);
                cs.btn_BuildingSelect.GetComponent<Button>().interactable = false;
            }
            m_slots[i].selectLoactionBtn.SetActive(true);
            m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
        }
    }

    ////////////////// PROJECTS ///////////////////
    public void PrepareUIChooseProject()
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                CardScript cs = m_slots[i].m_cardRef;
                bool theBarrierCheck = false;
                // Barrier or DI slots are disabled; unfinished buildings and unfinished teardowns
                // can be picked.
                foreach (Status state in cs.m_buildingInfo.statuses)
                {
                    if (state.m_statusType == StatusType.BARRIERS)
                    {
                        theBarrierCheck = true;
                    }
                    else if (state.m_statusType == StatusType.MARTIALII)
                    {
                        theBarrierCheck = true;
                    }
                }


                cs.btn_BuildingSelect.SetActive(true);
                if (theBarrierCheck)
                {
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                    cs.buildingArrowF.SetActive(false);
                }
                else if (m_slots[i].isDI)
                {
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                    cs.buildingArrowF.SetActive(false);
                }
                else if (cs.m_buildingInfo.Completed != 1)
                {

                    cs.buildingArrow.GetComponent<Image>().enabled = false;
                    cs.buildingArrowF.SetActive(true);
                    cs.btn_BuildingSelect.SetActive(true);
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = true;
                }
                else if (cs.m_buildingInfo.TearDownInProgress == 1 && !cs.m_teardownComplete)
                {
                    cs.buildingArrow.GetComponent<Image>().enabled = false;
                    cs.buildingArrowF.SetActive(true);
                    cs.btn_BuildingSelect.SetActive(true);
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = true;
                }
                else
                {
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                }
            }
        }
    }

    /////////// GENERALS ////////////////
    public void PrepareUIChooseBuilding()
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                Debug.Log("Found Building : " + m_slots[i].gameObject.name);
                CardScript cs = m_slots[i].m_cardRef;
                bool theBarrierCheck = false;
                bool theDIcheck = false;
                // Only completed buildings without a barrier and not DI can be picked.
                foreach (Status state in cs.m_buildingInfo.statuses)
                {
                    if (state.m_statusType == StatusType.BARRIERS)
                    {
                        theBarrierCheck = true;
                    }
                    if (state.m_statusType == StatusType.MARTIALII)
                    {
                        theBarrierCheck = true;
                    }
                }
                if (cs.m_buildingInfo.DI_lvl >= 0)
                {
                    theDIcheck = true;
                }
                cs.btn_BuildingSelect.SetActive(true);
                if (cs.m_buildingInfo.Completed == 1 && !theBarrierCheck && !theDIcheck)
                {
                    Debug.Log("is Complete");
                    cs.buildingArrow.GetComponent<Image>().enabled = false;
                    cs.buildingArrowF.SetActive(true);
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = true;
                }
                else
                {
                    Debug.Log("is NOT Complete");
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                }
                m_slots[i].selectLoactionBtn.SetActive(false);
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else
            {
                m_slots[i].selectLoactionBtn.SetActive(true);
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
        }
    }

    public void PrepareUIChooseBuildingRules()
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                CardScript cs = m_slots[i].m_cardRef;
                bool theBarrierCheck = false;
                bool theDIcheck = false;
                foreach (Status state in cs.m_buildingInfo.statuses)
                {
                    if (state.m_statusType == StatusType.BARRIERS)
                    {
                        theBarrierCheck = true;
                    }
                    if (state.m_statusType == StatusType.MARTIALII)
                    {
                        theBarrierCheck = true;
                    }
                }
                if (cs.m_buildingInfo.DI_lvl >= 0)
                {
                    theDIcheck = true;
                }
                cs.btn_BuildingSelect.SetActive(true);
                // Also requires the local player among the investors and at least 2 ordered
                // investors.
                if (cs.m_buildingInfo.Completed == 1 && cs.m_buildingInfo.BuildingInvestors.Contains(Player.current.m_playerName) && cs.orderedInvestorList.Count >= 2 && !theBarrierCheck && !theDIcheck)
                {
                    cs.buildingArrow.GetComponent<Image>().enabled = false;
                    cs.buildingArrowF.SetActive(true);
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = true;
                }
                else
                {
                    cs.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                }
                m_slots[i].selectLoactionBtn.SetActive(false);
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else
            {
                m_slots[i].selectLoactionBtn.SetActive(true);
                m_slots[i].selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
        }
    }
    /////// RESET POWER STUFF ///////////////
    public void selectCard()
    {
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                BlueprintScript bs = s.GetComponent<BlueprintScript>();

                // Hides confirm buttons and clears selection marks on blueprints that are not
                // selected.
                if (bs.m_card != null)
                {
                    bs.btn_BlueprintConfirm.SetActive(false);
                    bs.cardArrowF.SetActive(true);
                    if (!bs.isSelected)
                    {
                        bs.m_card.GetComponent<CardScript>().CardSelectedImg.SetActive(false);
                    }
                }
            }
        }
    }
    public void RechooseCardReset()
    {
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {

            if (s.GetComponent<BlueprintScript>() != null)
            {
                // Selected blueprints keep their mark and can no longer be picked.
                if (s.GetComponent<BlueprintScript>().isSelected)
                {
                    BlueprintScript bs = s.GetComponent<BlueprintScript>();
                    bs.btn_BlueprintSelect.GetComponent<Button>().interactable = false;
                    bs.cardArrowF.GetComponent<Image>().enabled = false;
                    if (bs.m_card != null)
                    {
                        bs.m_card.GetComponent<CardScript>().CardSelectedImg.SetActive(true);
                    }
                }
            }
        }
    }
    public void ResetCard()
    {
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                BlueprintScript bs = s.GetComponent<BlueprintScript>();
                // Every blueprint becomes selectable again and loses its selection.
                bs.btn_BlueprintSelect.GetComponent<Button>().interactable = true;
                bs.cardArrowF.GetComponent<Image>().enabled = true;
                bs.isSelected = false;
                if (bs.m_card != null)
                {
                    bs.m_card.GetComponent<CardScript>().CardSelectedImg.SetActive(false);
                }
            }
        }
    }
    public void ResetAll()
    {
        // Restores arrows, hides select and confirm buttons, and removes their click listeners so
        // the next power starts clean.
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_slots[i].m_cardRef != null)
            {
                CardScript cs = m_slots[i].m_cardRef;
                cs.buildingArrow.GetComponent<Image>().enabled = true;
                cs.buildingArrowF.GetComponent<Image>().enabled = true;
                cs.buildingArrowF.SetActive(false);
                cs.btn_BuildingConfirm.SetActive(false);
                cs.btn_SlotConfirm.SetActive(false);
                cs.btn_BuildingSelect.SetActive(false);
                cs.btn_BuildingSelect.GetComponent<Button>().onClick.RemoveAllListeners();
            }
            else
            {
                m_slots[i].arrowObject.GetComponent<Image>().enabled = true;
                m_slots[i].ArrowF.GetComponent<Image>().enabled = true;
                m_slots[i].ArrowF.SetActive(false);
                m_slots[i].selectedlocation.SetActive(false);
            }
            m_slots[i].selectLoactionBtn.SetActive(false);
            m_slots[i].selectLoactionBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                BlueprintScript bs = s.GetComponent<BlueprintScript>();
                bs.cardArrowF.SetActive(false);
                bs.btn_BlueprintSelect.SetActive(false);
            }
        }
        SelectedSlotFP.gameObject.SetActive(false);
        SelectedSlotBuildingFP.gameObject.SetActive(false);
        SelectedBuildingFP.gameObject.SetActive(false);
    }
    ////////////////////////
    public void CloseFPConfirmBox()
    {
        ComfirmFPBox.SetActive(false);
    }
    public void CloseFPConfirmCardBox()
    {
        ConfirmCardFPBox.SetActive(false);
    }
    public void CloseAllArrow()
    {
        Debug.Log("Close All");
        // Hides the arrow images on every slot without changing which objects are active.
        foreach (SlotScript slot in m_slots)
        {
            if (slot.m_cardRef != null)
            {
                slot.m_cardRef.buildingArrowF.GetComponent<Image>().enabled = false;
            }
            else
            {
                slot.ArrowF.GetComponent<Image>().enabled = false;
            }
        }
    }
    public void Openback()
    {

        // Shows those arrow images again.
        foreach (SlotScript slot in m_slots)
        {
            if (slot.m_cardRef != null)
            {
                slot.m_cardRef.buildingArrowF.GetComponent<Image>().enabled = true;
            }
            else
            {
                slot.ArrowF.GetComponent<Image>().enabled = true;
            }

        }
    }
    public void OpenbackCardArrow()
    {
        // Shows the arrow image on every blueprint.
        GameObject[] slotss = GameObject.FindGameObjectsWithTag("Slot");
        foreach (GameObject s in slotss)
        {
            if (s.GetComponent<BlueprintScript>() != null)
            {
                s.GetComponent<BlueprintScript>().cardArrowF.GetComponent<Image>().enabled = true;
            }
        }

    }
    private void GameDataCorrection()
    {
        // Runs dataCorrection on each building's card details.
        for (int i = 0; i < m_dataJson.Buildings.Count; i++)
        {
            m_dataJson.Buildings[i].CardDetails.dataCorrection();
        }
    }

    public Sprite getBuildingSprite(int inputCardID)
    {
        // A DI sprite for the card wins; otherwise completeSprite is indexed by card Id.
        if(DisruptiveManager.instance.diSpriteID(inputCardID)!= null)
        {
            return DisruptiveManager.instance.diSpriteID(inputCardID);
        }
        return completeSprite[inputCardID];
    }


    #region [DI power]
    public void UpdatePlayerBonusAP(string plyName, int bonusAP)
    {
        Debug.Log("xxx Update BonusAP : "+ plyName + "  Value: "+ bonusAP);
        // Adds to the bonus AP of every player with the name.
        for (int i = 0; i < current.m_dataJson.Players.Count; i++)
        {
            if (current.m_dataJson.Players[i].PlayerName == plyName)
            {
                current.m_dataJson.Players[i].BonusAPCount += bonusAP;
            }
        }
    }

    public int getEndGameCastleCost()
    {
        // The end-game castle costs 15 plus the total DI level when leeched data exists.
        int endCost = 15;
        if (current.m_dataJson.leechedData != null)
        {
            endCost +=  DisruptiveManager.instance.getDITotalLvl();
        }
        return endCost;
    }
    #endregion

    public void PurgeStatus_Check(BuildingJson mBuilding)
    {
        for (int i = 0; i < mBuilding.statuses.Count; i++)
        {

            // SANCTIFIED is reversed by taking 2 income and 1 main-allegiance point.
            if (mBuilding.statuses[i].m_statusType == StatusType.SANCTIFIED)
            {
                current.UpdateCardIncomeValue(mBuilding.CardDetails.Id, mBuilding.CardDetails.Income- 2);
                current.UpdateCardAllegianceValue(mBuilding.CardDetails.Id, mBuilding.CardDetails.MainAllegiance,
                    mBuilding.CardDetails.AllegiancesVictoryPoint[mBuilding.CardDetails.MainAllegiance] - 1);

            }
            // STARPARTNER is reversed by taking 2 income and scaling all seven allegiance values
            // by two thirds.
            if (mBuilding.statuses[i].m_statusType == StatusType.STARPARTNER)
            {
                current.UpdateCardIncomeValue(mBuilding.CardDetails.Id, mBuilding.CardDetails.Income - 2);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 0, .66666667f);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 1, .66666667f);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 2, .66666667f);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 3, .66666667f);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 4, .66666667f);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 5, .66666667f);
                current.MultiplyCardAllegianceValue(mBuilding.CardDetails.Id, 6, .66666667f);

            }
        }
    }

    #region [Power Initiate]
    /// <summary>
    /// When false, Update responds to the key shortcuts.
    /// </summary>
    public bool isProd = true;
    public void powerUsed_now()
    {
        Debug.Log("xxx Power Used Now");
        powerUsed = true;
    }

    public void powerUsed_reset()
    {
        powerUsed = false;
    }

    public void powerUsedEndTurn()
    {
        // Ends the turn once after a power has been used.
        if (powerUsed)
        {
            powerUsed = false;
            EndTurnActionButtonClicked();
        }
    }

    bool powerUsed = false;
    #endregion

    public void savePlayerPrefs()
    {
        string tmpStr = GameUtils.SerializeInterface(m_dataJson);
        PlayerPrefs.SetString("gameData", tmpStr);
        Debug.Log("Save Player Prefs: "+tmpStr.Length);
    }
    public void savePlayerPrefs_Purple()
    {
        string tmpStr = GameUtils.SerializeInterface(m_dataJson);
        PlayerPrefs.SetString("gameData_purple", tmpStr);
        WriteFile.instance.WriteString(PlayerPrefs.GetString("gameData_purple"));
        Debug.Log("Save Player Prefs: " + tmpStr.Length);
    }
    public void loadPlayerPrefs()
    {
        // Replaces the state with the saved copy and sends it at once.
        count = 1;
        Debug.Log("Load Player Prefs:" + PlayerPrefs.GetString("gameData").Length);
        m_dataJson = GameUtils.DeserializeInterface<DataJson>(PlayerPrefs.GetString("gameData"));
        SendDataToServer();
    }
    public void loadPlayerPrefs_Purple()
    {
        Debug.Log("Load Player Prefs:" + PlayerPrefs.GetString("gameData_purple").Length);
        WriteFile.instance.WriteString(PlayerPrefs.GetString("gameData_purple"));
        // Loads the purple copy without sending it.
        m_dataJson = GameUtils.DeserializeInterface<DataJson>(PlayerPrefs.GetString("gameData_purple"));
    }

    [ContextMenu("Write DataJson To File")]
    public void writeDataJsonToTxt()
    {
        // JsonUtility is used here instead of the class's own serializer, so fields it cannot
        // serialize, such as dictionaries, are left out.
        WriteFile.instance.WriteString(JsonUtility.ToJson(m_dataJson), "dataJson.txt");
    }


    int count = 1;
    [ContextMenu("test initiate island")]
    private void test()
    {
        // Clearing ready hides the throne count in Update while the island is rebuilt.
        m_islandsManager.ready = false;
        PrepareIslandsNSlots(testIndex);
    }
    public int testIndex = 0;

    public void PrepareIslandsNSlots(int inputIndex)
    {
        Debug.Log("Prepare Island-ING: "+ inputIndex);
        // Builds the island layout, replaces m_slots with that layout's slots, renumbers them and
        // rebuilds the DI slot list.
        m_islandsManager.InitiateIsland(inputIndex);
        List<SlotScript> tmpSlotList = m_slotsManager.getSlotsList(inputIndex);
        Debug.Log("Slot List: "+ tmpSlotList.Count);
        m_slots = tmpSlotList.ToArray();

        DisruptiveManager.instance.DI_slotID.Clear();
        for (int i = 0; i < m_slots.Length; i++)
        {
            m_slots[i].SlotId = i;
            if (m_slots[i].isDI)
            {
                DisruptiveManager.instance.DI_slotID.Add(i);
            }
        }
        // Only the player whose turn it is checks the building data against the new slots.
        if (Player.current.m_veryOwnPlayer.Turn == 1)
        {
            buildingdataCorrection(inputIndex);
        }
    }

    private void buildingdataCorrection(int inputIndex)
    {
        bool errorCollection = false;
        if (isProd)
        {
            errorCollection = false;
        }
        if (!errorCollection)
        {
            // When the building count or any slot name differs from the slots, the building list
            // is rebuilt with empty cards in slot order, dropping the old data; 20 buildings
            // against 24 slots gives 24 empty entries.
            if (m_dataJson.Buildings.Count != m_slots.Length)
            {
                Debug.Log("Buildings Data : Slot Diff");
                errorCollection = true;
            }
            else
            {
                for (int i = 0; i < m_slots.Length; i++)
                {
                    if (m_dataJson.Buildings[i].SlotName != m_slots[i].gameObject.name)
                    {
                        Debug.Log("Buildings Data : Slot Diff");
                        errorCollection = true;
                        break;
                    }
                }
            }
        }

        if (errorCollection)
        {
            Debug.LogError("Buildings Data and mSlots is not Tally, readjusting......");
            m_dataJson.Buildings.Clear();
            for (int b = 0; b < m_slots.Length; b++)
            {
                BuildingJson tmpBuildingJson = new BuildingJson();
                tmpBuildingJson.SlotDistrict = m_slots[b].m_district;
                tmpBuildingJson.SlotName = m_slots[b].gameObject.name;
                tmpBuildingJson.CardDetails = new CardJson();
                tmpBuildingJson.CardDetails.emptyCard();
                m_dataJson.Buildings.Add(tmpBuildingJson);
            }
        }
    }
}
