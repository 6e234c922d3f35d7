/*
 * Drives one board slot: it turns a click into placing the player's selected pool card here,
 * rebuilds the slot's card from the shared building records in
 * GameManager.current.m_dataJson.Buildings, swaps in a new card when a teardown finishes, and
 * handles the hover cursor, barrier-target selection and faction-power location picking. Cards
 * move between CardPool.current.m_pool and this transform, and every placement inserts the card as
 * the first sibling, so child 0 is the building card and m_cardRef points at it. Records are
 * matched to the slot by comparing SlotName with this GameObject's name, and a slot with exactly
 * five children is treated as holding no card. Turn, action lock, gold and undo history live on
 * the GameManager and Player singletons, and this class reads and writes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SlotScript : MonoBehaviour, IStatusTarget
{
    public int SlotId;
    /// <summary>
    /// Card currently bound to this slot; null means the slot is treated as empty by the hover
    /// cursor, barrier-mode and faction-selection code, and TeardownStartUp clears it after
    /// returning the card to the pool.
    /// </summary>
    public CardScript m_cardRef;
    /// <summary>
    /// District label copied into each bound building record's SlotDistrict; the values "StartUp"
    /// and "Social" change cost and multiplier handling below.
    /// </summary>
    public string m_district;

    /// <summary>
    /// Cursor hotspot, texture and mode passed to Cursor.SetCursor while the pointer is over an
    /// empty slot.
    /// </summary>
    public Vector2 hotSpot = Vector2.zero;
    public Texture2D cursorTexture;
    public CursorMode cursorMode = CursorMode.Auto;
    public GameObject barrierObject;
    /// <summary>
    /// Arrow shown on an empty slot while barrier mode is active and the slot's record carries
    /// neither a BARRIERS nor a MARTIALII status.
    /// </summary>
    public GameObject arrowObject;

    /// <summary>
    /// Slot button whose interactable flag SetBarriersModeActive toggles.
    /// </summary>
    public Button m_button;
    public Transform m_teardownPanelTransform;

    //FactionPower
    public Dictionary<FactionPowerTypes, string> factionPower = new Dictionary<FactionPowerTypes, string>();
    
    //FactionPower UI
    public GameObject ArrowF;
    /// <summary>
    /// Faction-power location marker for an empty slot; while it is active in the hierarchy, Update
    /// keeps the shared SelectedSlotFP overlay on top of it and hands its click event to ConfirmFP.
    /// </summary>
    public GameObject selectedlocation;
    public GameObject selectLoactionBtn;

    //isDI
    public bool isDI = false;

    //SLOTS STATUS
    public List<Status> slotStatuses = new List<Status>();

    /// <summary>
    /// Guards the blueprint punch animation in PlaceCard, so another invalid click cannot start a
    /// second round until the last tween's OnComplete calls resetBlink.
    /// </summary>
    private bool canBlink = true;

    /// <summary>
    /// Slot Image color as read in Start; hidden from the Inspector because it is filled at
    /// runtime.
    /// </summary>
    [HideInInspector]
    public Color DefaultColor;
    // Start is called before the first frame update
    void Start()
    {
        DefaultColor = GetComponent<Image>().color;
        // Clicking the marker closes the faction-power confirm box; Update later hands this same
        // click event to ConfirmFP, so that button closes the box too.
        if (selectedlocation != null)
        {
            selectedlocation.GetComponent<Button>().onClick.AddListener(GameManager.current.CloseFPConfirmBox);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Does work only while this slot's faction-power marker is shown in the hierarchy;
        // otherwise each frame is a no-op.
        if (selectedlocation != null)
        {
            if(selectedlocation.activeInHierarchy)
            {
                GameManager.current.SelectedSlotFP.gameObject.SetActive(true);
                // The overlay is placed by screen position, so the marker's world position is
                // projected through the main camera every frame to keep following it while the
                // camera pans or zooms.
                GameManager.current.SelectedSlotFP.position = Camera.main.WorldToScreenPoint(selectedlocation.transform.position);

                // The factor grows as the camera zooms in: orthographicSize 500 gives 550 / 500 =
                // 1.1, and 250 gives 2.2. Rounding to one decimal keeps the scale from changing on
                // tiny size changes.
                double _scale = 550 / Camera.main.orthographicSize;
                _scale = Math.Round(_scale, 1);
                GameManager.current.SelectedSlotFP.localScale = new Vector3((float)_scale, (float)_scale, 1);

                // Assigns the marker's UnityEvent object itself, so ConfirmFP invokes the same
                // listeners as the marker, including CloseFPConfirmBox from Start and any added to
                // the marker later.
                GameManager.current.ConfirmFP.GetComponent<Button>().onClick = selectedlocation.GetComponent<Button>().onClick;
            }

        }
    }

    /// <summary>
    /// Pre-check for the end-game castle slot. It runs the same guards as the castle branch of
    /// PlaceCard but only opens ConfirmEndGamePanel and does not end the game. Slots whose name
    /// lacks "Ultimate04" are ignored.
    /// </summary>
    public void CheckUltimate04()
    {
        if (gameObject.name.Contains("Ultimate04"))
        {
            // An active TurnBlock returns silently; the later guards play the invalid-action sound
            // instead.
            if (GameManager.current.TurnBlock.activeSelf)
            {
                return;
            }

            // Only Turn == 1 lets the click through; any other value rejects it with the invalid
            // sound.
            if(Player.current.m_veryOwnPlayer.Turn != 1)
            {
                SFXManagerGamePlay.current.InvalidActionSFX();
                return;
            }

            // The scoreboard check is skipped when no score screen instance exists.
            if (UI_ScoreScreen.instance != null)
            {
                if (UI_ScoreScreen.instance.scoreBoard.activeInHierarchy == true)
                {
                    SFXManagerGamePlay.current.InvalidActionSFX();
                    return;
                }
            }

            if (GameManager.current.m_dataJson.GameEnd == 1)
            {
                SFXManagerGamePlay.current.InvalidActionSFX();
                return;
            }

            // In barrier mode the click picks this slot as the barrier target instead of acting on
            // it; slots flagged isDI are rejected.
            if (ModeController.current.modeType == ModeType.BARRIERS)
            {
                if (!isDI)
                {
                    GameManager.current.SelectSlotBarrierTarget(gameObject.name);
                }
                else
                {
                    SFXManagerGamePlay.current.InvalidActionSFX();
                }
                
                return;
            }

            Debug.Log("This is Ultimate 04");
            // Checks the three slots just before the last one in m_slots; with 20 slots that is
            // indexes 16, 17 and 18. Each must have six children, one more than an empty slot's
            // five, meaning each already holds a card.
            int _castleIndex = GameManager.current.m_slots.Length - 4;

            for (int i = 0; i < 3; i++)
            {
                if (GameManager.current.m_slots[_castleIndex + i].transform.childCount != 6)
                {
                    Debug.Log("CANCEL PLACEMENT - Still got Empty Slot");
                    return;

                }
            }
            // Once an action is locked, the end-game claim is refused with only a log line.
            if (GameManager.current.m_actionLocked)
            {
                Debug.Log("Ady did action");
                return;
            }
            // Gold below the end-game castle cost opens the not-enough-gold panel instead of the
            // confirm panel.
            if (Player.current.m_veryOwnPlayer.GoldCount < GameManager.current.getEndGameCastleCost())
            {
                GameManager.current.NotEnoughGoldEndGame.SetActive(true);
                return;
            }
            //Confirm panel
            GameManager.current.ConfirmEndGamePanel.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// Click handler that places the selected card into this slot. Guards run in a fixed order
    /// (turn block, turn, scoreboard, game end, barrier mode), then the slot name picks one of
    /// three paths: "Ultimate04" ends the game, other "Ultimate" slots build the card outright at
    /// full price, and ordinary slots start an investment through investContruction. Execution
    /// falls through to powerUsedEndTurn when the slot is occupied, the camera is being dragged,
    /// gold is below 1, or no pool card is selected.
    /// </summary>
    public void PlaceCard()
    {
        Debug.Log("Try To Place card: mVeryOwnPlayerTurn: \n" + Player.current.m_veryOwnPlayer.Turn.ToString() + "\nSlot Name: " + gameObject.name);

        if (GameManager.current.TurnBlock.activeSelf)
        {
            return;
        }

        if(Player.current.m_veryOwnPlayer.Turn != 1)
        {
            SFXManagerGamePlay.current.InvalidActionSFX();

            return;
        }

        if (UI_ScoreScreen.instance.scoreBoard.activeInHierarchy == true)
        {
            SFXManagerGamePlay.current.InvalidActionSFX();

            return;
        }

        if (GameManager.current.m_dataJson.GameEnd == 1)
        {
            SFXManagerGamePlay.current.InvalidActionSFX();

            return;
        }

        if (ModeController.current.modeType == ModeType.BARRIERS)
        {
            if (!isDI)
            {
                GameManager.current.SelectSlotBarrierTarget(gameObject.name);
            }
            else
            {
                SFXManagerGamePlay.current.InvalidActionSFX();
            }
            

            return;
        }

        // Same filled-slot, lock and gold checks as CheckUltimate04, but here the claim is carried
        // out.
        if (gameObject.name.Contains("Ultimate04"))
        {
            Debug.Log("This is Ultimate 04");
            int _castleIndex = GameManager.current.m_slots.Length - 4;

            for (int i = 0; i < 3; i++)
            {
                if (GameManager.current.m_slots[_castleIndex + i].transform.childCount != 6)
                {
                    Debug.Log("CANCEL PLACEMENT - Still got Empty Slot");
                    return;

                }
            }
            if (GameManager.current.m_actionLocked == true)
            {
                Debug.Log("Ady did action");
                return;
            }
            if (Player.current.m_veryOwnPlayer.GoldCount < GameManager.current.getEndGameCastleCost())
            {
                GameManager.current.NotEnoughGoldEndGame.SetActive(true);
                return;
            }

            // The lock is set first, so a repeated click on this path is refused at the lock check
            // above.
            GameManager.current.m_actionLocked = true;
            // Castle points are a fifth of the gold, truncated: 23 gold gives 4 points, and 4 gold
            // gives 0.
            int _castlePoint = (int)(Player.current.m_veryOwnPlayer.GoldCount / 5);
            Player.current.m_veryOwnPlayer.CastlePoint = _castlePoint;
            Dictionary<string, string> newLogMessage = new Dictionary<string, string>();
            newLogMessage["gameName"] = GameManager.current.m_gameName;
            newLogMessage["logString"] = Player.current.m_veryOwnPlayer.PlayerName + " -  The Throne.";
            // The log line is sent only while the socket is connected; otherwise it is dropped.
            if (SocketManager.current.m_socketConnected)
                SocketManager.current.m_socket.Emit("LogToFile", new JSONObject(newLogMessage));
            // GameEnd = 1 makes the guards in this class reject further clicks before the turn is
            // ended.
            GameManager.current.m_dataJson.GameEnd = 1;
            GameManager.current.EndTurnActionButtonClicked();
            return;
        }
        // Five children means no card is seated here, and a placed card becomes the sixth. The
        // camera must be still and the player must hold at least 1 gold.
        if (transform.childCount == 5)
        {
            if (!Camera.main.GetComponent<CameraDrag>().cameraIsMoving)
            {
                if (Player.current.m_veryOwnPlayer.GoldCount >= 1)
                {
                    // Takes the first selected card in pool order and returns inside the loop, so
                    // the pool removal further down never shifts an index the loop still uses.
                    for (int i = 0; i < CardPool.current.m_pool.Count; i++)
                    {
                        if (CardPool.current.m_pool[i].GetComponent<CardScript>().m_selected)
                        {
                            m_cardRef = CardPool.current.m_pool[i].GetComponent<CardScript>();

                            // With an action already locked, only the same locked card may be
                            // placed again; any other selection is dropped and m_cardRef cleared.
                            if (GameManager.current.m_actionLocked)
                            {
                                if (GameManager.current.m_lockedCard != m_cardRef)
                                {
                                    m_cardRef = null;
                                    return;
                                }

                            }

                            bool _ultimateInvest = false;
                            // Slots whose name contains "Ultimate" are built in full at once and
                            // must be paid up front; too little gold aborts silently and clears
                            // m_cardRef.
                            if (gameObject.name.Contains("Ultimate"))
                            {
                                if(Player.current.m_veryOwnPlayer.GoldCount < GameManager.current.GetPriceToBuild(m_cardRef.m_cardInfo.Id))
                                {
                                    m_cardRef = null;
                                    return;
                                }

                                _ultimateInvest = true;
                            }

                            // Undo history records the card object and its pool index before the
                            // card leaves the pool, while index i is still valid.
                            GameManager.current.m_historyForUndo = CardPool.current.m_pool[i];
                            GameManager.current.m_historyPoolIndex = i;
                            if (_ultimateInvest)
                            {
                                // The full build price is subtracted here; ordinary slots do not
                                // subtract gold in this method.
                                Player.current.m_veryOwnPlayer.GoldCount = Player.current.m_veryOwnPlayer.GoldCount - GameManager.current.GetPriceToBuild(m_cardRef.m_cardInfo.Id);
                            }

                            // Binds the building record whose SlotName equals this object's name,
                            // gives it the card's details and writes the slot district into it.
                            // The loop has no break, so with duplicate SlotName records the last
                            // one stays bound.
                            for (int j = 0; j < GameManager.current.m_dataJson.Buildings.Count; j++)
                            {
                                if (GameManager.current.m_dataJson.Buildings[j].SlotName == gameObject.name)
                                {
                                    m_cardRef.m_buildingInfo = GameManager.current.m_dataJson.Buildings[j];
                                    m_cardRef.m_buildingInfo.CardDetails = m_cardRef.m_cardInfo;
                                    m_cardRef.m_buildingInfo.SlotDistrict = m_district;

                                    // Placing into a StartUp slot calls ModifyCardCost for this
                                    // card id with -1 in each of its three arguments.
                                    if(m_cardRef.m_buildingInfo.SlotDistrict == "StartUp")
                                    {
                                        GameManager.current.ModifyCardCost(m_cardRef.m_buildingInfo.CardDetails.Id, -1, -1, -1);
                                    }

                                    // The multiplier badge shows for Social slots once
                                    // WheelFortune is at or above DONATIONS, or when the card's
                                    // main allegiance equals the WheelFortune value; otherwise it
                                    // is hidden.
                                    if (m_cardRef.m_buildingInfo.SlotDistrict == "Social" && GameManager.current.m_dataJson.WheelFortune >= (int)SocialType.DONATIONS)
                                    {
                                        m_cardRef.m_multiplier.SetActive(true);
                                    }
                                    else if (m_cardRef.m_buildingInfo.CardDetails.MainAllegiance == GameManager.current.m_dataJson.WheelFortune)
                                    {
                                        m_cardRef.m_multiplier.SetActive(true);
                                    }
                                    else
                                    {
                                        m_cardRef.m_multiplier.SetActive(false);
                                    }
                                }
                            }

                            if (_ultimateInvest)
                            {
                                Debug.Log("PlaceCard Card");

                                // Adds one investor entry per unit of build price, all with this
                                // player's name, so a price of 3 adds three entries. The record is
                                // then marked completed and passed to OnBuildingCompleted.
                                for (int j = 0; j < GameManager.current.GetPriceToBuild(m_cardRef.m_buildingInfo.CardDetails.Id); j ++)
                                {
                                    m_cardRef.m_buildingInfo.BuildingInvestors.Add(Player.current.m_playerName);
                                }
                                m_cardRef.m_buildingInfo.Completed = 1;
                                GameManager.current.OnBuildingCompleted(m_cardRef.m_buildingInfo);

                                m_cardRef.UpdateUltimateBuildingCompletion();

                                GameManager.current.m_actionLocked = true;
                            }
                            else
                            {
                                m_cardRef.investContruction(false, isDI);
                            }

                            PlayerStatsUIPanel.current.UpdateDisplay();
                            // Unchecks the Toggle found on the card's parent chain, before the
                            // card is moved under the slot.
                            CardPool.current.m_pool[i].GetComponentInParent<Toggle>().isOn = false;
                            GameManager.current.m_cardPlace += 1;

                            // SetParent keeps world scale by default, which would alter localScale
                            // under the slot, so the scale is saved first and restored after the
                            // move.
                            Vector3 _currentScale = CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale;

                            CardPool.current.m_pool[i].transform.SetParent(gameObject.transform);
                            // First sibling makes the card child 0, which TeardownUpdate and
                            // TeardownStartUp read as the slot's card.
                            CardPool.current.m_pool[i].transform.SetAsFirstSibling();

                            CardPool.current.m_pool[i].GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                            CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale = _currentScale;
                            // The card leaves the pool list only after the last use of index i.
                            CardPool.current.m_pool.Remove(CardPool.current.m_pool[i]);

                            m_cardRef.m_infoUI.SetActive(false);
                            m_cardRef.m_buildingUI.SetActive(true);

                            m_cardRef.buildingPanel_On(isDI);

                            // Fixed 100 by 100 size for the building view.
                            m_cardRef.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);

                            if (_ultimateInvest)
                            {
                                Player.current.UpdateIncomeBasedOnBuilding();
                                Player.current.UpdateAllegiancesCount();

                                GameManager.current.UpdateStatsUIDisplay();
                                Debug.Log("This is Place Card");
                            }

                            // Cards listed in protectedCards start with a BARRIERS status on their
                            // record.
                            if (GameManager.current.m_dataJson.protectedCards.Contains(m_cardRef.m_cardInfo.Id))
                            {
                                Status newStatus = new Status(StatusType.BARRIERS, new StatusTarget(StatusTargetType.BUILDING, m_cardRef.m_cardInfo.Id.ToString()), null);
                                m_cardRef.m_buildingInfo.AddStatus(newStatus);
                            }

                            m_cardRef.UI_UpdateInvestorDistribution();
                            Dictionary<string, string> newLogMessage = new Dictionary<string, string>();
                            // Locks the action and remembers the card, so a later click can only
                            // re-place this same card through the lock check above.
                            GameManager.current.m_actionLocked = true;
                            GameManager.current.m_lockedCard = m_cardRef;
                            m_cardRef.m_selected = false;

                            newLogMessage["gameName"] = GameManager.current.m_gameName;
                            newLogMessage["logString"] = Player.current.m_veryOwnPlayer.PlayerName + " - Build: " + m_cardRef.m_cardInfo.Name + " - Slot: " + this.name;
                            
                            // A record that is already completed, as after an Ultimate build,
                            // refreshes the completion view and appends " - Completed" to the log
                            // line.
                            if (m_cardRef.m_buildingInfo.Completed == 1)
                            {
                                m_cardRef.UpdateBuildingCompletion(false);
                                newLogMessage["logString"] += " - Completed";
                                Debug.Log("This is Place Card");
                            }

                            if (SocketManager.current.m_socketConnected)
                            {
                                SocketManager.current.m_socket.Emit("LogToFile", new JSONObject(newLogMessage));
                                Debug.Log("This is Place Card");
                            }

                            // Starts the GameManager's repeating EndActionGlow at once and then
                            // every second; m_glowStarted keeps it from being scheduled twice.
                            if (!GameManager.current.m_glowStarted)
                            {
                                GameManager.current.InvokeRepeating("EndActionGlow", 0, 1f);
                                GameManager.current.m_glowStarted = true;
                                Debug.Log("This is Place Card");
                            }

                            return;
                        }
                    }
                    // Reached when no pool card is selected. Plays the invalid sound and, unless
                    // an animation is already running, punches the five blueprint slots found by
                    // name. All five tweens last 0.5 s, so resetting canBlink from the last one
                    // frees the next round once they end.
                    SFXManagerGamePlay.current.InvalidActionSFX();

                    if(canBlink)
                    {
                        Debug.Log("This is Place Card");
                        canBlink = false;
                        GameObject.Find("BlueprintSlot05").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot04").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot03").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot02").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot01").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1).OnComplete(resetBlink);
                    }
                }
            }
        }
        // Reached only through the fall-through cases listed above; every successful path returns
        // earlier.
        GameManager.current.powerUsedEndTurn();
        return;
    }

    void resetBlink()
    {
        canBlink = true;
    }

    /// <summary>
    /// Rebinds the card already referenced by m_cardRef, looked up in the pool by GameObject name,
    /// and rebuilds it from the slot's building record. Nothing happens when m_cardRef is null or
    /// no pool object has that name. Unlike SetupBuilding it does not use the selected flag or call
    /// refreshBuildingSprite.
    /// </summary>
    public void SetupBuilding_Force()
    {
        if (m_cardRef == null)
        {
            return;
        }

        for (int i = 0; i < CardPool.current.m_pool.Count; i++)
        {
            string obj_name = CardPool.current.m_pool[i].gameObject.name;
            Debug.Log($"{obj_name} {m_cardRef.name} xxx Force Setup Building");
            if (obj_name == m_cardRef.name)
            {
                Debug.Log(obj_name + " xxx Force Setup Building");
                m_cardRef = CardPool.current.m_pool[i].GetComponent<CardScript>();
                m_cardRef.m_teardownComplete = false;
                // m_teardownPanelIndex takes the matching record's index in Buildings; the
                // teardown checks below use it to pick a panel.
                for (int j = 0; j < GameManager.current.m_dataJson.Buildings.Count; j++)
                {
                    if (GameManager.current.m_dataJson.Buildings[j].SlotName == gameObject.name)
                    {
                        m_cardRef.m_teardownPanelIndex = j;
                        Debug.Log("Set Building Info");
                        m_cardRef.m_buildingInfo = GameManager.current.m_dataJson.Buildings[j];
                        m_cardRef.m_cardInfo = GameManager.current.m_dataJson.Buildings[j].CardDetails;
                        m_cardRef.m_buildingInfo.SlotDistrict = m_district;
                        if (m_cardRef.m_buildingInfo.SlotDistrict == "Social" && GameManager.current.m_dataJson.WheelFortune >= (int)SocialType.DONATIONS)
                        {
                            m_cardRef.m_multiplier.SetActive(true);
                        }
                        else if (m_cardRef.m_buildingInfo.CardDetails.MainAllegiance == GameManager.current.m_dataJson.WheelFortune)
                        {
                            m_cardRef.m_multiplier.SetActive(true);
                        }
                        else
                        {
                            m_cardRef.m_multiplier.SetActive(false);
                        }
                        // Any BARRIERS status on the record shows the building's barrier object;
                        // nothing here hides it again.
                        foreach (Status status in GameManager.current.m_dataJson.Buildings[j].statuses)
                        {
                            if (status.m_statusType == StatusType.BARRIERS)
                                m_cardRef.buildingBarrier.SetActive(true);
                        }

                        // The _onDB fields get the same record and card details that were just
                        // assigned.
                        m_cardRef.m_buildingInfo_onDB = GameManager.current.m_dataJson.Buildings[j];
                        m_cardRef.m_cardInfo_onDB = GameManager.current.m_dataJson.Buildings[j].CardDetails;
                    }
                }

                // Same scale-preserving reparent as in PlaceCard, making the card child 0.
                Vector3 _currentScale = CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale;

                CardPool.current.m_pool[i].transform.SetParent(gameObject.transform);
                CardPool.current.m_pool[i].transform.SetAsFirstSibling();

                CardPool.current.m_pool[i].GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale = _currentScale;
                CardPool.current.m_pool.Remove(CardPool.current.m_pool[i]);

                m_cardRef.gameObject.SetActive(true);

                m_cardRef.m_infoUI.SetActive(false);
                m_cardRef.m_buildingUI.SetActive(true);

                m_cardRef.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);

                m_cardRef.m_selected = false;
                // Only completed records initialize their statuses and get completion, power icon
                // and teardown handling; unfinished ones go straight to the text and construction
                // refresh.
                if (m_cardRef.m_buildingInfo.Completed == 1)
                {
                    foreach (Status status in m_cardRef.m_buildingInfo.statuses)
                    {
                        status.Initialize();
                    }

                    m_cardRef.UpdateBuildingCompletion(false);
                    m_cardRef.AddBuildingPowerIcon();

                    // TearDownInProgress == 1 shows the teardown icon and tries to seat the
                    // replacement card in the teardown panel; any other value hides the icon.
                    if (m_cardRef.m_buildingInfo.TearDownInProgress == 1)
                    {
                        Debug.Log($"{obj_name} xxx Force Setup Building");
                        m_cardRef.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(true);
                        for (int j = 0; j < CardPool.current.m_pool.Count; j++)
                        {
                            Debug.Log($"{obj_name} xxx Force Setup Building");
                            // The search stops at once when the record is not replacing, leaving
                            // the panel to the fallback check below.
                            if (!m_cardRef.m_buildingInfo.isReplacing()) break;
                            Debug.Log($"{obj_name} xxx Force Replace Building xxx {CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Name}");
                            if (CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Name == m_cardRef.m_buildingInfo.TearDownReplacementCard.Name)
                            {
                                m_cardRef.m_replacementBuilding = CardPool.current.m_pool[j];

                                int slotIndex = 0;
                                // The panel index is this slot's position in m_slots; the last
                                // name match wins, and 0 is used when none matches.
                                for (int k = 0; k < GameManager.current.m_slots.Length; k++)
                                {
                                    if (GameManager.current.m_slots[k].name == gameObject.name)
                                    {
                                        slotIndex = k;
                                    }
                                }

                                // The replacement is shown in the panel's third child at offset
                                // (-10, 5) and 0.6 scale, then taken out of the pool; break stops
                                // before the shifted list is read again.
                                CardPool.current.m_pool[j].transform.SetParent(GameManager.current.m_tearDownPanels[slotIndex].transform.GetChild(2).transform);
                                CardPool.current.m_pool[j].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                                CardPool.current.m_pool[j].GetComponent<RectTransform>().localScale = new Vector3(.6f, .6f, .6f);
                                CardPool.current.m_pool[j].SetActive(true);
                                CardPool.current.RemoveFromPool(CardPool.current.m_pool[j]);

                                GameManager.current.m_tearDownPanels[slotIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                                break;
                            }
                        }

                        // An empty third child means no replacement card is on display yet.
                        // StartUp slots only refresh the panel; other slots search the pool by the
                        // replacement card's name.
                        if (GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).childCount == 0)
                        {
                            if (m_cardRef.m_buildingInfo.SlotDistrict.Contains("StartUp"))
                            {
                                GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                            }
                            else
                            {
                                bool foundTeardown = false;
                                for (int j = 0; j < CardPool.current.m_pool.Count; j++)
                                {
                                    if (CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Name == m_cardRef.m_buildingInfo.TearDownReplacementCard.Name)
                                    {
                                        m_cardRef.m_replacementBuilding = CardPool.current.m_pool[j];
                                        CardPool.current.m_pool[j].transform.SetParent(GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).transform);
                                        CardPool.current.m_pool[j].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                                        CardPool.current.m_pool[j].GetComponent<RectTransform>().localScale = new Vector3(.6f, .6f, .6f);
                                        CardPool.current.m_pool[j].SetActive(true);
                                        CardPool.current.RemoveFromPool(CardPool.current.m_pool[j]);

                                        GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                                        foundTeardown = true;
                                        break;
                                    }
                                }
                                if(foundTeardown)
                                {
                                    Debug.Log(m_cardRef.m_buildingInfo.TearDownReplacementCard.Name + " teardown not found :" + foundTeardown.ToString());
                                }
                            }

                            
                        }
                        else
                        {
                            // A replacement is already on display, so only the panel is refreshed.
                            GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                        }
                    }
                    else
                    {
                        m_cardRef.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(false);
                    }
                }

                // The text, investor and construction refreshes run for every rebound card,
                // completed or not.
                m_cardRef.UpdateBuildingAllegianceText();
                m_cardRef.UpdateBuildingIncomeText();

                m_cardRef.UI_UpdateInvestorDistribution();
                m_cardRef.CheckConstruction();
            }
        }
    }

    /// <summary>
    /// Same rebuild as SetupBuilding_Force, but the card comes from the pool's selected flag
    /// instead of m_cardRef, and the sprite is refreshed at the end. The loop keeps going after a
    /// match, so any further selected card it reaches is also moved here and replaces m_cardRef.
    /// </summary>
    public void SetupBuilding()
    {
        for (int i = 0; i < CardPool.current.m_pool.Count; i++)
        {
            if (CardPool.current.m_pool[i].GetComponent<CardScript>().m_selected)
            {
                string obj_name = CardPool.current.m_pool[i].gameObject.name;
                m_cardRef = CardPool.current.m_pool[i].GetComponent<CardScript>();
                m_cardRef.m_teardownComplete = false;
                for (int j = 0; j < GameManager.current.m_dataJson.Buildings.Count; j++)
                {
                    if (GameManager.current.m_dataJson.Buildings[j].SlotName == gameObject.name)
                    {
                        // The record's index in Buildings picks the teardown panel in the checks
                        // below.
                        m_cardRef.m_teardownPanelIndex = j;
                        m_cardRef.m_buildingInfo = GameManager.current.m_dataJson.Buildings[j];
                        m_cardRef.m_cardInfo = GameManager.current.m_dataJson.Buildings[j].CardDetails;
                        m_cardRef.m_buildingInfo.SlotDistrict = m_district;
                        if (m_cardRef.m_buildingInfo.SlotDistrict == "Social" && GameManager.current.m_dataJson.WheelFortune >= (int)SocialType.DONATIONS)
                        {
                            m_cardRef.m_multiplier.SetActive(true);
                        }
                        else if (m_cardRef.m_buildingInfo.CardDetails.MainAllegiance == GameManager.current.m_dataJson.WheelFortune)
                        {
                            m_cardRef.m_multiplier.SetActive(true);
                        }
                        else
                        {
                            m_cardRef.m_multiplier.SetActive(false);
                        }
                        foreach (Status status in GameManager.current.m_dataJson.Buildings[j].statuses)
                        {
                            if (status.m_statusType == StatusType.BARRIERS)
                                m_cardRef.buildingBarrier.SetActive(true);
                        }

                        m_cardRef.m_buildingInfo_onDB = GameManager.current.m_dataJson.Buildings[j];
                        m_cardRef.m_cardInfo_onDB = GameManager.current.m_dataJson.Buildings[j].CardDetails;
                    }
                }


                // Saves the scale before SetParent and restores it after, as in PlaceCard.
                Vector3 _currentScale = CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale;

                CardPool.current.m_pool[i].transform.SetParent(gameObject.transform);
                CardPool.current.m_pool[i].transform.SetAsFirstSibling();

                CardPool.current.m_pool[i].GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale = _currentScale;
                CardPool.current.m_pool.Remove(CardPool.current.m_pool[i]);

                m_cardRef.gameObject.SetActive(true);

                m_cardRef.m_infoUI.SetActive(false);
                m_cardRef.m_buildingUI.SetActive(true);

                m_cardRef.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);

                m_cardRef.m_selected = false;
                // Statuses, completion view, power icon and teardown display are handled only for
                // completed records.
                if (m_cardRef.m_buildingInfo.Completed == 1)
                {
                    foreach (Status status in m_cardRef.m_buildingInfo.statuses)
                    {
                        status.Initialize();
                    }

                    m_cardRef.UpdateBuildingCompletion(false);
                    m_cardRef.AddBuildingPowerIcon();

                    if (m_cardRef.m_buildingInfo.TearDownInProgress == 1)
                    {
                        m_cardRef.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(true);

                        for (int j = 0; j < CardPool.current.m_pool.Count; j++)
                        {
                            // Same early stop when the record is not replacing.
                            if (!m_cardRef.m_buildingInfo.isReplacing()) break;
                            if (CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Name == m_cardRef.m_buildingInfo.TearDownReplacementCard.Name)
                            {
                                m_cardRef.m_replacementBuilding = CardPool.current.m_pool[j];

                                int slotIndex = 0;
                                for(int k = 0; k < GameManager.current.m_slots.Length; k++)
                                {
                                    if (GameManager.current.m_slots[k].name == gameObject.name)
                                    {
                                        slotIndex = k;
                                    }
                                }

                                CardPool.current.m_pool[j].transform.SetParent(GameManager.current.m_tearDownPanels[slotIndex].transform.GetChild(2).transform);
                                CardPool.current.m_pool[j].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                                CardPool.current.m_pool[j].GetComponent<RectTransform>().localScale = new Vector3(.6f, .6f, .6f);
                                CardPool.current.m_pool[j].SetActive(true);
                                CardPool.current.RemoveFromPool(CardPool.current.m_pool[j]);

                                GameManager.current.m_tearDownPanels[slotIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                                break;
                            }
                        }

                        // No replacement on display yet: StartUp slots only refresh the panel,
                        // others search the pool by name.
                        if (GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).childCount == 0)
                        {
                            if (m_cardRef.m_buildingInfo.SlotDistrict.Contains("StartUp"))
                            {
                                GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                            }
                            else
                            {
                                for (int j = 0; j < CardPool.current.m_pool.Count; j++)
                                {
                                    if (CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Name == m_cardRef.m_buildingInfo.TearDownReplacementCard.Name)
                                    {
                                        m_cardRef.m_replacementBuilding = CardPool.current.m_pool[j];
                                        CardPool.current.m_pool[j].transform.SetParent(GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).transform);
                                        CardPool.current.m_pool[j].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                                        CardPool.current.m_pool[j].GetComponent<RectTransform>().localScale = new Vector3(.6f, .6f, .6f);
                                        CardPool.current.m_pool[j].SetActive(true);
                                        CardPool.current.RemoveFromPool(CardPool.current.m_pool[j]);

                                        GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                                        break;
                                    }
                                }
                            }

                            
                        }
                        else
                        {
                            GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                        }
                    }
                    else
                    {
                        m_cardRef.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(false);
                    }
                }

                m_cardRef.UpdateBuildingAllegianceText();
                m_cardRef.UpdateBuildingIncomeText();

                m_cardRef.UI_UpdateInvestorDistribution();
                m_cardRef.CheckConstruction();
                // Only this variant refreshes the building sprite.
                m_cardRef.refreshBuildingSprite();
            }
        }
    }

    /// <summary>
    /// Refreshes the card already bound to this slot from the current record with the same
    /// SlotName, so m_cardRef must be set before the call. The old record's statuses are disabled
    /// and the new record's statuses initialized, which moves their effects to the new record.
    /// Faction powers stored on the slot are copied onto the card here.
    /// </summary>
    public void UpdateBuilding()
    {
        var BP_Database = BlueprintDatabase.instance.m_deckJson;
        for (int i = 0; i < GameManager.current.m_dataJson.Buildings.Count; i++)
        {
            if (GameManager.current.m_dataJson.Buildings[i].SlotName == gameObject.name)
            {
                string obj_name = GameManager.current.m_dataJson.Buildings[i].SlotName;
                m_cardRef.m_teardownPanelIndex = i;

                bool needToGlow = false;
                if (m_cardRef.m_buildingInfo != null)
                {
                    if (m_cardRef.m_buildingInfo.Completed != GameManager.current.m_dataJson.Buildings[i].Completed)
                        needToGlow = true;
                }

                // The old record's statuses are disabled while m_cardRef still reaches them; after
                // the reassignment below it no longer does.
                if (m_cardRef.m_buildingInfo != null)
                foreach (var status in m_cardRef.m_buildingInfo.statuses)
                {
                    status.Disable();
                }

                m_cardRef.m_buildingInfo = GameManager.current.m_dataJson.Buildings[i];
                m_cardRef.m_cardInfo = GameManager.current.m_dataJson.Buildings[i].CardDetails;
                m_cardRef.m_buildingInfo.SlotDistrict = m_district;
                if (m_cardRef.m_buildingInfo.SlotDistrict == "Social" && GameManager.current.m_dataJson.WheelFortune >= (int)SocialType.DONATIONS)
                {
                    m_cardRef.m_multiplier.SetActive(true);
                }
                else if (m_cardRef.m_buildingInfo.CardDetails.MainAllegiance == GameManager.current.m_dataJson.WheelFortune)
                {
                    m_cardRef.m_multiplier.SetActive(true);
                }
                else
                {
                    m_cardRef.m_multiplier.SetActive(false);
                }

                m_cardRef.m_selected = false;

                // Every status of the new record is initialized, completed or not, and a BARRIERS
                // status also shows the building barrier.
                foreach (Status status in GameManager.current.m_dataJson.Buildings[i].statuses)
                {
                    status.Initialize();
                    if (status.m_statusType == StatusType.BARRIERS)
                    {
                        m_cardRef.buildingBarrier.SetActive(true);
                    }
                }

                // BLUE faction power on the slot is copied to the card once. The ContainsKey check
                // on the card's list keeps the doubling from running again while the entry is
                // there, so blue victory points of 3 become 6 on the first refresh only.
                if(factionPower.ContainsKey(FactionPowerTypes.BLUE) && !m_cardRef.factionPowerList.ContainsKey(FactionPowerTypes.BLUE))
                {
                    m_cardRef.factionPowerList.Add(FactionPowerTypes.BLUE, factionPower[FactionPowerTypes.BLUE]);
                    m_cardRef.m_cardInfo.AllegiancesVictoryPoint[(int)AllegianceType.BLUE] = m_cardRef.m_cardInfo.AllegiancesVictoryPoint[(int)AllegianceType.BLUE] * 2;
                }
                
                if (m_cardRef.m_buildingInfo.Completed == 1)
                {
                    m_cardRef.UpdateBuildingCompletion(false);
                    // BROWN is copied only once the building is completed, and it changes no
                    // points here.
                    if (factionPower.ContainsKey(FactionPowerTypes.BROWN) && !m_cardRef.factionPowerList.ContainsKey(FactionPowerTypes.BROWN))
                    {
                        m_cardRef.factionPowerList.Add(FactionPowerTypes.BROWN, factionPower[FactionPowerTypes.BROWN]);
                    }

                    if (m_cardRef.m_buildingInfo.TearDownInProgress == 1)
                    {
                        m_cardRef.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(true);

                        // No replacement on display yet: StartUp slots only refresh the panel,
                        // others search the pool by the replacement card's name.
                        if (GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).childCount == 0)
                        {
                            if (m_cardRef.m_buildingInfo.SlotDistrict.Contains("StartUp"))
                            {
                                GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                            }
                            else
                            {
                                for (int j = 0; j < CardPool.current.m_pool.Count; j++)
                                {
                                    if (CardPool.current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Name == m_cardRef.m_buildingInfo.TearDownReplacementCard.Name)
                                    {
                                        m_cardRef.m_replacementBuilding = CardPool.current.m_pool[j];
                                        CardPool.current.m_pool[j].transform.SetParent(GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).transform);
                                        CardPool.current.m_pool[j].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                                        CardPool.current.m_pool[j].GetComponent<RectTransform>().localScale = new Vector3(.6f, .6f, .6f);
                                        CardPool.current.m_pool[j].SetActive(true);
                                        CardPool.current.RemoveFromPool(CardPool.current.m_pool[j]);

                                        GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                                        break;
                                    }
                                }
                            }
                            
                        }
                        else
                        {
                            GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].UpdateDisplay(m_cardRef.m_buildingInfo);
                        }
                    }
                    else
                    {
                        m_cardRef.transform.Find("Building").Find("TeardownIcon").gameObject.SetActive(false);
                    }
                }
                // RefreshFactionUI and UpdateCardDetails run for each matching record, after the
                // faction entries above are in place.
                m_cardRef.RefreshFactionUI(true);
                m_cardRef.UpdateCardDetails();
            }
        }

        // These final refreshes run even when no record matched, using m_cardRef as it stands.
        m_cardRef.UpdateBuildingAllegianceText();
        m_cardRef.UpdateBuildingIncomeText();

        m_cardRef.UI_UpdateInvestorDistribution();
        m_cardRef.CheckConstruction();
    }

    /// <summary>
    /// Finishes a teardown: the current card goes back to the pool, and a card for the given record
    /// takes its place as child 0. The new card is taken from the slot's teardown panel when one is
    /// shown there; otherwise it is searched in the pool by the record's card name.
    /// </summary>
    public void TeardownUpdate(BuildingJson building)
    {
        Debug.Log("Tear Down Update: " + gameObject.name);
        Debug.Log("Tear Down Update: " + m_cardRef);
        // The old record is marked not completed and its statuses disabled before the cards are
        // swapped.
        m_cardRef.m_buildingInfo.Completed = 0;
        // Here the panel index is this slot's position in m_slots, with the last name match
        // winning.
        for (int i = 0; i < GameManager.current.m_slots.Length; i++)
        {
            if (GameManager.current.m_slots[i].gameObject.name == gameObject.name)
            {
                m_cardRef.m_teardownPanelIndex = i;
            }
        }

        foreach(Status status in m_cardRef.m_buildingInfo.statuses)
        {
            status.Disable();
        }

        // Child 0 is the building card because every placement inserts it as first sibling. It is
        // hidden, switched back to its info view and returned to the pool.
        GameObject oldCard = transform.GetChild(0).gameObject;
        oldCard.SetActive(false);
        oldCard.GetComponent<CardScript>().m_buildingUI.SetActive(false);
        oldCard.GetComponent<CardScript>().m_infoUI.SetActive(true);
        CardPool.current.AddToPool(oldCard);

        if (GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).childCount == 0)
        {
            int poolIndex = -1;
            // No break, so the last pool card with a matching name is used; with none, no card is
            // seated and m_cardRef is left as it was.
            for (int i = 0; i < CardPool.current.m_pool.Count; i++)
            {
                if (CardPool.current.m_pool[i].GetComponent<CardScript>().m_cardInfo.Name == building.CardDetails.Name)
                {
                    poolIndex = i;
                }
            }
            if (poolIndex != -1)
            {
                GameObject newCard = CardPool.current.m_pool[poolIndex];
                CardPool.current.RemoveFromPool(newCard);

                newCard.transform.SetParent(transform);
                newCard.transform.SetAsFirstSibling();

                newCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                // Unlike PlaceCard, position and scale are set outright rather than preserved.
                newCard.GetComponent<RectTransform>().localScale = Vector3.one;

                newCard.GetComponent<CardScript>().m_buildingUI.SetActive(true);
                newCard.GetComponent<CardScript>().m_infoUI.SetActive(false);
                newCard.SetActive(true);

                m_cardRef = newCard.GetComponent<CardScript>();
                m_cardRef.m_buildingInfo = building;
                m_cardRef.m_cardInfo = building.CardDetails;
                m_cardRef.m_buildingInfo.SlotDistrict = m_district;
            }
        }
        else
        {
            // The card already shown in the panel's third child becomes the new building.
            GameObject newCard = GameManager.current.m_tearDownPanels[m_cardRef.m_teardownPanelIndex].transform.GetChild(2).GetChild(0).gameObject;
            CardPool.current.RemoveFromPool(newCard);

            newCard.transform.SetParent(transform);
            newCard.transform.SetAsFirstSibling();

            // Resets the 0.6 scale and offset the card had in the teardown panel.
            newCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;

            newCard.GetComponent<CardScript>().m_buildingUI.SetActive(true);
            newCard.GetComponent<CardScript>().m_infoUI.SetActive(false);
            newCard.SetActive(true);

            m_cardRef = newCard.GetComponent<CardScript>();
            m_cardRef.m_buildingInfo = building;
            m_cardRef.m_cardInfo = building.CardDetails;
            m_cardRef.m_buildingInfo.SlotDistrict = m_district;
        }

        // Clears the distribution display of each panel whose slot name contains the new record's
        // SlotName; Contains can match more than one slot when one name is part of another.
        for (int i = 0; i < GameManager.current.m_slots.Length; i ++)
        {
            if (GameManager.current.m_slots[i].name.Contains(m_cardRef.m_buildingInfo.SlotName))
            {
                GameManager.current.m_tearDownPanels[i].DestroyDistributionDisplay();
            }
        }
        // Completion view, investor distribution, texts, construction state and player income are
        // refreshed for the new card, in that order.
        m_cardRef.UpdateBuildingCompletion(true);

        m_cardRef.UI_UpdateInvestorDistribution();
        m_cardRef.UpdateBuildingAllegianceText();
        m_cardRef.UpdateBuildingIncomeText();
        m_cardRef.CheckConstruction();

        Player.current.UpdateIncomeBasedOnBuilding();
    }

    /// <summary>
    /// Empties the slot without a replacement. The card goes back to the pool, its record is marked
    /// not completed, and m_cardRef is cleared last because the earlier steps still read the record
    /// through it. A slot with five children holds no card and is left alone.
    /// </summary>
    public void TeardownStartUp()
    {
        if (transform.childCount == 5)
        {
            return;
        }

        GameObject oldCard = transform.GetChild(0).gameObject;
        oldCard.SetActive(false);
        oldCard.GetComponent<CardScript>().m_buildingUI.SetActive(false);
        oldCard.GetComponent<CardScript>().m_infoUI.SetActive(true);
        CardPool.current.AddToPool(oldCard);

        // Same distribution-display cleanup as TeardownUpdate, matched by the record's SlotName.
        for (int i = 0; i < GameManager.current.m_slots.Length; i++)
        {
            if (GameManager.current.m_slots[i].name.Contains(m_cardRef.m_buildingInfo.SlotName))
            {
                GameManager.current.m_tearDownPanels[i].DestroyDistributionDisplay();
            }
        }
        m_cardRef.m_buildingInfo.Completed = 0;
        m_cardRef.UpdateBuildingCompletion(true);
        Player.current.UpdateIncomeBasedOnBuilding();
        this.m_cardRef = null;
    }

    /// <summary>
    /// Shows the custom cursor only over an empty slot and not while TurnBlock is active; over
    /// occupied slots the cursor is left as it is.
    /// </summary>
    public void OnMouseEnter()
    {
        if(GameManager.current.TurnBlock.activeSelf)
        {
            return;
        }

        if(m_cardRef != null)
        {
            return;
        }

        Cursor.SetCursor(cursorTexture, hotSpot, cursorMode);
    }

    public void OnMouseExit()
    {
        // Unlike OnMouseEnter, this tolerates a missing GameManager or TurnBlock and then still
        // resets the cursor.
        if (GameManager.current != null && GameManager.current.TurnBlock != null)
        {
            if (GameManager.current.TurnBlock.activeSelf)
            {
                return;
            }
        }
        

        if (m_cardRef != null)
        {
            return;
        }

        // A null texture restores the default cursor.
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }

    public string DebugString()
    {
        return gameObject.name;
    }

    /// <summary>
    /// Removes the first matching entry only and does not call Disable, which CleanUpStatus does.
    /// </summary>
    public void RemoveStatus(Status status)
    {
        slotStatuses.Remove(status);
    }

    /// <summary>
    /// Occupied slots defer to the card and stay clickable unless barrier mode is on and the
    /// building barrier is visible: active with the barrier visible gives false, and every other
    /// combination gives true.
    /// </summary>
    public void SetBarriersModeActive(bool isActive)
    {
        if (m_cardRef != null)
        {
            m_cardRef.SetBarriersModeActiveBuilding(isActive);
            m_button.interactable = (!isActive || !m_cardRef.buildingBarrier.activeInHierarchy);
        }
        else
        {
            if (isActive)
            {
                bool _selectButton = true;
                // Expects a record whose SlotName equals this object's name. A BARRIERS or
                // MARTIALII status on it disables the button and hides the arrow; otherwise the
                // slot becomes selectable and shows the arrow.
                foreach (Status status in GameManager.current.m_dataJson.Buildings.Find(x => x.SlotName == gameObject.name).statuses)
                {
                    if (status.m_statusType == StatusType.BARRIERS)
                        _selectButton = false;
                    if (status.m_statusType == StatusType.MARTIALII)
                        _selectButton = false;
                }
                if (_selectButton == false)
                {
                    m_button.interactable = false;
                    arrowObject.SetActive(false);
                }
                else
                {
                    m_button.interactable = true;
                    arrowObject.SetActive(true);
                }
            }
            else
            {
                // Leaving barrier mode re-enables the button and hides the arrow on empty slots.
                m_button.interactable = true;
                arrowObject.SetActive(false);
            }   
        }
    }

    /// <summary>
    /// Each status is disabled before the list drops it.
    /// </summary>
    public void CleanUpStatus()
    {
        foreach (var status in slotStatuses)
        {
            status.Disable();
        }

        slotStatuses.Clear();
    }

    /// <summary>
    /// Initializes the status before storing it; there is no duplicate check, so adding the same
    /// status twice stores it twice.
    /// </summary>
    public void UpdateStatus(Status inputStatus)
    {
        inputStatus.Initialize();
        slotStatuses.Add(inputStatus);
    }

    /// <summary>
    /// Makes this slot the only faction-power selection. Every slot is reset first (arrows shown,
    /// confirm buttons and markers hidden, shared overlays hidden), then this slot hides its arrow
    /// and shows its confirm button if occupied, or its marker if empty. The selected flag only
    /// affects empty slots.
    /// </summary>
    public void BtnFaction_FPSelection(bool selected)
    {
        foreach(var slot in GameManager.current.m_slots)
        {
            if(slot.m_cardRef != null)
            {
                slot.m_cardRef.buildingArrowF.GetComponent<Image>().enabled = true;
                slot.m_cardRef.btn_SlotConfirm.SetActive(false);
                GameManager.current.SelectedSlotBuildingFP.gameObject.SetActive(false);
            }
            else
            {
                slot.selectedlocation.SetActive(false);
                GameManager.current.SelectedSlotFP.gameObject.SetActive(false);
                slot.ArrowF.GetComponent<Image>().enabled = true;
            }
        }

        if (m_cardRef != null)
        {
            m_cardRef.buildingArrowF.GetComponent<Image>().enabled = false;
            m_cardRef.btn_SlotConfirm.SetActive(true);
        }
        else
        {
            // While the marker is active, Update places the overlay on it and hands its click
            // event to ConfirmFP.
            selectedlocation.SetActive(selected);
            ArrowF.GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Passes this slot to FactionManager to confirm it as the chosen location.
    /// </summary>
    public void BtnFaction_ConfirmLocation()
    {
        FactionManager.instance.confirmCardHandler(this);
    }
}
