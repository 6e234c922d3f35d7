/*
 * Builds the end-of-game score screen: ranks players by summed allegiance totals, spawns one
 * ranked stats row per player, and draws per-round line graphs into a fixed pool of LineGraph
 * components. scoreScreenUpdate fills otherPlayerData with the highest total first and opens the
 * income view. Tab and filter buttons then call the update methods, which switch between player,
 * faction and island layouts and redraw. The string currentGraph records what is on screen and
 * whether a partial filter is active, and the update methods compare against it to skip redraws.
 * Faction and leeched AP graphs are drawn by coroutines one after another because they share
 * dataList.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class UI_ScoreScreen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's first frame has run.
    /// </summary>
    public static UI_ScoreScreen instance;

    [SerializeField]
    private GameObject gameBoardCanvas;

    //The canvas to detect camera changes
    public Canvas mCanvas;
    [SerializeField]
    public GameObject scoreBoard; //The root for EVERYTHING (for ease of switching)

    [SerializeField]
    private GameObject m_playerVictoryStatsPrefab;

    [SerializeField]
    private GameObject factionTab;

    [SerializeField]
    private GameObject PlayerTab;

    [SerializeField]
    private GameObject islandTab;

    [SerializeField]
    private Transform m_victoryStatsPanel;

    /// <summary>
    /// Pool of graphs reused by every view. Player views use index i for the i-th entry of
    /// otherPlayerData, faction views map AP columns through a fixed table, and leeched AP views
    /// use slots 0 to 3. The "switch off graphs 1 and up" loops never touch graph 0; it is only
    /// recoloured through hideOtherFirstGraph.
    /// </summary>
    [SerializeField]
    private LineGraph[] m_LineGraph;

    /// <summary>
    /// Stat rows spawned by the last scoreScreenUpdate; they are destroyed and rebuilt on each call
    /// so repeated updates don't stack rows.
    /// </summary>
    private List<GameObject> PlayerVictoryStatList = new List<GameObject>();
    /// <summary>
    /// Players in descending order of total allegiance. Its order fixes which line graph, player
    /// button and user label child belong to each player.
    /// </summary>
    public List<PlayerJson> otherPlayerData = new List<PlayerJson>();
    /// <summary>
    /// Set by scoreScreenUpdate_DI; each entry adds one point to the graph of its targetDistict, in
    /// list order.
    /// </summary>
    public List<LeechedDataJson> leechedDataList = new List<LeechedDataJson>();

    /// <summary>
    /// Scratch series for the player graphs; each is cleared before it is refilled for the next
    /// player.
    /// </summary>
    List<float> incomeList = new List<float>();
    List<float> goldSpentList = new List<float>();
    List<float> bonusApList = new List<float>();
    List<float> APTotalList = new List<float>();
    List<float> graphDataList = new List<float>();
    /// <summary>
    /// Name of the graph on screen. Base names include income, goldSpent, APTotal, Bonus AP, ALLAP,
    /// AllLeechedAP and AllLeechedGold. A Not prefix (faction and island filters) or a Not suffix
    /// (player filter) marks a partial selection. Many checks use Contains, so the marker must
    /// leave the base name intact.
    /// </summary>
    public string currentGraph = "";

    public Text GraphTitle;
    public Text MainTitle;
    public GameObject APLabel;
    public GameObject IslandLabelParent;
    /// <summary>
    /// Child i labels player i of otherPlayerData and needs a child named Image plus a Text
    /// somewhere below it.
    /// </summary>
    public Transform UserLabel;
    public Transform IslandLabel;

    public GameObject DeleteBtn;
    public Sprite NormalTabBtnImg;
    public Sprite PressedTabBtnImg;
    public Sprite NormalAPBtnImg;
    public Sprite PressedAPBtnImg;

    private int totalRound;//The round when the game is ended

    /// <summary>
    /// tabButtons[0] is pressed by scoreScreenUpdate as the default tab.
    /// </summary>
    public List<GameObject> tabButtons = new List<GameObject>();
    public List<Transform> PlayerButtons = new List<Transform>();
    /// <summary>
    /// Entries 1 and 2 are alternatives; updateLeechedGoldGraph shows one of them depending on
    /// diIslandState.
    /// </summary>
    public List<Transform> IslandButtons = new List<Transform>();

    /// <summary>
    /// Indexed by PlayerJson.PlayerAvatar; its Active and InActive sprites feed the player buttons
    /// and user labels.
    /// </summary>
    public List<PlayerAvatarScore> playerAvatar = new List<PlayerAvatarScore>();
    public Button ShowAllAP;
    /// <summary>
    /// Faction filter buttons, including one named All, which is excluded by name wherever
    /// selections are counted.
    /// </summary>
    public List<GameObject> APBtn = new List<GameObject>();
    public GameObject ShowAllIslandButtons;
    public GameObject ShowAllPlayerBtn;

    /// <summary>
    /// Index i matches a MainAllegiance or SecondaryAllegiance value of i; child 2 of each entry is
    /// the own-allegiance marker.
    /// </summary>
    public List<Transform> APPlayer = new List<Transform>();//The players inside the allegiance pane

    PlayerJson selfData;

    /// <summary>
    /// Hides the board first, so the screen only appears once scoreScreenUpdate activates
    /// scoreBoard.
    /// </summary>
    private void Start()
    {
        scoreBoard.SetActive(false);
        instance = this;
        // Only the direct parent is searched; if it has no Canvas, mCanvas stays null.
        if(mCanvas == null)
            mCanvas = transform.parent.GetComponent<Canvas>();//Find the parent canvas to detect camera change
    }

    /// <summary>
    /// Entry point after a game. It takes every player's final data and the local player's name,
    /// ranks and displays them, then opens the income graph. playerList itself is modified: each
    /// TotalAllegianceCount is overwritten and the list is re-sorted in ascending order.
    /// </summary>
    public void scoreScreenUpdate(List<PlayerJson> playerList, string selfName, int input_totalRound)
    {
        Debug.Log("Score Screen Update");

        // Without a GameManager, the delete button keeps whatever active state it already had.
        if(GameManager.current != null)
        {
            if(GameManager.current.IsAdmin)
            {
                DeleteBtn.SetActive(true);
            }
            else
            {
                DeleteBtn.SetActive(false);
            }
        }

        totalRound = input_totalRound;

        //Count the total allegiance count of each player for sorting purpose
        Player.current.UpdateAllegiancesCount();

        // The total is recomputed from zero, so calling again with the same objects doesn't
        // double-count. Example: main 3, secondary 2, castle 1 and bonus 0 give a total of 6.
        for (int i = 0; i < playerList.Count; i++)
        {
            playerList[i].TotalAllegianceCount = 0;
            playerList[i].TotalAllegianceCount += playerList[i].MainAllegianceCount;
            playerList[i].TotalAllegianceCount += playerList[i].SecondaryAllegianceCount;
            playerList[i].TotalAllegianceCount += playerList[i].CastlePoint;
            playerList[i].TotalAllegianceCount += playerList[i].BonusAPCount;
        }

        // Ascending sort, so the winner ends up last. List.Sort is not stable, so tied players may
        // come out in either order.
        playerList.Sort(SortByTotalAllegianceCount);

        //Clear the player victory stat
        if (PlayerVictoryStatList.Count > 0)
        {
            for (int i = 0; i < PlayerVictoryStatList.Count; i++)
            {
                Destroy(PlayerVictoryStatList[i].gameObject);
            }
        }
        PlayerVictoryStatList.Clear();
        otherPlayerData.Clear();

        //Update player victory stat
        for (int i = playerList.Count - 1; i >= 0; i--)
        {
            // Walks from the highest total down, so rows are created best first and
            // otherPlayerData ends up in descending order. Rank is Count - i: with 4 players, i =
            // 3 gets rank 1 and i = 0 gets rank 4.
            GameObject theStat = Instantiate(m_playerVictoryStatsPrefab);
            theStat.GetComponent<PlayerVictoryStats>().SetupDisplay(playerList[i], playerList.Count - i);
            // SetParent keeps world position by default, which can alter scale under a scaled
            // canvas; the next line resets localScale to one.
            theStat.transform.SetParent(m_victoryStatsPanel);
            theStat.GetComponent<RectTransform>().localScale = Vector3.one;

            if (playerList[i].PlayerName == selfName)
            {
                selfData = playerList[i];
                theStat.GetComponent<PlayerVictoryStats>().isSelf();
            }

            // Only the row with the highest total is flagged as winner, even when another player
            // ties with it.
            if (i == playerList.Count - 1)
            {
                theStat.GetComponent<PlayerVictoryStats>().isWinner();
            }

            otherPlayerData.Add(playerList[i]);
            PlayerVictoryStatList.Add(theStat);
        }

        // Own-allegiance markers are only touched when the local player has a name; otherwise they
        // keep their previous state.
        if (!string.IsNullOrEmpty(Player.current.m_veryOwnPlayer.PlayerName))
        {
            for (int i = 0; i < APPlayer.Count; i++)
            {
                // Main allegiance is checked first; either match turns the same marker on, so an
                // index used for both shows one marker.
                if (Player.current.m_veryOwnPlayer.MainAllegiance == i)
                {
                    APPlayer[i].GetChild(2).gameObject.SetActive(true);
                }
                else if (Player.current.m_veryOwnPlayer.SecondaryAllegiance == i)
                {
                    APPlayer[i].GetChild(2).gameObject.SetActive(true);
                }
                else
                {
                    APPlayer[i].GetChild(2).gameObject.SetActive(false);//Set every other character to default
                }
            }
        }

        // PlayerButtons must hold at least as many entries as there are players, and playerAvatar
        // must have an entry for every PlayerAvatar value in use. Buttons beyond the player count
        // are not deactivated here.
        for (int i = 0; i < otherPlayerData.Count; i++)
        {
            PlayerButtons[i].gameObject.SetActive(true);
            PlayerButtons[i].Find("Active").GetComponent<Image>().sprite = playerAvatar[otherPlayerData[i].PlayerAvatar].Active;
            PlayerButtons[i].Find("InActive").GetComponent<Image>().sprite = playerAvatar[otherPlayerData[i].PlayerAvatar].InActive;
            // Marks the button whose avatar matches the local player's avatar; this compares
            // avatars, not names.
            if (Player.current.m_veryOwnPlayer.PlayerAvatar == otherPlayerData[i].PlayerAvatar && !string.IsNullOrEmpty(Player.current.m_veryOwnPlayer.PlayerName))
            {
                PlayerButtons[i].GetChild(2).gameObject.SetActive(true);
            }
        }
        // Resets the tab visuals to the first tab, then builds the income view as the default
        // screen.
        PressTabBtn(tabButtons[0]);
        updateIncomeGraph();

        List<PlayerJson> tempPlayerList = new List<PlayerJson>();
        bool isDraw = false;

        // Walks down from the top score collecting players tied with the leader. Example: totals
        // [3, 5, 7, 7] with Count 4. At i = 3, 7 equals 7, so both are added and i skips to 1.
        // There 5 differs from 7 and the loop stops, leaving a two-player draw.
        for (int i = playerList.Count - 1; i > 0; i--)
        {
            if (i == playerList.Count - 1)
            {
                if (playerList[i].TotalAllegianceCount != playerList[i - 1].TotalAllegianceCount)
                {
                    break;
                }
                else
                {
                    isDraw = true;
                    tempPlayerList.Add(playerList[i]);
                    tempPlayerList.Add(playerList[i - 1]);
                    i--;//Skip one data
                }
            }
            else
            {
                if (playerList[i].TotalAllegianceCount != playerList[i + 1].TotalAllegianceCount)
                {
                    break;
                }
                else
                {
                    tempPlayerList.Add(playerList[i]);
                    if (i == 1)//Reach the final cycle (player 1)
                    {
                        tempPlayerList.Add(playerList[0]);
                    }
                }
            }
        }

        //Sort the drawn players by income
        if (isDraw == true)
        {
            // Ascending by Income, so the highest income among the tied players ends up last.
            tempPlayerList.Sort(SortByIncome);
            print("Draw = " + tempPlayerList.Count);
        }

        // The income coroutine also activates scoreBoard; this makes the board visible right away
        // in this call.
        scoreBoard.SetActive(true);
        Debug.Log("show");
    }

    /// <summary>
    /// Stores the caller's list itself, not a copy, so later changes to that list show up in the
    /// leeched AP graphs. It must run before the leeched view opens, or those graphs draw nothing.
    /// </summary>
    public void scoreScreenUpdate_DI(List<LeechedDataJson> input_leechedDataList)
    {
        leechedDataList = input_leechedDataList;
    }

    private static int SortByTotalAllegianceCount(PlayerJson player1, PlayerJson player2)
    {
        return player1.TotalAllegianceCount.CompareTo(player2.TotalAllegianceCount);
    }

    private static int SortByIncome(PlayerJson player1, PlayerJson player2)
    {
        return player1.Income.CompareTo(player2.Income);
    }

    /// <summary>
    /// Gives every tab the normal look and Currbtn the pressed look, and calls
    /// hideOtherFirstGraph(true) on graph 0.
    /// </summary>
    public void PressTabBtn(GameObject Currbtn)
    {
        foreach (GameObject btn in tabButtons)
        {
            btn.GetComponent<Image>().sprite = NormalTabBtnImg;
            btn.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
        }
        hideOtherFirstGraph(true);
        Currbtn.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
        Currbtn.GetComponent<Image>().sprite = PressedTabBtnImg;
    }

    /// <summary>
    /// Faction filter toggle. Selection state is the Image sprite: PressedAPBtnImg means selected.
    /// Text buttons show selection by text colour; image-only buttons show it by enabling child 1.
    /// Picking All resets every filter. Picking a single button toggles it, and if that completes
    /// the set the view falls back to All.
    /// </summary>
    public void PressAPBtn(GameObject Currbtn)
    {
        if (Currbtn.name == "All")
        {
            foreach (GameObject btn in APBtn)
            {
                btn.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (btn.GetComponentInChildren<Text>() != null)
                {
                    btn.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                else
                {
                    btn.transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            ShowAllAP.GetComponent<Image>().sprite = PressedAPBtnImg;
            if (ShowAllAP.GetComponentInChildren<Text>() != null)
            {
                ShowAllAP.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
            }
            // Keeps whichever family was showing: a name containing allap in any case becomes
            // ALLAP, and everything else becomes AllLeechedAP.
            if (currentGraph.ToLower().Contains("allap"))
            {
                currentGraph = "ALLAP";
            }
            else
            {
                currentGraph = "AllLeechedAP";
            }
        }
        else
        {
            int AllchosenBtn = 0; //All button not counted
            // The sprite identity is the selection state, so a button must start with one of the
            // two AP sprites. Any other sprite is treated as selected and reset to normal.
            if (Currbtn.GetComponent<Image>().sprite == NormalAPBtnImg)//Chosen a sprite not yet chosen
            {
                if (Currbtn.GetComponentInChildren<Text>() != null)//The button is a text type
                {
                    Currbtn.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
                }
                else
                {
                    Currbtn.transform.GetChild(1).gameObject.SetActive(true);//The button is a image type
                }
                Currbtn.GetComponent<Image>().sprite = PressedAPBtnImg;
            }
            else//chosen a sprite already chosen
            {
                Currbtn.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (Currbtn.GetComponentInChildren<Text>() != null)
                {
                    Currbtn.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                else
                {
                    Currbtn.transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            foreach (GameObject btn in APBtn)//calculate how many buttons are chosen
            {
                // Only active buttons other than All are counted, so hidden factions don't block
                // the all-selected check.
                if (btn.GetComponent<Image>().sprite == PressedAPBtnImg && btn.name != "All" && btn.activeInHierarchy)
                {
                    AllchosenBtn++;
                }
            }
            int AllActiveBtn = 0; //Total Button that actually appear
            foreach (GameObject btn in APBtn)//calculate which button are active
            {
                if (btn.activeInHierarchy)
                {
                    AllActiveBtn++;
                }
            }
            // Example: All plus 4 active factions give AllActiveBtn 5. Once all 4 are pressed, 4
            // == 5 - 1 and the view turns back into show-all. This relies on the All button being
            // in APBtn and active.
            if (AllchosenBtn == AllActiveBtn - 1)
            {
                ShowAllAP.GetComponent<Image>().sprite = PressedAPBtnImg;
                if (ShowAllAP.GetComponentInChildren<Text>() != null)
                {
                    ShowAllAP.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
                }
                // This check is case-sensitive, unlike the one in the All branch; NotALLAP still
                // contains ALLAP and is reset to ALLAP.
                if (currentGraph.Contains("ALLAP"))
                {
                    currentGraph = "ALLAP";
                }
                else
                {
                    currentGraph = "AllLeechedAP";
                }
                // Only image-type buttons are reset here; text-type buttons keep their pressed
                // sprite.
                foreach (GameObject btn in APBtn)
                {
                    if (btn.GetComponentInChildren<Text>() == null)
                    {
                        btn.GetComponent<Image>().sprite = NormalAPBtnImg;
                        btn.transform.GetChild(1).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Removing and then re-adding the prefix keeps exactly one Not at the front
                // however often the filter changes: ALLAP becomes NotALLAP, and NotALLAP stays
                // NotALLAP.
                currentGraph = currentGraph.Replace("Not", "");
                ShowAllAP.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (ShowAllAP.GetComponentInChildren<Text>() != null)
                {
                    ShowAllAP.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                currentGraph = "Not" + currentGraph;
            }
            updateSingleAPGraph();
        }
    }

    /// <summary>
    /// Same toggle scheme as PressAPBtn, applied to player buttons. The partial marker here is a
    /// Not suffix, and the complete-set test compares against otherPlayerData.Count.
    /// </summary>
    public void PressPlayerBtn(GameObject Currbtn)
    {
        if (Currbtn.name == "All")
        {
            foreach (Transform btn in PlayerButtons)
            {
                btn.gameObject.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (btn.gameObject.GetComponentInChildren<Text>() != null)
                {
                    btn.gameObject.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                else
                {
                    btn.transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            ShowAllPlayerBtn.GetComponent<Image>().sprite = PressedAPBtnImg;
            if (ShowAllPlayerBtn.GetComponentInChildren<Text>() != null)
            {
                ShowAllPlayerBtn.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
            }
            // Stripping the suffix makes currentGraph equal its base name again, which lets the
            // update methods skip a redraw of the graph already shown.
            currentGraph = currentGraph.Replace("Not", "");
        }
        else
        {
            int AllchosenBtn = 0; //All button not counted
            if (Currbtn.GetComponent<Image>().sprite == NormalAPBtnImg)//Chosen a sprite not yet chosen
            {
                if (Currbtn.GetComponentInChildren<Text>() != null)//The button is a text type
                {
                    Currbtn.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
                }
                else 
                {
                    Currbtn.transform.GetChild(1).gameObject.SetActive(true);//The button is a image type
                }
                Currbtn.GetComponent<Image>().sprite = PressedAPBtnImg;
            }
            else//chosen a sprite already chosen
            {
                if (Currbtn.GetComponentInChildren<Text>() != null)
                {
                    Currbtn.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                else
                {
                    Currbtn.transform.GetChild(1).gameObject.SetActive(false);
                }
                Currbtn.GetComponent<Image>().sprite = NormalAPBtnImg;
            }
            // Counts pressed buttons whether or not they are active.
            foreach (Transform btn in PlayerButtons)//calculate how many buttons are chosen
            {
                if (btn.gameObject.GetComponent<Image>().sprite == PressedAPBtnImg)
                {
                    AllchosenBtn++;
                }
            }
            // Example: 3 players with all 3 buttons pressed gives 3 == 3, so the view returns to
            // show-all.
            if (AllchosenBtn == otherPlayerData.Count)
            {
                ShowAllPlayerBtn.GetComponent<Image>().sprite = PressedAPBtnImg;
                if (ShowAllPlayerBtn.GetComponentInChildren<Text>() != null)
                {
                    ShowAllPlayerBtn.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
                }
                currentGraph = currentGraph.Replace("Not", "");
                foreach (Transform btn in PlayerButtons)
                {
                    if (btn.gameObject.GetComponentInChildren<Text>() == null)
                    {
                        btn.gameObject.GetComponent<Image>().sprite = NormalAPBtnImg;
                        btn.transform.GetChild(1).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                currentGraph = currentGraph.Replace("Not", "");
                ShowAllPlayerBtn.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (ShowAllPlayerBtn.GetComponentInChildren<Text>() != null)
                {
                    ShowAllPlayerBtn.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                // Suffix form, for example income becomes incomeNot; updatePlayerGraph keys on the
                // Not.
                currentGraph = currentGraph + "Not";
            }
            updatePlayerGraph();
        }
    }

    /// <summary>
    /// Opens the player view and always redraws income; unlike the other player graphs, it has no
    /// currentGraph check. Graphs 1 and up are switched off first, so only players with data get a
    /// graph back in the coroutine.
    /// </summary>
    public void updateIncomeGraph()
    {
        Debug.Log("Update Income Graph");
        for (int a = 1; a < m_LineGraph.Length; a++)
        {
            m_LineGraph[a].gameObject.SetActive(false);
        }

        ViewPlayer();
        GraphTitle.text = "Income";
        MainTitle.text = "Everybody's Statistics";
        
        // Resets the player filters to All before the redraw.
        PressPlayerBtn(ShowAllPlayerBtn);

        StartCoroutine(updateIncomeGraph_IE());
    }

    /// <summary>
    /// Activates scoreBoard, waits two frames, then hides the game board canvas and draws one
    /// income line for each player that has a ScoreLog.
    /// </summary>
    private IEnumerator updateIncomeGraph_IE()
    {
        scoreBoard.SetActive(true);
        yield return null;
        yield return null;
        gameBoardCanvas.SetActive(false);
        hideOtherGraph();
        string incomeIndex = "income";
        // Both the axis top and the point count start at 5, so short or low-scoring games still
        // get at least a 5-unit, 5-point scale.
        float maxIncome = 5;
        float maxLog = 5;
        for(int i = 0; i < otherPlayerData.Count; i++)
        {
            if(otherPlayerData[i].ScoreLog != null)
            {
                if(otherPlayerData[i].ScoreLog.Count > maxLog)
                {
                    maxLog = otherPlayerData[i].ScoreLog.Count;
                }
                for(int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                {
                    if(otherPlayerData[i].ScoreLog[j].Income > maxIncome)
                    {
                        maxIncome = otherPlayerData[i].ScoreLog[j].Income;
                    }
                }
            }
        }
        // Rounds, then steps up to the next multiple of 5. Example: a highest income of 12.4
        // rounds to 12, then climbs to 15, which becomes the axis top.
        maxIncome = Mathf.Round(maxIncome);
        while(maxIncome % 5 != 0)
        {
            maxIncome += 1;
        }
        for(int i = 0; i < otherPlayerData.Count; i++)
        {
            if(otherPlayerData[i].ScoreLog != null)
            {
                incomeList.Clear();
                for(int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                {
                    incomeList.Add(otherPlayerData[i].ScoreLog[j].Income);
                }
                // Pads with the last value so every line spans maxLog points. Example: [2, 4, 6]
                // with maxLog 5 becomes [2, 4, 6, 6, 6]. An empty log stays empty because there is
                // no last value to copy.
                while(incomeList.Count > 0 && incomeList.Count < maxLog)
                {
                    incomeList.Add(incomeList[incomeList.Count - 1]);
                }
                // The graph, the user label child and the otherPlayerData entry share index i; a
                // player with a null ScoreLog leaves its slot switched off.
                m_LineGraph[i].gameObject.SetActive(true);
                m_LineGraph[i].YNoteInput = "Amount of Income";
                m_LineGraph[i].startDrawGraph(incomeList, maxIncome);
                UserLabel.GetChild(i).gameObject.SetActive(true);
                UserLabel.GetChild(i).Find("Image").GetComponent<Image>().sprite = playerAvatar[otherPlayerData[i].PlayerAvatar].Active;
                UserLabel.GetChild(i).GetComponentInChildren<Text>().text = otherPlayerData[i].PlayerName;
            }
        }
        // Set only after drawing, two frames after the call that started the coroutine.
        currentGraph = incomeIndex;
    }

    /// <summary>
    /// Player-view gold spending graph. PressPlayerBtn(ShowAllPlayerBtn) first strips any Not, so
    /// if gold spending is already on screen the currentGraph check skips the redraw.
    /// </summary>
    public void updateGoldSpent()
    {
        Debug.Log("UPdate Gold Spent");
        for (int a = 1; a < m_LineGraph.Length; a++)
        {
            m_LineGraph[a].gameObject.SetActive(false);
        }
        PressPlayerBtn(ShowAllPlayerBtn);
        ViewPlayer();
        GraphTitle.text = "Gold Expenditure";
        MainTitle.text = "Everybody's Statistics";
        hideOtherGraph();
        string goldSpentIndex = "goldSpent";
        if (currentGraph != goldSpentIndex)
        {
            float maxGoldSpent = 5;
            float maxLog = 5;

            for (int i = 0; i < otherPlayerData.Count; i++)
            {
                if (otherPlayerData[i].ScoreLog != null)
                {
                    if (otherPlayerData[i].ScoreLog.Count > maxLog)
                    {
                        maxLog = otherPlayerData[i].ScoreLog.Count;
                    }
                    for (int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                    {
                        if (otherPlayerData[i].ScoreLog[j].GoldSpent > maxGoldSpent)
                        {
                            maxGoldSpent = otherPlayerData[i].ScoreLog[j].GoldSpent;
                        }
                    }
                }
            }
            maxGoldSpent = Mathf.Round(maxGoldSpent);
            while (maxGoldSpent % 5 != 0)
            {
                maxGoldSpent += 1;
            }

            for (int i = 0; i < otherPlayerData.Count; i++)
            {
                // Cleared before the null check, so a player without a log leaves the list empty.
                goldSpentList.Clear();
                if (otherPlayerData[i].ScoreLog != null)
                {
                    for (int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                    {
                        float goldSpent = otherPlayerData[i].ScoreLog[j].GoldSpent;
                        // Negative amounts are drawn as zero, while the axis top is taken from the
                        // raw values with a floor of 5.
                        if (goldSpent < 0f) { goldSpent = 0f; }
                        goldSpentList.Add(goldSpent);
                    }
                    while (goldSpentList.Count > 0 && goldSpentList.Count < maxLog)
                    {
                        goldSpentList.Add(goldSpentList[goldSpentList.Count - 1]);
                    }
                    m_LineGraph[i].gameObject.SetActive(true);
                    m_LineGraph[i].YNoteInput = "Amount of Gold Expenditure";
                    m_LineGraph[i].startDrawGraph(goldSpentList, maxGoldSpent);
                    UserLabel.GetChild(i).gameObject.SetActive(true);
                    UserLabel.GetChild(i).Find("Image").GetComponent<Image>().sprite = playerAvatar[otherPlayerData[i].PlayerAvatar].Active;
                    UserLabel.GetChild(i).GetComponentInChildren<Text>().text = otherPlayerData[i].PlayerName;
                }
               
            }
            currentGraph = goldSpentIndex;
        }
    }

    /// <summary>
    /// Same flow as updateGoldSpent, using each log entry's AllAP under the name APTotal.
    /// </summary>
    public void updateAPTotal()
    {
        Debug.Log("update AP Total");
        for (int a = 1; a < m_LineGraph.Length; a++)
        {
            m_LineGraph[a].gameObject.SetActive(false);
        }
        PressPlayerBtn(ShowAllPlayerBtn);
        ViewPlayer();
        GraphTitle.text = "AP by players";
        MainTitle.text = "Everybody's Statistics";
        hideOtherGraph();
        string APTotalIndex = "APTotal";
        if (currentGraph != APTotalIndex)
        {
            float maxAPTotal = 5;
            float maxLog = 5;

            for (int i = 0; i < otherPlayerData.Count; i++)
            {
                if (otherPlayerData[i].ScoreLog != null)
                {
                    if (otherPlayerData[i].ScoreLog.Count > maxLog)
                    {
                        maxLog = otherPlayerData[i].ScoreLog.Count;
                    }
                    for (int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                    {
                        if (otherPlayerData[i].ScoreLog[j].AllAP > maxAPTotal)
                        {
                            maxAPTotal = otherPlayerData[i].ScoreLog[j].AllAP;
                        }
                    }
                }
            }
            maxAPTotal = Mathf.Round(maxAPTotal);
            while (maxAPTotal % 5 != 0)
            {
                maxAPTotal += 1;
            }

            for (int i = 0; i < otherPlayerData.Count; i++)
            {
                APTotalList.Clear();
                if (otherPlayerData[i].ScoreLog != null)
                {
                    for (int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                    {
                        float APTotal = otherPlayerData[i].ScoreLog[j].AllAP;
                        if (APTotal < 0f) { APTotal = 0f; }
                        APTotalList.Add(APTotal);
                    }
                    while (APTotalList.Count > 0 && APTotalList.Count < maxLog)
                    {
                        APTotalList.Add(APTotalList[APTotalList.Count - 1]);
                    }
                    Debug.Log(i);
                    m_LineGraph[i].gameObject.SetActive(true);
                    m_LineGraph[i].YNoteInput = "Total AP";
                    m_LineGraph[i].startDrawGraph(APTotalList, maxAPTotal);
                    UserLabel.GetChild(i).gameObject.SetActive(true);
                    UserLabel.GetChild(i).Find("Image").GetComponent<Image>().sprite = playerAvatar[otherPlayerData[i].PlayerAvatar].Active;
                    UserLabel.GetChild(i).GetComponentInChildren<Text>().text = otherPlayerData[i].PlayerName;
                }
            }
            currentGraph = APTotalIndex;
        }
    }

    /// <summary>
    /// Same flow as updateGoldSpent, using each log entry's BonusAP under the name Bonus AP.
    /// </summary>
    public void updateBonusAPGraph()
    {
        Debug.Log("UPdate Bonus AP");
        for (int a = 1; a < m_LineGraph.Length; a++)
        {
            m_LineGraph[a].gameObject.SetActive(false);
        }
        PressPlayerBtn(ShowAllPlayerBtn);
        ViewPlayer();
        GraphTitle.text = "Bonus AP Gain";
        MainTitle.text = "Everybody's Statistics";
        hideOtherGraph();
        string bonusAPIndex = "Bonus AP";
        if (currentGraph != bonusAPIndex)
        {
            float maxBonusAP = 5;
            float maxLog = 5;

            for (int i = 0; i < otherPlayerData.Count; i++)
            {
                if (otherPlayerData[i].ScoreLog != null)
                {
                    if (otherPlayerData[i].ScoreLog.Count > maxLog)
                    {
                        maxLog = otherPlayerData[i].ScoreLog.Count;
                    }
                    for (int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                    {
                        if (otherPlayerData[i].ScoreLog[j].BonusAP > maxBonusAP)
                        {
                            maxBonusAP = otherPlayerData[i].ScoreLog[j].BonusAP;
                        }
                    }
                }
            }
            maxBonusAP = Mathf.Round(maxBonusAP);
            while (maxBonusAP % 5 != 0)
            {
                maxBonusAP += 1;
            }

            for (int i = 0; i < otherPlayerData.Count; i++)
            {
                bonusApList.Clear();
                if (otherPlayerData[i].ScoreLog != null)
                {
                    for (int j = 0; j < otherPlayerData[i].ScoreLog.Count; j++)
                    {
                        float bonusAP = otherPlayerData[i].ScoreLog[j].BonusAP;
                        if (bonusAP < 0f) { bonusAP = 0f; }
                        bonusApList.Add(bonusAP);
                    }
                    while (bonusApList.Count > 0 && bonusApList.Count < maxLog)
                    {
                        bonusApList.Add(bonusApList[bonusApList.Count - 1]);
                    }
                    m_LineGraph[i].gameObject.SetActive(true);
                    m_LineGraph[i].YNoteInput = "Amount of Bonus AP";
                    m_LineGraph[i].startDrawGraph(bonusApList, maxBonusAP);
                    UserLabel.GetChild(i).gameObject.SetActive(true);
                    UserLabel.GetChild(i).Find("Image").GetComponent<Image>().sprite = playerAvatar[otherPlayerData[i].PlayerAvatar].Active;
                    UserLabel.GetChild(i).GetComponentInChildren<Text>().text = otherPlayerData[i].PlayerName;
                }
            }
            currentGraph = bonusAPIndex;
        }
    }

    /// <summary>
    /// Switches to the faction view and recolours the lines. With no Not in currentGraph, every
    /// faction line is highlighted. Otherwise pressed buttons are highlighted and moved to the end
    /// of the sibling order, which draws them over the rest, and unpressed ones are dimmed.
    /// </summary>
    public void updateSingleAPGraph()
    {
        GraphTitle.text = "AP per faction";
        MainTitle.text = "Faction Statistics";
        hideOtherGraph();
        hideOtherFirstGraph(false);
        viewAP();

        // Button j drives graph j - 1. The All button is skipped by name, so keeping All at index
        // 0 means index -1 is never used.
        for (int j = 0; j < APBtn.Count; j++)
        {
            if (!currentGraph.ToLower().Contains("not") && APBtn[j].name != "All")
            {
                m_LineGraph[j - 1].ChangeLineColor(true);
            }
            else if (APBtn[j].GetComponent<Image>().sprite == PressedAPBtnImg && APBtn[j].name != "All")
            {
                m_LineGraph[j - 1].ChangeLineColor(true);
                m_LineGraph[j - 1].transform.SetAsLastSibling();

            }
            else if (APBtn[j].GetComponent<Image>().sprite == NormalAPBtnImg && APBtn[j].name != "All")
            {
                m_LineGraph[j - 1].ChangeLineColor(false);
            }
        }
    }

    /// <summary>
    /// Opens the faction view and, unless ALLAP is already shown, resets the filters to All and
    /// draws every AP column from the GameManager stats. The last child toggled by
    /// OpenDemonKingCastleData is hidden here.
    /// </summary>
    public void updateAllAPGraph()
    {
        viewAP();
        GraphTitle.text = "AP per faction";
        MainTitle.text = "Faction Statistics";
        string ALLAPIndex = "ALLAP";
        OpenDemonKingCastleData(false);
        if (currentGraph != ALLAPIndex)
        {
            // PressAPBtn picks a name from the old one; the coroutine then runs and currentGraph
            // is set to ALLAP right after.
            PressAPBtn(ShowAllAP.gameObject);
            StartCoroutine(updateALLAP_IE());
            currentGraph = ALLAPIndex;
        }
    }

    /// <summary>
    /// Redraws the show-all version of the current family. Names containing leeched (any case) get
    /// the leeched AP graphs and show the last faction entry; all others get the stats AP graphs
    /// and hide it.
    /// </summary>
    public void updateAllAP()
    {
        if(currentGraph.ToLower().Contains("leeched"))
        {
            if(currentGraph != "AllLeechedAP")
            {
                PressAPBtn(ShowAllAP.gameObject);
                StartCoroutine(updateLeechedAP_IE());
                currentGraph = "AllLeechedAP";
                OpenDemonKingCastleData(true);
            }
        }
        else
        {
            if(currentGraph != "ALLAP")
            {
                PressAPBtn(ShowAllAP.gameObject);
                StartCoroutine(updateALLAP_IE());
                currentGraph = "AllAP";
                OpenDemonKingCastleData(false);
            }
        }
    }

    /// <summary>
    /// Finds the largest AP value in the GameManager stats, rounds it up to a multiple of 5, and
    /// draws one graph per AP column. The column count comes from Stats[0]. Example: a largest
    /// value of 23 gives an axis top of 25; if no value is above 0, the top stays 0.
    /// </summary>
    private IEnumerator updateALLAP_IE()
    {
        int theCount = GameManager.current.m_dataJson.Stats.Count;
        int theAPCount = theCount > 0 ? GameManager.current.m_dataJson.Stats[0].AllAP.Count : 0;
        int maxData = 0;
        if (theCount > 0)
        {
            for (int i = 0; i < theCount; i++)
            {
                for (int j = 0; j < theAPCount; j++)
                {
                    if (maxData < GameManager.current.m_dataJson.Stats[i].AllAP[j])
                    {
                        maxData = GameManager.current.m_dataJson.Stats[i].AllAP[j];
                    }
                }
            }
            while (maxData % 5 != 0)
            {
                maxData++;
            }
            for (int i = 0; i < theAPCount; i++)
            {
                // Each column's coroutine finishes before the next starts, because all of them
                // clear and refill the shared dataList; run together, their points would mix.
                yield return StartCoroutine(updateAPGraph_IE(i, maxData));
                yield return null;
            }
        }
    }

    /// <summary>
    /// Builds one AP column's series across all stat rows and draws it on a fixed graph slot. Rows
    /// too short for the column give 0, and negatives are clamped to 0. Example: rows [2, -1], [4],
    /// [6, 3] with apIndex 1 give [0, 0, 3].
    /// </summary>
    private IEnumerator updateAPGraph_IE(int apIndex, int maxData = 0)
    {
        dataList.Clear();
        yield return null;
        List<StatsJson> copyStatList = GameManager.current.m_dataJson.Stats;
        for (int i = 0; i < GameManager.current.m_dataJson.Stats.Count; i++)
        {
            float currentdata = 0;
            if (copyStatList[i].AllAP.Count <= apIndex)
            {
                currentdata = 0;
            }
            else
            {
                currentdata = GameManager.current.m_dataJson.Stats[i].AllAP[apIndex];
            }
            if (currentdata < 0f) { currentdata = 0f; }
            dataList.Add(currentdata);
        }
        // Fixed column-to-slot table: 0→6, 1→3, 2→0, 3→5, 4→2, 5→1, 6→4; any other index falls to
        // slot 0.
        int graphIndex = 0;
        if (apIndex == 0)
        {
            graphIndex = 6;
        }
        else if (apIndex == 1)
        {
            graphIndex = 3;
        }
        else if (apIndex == 2)
        {
            graphIndex = 0;
        }
        else if (apIndex == 3)
        {
            graphIndex = 5;
        }
        else if (apIndex == 4)
        {
            graphIndex = 2;
        }
        else if (apIndex == 5)
        {
            graphIndex = 1;
        }
        else if (apIndex == 6)
        {
            graphIndex = 4;
        }
        m_LineGraph[graphIndex].gameObject.SetActive(true);
        m_LineGraph[graphIndex].YNoteInput = "Amount of AP";
        // One more frame passes after the graph is activated before it is drawn.
        yield return null;
        m_LineGraph[graphIndex].startDrawGraph(dataList, maxData);
    }

    /// <summary>
    /// Island filter toggle using the PressAPBtn scheme. Choosing All or completing the set sets
    /// currentGraph to AllLeechedGold; a partial selection gets a Not prefix.
    /// </summary>
    public void PressIslandButton(GameObject Currbtn)
    {
        if (Currbtn.name == "All")
        {
            foreach (Transform btn in IslandButtons)
            {
                btn.gameObject.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (btn.gameObject.GetComponentInChildren<Text>() != null)
                {
                    btn.gameObject.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                else
                {
                    btn.transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            ShowAllIslandButtons.GetComponent<Image>().sprite = PressedAPBtnImg;
            if (ShowAllIslandButtons.GetComponentInChildren<Text>() != null)
            {
                ShowAllIslandButtons.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
            }
            currentGraph = "AllLeechedGold";
        }
        else
        {
            int AllchosenBtn = 0; //All button not counted
            if (Currbtn.GetComponent<Image>().sprite == NormalAPBtnImg)//Chosen a sprite not yet chosen
            {
                if (Currbtn.GetComponentInChildren<Text>() != null)//The button is a text type
                {
                    Currbtn.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
                }
                else
                {
                    Currbtn.transform.GetChild(1).gameObject.SetActive(true);//The button is a image type
                }
                Currbtn.GetComponent<Image>().sprite = PressedAPBtnImg;
            }
            else//chosen a sprite already chosen
            {
                Currbtn.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (Currbtn.GetComponentInChildren<Text>() != null)
                {
                    Currbtn.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                else
                {
                    Currbtn.transform.GetChild(1).gameObject.SetActive(false);
                }
            }
            foreach (Transform btn in IslandButtons)//calculate how many buttons are chosen
            {
                if (btn.gameObject.GetComponent<Image>().sprite == PressedAPBtnImg && btn.gameObject.name != "All" && btn.gameObject.activeInHierarchy)
                {
                    AllchosenBtn++;
                }
            }
            int AllActiveBtn = 0; //Total Button that actually appear
            foreach (Transform btn in IslandButtons)//calculate which button are active
            {
                if (btn.gameObject.activeInHierarchy)
                {
                    AllActiveBtn++;
                }
            }
            Debug.Log(AllActiveBtn + "/" + AllchosenBtn);
            // No minus one here, unlike PressAPBtn: the set is complete when every active island
            // button is pressed. Example: 2 active islands, both pressed, logs 2/2 and switches to
            // show-all.
            if (AllchosenBtn == AllActiveBtn)
            {
                ShowAllIslandButtons.GetComponent<Image>().sprite = PressedAPBtnImg;
                if (ShowAllIslandButtons.GetComponentInChildren<Text>() != null)
                {
                    ShowAllIslandButtons.GetComponentInChildren<Text>().color = new Color(1f, 0.94f, 0.81f);
                }
                currentGraph = "AllLeechedGold";
                foreach (Transform btn in IslandButtons)
                {
                    if (btn.gameObject.GetComponentInChildren<Text>() == null)
                    {
                        btn.gameObject.GetComponent<Image>().sprite = NormalAPBtnImg;
                        btn.gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                currentGraph = currentGraph.Replace("Not", "");
                ShowAllIslandButtons.GetComponent<Image>().sprite = NormalAPBtnImg;
                if (ShowAllIslandButtons.GetComponentInChildren<Text>() != null)
                {
                    ShowAllIslandButtons.GetComponentInChildren<Text>().color = new Color(0.6f, 0.47f, 0.29f);
                }
                currentGraph = "Not" + currentGraph;
            }
            updateSingleLeechedGold();
        }
    }

    private void updateSingleLeechedGold()
    {
    }

    /// <summary>
    /// Switches to the island view and shows one of two alternative entries: diIslandState 1 shows
    /// button and label 1 and hides 2, any other value does the reverse. The filters are then reset
    /// to All and graphs 1 and up are switched off; graph 0 keeps its state.
    /// </summary>
    public void updateLeechedGoldGraph()
    {
        viewIsland();
        GraphTitle.text = "Leeched Gold";
        MainTitle.text = "Island Statistics";
        currentGraph = "AllLeechedGold";
        if (GameManager.current.m_dataJson.diIslandState == 1)
        {
            IslandButtons[2].gameObject.SetActive(false);
            IslandButtons[1].gameObject.SetActive(true);
            IslandLabel.GetChild(2).gameObject.SetActive(false);
            IslandLabel.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            IslandButtons[1].gameObject.SetActive(false);
            IslandButtons[2].gameObject.SetActive(true);
            IslandLabel.GetChild(1).gameObject.SetActive(false);
            IslandLabel.GetChild(2).gameObject.SetActive(true);
        }
        PressIslandButton(ShowAllIslandButtons.gameObject);

        for(int i = 1; i < m_LineGraph.Length; i++)
        {
            m_LineGraph[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the leeched AP view. Graphs 1 and up are switched off, the filters reset, the last
    /// faction entry shown, and the coroutine draws one graph per district.
    /// </summary>
    public void updateLeechedApGraph()
    {
        
        for (int i = 1; i < m_LineGraph.Length; i++)
        {
            m_LineGraph[i].gameObject.SetActive(false);
        }
        // PressAPBtn derives currentGraph from its old value; the assignment below sets it to
        // AllLeechedAP either way.
        PressAPBtn(ShowAllAP.gameObject);
        OpenDemonKingCastleData(true);
        viewAP();
        GraphTitle.text = "Leeched AP";
        MainTitle.text = "AP Statistics";
        currentGraph = "AllLeechedAP";
        StartCoroutine(updateLeechedAP_IE());

    }

    /// <summary>
    /// The axis top is the largest leechedAp rounded up to a multiple of 5, so 7 becomes 10.
    /// Districts are drawn once each, in order of first appearance in leechedDataList; an empty
    /// list draws nothing.
    /// </summary>
    private IEnumerator updateLeechedAP_IE()
    {
        int leechedDataCount = leechedDataList.Count;
        int maxData = 0;
        if (leechedDataCount > 0)
        {
            for (int i = 0; i < leechedDataCount; i++)
            {
                if (maxData < leechedDataList[i].leechedAp)
                {
                    maxData = leechedDataList[i].leechedAp;
                }
            }
            while (maxData % 5 != 0)
            {
                maxData++;
            }
            List<string> existDistrict = new List<string>();
            for (int i = 0; i < leechedDataList.Count; i++)
            {
                string district = leechedDataList[i].targetDistict;
                if(existDistrict.Contains(district) == false)
                {
                    existDistrict.Add(district);
                    // Waits for each district's coroutine to finish before starting the next,
                    // because every one of them reuses dataList.
                    yield return StartCoroutine(updateLeechedAPGraph_IE(district, maxData));
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Collects this district's leechedAp values in list order and draws them on a slot chosen by
    /// name. StartUp goes to 0, Social to 1, Popularity to 2, any other name containing di (any
    /// case) to 3, and anything else to 0.
    /// </summary>
    private IEnumerator updateLeechedAPGraph_IE(string targetDistict, int maxData = 0)
    {
        dataList.Clear();
        yield return null;
        for (int i = 0; i < leechedDataList.Count; i++)
        {
            if(leechedDataList[i].targetDistict == targetDistict)
            {
                dataList.Add(leechedDataList[i].leechedAp);
            }
        }
        int graphIndex = 0;
        if(targetDistict == "StartUp")
        {
            graphIndex = 0;
        }
        else if(targetDistict == "Social")
        {
            graphIndex = 1;
        }
        else if(targetDistict == "Popularity")
        {
            graphIndex = 2;
        }
        else if(targetDistict.ToLower().Contains("di"))
        {
            graphIndex = 3;
        }
        m_LineGraph[graphIndex].gameObject.SetActive(true);
        m_LineGraph[graphIndex].YNoteInput = "Amount of AP";
        yield return null;
        m_LineGraph[graphIndex].startDrawGraph(dataList, maxData);
    }

    private IEnumerator updateLeechedIncomeGraph_IE(string targetDistict, int maxData = 0)
    {
        dataList.Clear();
        yield return null;
        for (int i = 0; i < leechedDataList.Count; i++)
        {
            if (leechedDataList[i].targetDistict == targetDistict)
            {
                dataList.Add(leechedDataList[i].leechedAp);
            }
        }
        int graphIndex = 0;
        if (targetDistict == "StartUp")
        {
            graphIndex = 0;
        }
        else if (targetDistict == "Social")
        {
            graphIndex = 1;
        }
        else if (targetDistict == "Popularity")
        {
            graphIndex = 2;
        }
        else if (targetDistict.ToLower().Contains("di"))
        {
            graphIndex = 3;
        }
        m_LineGraph[graphIndex].gameObject.SetActive(true);
        m_LineGraph[graphIndex].YNoteInput = "Amount of AP";
        yield return null;
        m_LineGraph[graphIndex].startDrawGraph(dataList, maxData);
    }

    /// <summary>
    /// NameCurrentGraph("") gives the base name for the income or gold spending graph. If
    /// currentGraph carries more than that, such as incomeNot, the full graph is redrawn through
    /// ShowAllPlayer. For other names the base is empty and ShowAllPlayer matches nothing.
    /// </summary>
    public void updateAllPlayerGraph()
    {
        Debug.Log("Update All Player Graph");
        ViewPlayer();
        string allPlayerIndex = NameCurrentGraph("");
        if (currentGraph != allPlayerIndex)
        {
            ShowAllPlayer(currentGraph);
        }
    }

    /// <summary>
    /// Player-view counterpart of updateSingleAPGraph, where PlayerButtons[i] maps directly to
    /// m_LineGraph[i]. Without Not, every line is highlighted; with it, pressed players are
    /// highlighted and drawn on top, and the others are dimmed.
    /// </summary>
    public void updatePlayerGraph()
    {
        Debug.Log("Update Player Graph");
        ViewPlayer();
        hideOtherFirstGraph(false);
        for (int i = 0; i < PlayerButtons.Count; i++)
        {
            if (currentGraph.Contains("Not") == false)
            {
                m_LineGraph[i].ChangeLineColor(true);
            }
            else if (PlayerButtons[i].GetComponent<Image>().sprite == PressedAPBtnImg)
            {
                m_LineGraph[i].ChangeLineColor(true);
                m_LineGraph[i].transform.SetAsLastSibling();
            }
            else if (PlayerButtons[i].GetComponent<Image>().sprite == NormalAPBtnImg)
            {
                m_LineGraph[i].ChangeLineColor(false);
            }
        }
    }

    /// <summary>
    /// Affects only graph 0; the bool goes straight to ChangeLineColor.
    /// </summary>
    private void hideOtherFirstGraph(bool open)
    {
        m_LineGraph[0].ChangeLineColor(open);
    }

    /// <summary>
    /// Switches to the player view and calls ChangeLineColor(false) on every graph except graph 0.
    /// </summary>
    private void hideOtherGraph()
    {
        ViewPlayer();
        for (int i = 1; i < m_LineGraph.Length; i++)
        {
            m_LineGraph[i].ChangeLineColor(false);
        }
    }

    private void DrawSinglePlayerGraph(int index)
    {
        if (currentGraph.Contains("goldSpent"))
        {
            goldSpentList.Clear();
            for (int k = 0; k < otherPlayerData[index].ScoreLog.Count; k++)
            {
                float goldSpent = otherPlayerData[index].ScoreLog[k].GoldSpent;
                if (goldSpent < 0f) { goldSpent = 0f; }
                goldSpentList.Add(goldSpent);
            }
            m_LineGraph[index].gameObject.SetActive(true);
            m_LineGraph[index].YNoteInput = "Amount of Gold Expenditure";
            m_LineGraph[index].startDrawGraph(goldSpentList, 0);
            GraphTitle.text = "Gold Expenditure";
            MainTitle.text = "Everybody's Statistics";
        }
        else if (currentGraph.Contains("income"))
        {
            incomeList.Clear();
            for (int k = 0; k < otherPlayerData[index].ScoreLog.Count; k++)
            {
                incomeList.Add(otherPlayerData[index].ScoreLog[k].Income);
            }
            m_LineGraph[index].gameObject.SetActive(true);
            m_LineGraph[index].YNoteInput = "Amount of Income";
            m_LineGraph[index].startDrawGraph(incomeList, 0);
            MainTitle.text = "Everybody's Statistics";
            GraphTitle.text = "Income";
        }
    }

    /// <summary>
    /// Chooses the family from current, with gold spending winning if a name contains both. The
    /// titles and currentGraph are set again after the update call returns.
    /// </summary>
    private void ShowAllPlayer(string current)
    {
        if (current.Contains("goldSpent"))
        {
            updateGoldSpent();
            GraphTitle.text = "Gold Expenditure";
            MainTitle.text = "Everybody's Statistics";
            currentGraph = "goldSpent";
        }
        else if (current.Contains("income"))
        {
            updateIncomeGraph();
            GraphTitle.text = "Income";
            MainTitle.text = "Everybody's Statistics";
            currentGraph = "income";
        }
    }

    /// <summary>
    /// Toggles the last child of both APLabel and factionTab, so that entry must stay last in each
    /// hierarchy.
    /// </summary>
    private void OpenDemonKingCastleData(bool open)
    {
        APLabel.transform.GetChild(APLabel.transform.childCount - 1).gameObject.SetActive(open);
        factionTab.transform.GetChild(factionTab.transform.childCount - 1).gameObject.SetActive(open);
    }

    /// <summary>
    /// ViewPlayer, viewAP and viewIsland each set the same six objects, so after any of them
    /// exactly one of the player, faction and island layouts is visible.
    /// </summary>
    private void ViewPlayer()
    {
        APLabel.SetActive(false);
        UserLabel.gameObject.SetActive(true);
        factionTab.SetActive(false);
        PlayerTab.SetActive(true);
        islandTab.SetActive(false);
        IslandLabelParent.SetActive(false);
    }

    private void viewAP()
    {
        factionTab.SetActive(true);
        APLabel.SetActive(true);
        UserLabel.gameObject.SetActive(false);
        PlayerTab.SetActive(false);
        islandTab.SetActive(false);
        IslandLabelParent.SetActive(false);
    }

    private void viewIsland()
    {
        factionTab.SetActive(false);
        APLabel.SetActive(false);
        UserLabel.gameObject.SetActive(false);
        PlayerTab.SetActive(false);
        islandTab.SetActive(true);
        IslandLabelParent.SetActive(true);
    }

    /// <summary>
    /// Returns the base name plus Index. goldSpent is checked before income, and any other name
    /// gives an empty string.
    /// </summary>
    private string NameCurrentGraph(string Index)
    {
        if (currentGraph.Contains("goldSpent"))
        {
            return "goldSpent" + Index;
        }
        else if (currentGraph.Contains("income"))
        {
            return "income" + Index;
        }
        return "";
    }

    /// <summary>
    /// Button hooks that hand off to GameManager.current, so it must be set when they are pressed.
    /// </summary>
    public void btn_viewGameBoard()
    {
        GameManager.current.ViewGameBoard();
    }

    public void btn_returnMenu()
    {
        GameManager.current.backToLobby();
    }

    /// <summary>
    /// Shared series filled by the faction and leeched coroutines. Each one clears it, waits a
    /// frame, then refills it, so only one may run at a time.
    /// </summary>
    public List<float> dataList = new List<float>();
}
