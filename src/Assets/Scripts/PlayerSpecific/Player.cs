/*
 * Tracks the local player's record in the shared game data and keeps it in step on each turn. For
 * non-admin players, Update counts time and runs a connection check every 3 seconds on the
 * player's turn or every 5 otherwise, showing the lost-connection panel on failure. The
 * recalculation methods rebuild allegiance counts, building income and the player's own record
 * from GameManager's data. PlayerEndTurnUpdateDataJson is subscribed to GameManager's end-turn
 * event while this component is enabled; it closes the turn, recomputes income and appends a
 * score-log entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Player : MonoBehaviour
{
    public static Player current;
    /// <summary>
    /// The local player's entry from the game data; UpdatePlayerDetails and updateVeryOwnPlayer
    /// point it at the matching Players element by name.
    /// </summary>
    public PlayerJson m_veryOwnPlayer;
    public bool m_shiftedUndoButtonRight;
    public string m_playerName;
    public int m_veryOwnIndex;
    public int lostTurn;
    /// <summary>
    /// Seconds since the last connection check; reset to 0 by each check, by a successful reply and
    /// at the end of a turn.
    /// </summary>
    public float TimeCount;

	string m_URL;
    float[] playerIncome_Arr;
    void Awake()
    {
        current = this;
    }

    void Start ()
    {
        m_playerName = PlayerPrefs.GetString("username");
        m_shiftedUndoButtonRight = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!GameManager.current.IsAdmin)
        {
            // Turn 1 means it is this player's turn, and checks then run every 3 seconds instead
            // of every 5.
            if (m_veryOwnPlayer.Turn == 1)
            {
                if (TimeCount < 3)
                    TimeCount += Time.deltaTime;
                else
                    ConnectionCheck();
            }
            else
            {
                if (TimeCount < 5)
                    TimeCount += Time.deltaTime;
                else
                    ConnectionCheck();
            }
        }
    }

    public void ConnectionCheck()
    {
        TimeCount = 0.0f;
        // With no network at all the lost-connection panel is shown without sending a request;
        // otherwise the server is polled.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameManager.current.LostConnection.SetActive(true);
        }
        else
        {
            StartCoroutine(InitiateGetDataFromServer());
        }
    }

    /// <summary>
    /// Sends the same request as GetDataFromServer but ignores the response text: it serves only as
    /// a connection check, and an error shows the lost-connection panel.
    /// </summary>
    IEnumerator InitiateGetDataFromServer()
    {
        string ip = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        m_URL = ip == "http://203.0.113.10" ? ip + "/game/cofn/GetData.php" : ip + "/cofn/GetData.php"; 
        WWWForm form = new WWWForm();
        if (AdminLobbyManager.current != null){ 
            form.AddField("gamename", AdminLobbyManager.current.m_gameName);
        }else{ 
            form.AddField("gamename", GameManager.current.m_gameName); 
        }
        form.AddField("room", PlayerPrefs.GetString("room", ""));
        WWW download = new WWW(m_URL, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error))
        {
            GameManager.current.LostConnection.SetActive(true);
        }
        else
        {
            // Resetting again on success restarts the interval from when the reply arrived, not
            // from when the request was sent.
            TimeCount = 0.0f;
        }
    }

    public void GetIncome()
    {
        PlayerStatsUIPanel.current.UpdateDisplay();
    }

    /// <summary>
    /// Refills every player's MainAllegianceCount and SecondaryAllegianceCount from the per-faction
    /// totals, indexed by allegiance number. edit compares the counts held in m_veryOwnPlayer with
    /// those just written to its matching data entry. A positive difference for a WHITE allegiance
    /// calls CheckUsesLeft(1) once, and the main allegiance is checked before the secondary.
    /// </summary>
    public void UpdateAllegiancesCount()
    {
        int edit;
        Debug.Log("Update AllegiancesCount");
        int[] allegiancesAmountOfAll = GameManager.current.getAllegiancesCount_All();//This position on array is based on FactionPower!!!!
        PlayerJson selfgot = new PlayerJson();

        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            GameManager.current.m_dataJson.Players[i].MainAllegianceCount = 0;
            GameManager.current.m_dataJson.Players[i].SecondaryAllegianceCount = 0;

            if (m_veryOwnPlayer.PlayerName == GameManager.current.m_dataJson.Players[i].PlayerName)
            {
                selfgot = GameManager.current.m_dataJson.Players[i];
            }

            // Only allegiance numbers below the array's length get a count; any other value keeps
            // the zero set above.
            for (int enu = 0; enu < allegiancesAmountOfAll.Length; enu++)
            {
                if (GameManager.current.m_dataJson.Players[i].MainAllegiance == enu)
                {
                    GameManager.current.m_dataJson.Players[i].MainAllegianceCount = allegiancesAmountOfAll[enu];
                }
                if (GameManager.current.m_dataJson.Players[i].SecondaryAllegiance == enu)
                {
                    GameManager.current.m_dataJson.Players[i].SecondaryAllegianceCount = allegiancesAmountOfAll[enu];
                }
            }
        }

        if(m_veryOwnPlayer.MainAllegiance == (int)AllegianceType.WHITE || m_veryOwnPlayer.SecondaryAllegiance == (int)AllegianceType.WHITE) {
            if (m_veryOwnPlayer.MainAllegiance == (int)AllegianceType.WHITE)
            {
                edit = m_veryOwnPlayer.MainAllegianceCount - selfgot.MainAllegianceCount;
                if(edit > 0)
                {
                    UI_FactionPower.instance.FactionPower[(int)AllegianceType.WHITE].CheckUsesLeft(1);
                }

            }
            else
            {
                edit = m_veryOwnPlayer.SecondaryAllegianceCount - selfgot.SecondaryAllegianceCount;
                if ( edit > 0)
                {
                    UI_FactionPower.instance.FactionPower[(int)AllegianceType.WHITE].CheckUsesLeft(1);
                }
            }
        }
        PlayerStatsUIPanel.current.UpdateDisplay();
    }

    /// <summary>
    /// Sums getBuildingIncome for each player over every slot that holds a completed card, then
    /// sets each Income to StartingIncome plus that sum. Example: StartingIncome 5 and two
    /// completed buildings giving a player 2 and 1.5 yield Income 8.5. Slots with no children or no
    /// card reference add nothing.
    /// </summary>
    public void UpdateIncomeBasedOnBuilding()
    {
        playerIncome_Arr = new float[GameManager.current.m_dataJson.Players.Count];
        for (int i = 0; i < GameManager.current.m_slots.Length; i++)
        {
            if (GameManager.current.m_slots[i].transform.childCount != 0)
            {
                CardScript current = GameManager.current.m_slots[i].m_cardRef;
                if (current == null)
                {
                    continue;
                }
                if (current.m_buildingInfo.Completed == 1)
                {
                    //check which player have the card
                    for (int j = 0; j < GameManager.current.m_dataJson.Players.Count; j++)
                    {
                        playerIncome_Arr[j] += GameManager.current.getBuildingIncome(i, GameManager.current.m_dataJson.Players[j].PlayerName);
                    }
                }
            }
        }

        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            float val = GameManager.current.m_dataJson.gameSettings.StartingIncome + playerIncome_Arr[i];
            GameManager.current.m_dataJson.Players[i].Income = val;
        }
    }

	/// <summary>
	/// Finds the local player's entry by m_playerName and recomputes its allegiance counts from
	/// completed buildings only, adding the victory points at the index equal to each allegiance.
	/// If no entry matches, m_veryOwnPlayer keeps its previous value.
	/// </summary>
	public void UpdatePlayerDetails()
    {
        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            if (GameManager.current.m_dataJson.Players[i].PlayerName == m_playerName)
            {
                m_veryOwnPlayer = GameManager.current.m_dataJson.Players[i];
                m_veryOwnIndex = i;
            }
        }
        m_veryOwnPlayer.MainAllegianceCount = 0;
        m_veryOwnPlayer.SecondaryAllegianceCount = 0;
        for (int i = 0; i < GameManager.current.m_dataJson.Buildings.Count; i++)
        {
            if (GameManager.current.m_dataJson.Buildings[i].Completed == 1)
            {
                for (int j = 0; j < GameManager.current.m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint.Count; j++)
                {
                    if (m_veryOwnPlayer.MainAllegiance == j)
                    {
                        m_veryOwnPlayer.MainAllegianceCount += GameManager.current.m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[j];
                    }
                    if (m_veryOwnPlayer.SecondaryAllegiance == j)
                    {
                        m_veryOwnPlayer.SecondaryAllegianceCount += GameManager.current.m_dataJson.Buildings[i].CardDetails.AllegiancesVictoryPoint[j];
                    }
                }
            }
        }
        PlayerStatsUIPanel.current.UpdateDisplay();
    }

    /// <summary>
    /// Order matters: the turn fields are written and the record stored in the data list first, so
    /// that UpdateIncomeBasedOnBuilding and updateVeryOwnPlayer see the ended turn before the score
    /// entry is built from the refreshed record.
    /// </summary>
    public void PlayerEndTurnUpdateDataJson()
    {
        TimeCount = 0.0f;
        m_veryOwnPlayer.Turn = 0;
        // One action is spent per ended turn, clamped so the count never goes below 0.
        m_veryOwnPlayer.ActionsCount--;
        m_veryOwnPlayer.CurrentRound = GameManager.current.m_dataJson.Round;
        if (m_veryOwnPlayer.ActionsCount < 0)
            m_veryOwnPlayer.ActionsCount = 0;

        //Undo Button animation
        GameManager.current.m_endUndoButton.GetComponent<RectTransform>().DOMove(new Vector3(-180, Screen.height - Screen.height/50, 0), 1f);
        //Update local json Player info
        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            if (GameManager.current.m_dataJson.Players[i].PlayerName == m_veryOwnPlayer.PlayerName)
            {
                GameManager.current.m_dataJson.Players[i] = m_veryOwnPlayer;
            }
        }

        UpdateIncomeBasedOnBuilding();

        updateVeryOwnPlayer();

        m_shiftedUndoButtonRight = false;

        //ScoreLog
        if (m_veryOwnPlayer.ScoreLog == null)
        {
            m_veryOwnPlayer.ScoreLog = new List<ScoreJson>();
        }
        ScoreJson scoreLog = new ScoreJson();
        scoreLog.Round = m_veryOwnPlayer.CurrentRound;
        scoreLog.Income = m_veryOwnPlayer.Income;
        scoreLog.Gold = m_veryOwnPlayer.GoldCount;
        // GoldSpent is InitGold minus the current gold; for example, InitGold 20 and GoldCount 12
        // log 8.
        scoreLog.GoldSpent = m_veryOwnPlayer.InitGold - m_veryOwnPlayer.GoldCount;
        scoreLog.BonusAP = m_veryOwnPlayer.BonusAPCount; 
        // AllAP adds both allegiance counts and the bonus points, for example 4 + 2 + 1 = 7.
        scoreLog.AllAP = m_veryOwnPlayer.MainAllegianceCount + m_veryOwnPlayer.SecondaryAllegianceCount + m_veryOwnPlayer.BonusAPCount;
        m_veryOwnPlayer.ScoreLog.Add(scoreLog);
        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            if (GameManager.current.m_dataJson.Players[i].PlayerName == m_veryOwnPlayer.PlayerName)
            {
                GameManager.current.m_dataJson.Players[i] = m_veryOwnPlayer;
            }
        }
    }

    public void updateVeryOwnPlayer()
    {
        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            if (GameManager.current.m_dataJson.Players[i].PlayerName == m_veryOwnPlayer.PlayerName)
            {
                m_veryOwnPlayer = GameManager.current.m_dataJson.Players[i];
            }
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable stops a disabled or destroyed Player from
    /// receiving end-turn calls.
    /// </summary>
    void OnEnable()
    {
        GameManager.OnEndTurnDelegate += PlayerEndTurnUpdateDataJson;
    }

    void OnDisable()
    {
        GameManager.OnEndTurnDelegate -= PlayerEndTurnUpdateDataJson;
    }
}
