/*
 * Drives one card object that can be shown as a blueprint card or as a building in a board slot,
 * and keeps its cost, income, allegiance and investor displays in step with m_cardInfo and
 * m_buildingInfo. A click goes through holdAction or BuildingClicked into one of four paths:
 * construction, a DI upgrade, teardown (slots whose name contains StartUp) or replacement (Social,
 * Popularity, Ultimate). Each path appends player names to an investor list, charging gold unless
 * a loan pads it, until the count reaches GetPriceToBuild. Those lists are ranked into leader,
 * vice and participants for the investor panel. Every investment locks actions to this card
 * through GameManager.current, and at end of turn the building data is written back into
 * m_dataJson.Buildings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.Networking;
using TMPro;

/// <summary>
/// Each card object carries one instance. The same component serves a blueprint card held in
/// CardPool and a building placed under a slot, and m_buildingUI and m_infoUI are toggled to show
/// one face or the other, as replace does when it moves a pool card into a slot.
/// </summary>
[System.Serializable]
public class CardScript : MonoBehaviour
    {
        /// <summary>
        /// Set to the card Id as text in UpdateCardDetails and used to build the GameObject's name.
        /// </summary>
        public string myCardName;
        public CardJson m_cardInfo; // This is all the card's information
        public CardJson m_cardInfo_onDB; // This is all the card's information stored on Database
        public BuildingJson m_buildingInfo; // This keeps track of player investment for this card and the slot
        /// <summary>
        /// ResetInvestorDistribution rebuilds BuildingInvestors as a new copy of this object's
        /// list, so later investments do not alter the snapshot. When this object is null, or its
        /// list is missing or empty, the current investors are cleared instead.
        /// </summary>
        public BuildingJson m_buildingInfo_onDB; // This keeps track of previous step player investment for undo

        public Text[] m_buildingAllegiancesText;
        public Text m_buildingCostText;
        public Text m_buildingIncomeText;

        public Transform m_investorDistributionPanel;
        public Transform m_teardownDistributionPanel;
        public Transform m_teardownReplacementDistributionPanel;
        /// <summary>
        /// Rebuilt on each UpdateCardDetails call from investorPanel.iconList, so it mirrors the
        /// panel's icon objects rather than accumulating them.
        /// </summary>
        public List<GameObject> m_investmentBoxes;

        public GameObject m_multiplier;
        public GameObject m_teardownIcon;
        public GameObject m_slotOutline;
        public GameObject m_blueprintImage;

        public InvestorDistributionManager investorPanel;
        public Text m_nameText;
        /// <summary>
        /// Parallel to m_buildingAllegiancesText, m_allegianceChangeIcons and
        /// m_cardInfo.AllegiancesVictoryPoint. UpdateBuildingAllegianceText walks this array's
        /// length and uses the same index in the other three, so none of them may be shorter.
        /// </summary>
        public Text[] m_allegiancesText;
        public Image[] m_allegiancesIcon;
        public Image[] m_allegianceChangeIcons;
        public Text m_costText;
        public Text m_incomeText;
        public Image m_costIcon;
        public Image m_incomeIcon;
        public Image m_costChangeIcon;
        public Sprite m_upSprite;
        public Sprite m_downSprite;
        /// <summary>
        /// Cost text colours chosen by UpdateCostText: the first when the current price is below
        /// the blueprint's original price, the second when it is above. An unchanged price uses
        /// black.
        /// </summary>
        private readonly Color32 greenTextColor = new Color32(49, 83, 23, 255);
        private readonly Color32 purpleTextColor = new Color32(82, 8, 133, 255);

        public bool m_selected;
        public GameObject m_buildingUI;
        public GameObject m_infoUI;
        public Vector2 m_hotspot = Vector2.zero;
        public Texture2D m_tearDownCursorTexture;
        public Texture2D m_investCursorTexture;
        public CursorMode m_cursorMode = CursorMode.Auto;
        /// <summary>
        /// Index into GameManager.current.m_tearDownPanels and m_slots, found by matching the slot
        /// name. -1 means no panel has been chosen yet, and Update runs the auto-hide timer only
        /// while the value lies between 0 and 21.
        /// </summary>
        public int m_teardownPanelIndex = -1;
        public GameObject m_replacementBuilding;
        /// <summary>
        /// Set when a teardown or replacement finishes. The continue branches of Teardown and
        /// replace require it to be false, and ResetBackFromPurplePower clears it before rerunning
        /// Teardown.
        /// </summary>
        public bool m_teardownComplete;
        /// <summary>
        /// Raised when construction or a DI upgrade completes, and cleared in
        /// BuildingEndTurnUpdateDataJson. While it is set, teardown and replacement of this
        /// building are refused, so a building cannot be finished and demolished in the same turn.
        /// </summary>
        public bool m_buildingJustCompleted = false;
        /// <summary>
        /// Set when a replacement is attempted with no blueprint selected in CardPool, and cleared
        /// once one is picked. While it is set, the coin animation and the end-action glow are
        /// skipped.
        /// </summary>
        public bool m_teardownNeedReplacement = false;
        /// <summary>
        /// Guards the blueprint slot pulse in replace, so a new pulse cannot start until the last
        /// tween's OnComplete calls resetBlink.
        /// </summary>
        private bool canBlink = true;

        public UnityEvent endDaysEvent = new UnityEvent();
        public UnityEvent everyTurnEvent = new UnityEvent();

        public Sprite m_defaultDistributionSprite;
        public Animator m_animator;
        public Image m_buildingImage;
        public Sprite m_buildingSprite;
        public Animator m_completeMessage;
        public GameObject m_construction;
        /// <summary>
        /// Seconds since the teardown panel was shown. Teardown and replace zero it, and Update
        /// hides the panel once it passes 3 unless m_teardownPanelPermanent is set.
        /// </summary>
        public float m_teardownPanelCounter = 0.0f;
        public bool m_teardownPanelPermanent = false;
        public AudioSource InvestCoin;

        public GameObject statusIconPanel;
        public GameObject statusIconPrefab;
        public Sprite coupsIcon;
        public Sprite catDogIcon;
        public Sprite demokratiaIcon;

        public GameObject buildingBarrier;
        public GameObject buildingArrow;
        public GameObject cardBarrier;
        public GameObject cardArrow;
        public GameObject CardSelectedImg;

        // Faction Power New
        public GameObject buildingArrowF;
        public GameObject btn_BuildingConfirm;
        public GameObject btn_SlotConfirm;
        public GameObject selectedSlotImg;
        public GameObject selectedBuildingImg;
        public GameObject btn_BuildingSelect;
        public GameObject SlotPowerOn;
        public GameObject BarrierPower;
        public GameObject FactionPowerIcn;
        public GameObject IncomeIncrease;
        public GameObject IncomeBPX;
        public GameObject CostMartialIII;
        public Transform FactionPowerPanel;

        public Sprite EvilIcon; // sneaky
        public Sprite BuffIcon; // boost
        public Sprite TreeIcon; // eco
        public Sprite MoneyIcon; // deal
        public Sprite XIcon; // martial I
        public Sprite DownArrow; // sanctify
        public Sprite PurpleUp;

        /// <summary>
        /// Total investment units counted in UI_UpdateInvestorDistribution. Only investor names
        /// that match a player in m_dataJson.Players are counted.
        /// </summary>
        public int currentInvest = 0;
        public bool MartialIncrease = false;

        // Leader Card
        public string leaderR = "";
        public string viceR = "";
        public Dictionary<string, int> participantsR = new Dictionary<string, int>();
        private Dictionary<string, int> InvestorListR = new Dictionary<string, int>();
        public List<KeyValuePair<string, int>> orderedReplaceList = new List<KeyValuePair<string, int>>();
        // Teardown 
        public string leaderT = "";
        public string viceT = "";
        public Dictionary<string, int> participantsT = new Dictionary<string, int>();
        private Dictionary<string, int> InvestorListT = new Dictionary<string, int>();
        public List<KeyValuePair<string, int>> orderedTearDownList = new List<KeyValuePair<string, int>>();
        // Construct
        public string leader = "";
        public string vice = "";
        public Dictionary<string, int> participants = new Dictionary<string, int>();
        private Dictionary<string, int> InvestorList = new Dictionary<string, int>();
        public List<KeyValuePair<string, int>> orderedInvestorList = new List<KeyValuePair<string, int>>();

        /// <summary>
        /// Faction powers attached to this card, keyed by type. ResetBackFromPurplePower removes
        /// the PURPLE entry after undoing its loan.
        /// </summary>
        public Dictionary<FactionPowerTypes, string> factionPowerList = new Dictionary<FactionPowerTypes, string>();

        private void Start()
        {
            // RefreshFactionUI iterates m_buildingInfo.statuses, so m_buildingInfo must already be
            // assigned when the object starts.
            RefreshFactionUI(true);

            // FPw
            btn_BuildingConfirm.GetComponent<Button>().onClick.AddListener(GameManager.current.CloseFPConfirmBox);
            // Both confirm buttons get CloseFPConfirmBox as a listener, so the onClick events that
            // Update hands to ConfirmFP also close the confirm box.
            btn_SlotConfirm.GetComponent<Button>().onClick.AddListener(GameManager.current.CloseFPConfirmBox);
        }

        void Update()
        {
            // Auto-hide for this card's teardown panel. The timer runs every frame while an index
            // is set, and the panel is hidden once more than 3 seconds have passed, unless it was
            // pinned as permanent.
            if (m_teardownPanelIndex >= 0 && m_teardownPanelIndex <= 21)
            {
                m_teardownPanelCounter += Time.deltaTime;
                if (GameManager.current.m_tearDownPanels[m_teardownPanelIndex].gameObject.activeSelf && m_teardownPanelCounter > 3.0f && m_teardownPanelPermanent == false)
                {
                    GameManager.current.m_tearDownPanels[m_teardownPanelIndex].gameObject.SetActive(false);
                }
            }

            // Coin sound volume follows the SFX slider every frame, so slider changes apply
            // without a callback.
            InvestCoin.volume = GameManager.current.SFXSlider.value;

            // While this card's building confirm button is active, the shared SelectedBuildingFP
            // overlay is shown and moved to that button's screen position every frame, so it
            // follows camera movement.
            if (btn_BuildingConfirm != null && btn_BuildingConfirm.activeInHierarchy)
            {
                GameManager.current.SelectedBuildingFP.gameObject.SetActive(true);
                GameManager.current.SelectedBuildingFP.position = Camera.main.WorldToScreenPoint(btn_BuildingConfirm.transform.position);
                // Overlay scale is 550 divided by the camera's orthographic size, rounded to one
                // decimal. A size of 500 gives 1.1, and a size of 540 gives 1.0185, rounded to
                // 1.0, so zooming in enlarges the overlay.
                double getCamScale = 550 / Camera.main.orthographicSize;
                getCamScale = System.Math.Round(getCamScale, 1);
                GameManager.current.SelectedBuildingFP.localScale = new Vector3((float)getCamScale, (float)getCamScale, 1);
                // ConfirmFP's onClick is replaced by this button's onClick event, so pressing the
                // shared confirm runs whatever listeners this card's button carries.
                GameManager.current.ConfirmFP.GetComponent<Button>().onClick = btn_BuildingConfirm.GetComponent<Button>().onClick;
            }
            // Same tracking for the slot confirm button with the SelectedSlotBuildingFP overlay.
            // If both buttons are active, ConfirmFP ends up with the slot button's event because
            // this block runs second.
            if (btn_SlotConfirm != null && btn_SlotConfirm.activeInHierarchy)
            {
                GameManager.current.SelectedSlotBuildingFP.gameObject.SetActive(true);
                GameManager.current.SelectedSlotBuildingFP.position = Camera.main.WorldToScreenPoint(btn_SlotConfirm.transform.position);
                double getCamScale = 550 / Camera.main.orthographicSize;
                getCamScale = System.Math.Round(getCamScale, 1);
                GameManager.current.SelectedSlotBuildingFP.localScale = new Vector3((float)getCamScale, (float)getCamScale, 1);
                GameManager.current.ConfirmFP.onClick = btn_SlotConfirm.GetComponent<Button>().onClick;
            }
        }

        // This function updates all the UI related to the card's information
        public void UpdateCardDetails()
        {
            // Cleared first because the loop below appends every panel icon; without it each
            // refresh would duplicate the entries.
            m_investmentBoxes.Clear();
            myCardName = m_cardInfo.Id.ToString();
            m_nameText.text = m_cardInfo.Name;
            UpdateCostText();
            UpdateBuildingIncomeText();

            // The building cost text shows the current price from GameManager, which may differ
            // from the blueprint's original price.
            m_buildingCostText.text = GameManager.current.GetPriceToBuild(m_cardInfo.Id).ToString();

            // A blueprint card in the pool may have no building data, so the building income text
            // is filled only when m_buildingInfo exists.
            if (m_buildingInfo != null)
            {
                 m_buildingIncomeText.text = getDisplayIncome();
            }

            m_buildingImage.sprite = GameManager.current.getBuildingSprite(m_cardInfo.Id);
            selectedBuildingImg.GetComponent<Image>().sprite = m_buildingImage.sprite;
            selectedSlotImg.GetComponent<Image>().sprite = m_buildingImage.sprite;
            

            UpdateBuildingAllegianceText();

            // The panel is pointed at this card before updateUI, so the refresh reads this card's
            // data.
            investorPanel.mCard = this;
            investorPanel.updateUI();

            for (int i = 0; i < investorPanel.iconList.Count; ++i)
            {
                m_investmentBoxes.Add(investorPanel.iconList[i].gameObject);
            }


            // MainAllegiance is used as an index into GameManager's sprite lookups for both the
            // slot outline and the blueprint frame.
            m_slotOutline.GetComponent<Image>().sprite = GameManager.current.slotAllegiance[m_cardInfo.MainAllegiance];
            m_blueprintImage.GetComponent<Image>().sprite = GameManager.current.cardAllegiance[m_cardInfo.MainAllegiance];

            // Cards listed in protectedCards show the barrier on both faces. This method never
            // turns the barriers off for other cards.
            if (GameManager.current.m_dataJson.protectedCards.Contains(m_cardInfo.Id))
            {
                buildingBarrier.SetActive(true);
                cardBarrier.SetActive(true);
            }

            // The GameObject name carries the Id and the card name: Id 7 with name X becomes
            // "Card(Clone)7 X".
            gameObject.name = "Card(Clone)" + myCardName + " " + m_cardInfo.Name;
        }

        public void refreshBuildingSprite()
        {

            m_buildingImage.sprite = GameManager.current.getBuildingSprite(m_cardInfo.Id);
        }

        public void UpdateCostText()
        {
            // Compares the current price with the original blueprint price. With an original of 5,
            // a current price of 4 shows the down sprite in the green colour, 6 shows the up
            // sprite in purple, and 5 hides the icon and resets the text to black.
            int currentCost = GameManager.current.GetPriceToBuild(m_cardInfo.Id);
            int oriCost = BlueprintDatabase.instance.getOriPrice(m_cardInfo.Id);
            m_costText.text = currentCost.ToString();

            if (currentCost < oriCost)
            {
                m_costChangeIcon.gameObject.SetActive(true);
                m_costChangeIcon.sprite = m_downSprite;
                m_costText.color = greenTextColor;
            }
            else if (currentCost > oriCost)
            {
                m_costChangeIcon.gameObject.SetActive(true);
                m_costChangeIcon.sprite = m_upSprite;
                m_costText.color = purpleTextColor;
            }
            else
            {
                m_costChangeIcon.gameObject.SetActive(false);
                m_costChangeIcon.sprite = null;
                m_costText.color = Color.black;
            }
        }

        public void UpdateBuildingIncomeText()
        {
            // The card face shows the base card income. The building face uses getDisplayIncome,
            // which needs CardDetails to be set.
            m_incomeText.text = m_cardInfo.Income.ToString();

            if (m_buildingInfo != null && m_buildingInfo.CardDetails != null)
            {
                m_buildingIncomeText.text = getDisplayIncome();
            }
        }

        public void UpdateBuildingAllegianceText()
        {
            // For each allegiance index the card text is set unconditionally. The building label
            // is hidden for a zero value; otherwise it is compared with the original blueprint
            // value to choose an arrow.
            for (int i = 0; i < m_allegiancesText.Length; ++i)
            {
                m_allegiancesText[i].text = m_cardInfo.AllegiancesVictoryPoint[i].ToString();

                // A zero-point allegiance is hidden on the building together with its change
                // arrow, and so is the parent UI_ActiveInactive when the parent has one.
                if (m_cardInfo.AllegiancesVictoryPoint[i] == 0)
                {
                    m_buildingAllegiancesText[i].gameObject.SetActive(false);

                    if (m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>() != null)
                        m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(false);

                    m_allegianceChangeIcons[i].gameObject.SetActive(false);
                    m_allegianceChangeIcons[i].sprite = null;
                }
                else
                {
                    m_buildingAllegiancesText[i].gameObject.SetActive(true);

                    if (m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>() != null)
                        m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);

                    m_buildingAllegiancesText[i].text = m_cardInfo.AllegiancesVictoryPoint[i].ToString();

                    // The arrow is relative to the original blueprint value. With an original of
                    // 2, a current value of 3 shows the up sprite, 1 shows the down sprite, and 2
                    // hides the arrow.
                    int oriAllegiance = BlueprintDatabase.instance.getOriAllegiance(m_cardInfo.Id, i);
                    if (m_cardInfo.AllegiancesVictoryPoint[i] > oriAllegiance)
                    {
                        m_allegianceChangeIcons[i].gameObject.SetActive(true);
                        m_allegianceChangeIcons[i].sprite = m_upSprite;
                    }
                    else if (m_cardInfo.AllegiancesVictoryPoint[i] < oriAllegiance)
                    {
                        m_allegianceChangeIcons[i].gameObject.SetActive(true);
                        m_allegianceChangeIcons[i].sprite = m_downSprite;
                    }
                    else
                    {
                        m_allegianceChangeIcons[i].gameObject.SetActive(false);
                        m_allegianceChangeIcons[i].sprite = null;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for investing in this building. Checks run in order: it must be the local
        /// player's turn, the player needs at least one gold, and the action lock must be free or
        /// held by this card. Any failure plays the invalid sound and returns. The building then
        /// goes to a DI upgrade when DI_lvl is 0 or more, to teardown or replacement when it is
        /// completed, and to construction otherwise.
        /// </summary>
        public void BuildingClicked(bool loan = false, bool prevState = false)
        {
            Debug.Log("Building Clicked");

            if (Player.current.m_veryOwnPlayer.Turn != 1)
            {
                Debug.Log("Building Click -- Not your turn");
                SFXManagerGamePlay.current.InvalidActionSFX();
                return;
            }
            if (Player.current.m_veryOwnPlayer.GoldCount < 1)
            {
                Debug.Log("Building Click -- Not enough gold");
                SFXManagerGamePlay.current.InvalidActionSFX();
                return;
            }
           
            // The lock set after each investment lets the player keep investing in the same card
            // but refuses every other card while m_actionLocked stays set.
            if(GameManager.current.m_actionLocked == true && GameManager.current.m_lockedCard != this)
            {
                Debug.Log("Building Click -- action locked");
                SFXManagerGamePlay.current.InvalidActionSFX();
                return;
            }

            // The parent of m_buildingUI is recorded as the undo target before any branch changes
            // state. The teardown and replacement paths overwrite it with their own targets.
            GameManager.current.m_historyForUndo = m_buildingUI.transform.parent.gameObject;

            if (m_buildingInfo.DI_lvl >= 0) {
                Debug.Log("Building Click -- di building locked");
                if (Player.current.m_veryOwnPlayer.GoldCount < 1)
                {
                    SFXManagerGamePlay.current.InvalidActionSFX();
                    return;
                }
                // The second argument is true here because of the enclosing test, so
                // investContruction goes straight to investContruction_DI.
                investContruction(loan, m_buildingInfo.DI_lvl>=0);
            }
            else if (m_buildingInfo.Completed == 1)
            {
                // Building completion ; can't invest onto and can teardown
                if (m_buildingInfo.DI_lvl >= 0) {
                    Debug.Log("DI building cannot be demolished");
                    return;
                }

                // Status checks on a completed building run in list order, and the first match
                // decides. BARRIERS or MARTIALII block demolition, and TOPDOG takes over the click
                // instead of a teardown.
                foreach (Status item in m_buildingInfo.statuses)
                {
                    if (item.m_statusType == StatusType.BARRIERS)
                    {
                        Debug.Log("Building with barrier cannot be demolished");
                        return;
                    }
                    if (item.m_statusType == StatusType.MARTIALII)
                    {
                        Debug.Log("Building with barrier cannot be demolished");
                        return;
                    }
                    // prevState is true when holdAction found the completion panel already open.
                    // The first click therefore only opens the panel, and a second click performs
                    // the Top Dog investment.
                    if (item.m_statusType == StatusType.TOPDOG)
                    {
                        if (prevState == true)
                        {
                            InvestTopDog();
                        }
                        else
                        {
                            Debug.Log("Top Dog Open Panel only");
                        }
                        return;
                    }
                }

                // Gold is checked once more; unlike the earlier checks, this return is silent.
                if (Player.current.m_veryOwnPlayer.GoldCount < 1)
                {
                    return;
                }
                Teardown(loan);
            }
            else
            {
                // Incomplete building, keep investing
                if (Player.current.m_veryOwnPlayer.GoldCount < 1)
                {
                    Debug.Log("Building Click -- not enough gold");
                    SFXManagerGamePlay.current.InvalidActionSFX();
                    return;
                }

                investContruction(loan, m_buildingInfo.DI_lvl >=0);
            }

            // The repeating EndActionGlow call is started only once per GameManager, with
            // m_glowStarted as the guard, and is skipped while a replacement is waiting for a
            // blueprint choice. Every return above skips it.
            if (!GameManager.current.m_glowStarted && !m_teardownNeedReplacement)
            {
                GameManager.current.InvokeRepeating("EndActionGlow", 0.0f, 1.0f);
                GameManager.current.m_glowStarted = true;
            }
            PlayerStatsUIPanel.current.UpdateDisplay();
        }

        // Top Dog Action
        private void InvestTopDog()
        {
            Debug.Log("Top Dog Invest");

            // Counts the units each investor holds. This local dictionary is separate from the
            // InvestorList field.
            Dictionary<string, int> InvestorList = m_buildingInfo.BuildingInvestors.GroupBy(
                investor => investor).Select(
                investor => new { Name = investor.Key, Count = investor.Count() })
            .ToDictionary(investor => investor.Name, investor => investor.Count);
            // The local player cannot replace their own units, so only other investors remain as
            // candidates. If none remain, nothing is charged.
            InvestorList.Remove(Player.current.m_veryOwnPlayer.PlayerName);

            if(InvestorList.Keys.Count == 0)
            {
                return;
            }

            Player.current.m_veryOwnPlayer.GoldCount--;
            // The investor with the fewest units loses their first entry, and the local player is
            // appended. For [A, A, B, Me] the counts are A 2 and B 1, so B is removed and the list
            // becomes [A, A, Me, Me].
            string replacingInvestor = InvestorList.OrderBy(kvp => kvp.Value).First().Key;
            m_buildingInfo.BuildingInvestors.Remove(replacingInvestor);
            m_buildingInfo.BuildingInvestors.Add(Player.current.m_playerName);
            GameManager.current.m_actionLocked = true;
            GameManager.current.m_lockedCard = this;
            UI_UpdateInvestorDistribution();
            GameManager.current.UpdateStatsUIDisplay();
        }

        /// <summary>
        /// Invest contruction
        /// </summary>
        public void investContruction(bool loan, bool inputDI)
        {
            // DI buildings take the separate upgrade path and skip everything below, including the
            // loan handling.
            if (inputDI)
            {
                investContruction_DI();
                return;
            }
            // Faction icons are rebuilt from scratch before the investment changes state.
            RefreshFactionUI(true);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["gameName"] = GameManager.current.m_gameName;
            dict["logString"] = Player.current.m_veryOwnPlayer.PlayerName + " - Invest: " + m_cardInfo.Name + " - Slot: " + m_buildingInfo.SlotName;
            // A normal investment costs one gold only while the investor list is below the price,
            // so clicking a full building charges nothing. A loan instead pads the list up to the
            // price with the local player's name and does not touch gold.
            if (loan==false)
            {
                SFXManagerGamePlay.current.InvestSFX();
                if (m_buildingInfo.BuildingInvestors.Count < GameManager.current.GetPriceToBuild(m_cardInfo.Id))
                {
                    Player.current.m_veryOwnPlayer.GoldCount -= 1;
                }
                GameManager.current.OnBuildingContributed(m_buildingInfo);
            }
            else
            {
                completeProject_Construction(Player.current.m_veryOwnPlayer.PlayerName);
            }
            // One entry is appended only while the list is still below the price. After a loan the
            // list is already full, so nothing is added. With a price of 4 and 2 investors, a
            // normal click charges one gold and leaves 3 entries, still incomplete.
            if (m_buildingInfo.BuildingInvestors.Count < GameManager.current.GetPriceToBuild(m_cardInfo.Id))
            {
                m_buildingInfo.BuildingInvestors.Add(Player.current.m_playerName);
            }


            // Completion once the investors reach the price. The completion event fires, the flags
            // and the current round are stored, and the building power is generated. Player
            // allegiance counts and income are recalculated after the building is marked complete,
            // so they include it.
            if (m_buildingInfo.BuildingInvestors.Count >= GameManager.current.GetPriceToBuild(m_cardInfo.Id))
            {
                GameManager.current.OnBuildingCompleted(m_buildingInfo);

                GameManager.current.UIPanel_BuildingInfo.SetActive(false);
                SFXManagerGamePlay.current.CompleteBuildingSFX();
                m_buildingJustCompleted = true;
                m_buildingInfo.Completed = 1;
                m_buildingInfo.RoundCompleted = GameManager.current.m_dataJson.Round;
                // A failure in GeneratePower is logged and does not stop the remaining completion
                // steps.
                try {
                    m_buildingInfo.GeneratePower(m_cardInfo.Id);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                UpdateBuildingCompletion();
                AddBuildingPowerIcon();
                Player.current.UpdateAllegiancesCount();
                Player.current.UpdateIncomeBasedOnBuilding();

                dict["logString"] += " - Completed";
                // When checkSneakyAction returns true, faction icons are redrawn on top of the
                // current ones without a reset.
                if (GameManager.current.checkSneakyAction(m_buildingInfo)) {
                    RefreshFactionUI(false);
                }
            }

            // Locks actions to this card; BuildingClicked refuses other cards while the lock is
            // set.
            GameManager.current.m_actionLocked = true;
            GameManager.current.m_lockedCard = this;

            UI_UpdateInvestorDistribution();
            GameManager.current.UpdateStatsUIDisplay();

            // The flying coin appears only for an investment that did not finish the building and
            // is not waiting for a replacement choice.
            if (m_buildingJustCompleted == false && m_teardownNeedReplacement == false)
            {
                GameObject coin = PoolManager.current.GetCoin();
                // The pooled coin is parented to the child named Building at 1/2.5 of that child's
                // scale and placed 100 units above this object.
                coin.transform.SetParent(gameObject.transform.Find("Building"));
                coin.transform.SetAsLastSibling();
                coin.transform.localScale = gameObject.transform.Find("Building").localScale / 2.5f;
                coin.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 100f, 0);
                coin.SetActive(true);
            }

            // The action is written to the server log only while the socket is connected;
            // otherwise the log line is dropped.
            if (SocketManager.current.m_socketConnected)
            {
                SocketManager.current.m_socket.Emit("LogToFile", new JSONObject(dict));
            }

            // Runs after every non-DI construction investment, including one that completes the
            // building.
            GameManager.current.powerUsedEndTurn();
        }

        // Top Dog Special case
        public void UpdateUltimateBuildingCompletion()
        {
            // Runs the completion steps of investContruction without adding investors, charging
            // gold, checking the price, closing the building info panel or locking the action.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["gameName"] = GameManager.current.m_gameName;
            dict["logString"] = Player.current.m_veryOwnPlayer.PlayerName + " - Invest: " + m_cardInfo.Name + " - Slot: " + m_buildingInfo.SlotName;
            
            GameManager.current.OnBuildingCompleted(m_buildingInfo);
            m_buildingJustCompleted = true;
            m_buildingInfo.Completed = 1;
            m_buildingInfo.RoundCompleted = GameManager.current.m_dataJson.Round;
            try {
                m_buildingInfo.GeneratePower(m_cardInfo.Id);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            UpdateBuildingCompletion();
            AddBuildingPowerIcon();
            Player.current.UpdateAllegiancesCount();
            Player.current.UpdateIncomeBasedOnBuilding();

            dict["logString"] += " - Completed";


            UI_UpdateInvestorDistribution();
            GameManager.current.UpdateStatsUIDisplay();

            if (SocketManager.current.m_socketConnected)
            {
                SocketManager.current.m_socket.Emit("LogToFile", new JSONObject(dict));
            }

            GameManager.current.powerUsedEndTurn();
        }



        /// <summary>
        /// Adds one icon per call for the building's power. DEMOKRATIA and ENCHANTED share an icon,
        /// other power types add none, and repeated calls stack duplicate icons.
        /// </summary>
        public void AddBuildingPowerIcon()
        {
            if (m_buildingInfo.buildingPower == null) { return; }
            switch((BuildingPowerType)m_buildingInfo.buildingPower.PowerType)
            {
                case BuildingPowerType.CATSDOGS:
                    Instantiate(statusIconPrefab, statusIconPanel.transform).GetComponent<Image>().sprite = catDogIcon;
                    break;
                case BuildingPowerType.COUPS:
                    Instantiate(statusIconPrefab, statusIconPanel.transform).GetComponent<Image>().sprite = coupsIcon;
                    break;
                case BuildingPowerType.DEMOKRATIA:
                case BuildingPowerType.ENCHANTED:
                    Instantiate(statusIconPrefab, statusIconPanel.transform).GetComponent<Image>().sprite = demokratiaIcon;
                    break;
            }
        }

        #region UI Teardown Function
        /// <summary>
        /// Handles a click on a completed building. Slots whose name contains StartUp run a
        /// demolish process tracked in TeardownInvestors against the current building's price.
        /// Social, Popularity and Ultimate slots go to replace, and any other slot name only ends
        /// the power use.
        /// </summary>
        private void Teardown(bool loan)
        {
            Debug.Log("xxx Teardown");
            // Investor lists are created on demand because stored building data may lack them.
            if (m_buildingInfo.TeardownInvestors == null)
                m_buildingInfo.TeardownInvestors = new List<string>();
            if (m_buildingInfo.ReplacementBuildingInvestor == null)
                m_buildingInfo.ReplacementBuildingInvestor = new List<string>();

            if (m_buildingInfo.SlotName.Contains("StartUp"))
            {
                // Put in teardown process
                if (m_buildingJustCompleted == true)
                {
                    // A building completed this turn cannot be torn down. This return also skips
                    // the powerUsedEndTurn call at the end of the method.
                    SFXManagerGamePlay.current.InvalidActionSFX();
                    return;
                }

                // Logged before branching, so starting a teardown writes both an invest entry and
                // an initiate entry.
                LoggingTeardown(0);
                // Continue branch: a teardown is running and has not finished on this object.
                if (m_buildingInfo.TearDownInProgress == 1 && m_teardownComplete == false)
                {
                    // Gold is charged only while TeardownInvestors is below the price. A loan pads
                    // the list up to the price without charging.
                    if (loan==false)
                    {
                        SFXManagerGamePlay.current.TeardownInvestSFX();
                        // Continueing teardown process
                        if (m_buildingInfo.TeardownInvestors.Count < GameManager.current.GetPriceToBuild(m_cardInfo.Id))
                        {
                            Player.current.m_veryOwnPlayer.GoldCount -= 1;
                        }
                    }
                    else
                    {
                        completeProject_Demolished(Player.current.m_playerName);
                    }



                    m_teardownIcon.SetActive(true);

                    // Appends the local player's unit to the teardown list while it is below the
                    // price. For StartUp districts the helper forces the teardown list.
                    TeardownAlternateInvestor_UI();


                    // m_teardownInvested is raised in addition to the action lock.
                    GameManager.current.m_actionLocked = true;
                    GameManager.current.m_lockedCard = this;
                    GameManager.current.m_teardownInvested = true;

                    int numberOfInvestors = m_buildingInfo.TeardownInvestors.Count;
                    // Completion is measured against the price of CardDetails, the building
                    // currently stored in the slot data, not m_cardInfo.
                    if (numberOfInvestors >= GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id))
                    {
                        // Teardown process completed
                        bool isUnderUndercover = false;

                        // An undercover sneaky status cancels the finished teardown.
                        // TearDownInProgress goes back to 0 and the icon is hidden, but
                        // TeardownInvestors keeps its entries.
                        foreach (var item in m_buildingInfo.statuses)
                        {
                            if (item.m_statusType == StatusType.SNEAKY_UNDERCOVER)
                            {
                                isUnderUndercover = true;
                                break;
                            }
                        }

                        if (isUnderUndercover == true)
                        {
                            m_buildingInfo.TearDownInProgress = 0;
                            m_teardownIcon.SetActive(false);

                            if (GameManager.current.checkSneakyAction(m_buildingInfo)) {
                                RefreshFactionUI(false);
                            }
                        }
                        else
                        {
                            // Demolition deactivates this object, which also removes it from the
                            // end-turn update through OnDisable. It then hides the panel and
                            // resets Completed before player stats are recomputed.
                            SFXManagerGamePlay.current.TeardownBuildingSFX();
                            LoggingTeardown(2);
                            m_teardownComplete = true;
                            GameManager.current.OnBuildingDemolished(m_buildingInfo);
                            gameObject.SetActive(false);
                            GameManager.current.m_tearDownPanels[m_teardownPanelIndex].gameObject.SetActive(false);
                            m_buildingInfo.Completed = 0;

                            Player.current.UpdateAllegiancesCount();
                            Player.current.UpdateIncomeBasedOnBuilding();

                            // The stored building with the same slot name in m_dataJson has its
                            // statuses disabled and cleared and its power removed. If there is no
                            // such building, the power use ends here and the stats panel update is
                            // skipped.
                            BuildingJson matchingSlot = GameManager.current.m_dataJson.Buildings.Find(x => x.SlotName == m_buildingInfo.SlotName);

                            if (matchingSlot == null)
                            {
                                GameManager.current.powerUsedEndTurn();
                                return;
                            }

                            foreach(Status status in matchingSlot.statuses)
                            {
                                status.Disable();
                            }
                            matchingSlot.statuses = new List<Status>();
                            matchingSlot.buildingPower = null;
                            PlayerStatsUIPanel.current.TeardownUpdateUIDisplay(m_buildingInfo.CardDetails, null);
                    }
                }
                }
                else 
                {
                    // Start branch: a loan pads TeardownInvestors up to the price before the
                    // first-unit logic below runs.
                    if (loan == true)
                    {
                        completeProject_Demolished(Player.current.m_playerName);
                    }



                    // If the list already has entries, including entries a loan just added, the
                    // start neither charges gold nor adds the starter's unit. Otherwise one gold
                    // is spent and the starter becomes the first teardown investor.
                    bool hadInvestment = false;
                    if (m_buildingInfo.TeardownInvestors.Count > 0)
                    {
                        hadInvestment = true;
                    }

                    if (loan == false && hadInvestment==false)
                    {
                        SFXManagerGamePlay.current.TeardownInvestSFX();
                        Player.current.m_veryOwnPlayer.GoldCount -= 1;
                    }





                    m_teardownIcon.SetActive(true);

                    GameManager.current.m_actionLocked = true;
                    GameManager.current.m_lockedCard = this;

                    // Undo for a teardown start targets this card object rather than the object
                    // recorded in BuildingClicked.
                    GameManager.current.m_historyForUndo = gameObject;

                    // A StartUp teardown has no replacement, so the replacement list is reset and
                    // placement 0 selects the teardown list.
                    m_buildingInfo.ReplacementBuildingInvestor = new List<string>();

                    m_buildingInfo.TearDownInProgress = 1;
                    if (hadInvestment == false)
                    {
                        m_buildingInfo.TeardownInvestors.Add(Player.current.m_playerName);
                    }

                    m_buildingInfo.TeardownInvestorsPlacement = 0;
                // Finds the panel index by slot name. With duplicate names the last match wins;
                // with no match the previous index stays.
                for (int i = 0; i < GameManager.current.m_slots.Length; ++i)
                {
                    if (GameManager.current.m_slots[i].name == m_buildingInfo.SlotName)
                    {
                        m_teardownPanelIndex = i;
                    }
                }

                // The panel shows the current building and TearDownReplacementCard, and zeroing
                // the timer starts the 3 second auto-hide in Update.
                GameManager.current.m_tearDownPanels[m_teardownPanelIndex].SetUpDisplay(m_buildingInfo.CardDetails, m_buildingInfo.TearDownReplacementCard);
                GameManager.current.m_tearDownPanels[m_teardownPanelIndex].gameObject.SetActive(true);
                m_teardownPanelCounter = 0.0f;
                LoggingTeardown(1);
                }
            }
            else if (m_buildingInfo.SlotName.Contains("Social"))
            {
                // Social, Popularity and Ultimate slots all use the replace flow.
                replace(loan);
            }
            else if (m_buildingInfo.SlotName.Contains("Popularity"))
            {
                replace(loan);
            }
            else if (m_buildingInfo.SlotName.Contains("Ultimate"))
            {
                replace(loan);
            }

            // Ends the power use for every branch that did not return early.
            GameManager.current.powerUsedEndTurn();
        }

        /// <summary>
        /// Replacement flow: investors pay for demolishing the current building and building the
        /// chosen blueprint in one list, ReplacementBuildingInvestor. Starting a replacement takes
        /// the selected card from CardPool and parks it on the teardown panel. Finishing it
        /// installs that card as a new completed building in this slot and deactivates this one.
        /// </summary>
        private void replace(bool loan)
        {
            Debug.Log("xxx Replace");
            if (m_buildingJustCompleted == true)
            {
                SFXManagerGamePlay.current.InvalidActionSFX();
                return;
            }

            if (m_buildingInfo.TeardownInvestors == null)
                m_buildingInfo.TeardownInvestors = new List<string>();

            if (m_buildingInfo.ReplacementBuildingInvestor == null)
                m_buildingInfo.ReplacementBuildingInvestor = new List<string>();

            // Continue branch while a replacement is running and has not finished on this object.
            if (m_buildingInfo.TearDownInProgress == 1 && m_teardownComplete == false)
            {
                Debug.Log("xxx Continue Replace");
                // The combined cost is the current building's price plus the replacement's price.
                // With prices of 3 and 4, the list needs 7 entries before the swap happens.
                int teardownCost = GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(m_buildingInfo.TearDownReplacementCard.Id);

                if (m_buildingInfo.TearDownReplacementCard != null)
                {
                    teardownCost = GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(m_buildingInfo.TearDownReplacementCard.Id);
                }

                // A normal click charges one gold only while the list is below the combined cost.
                // A loan pads the list up to that cost without charging.
                if (loan == false)
                {
                    SFXManagerGamePlay.current.TeardownInvestSFX();
                    // Continue replacement process
                    if (m_buildingInfo.ReplacementBuildingInvestor.Count < teardownCost)
                    {
                        Player.current.m_veryOwnPlayer.GoldCount -= 1;
                    }
                }
                else
                {
                    completeProject_Replace(Player.current.m_playerName);
                }

                



                // Continueing teardown process


                m_teardownIcon.SetActive(true);
                // Placement 1 makes TeardownAlternateInvestor_UI append to the replacement list,
                // adding the local player's unit while the list is below the combined cost.
                m_buildingInfo.TeardownInvestorsPlacement = 1;

                TeardownAlternateInvestor_UI();

                GameManager.current.m_actionLocked = true;
                GameManager.current.m_lockedCard = this;
                GameManager.current.m_teardownInvested = true;


                LoggingTeardown(0);

                // Completion once the replacement list reaches the combined cost.
                int numberOfInvestors = m_buildingInfo.ReplacementBuildingInvestor.Count;
                if (numberOfInvestors >= teardownCost)
                {
                    // Replacement process completed
                    bool isUnderUndercover = false;

                    foreach (var item in m_buildingInfo.statuses)
                    {
                        if (item.m_statusType == StatusType.SNEAKY_UNDERCOVER)
                        {
                            isUnderUndercover = true;
                            break;
                        }
                    }

                    // An undercover sneaky status cancels the replacement. The chosen card is
                    // dropped, the process state is reset, and this building's sprite, tint and
                    // selected-state images are restored.
                    if (isUnderUndercover == true)
                    {
                        m_buildingInfo.TearDownReplacementCard = null;

                        m_buildingInfo.TearDownInProgress = 0;
                        m_buildingInfo.TeardownInvestorsPlacement = 0;
                        m_buildingSprite = GameManager.current.getBuildingSprite(m_cardInfo.Id);
                        m_buildingImage.sprite = m_buildingSprite;

                        selectedBuildingImg.GetComponent<Image>().sprite = m_buildingImage.sprite;
                        selectedSlotImg.GetComponent<Image>().sprite = m_buildingImage.sprite;
                        m_buildingImage.color = new Color32(37, 30, 31, 255);

                        m_teardownIcon.SetActive(false);
                        if (GameManager.current.checkSneakyAction(m_buildingInfo)) {
                            RefreshFactionUI(false);
                        }
                    }
                    else
                    {

                        SFXManagerGamePlay.current.TeardownBuildingSFX();
                        LoggingTeardown(2);
                        // The replacement card gets a fresh BuildingJson that carries this slot's
                        // name and district and is marked complete. Its completion visuals and
                        // investor panel are then refreshed.
                        m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo = new BuildingJson();

                        m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.SlotName = m_buildingInfo.SlotName;
                        m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.SlotDistrict = m_buildingInfo.SlotDistrict;

                        // This assigns the same List object, so the new building's
                        // BuildingInvestors and this building's ReplacementBuildingInvestor are
                        // one list. Everyone who paid for the replacement counts as an investor in
                        // the new building.
                        m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.BuildingInvestors = m_buildingInfo.ReplacementBuildingInvestor;
                        m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.CardDetails = m_buildingInfo.TearDownReplacementCard;
                        m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.Completed = 1;

                        m_replacementBuilding.GetComponent<CardScript>().UpdateBuildingCompletion();
                        m_replacementBuilding.GetComponent<CardScript>().UI_UpdateInvestorDistribution();

                        m_teardownComplete = true;

                        // The parent SlotScript receives the new building data before the
                        // demolition event fires for the old building.
                        transform.parent.gameObject.GetComponent<SlotScript>().TeardownUpdate(m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo);

                        GameManager.current.OnBuildingDemolished(m_buildingInfo);

                        GameManager.current.m_tearDownPanels[m_teardownPanelIndex].gameObject.SetActive(false);

                        // The replacement is moved under the matching slot as its first child,
                        // centred at scale 1, with its building face shown and its card face
                        // hidden.
                        for (int i = 0; i < GameManager.current.m_slots.Length; ++i)
                        {
                            if (GameManager.current.m_slots[i].name == m_buildingInfo.SlotName)
                            {
                                m_replacementBuilding.transform.SetParent(GameManager.current.m_slots[i].transform);
                                m_replacementBuilding.transform.SetAsFirstSibling();
                                m_replacementBuilding.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                                m_replacementBuilding.GetComponent<RectTransform>().localScale = Vector3.one;
                                m_replacementBuilding.GetComponent<CardScript>().m_buildingUI.SetActive(true);
                                m_replacementBuilding.GetComponent<CardScript>().m_infoUI.SetActive(false);

                                break;
                            }
                        }

                        // Once this object is deactivated, its statuses are disabled and Completed
                        // is reset. The completion event then fires for the new building, and
                        // player income and allegiances are recalculated.
                        gameObject.SetActive(false);

                        foreach(Status status in m_buildingInfo.statuses)
                        {
                            status.Disable();
                        }

                        m_buildingInfo.Completed = 0;
                        GameManager.current.OnBuildingCompleted(m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo);
                        Player.current.UpdateIncomeBasedOnBuilding();
                        Player.current.UpdateAllegiancesCount();

                        // The stats panel receives the details of both the old and the new card.
                        PlayerStatsUIPanel.current.TeardownUpdateUIDisplay(m_buildingInfo.CardDetails, m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.CardDetails);

                        GameManager.current.UIPanel_BuildingInfo.SetActive(false);

                        // The undo history now holds this object and the replacement object.
                        GameManager.current.m_historyForUndo = gameObject;
                        GameManager.current.m_teardownHistoryForUndo = m_replacementBuilding;
                        // Power is generated for the new building last. A failure is logged and
                        // does not undo the swap.
                        try {
                            m_replacementBuilding.GetComponent<CardScript>().m_buildingInfo.GeneratePower(m_replacementBuilding.GetComponent<CardScript>().m_cardInfo.Id);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                        }
                    }
                }
            }
            else
            {


                // Start branch: a loan pads the replacement list before the selected card is
                // looked up.
                if (loan == true)
                {
                    completeProject_Replace(Player.current.m_playerName);
                }


                // Start teardown process
                bool hasCard = false;
                // The first card in CardPool with m_selected set becomes the replacement. Only one
                // card is taken, because the branch returns after it.
                for (int i = 0; i < CardPool.current.m_pool.Count; ++i)
                {
                    if (CardPool.current.m_pool[i].GetComponent<CardScript>().m_selected == true)
                    {
                        hasCard = true;

                        // As in Teardown, existing entries mean no gold is charged and no starter
                        // unit is added. Otherwise one gold is spent and the local player becomes
                        // the first replacement investor.
                        bool hadInvestment = false;
                        if (m_buildingInfo.ReplacementBuildingInvestor.Count > 0)
                        {
                            hadInvestment = true;
                        }

                        if (loan == false && hadInvestment == false)
                        {
                            SFXManagerGamePlay.current.TeardownInvestSFX();
                            Player.current.m_veryOwnPlayer.GoldCount -= 1;
                        }

                        m_teardownIcon.SetActive(true);

                        GameManager.current.m_actionLocked = true;
                        GameManager.current.m_lockedCard = this;

                        GameManager.current.m_historyForUndo = gameObject;
                        // The pool index and the pool card are stored in GameManager's undo fields
                        // alongside this object.
                        GameManager.current.m_historyPoolIndex = i;
                        GameManager.current.m_teardownHistoryForUndo = CardPool.current.m_pool[i];

                        m_replacementBuilding = CardPool.current.m_pool[i];

                        m_buildingInfo.TearDownInProgress = 1;

                        if (hadInvestment == false)
                        {
                            m_buildingInfo.ReplacementBuildingInvestor.Add(Player.current.m_playerName);
                        }

                        // TearDownReplacementCard supplies the second price in the combined cost,
                        // and placement 1 sends later units to the replacement list.
                        m_buildingInfo.TearDownReplacementCard = CardPool.current.m_pool[i].GetComponent<CardScript>().m_cardInfo;
                        m_buildingInfo.TeardownInvestorsPlacement = 1;

                        m_replacementBuilding.GetComponent<CardScript>().UI_UpdateInvestorDistribution();

                        for (int j = 0; j < GameManager.current.m_slots.Length; ++j)
                        {
                            if (GameManager.current.m_slots[j].name == m_buildingInfo.SlotName)
                            {
                                m_teardownPanelIndex = j;
                            }
                        }
                        // The chosen card is parented to the teardown panel's third child at
                        // offset (-10, 5) and scale 0.6, then removed from the pool. The return
                        // below ends the loop, so this removal does not disturb the iteration.
                        CardPool.current.m_pool[i].transform.SetParent(GameManager.current.m_tearDownPanels[m_teardownPanelIndex].transform.GetChild(2).transform);
                        CardPool.current.m_pool[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-10, 5, 0);
                        CardPool.current.m_pool[i].GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f, 0.6f);
                        CardPool.current.RemoveFromPool(CardPool.current.m_pool[i]);


                        GameManager.current.m_tearDownPanels[m_teardownPanelIndex].SetUpDisplay(m_buildingInfo.CardDetails, m_buildingInfo.TearDownReplacementCard);
                        GameManager.current.m_tearDownPanels[m_teardownPanelIndex].gameObject.SetActive(true);
                        m_teardownPanelCounter = 0.0f;
                        m_teardownNeedReplacement = false;
                        LoggingTeardown(1);

                        // A replacement start returns here, so the powerUsedEndTurn call at the
                        // end of the method runs only for the continue branch and for the case
                        // with no selected card.
                        return;
                    }
                }

                // No blueprint selected: the five blueprint slots pulse once, with canBlink
                // blocking overlaps until the last tween finishes. m_teardownNeedReplacement is
                // set so BuildingClicked skips the glow and no coin flies.
                if (hasCard == false)
                {
                    if (canBlink)
                    {
                        canBlink = false;
                        GameObject.Find("BlueprintSlot05").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot04").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot03").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot02").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1);
                        GameObject.Find("BlueprintSlot01").transform.DOPunchScale(new Vector3(0.125f, 0.125f), 0.5f, 5, 1).OnComplete(resetBlink);
                    }

                    m_teardownNeedReplacement = true;
                    SFXManagerGamePlay.current.InvalidActionSFX();
                }
            }

            GameManager.current.powerUsedEndTurn();
        }

        /// <summary>
        /// Undoes a loan granted by the PURPLE faction power, and only one branch runs,
        /// construction first. For a construction loan, up to TotalLoanInvest entries with the
        /// local player's name are removed from BuildingInvestors, Completed is cleared and
        /// investContruction reruns as a loan. For a replacement loan the same is done on
        /// TeardownInvestors, and Teardown reruns as a loan.
        /// </summary>
        public void ResetBackFromPurplePower()
        {
            if (UI_FactionPower.instance.FactionPower[(int)FactionType.PURPLE].TotalLoanInvest > 0) {
                int removeCount = UI_FactionPower.instance.FactionPower[(int)FactionType.PURPLE].TotalLoanInvest;
                List<string> loanerName = new List<string>();
                // Every collected entry equals the local player's name, so List.Remove drops the
                // earliest matching entry each time. Removal stops at TotalLoanInvest or at the
                // number of such entries, whichever is smaller.
                for (int i = m_buildingInfo.BuildingInvestors.Count - 1; i >= 0; i--) {
                    if (m_buildingInfo.BuildingInvestors[i] == Player.current.m_veryOwnPlayer.PlayerName) {
                        loanerName.Add(m_buildingInfo.BuildingInvestors[i]);
                    }
                }
                for (int i = 0; i < removeCount && i < loanerName.Count; ++i)
                {
                    m_buildingInfo.BuildingInvestors.Remove(loanerName[i]);
                }

                m_buildingInfo.Completed = 0;
                // Rerunning as a loan pads BuildingInvestors back up to the price with the local
                // player's name and passes through the completion steps again.
                investContruction(true, false);
            }
            else if (UI_FactionPower.instance.FactionPower[(int)FactionType.PURPLE].TotalLoanReplace > 0)
            {
                int removeCount = UI_FactionPower.instance.FactionPower[(int)FactionType.PURPLE].TotalLoanReplace;
                List<string> loanerName = new List<string>();
                for (int i = m_buildingInfo.TeardownInvestors.Count - 1; i >= 0; i--)
                {
                    if (m_buildingInfo.TeardownInvestors[i] == Player.current.m_veryOwnPlayer.PlayerName)
                    {
                        loanerName.Add(m_buildingInfo.TeardownInvestors[i]);
                    }
                }
                for (int i = 0; i < removeCount && i < loanerName.Count; ++i)
                {
                    m_buildingInfo.TeardownInvestors.Remove(loanerName[i]);
                }

                // The teardown state is reopened, so for a StartUp slot Teardown takes its
                // continue branch, where the loan pads TeardownInvestors back up to the price.
                m_buildingInfo.TearDownInProgress = 1;
                m_teardownComplete = false;
                Teardown(true);
            }
            // The PURPLE entry is removed whether or not either loan total was positive.
            factionPowerList.Remove(FactionPowerTypes.PURPLE);
        }
        #endregion

        #region Invest DI Building
        // Invest Construction Function
        public void investContruction_DI()
        {
            // Upgrades a DI building one level at a time. Each click below the upgrade cost spends
            // one gold and records the player in both DI_upgradingInvestor and BuildingInvestors.
            // When the upgrade list reaches the cost, it is cleared, the level rises, and the
            // card's base allegiance values for indices 0 to 6 are multiplied using the new level.
            Debug.Log("Invest Construction DI.....");
            RefreshFactionUI(true);
            SFXManagerGamePlay.current.InvestSFX();
            // A negative DI_lvl marks a building that is not DI, so the first upgrade starts from
            // level 0.
            if (m_buildingInfo.DI_lvl < 0) {
                m_buildingInfo.DI_lvl = 0;
            }

            m_buildingImage.sprite = GameManager.current.getBuildingSprite(m_cardInfo.Id);
            // The upgrade cost comes from the GetPriceToBuild overload that takes this CardScript
            // rather than the card Id.
            int upgradeCost = GameManager.current.GetPriceToBuild(this);
            Debug.Log("Target Price: " + upgradeCost);
            Debug.Log("Upgrading Investor: " + m_buildingInfo.DI_upgradingInvestor.Count);
            if (m_buildingInfo.DI_upgradingInvestor.Count < upgradeCost)
            {
                Player.current.m_veryOwnPlayer.GoldCount -= 1;
                m_buildingInfo.DI_upgradingInvestor.Add(Player.current.m_veryOwnPlayer.PlayerName);
                m_buildingInfo.BuildingInvestors.Add(Player.current.m_playerName);
            }

            int numberOfInvestors = m_buildingInfo.DI_upgradingInvestor.Count;

            // With a cost of 3 and two recorded units, the third click reaches 3. The list is
            // cleared, so the next level starts counting from zero, and the level goes from 0 to
            // 1. BuildingInvestors is not cleared and keeps growing across levels.
            if (numberOfInvestors >= upgradeCost)
            {
                Debug.Log("DI Building Upgraded");
                m_buildingInfo.DI_upgradingInvestor.Clear();
                m_buildingInfo.DI_lvl = m_buildingInfo.DI_lvl + 1;
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 0, m_buildingInfo.DI_lvl);
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 1, m_buildingInfo.DI_lvl);
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 2, m_buildingInfo.DI_lvl);
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 3, m_buildingInfo.DI_lvl);
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 4, m_buildingInfo.DI_lvl);
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 5, m_buildingInfo.DI_lvl);
                GameManager.current.MultiplyBaseCardAllegianceValue(m_cardInfo.Id, 6, m_buildingInfo.DI_lvl);
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                SFXManagerGamePlay.current.CompleteBuildingSFX();
                m_buildingJustCompleted = true;
                m_buildingInfo.Completed = 1;
                m_buildingInfo.RoundCompleted = GameManager.current.m_dataJson.Round;
                UpdateBuildingCompletion();
                // DisruptiveManager is notified with the parent slot's SlotId, so this card must
                // sit under a SlotScript.
                DisruptiveManager.instance.onDI_Upgraded(transform.parent.gameObject.GetComponent<SlotScript>().SlotId);
                Player.current.UpdateAllegiancesCount();
                Player.current.UpdateIncomeBasedOnBuilding();
            }

            // As in investContruction, the action lock, the investor panel refresh, the coin
            // animation and the power use follow every DI click.
            GameManager.current.m_actionLocked = true;
            GameManager.current.m_lockedCard = this;

            UI_UpdateInvestorDistribution();
            GameManager.current.UpdateStatsUIDisplay();

            if (m_buildingJustCompleted == false && m_teardownNeedReplacement == false)
            {
                GameObject coin = PoolManager.current.GetCoin();
                coin.transform.SetParent(gameObject.transform.Find("Building"));
                coin.transform.SetAsLastSibling();
                coin.transform.localScale = gameObject.transform.Find("Building").localScale / 2.5f;
                coin.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 100f, 0);
                coin.SetActive(true);
            }

            GameManager.current.powerUsedEndTurn();
        }
        #endregion

        /// <summary>
        /// UI related functions
        /// </summary>
        /// 
        private void resetBlink()
        {
            // Called by the OnComplete of the last blueprint pulse tween, so replace can pulse
            // again.
            canBlink = true;
        }

        /// <summary>
        /// Adds one unit for the local player to the list that TeardownInvestorsPlacement selects.
        /// Placement 1 selects ReplacementBuildingInvestor, capped at the combined cost of the
        /// current and replacement cards. Any other value selects TeardownInvestors, capped at the
        /// current card's price. Once the cap is reached, the method only logs.
        /// </summary>
        public void TeardownAlternateInvestor_UI()
        {
            // this is to address the issue that some districts might load from the database.
            if (m_buildingInfo.SlotDistrict.Contains("StartUp"))
                m_buildingInfo.TeardownInvestorsPlacement = 0;

            if (m_buildingInfo.TeardownInvestorsPlacement == 1)
            {
                int teardownCost = GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(m_buildingInfo.TearDownReplacementCard.Id);

                if (m_buildingInfo.ReplacementBuildingInvestor.Count < teardownCost)
                {
                    m_buildingInfo.ReplacementBuildingInvestor.Add(Player.current.m_playerName);
                }
                else
                {
                    Debug.Log("Done Replacement");
                }
            }
            else
            {
                if (m_buildingInfo.TeardownInvestors.Count < GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id))
                {
                    m_buildingInfo.TeardownInvestors.Add(Player.current.m_playerName);
                }
                else
                {
                    Debug.Log("Done Teardown");
                }
            }
        }

        /// <summary>
        /// Update investor distribution UI.
        /// </summary>
        public void UI_UpdateInvestorDistribution()
        {
            // Rebuilds the three rankings and refreshes the panel, then fills the icon slots in
            // ranked order with the portrait of each construction investor.
            int index = 0;
            currentInvest = 0;

            // These three are async void methods with no await, so each runs to completion before
            // the next call. CheckInvestor also clears every icon holder, so stale portraits are
            // gone before the icons are filled.
            CheckInvestor();
            CheckTearDownInvestor();
            CheckReplaceInvestor();


            investorPanel.updateUI();

            // The null check comes after the ranking calls because each of them guards against
            // missing building data itself.
            if (m_buildingInfo == null)
            {
                return;
            }


            // A COUPS status rotates which investor fills the first icon, based on the number of
            // rounds since completion.
            bool hasCoups = false;
            int turnDifference = GameManager.current.m_dataJson.Round - m_buildingInfo.RoundCompleted;
            for (int i = 0; i < m_buildingInfo.statuses.Count; ++i)
            {
                if (m_buildingInfo.statuses[i].m_statusType == StatusType.COUPS)
                {
                    hasCoups = true;
                    break;
                }
            }

            for (int i = 0; i < orderedInvestorList.Count; ++i)
            {
                int orderedLocation = i;
                if (hasCoups == true)
                {
                    // With three ranked investors and four rounds since completion, i = 0, 1, 2
                    // reads positions 1, 2, 0, so the second-ranked investor's portrait comes
                    // first.
                    orderedLocation = (i + turnDifference) % orderedInvestorList.Count;
                }

                // Only names that match a player in m_dataJson.Players produce an icon. index
                // advances only on a match, so unmatched names leave no gap in the icons.
                if (!string.IsNullOrEmpty(orderedInvestorList[orderedLocation].Key))
                {
                    for (int j = 0; j < GameManager.current.m_dataJson.Players.Count; ++j)
                    {
                        if (orderedInvestorList[orderedLocation].Key == GameManager.current.m_dataJson.Players[j].PlayerName)
                        {
                            // The portrait comes from m_playerAvatarSprite, indexed by the
                            // player's PlayerAvatar value.
                            Sprite investorPortrait = PlayerStatsUIPanel.current.m_playerAvatarSprite[GameManager.current.m_dataJson.Players[j].PlayerAvatar];


                            // iconList must hold at least as many icons as there are matched
                            // investors.
                            investorPanel.iconList[index].setHolder(investorPortrait, orderedInvestorList[orderedLocation].Key);
                            investorPanel.iconList[index].card = this;
                            // currentInvest grows by this investor's unit count, so after the loop
                            // it holds all units of the matched investors.
                            for (int k = 0; k < orderedInvestorList[orderedLocation].Value; ++k) {
                                currentInvest++;
                            }
                            ++index;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ranks ReplacementBuildingInvestor: counts units per name, sorts by count in descending
        /// order, and splits the result into leaderR, viceR and participantsR. With [A, B, A, C]
        /// the counts are A 2, B 1 and C 1, so A leads, the second sorted entry becomes vice, and
        /// the remaining name goes into participants. The sort is stable, so ties keep the
        /// dictionary's enumeration order.
        /// </summary>
        private async void CheckReplaceInvestor()
        {
            // Returns before the reset below, so when the building data or the list is missing,
            // the previous R values stay as they were.
            if (m_buildingInfo == null || m_buildingInfo.ReplacementBuildingInvestor == null )
            {
                return;
            }
            leaderR = "";
            viceR = "";
            participantsR.Clear();
            InvestorListR.Clear();
            orderedReplaceList.Clear();

            
            
            // Below is determining the investor with the most contribution
            if (m_buildingInfo.ReplacementBuildingInvestor.Count > 0)
            {
                leaderR = m_buildingInfo.ReplacementBuildingInvestor[0];
                for (int i = 0; i < m_buildingInfo.ReplacementBuildingInvestor.Count; ++i)
                {
                    if (!InvestorListR.ContainsKey(m_buildingInfo.ReplacementBuildingInvestor[i]))
                    {
                        InvestorListR.Add(m_buildingInfo.ReplacementBuildingInvestor[i], 1);
                    }
                    else
                    {
                        InvestorListR[m_buildingInfo.ReplacementBuildingInvestor[i]] += 1;
                    }
                }

                if (InvestorListR.Count == 1)
                {
                    orderedReplaceList = InvestorListR.ToList();
                }
                else if (InvestorListR.Count > 1)
                {
                    viceR = InvestorListR.Keys.ElementAt(1);
                    orderedReplaceList = InvestorListR.OrderByDescending(r => r.Value).ToList();
                    leaderR = orderedReplaceList[0].Key;
                    viceR = orderedReplaceList[1].Key;

                    var investorRKeys = InvestorListR.Keys.ToArray();
                    foreach (var key  in investorRKeys)
                    {
                        if (key != viceR && key != leaderR)
                        {
                            participantsR.Add(key, InvestorListR[key]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same ranking as CheckReplaceInvestor to TeardownInvestors and stores it in
        /// the T fields.
        /// </summary>
        private async void CheckTearDownInvestor()
        {
            if (m_buildingInfo == null || m_buildingInfo.TeardownInvestors == null)
            {
                return;
            }
            // Skipped entirely when TeardownInvestors is null, which leaves the earlier T values
            // in place.
            leaderT = "";
            viceT = "";
            InvestorListT.Clear();
            participantsT.Clear();
            orderedTearDownList.Clear();

            

            // Below is determining the investor with the most contribution
            if (m_buildingInfo.TeardownInvestors.Count > 0)
            {
                leaderT = m_buildingInfo.TeardownInvestors[0];
                for (int i = 0; i < m_buildingInfo.TeardownInvestors.Count; ++i)
                {
                    if (!InvestorListT.ContainsKey(m_buildingInfo.TeardownInvestors[i]))
                    {
                        InvestorListT.Add(m_buildingInfo.TeardownInvestors[i], 1);
                    }
                    else
                    {
                        InvestorListT[m_buildingInfo.TeardownInvestors[i]] += 1;
                    }
                }
                if (InvestorListT.Count == 1)
                {
                    orderedTearDownList = InvestorListT.ToList();
                }
                else if (InvestorListT.Count > 1)
                {
                    viceT = InvestorListT.Keys.ElementAt(1);
                    orderedTearDownList = InvestorListT.OrderByDescending(r => r.Value).ToList();
                    leaderT = orderedTearDownList[0].Key;
                    viceT = orderedTearDownList[1].Key;

                    var investorTKeys = InvestorListT.Keys.ToArray();
                    foreach (var key in investorTKeys)
                    {
                        if (key != viceT && key != leaderT)
                        {
                            participantsT.Add(key, InvestorListT[key]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same ranking to BuildingInvestors and stores it in leader, vice and
        /// participants, which UI_UpdateInvestorDistribution reads to fill the panel.
        /// </summary>
        private async void CheckInvestor()
        {
            leader = "";
            vice = "";
            InvestorList.Clear();
            participants.Clear();
            orderedInvestorList.Clear();

            // Icon holders are reset before the null check, so a card without building data still
            // ends up with empty icons.
            foreach(UI_ActiveInactive item in investorPanel.iconList)
            {
                item.ResetHolder();
            }

            if (m_buildingInfo == null || m_buildingInfo.BuildingInvestors == null)
            {
                return;
            }

            

            // Below is determining the investor with the most contribution
            if (m_buildingInfo.BuildingInvestors.Count > 0)
            {
                leader = m_buildingInfo.BuildingInvestors[0];
                for (int i = 0; i < m_buildingInfo.BuildingInvestors.Count; ++i)
                {
                    if (!InvestorList.ContainsKey(m_buildingInfo.BuildingInvestors[i]))
                    {
                        InvestorList.Add(m_buildingInfo.BuildingInvestors[i], 1);
                    }
                    else
                    {
                        InvestorList[m_buildingInfo.BuildingInvestors[i]] += 1;
                    }
                }
                
                if (InvestorList.Count == 1)
                {
                    orderedInvestorList = InvestorList.ToList();
                }
                else if (InvestorList.Count > 1) {
                    vice = InvestorList.Keys.ElementAt(1);
                    // Sorted by unit count in descending order. The first two entries become
                    // leader and vice, and every other name goes into participants with its count.
                    // A single investor yields only a leader.
                    orderedInvestorList = InvestorList.OrderByDescending(r => r.Value).ToList();
                    leader = orderedInvestorList[0].Key;
                    vice = orderedInvestorList[1].Key;

                    var investorKeys = InvestorList.Keys.ToArray();
                    foreach (var key in investorKeys)
                    {
                        if (key != vice && key != leader)
                        {
                            participants.Add(key, InvestorList[key]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the construction investors from m_buildingInfo_onDB and redraws the panel.
        /// </summary>
        public void ResetInvestorDistribution()
        {
            if (m_buildingInfo == null)
            {
                return;
            }

            // Only a non-empty stored list is copied back. A missing snapshot, a missing list or
            // an empty list clears the current investors.
            if (m_buildingInfo_onDB != null)
            {
                if (m_buildingInfo_onDB.BuildingInvestors != null)
                {
                    if (m_buildingInfo_onDB.BuildingInvestors.Count > 0)
                    {
                        Debug.Log("Older investor count" + m_buildingInfo_onDB.BuildingInvestors.Count);
                        // A new list is built, so m_buildingInfo and the snapshot do not share one
                        // List object.
                        m_buildingInfo.BuildingInvestors = new List<string>(m_buildingInfo_onDB.BuildingInvestors);
                    }
                    else
                    {
                        Debug.Log("Investor Clear");
                        m_buildingInfo.BuildingInvestors.Clear();
                    }
                }
                else
                {
                    Debug.Log("Investor Clear");
                    m_buildingInfo.BuildingInvestors.Clear();
                }

            }
            else
            {
                Debug.Log("Investor Clear");
                m_buildingInfo.BuildingInvestors.Clear();
            }



            UI_UpdateInvestorDistribution();
        }

        /// <summary>
        /// Registered on GameManager.OnEndTurnDelegate through OnEnable. Clears the just-completed
        /// flag so the building can be torn down from the next turn on. Then stores this building
        /// object into every entry of m_dataJson.Buildings that has the same slot name.
        /// </summary>
        public void BuildingEndTurnUpdateDataJson()
        {
            if (m_buildingInfo == null)
            {
                return;
            }

            if (m_buildingJustCompleted == true)
            {
                m_buildingJustCompleted = false;
            }

            for (int i = 0; i < GameManager.current.m_dataJson.Buildings.Count; ++i)
            {
                if (GameManager.current.m_dataJson.Buildings[i].SlotName == m_buildingInfo.SlotName)
                {
                    // The entry is replaced by this same object, not a copy, so later changes to
                    // m_buildingInfo also appear in m_dataJson.
                    GameManager.current.m_dataJson.Buildings[i] = m_buildingInfo;
                }
            }
        }

        /// <summary>
        /// Completion visuals: links the building power back to this data, plays the punch
        /// animation and sound, fades the image to white, and hides the construction overlay. It
        /// then refreshes income and moves the card to first sibling. The teardown flag picks the
        /// teardown sound instead of the completion sound.
        /// </summary>
        public void UpdateBuildingCompletion(bool teardown = false)
        {
            if (m_buildingInfo.buildingPower != null) { m_buildingInfo.buildingPower.buildingjson = m_buildingInfo; }
            // The animator flag set below gates the animation and sound, so they run only once
            // until something clears the flag.
            if (m_completeMessage.GetBool("startCompletionAnim") == false)
            {
                if (teardown == false) {
                    SFXManagerGamePlay.current.CompleteBuildingSFX();
                } else {
                    SFXManagerGamePlay.current.TeardownBuildingSFX();
                }

                m_completeMessage.SetBool("startCompletionAnim", true);
                // When the punch tween ends, resetScale returns the image to scale 1.
                m_buildingImage.transform.DOPunchScale(new Vector3(0.125f, 0.5f, 0.0f), 1f, 5, 1).OnComplete(resetScale);
            }
            m_buildingImage.DOColor(new Color(1.0f, 1.0f, 1.0f), 0.25f);
            m_construction.SetActive(false);
            
            UpdateBuildingIncomeText();
            // As first sibling the building is drawn before its siblings in the UI, so they appear
            // on top of it.
            transform.SetAsFirstSibling();
        }

        private void resetScale()
        {
            m_buildingImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// Units still needed: with a price of 5 and 3 investors this returns 2.
        /// </summary>
        public int getCostLeft_Construction()
        {
            int buildCost = GameManager.current.GetPriceToBuild(m_cardInfo.Id);
            int numberOfInvestors = m_buildingInfo.BuildingInvestors.Count;
            return buildCost - numberOfInvestors;
        }

        /// <summary>
        /// Units still needed for teardown, measured against m_cardInfo's price.
        /// </summary>
        public int getCostLeft_Demolished()
        {
            int teardownCost = GameManager.current.GetPriceToBuild(m_cardInfo.Id);
            int numberOfInvestors = m_buildingInfo.TeardownInvestors.Count;
            return teardownCost - numberOfInvestors;
        }

        /// <summary>
        /// For a replacement the target is the sum of both prices: with prices of 3 and 4 and 2
        /// units invested, this returns 5.
        /// </summary>
        public int getCostLeft_Replacement()
        {
            int teardownCost = GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(m_buildingInfo.TearDownReplacementCard.Id);
            int numberOfInvestors = m_buildingInfo.ReplacementBuildingInvestor.Count;
            return teardownCost - numberOfInvestors;
        }

        /// <summary>
        /// Pads BuildingInvestors with playerName until it reaches the price. Nothing is added when
        /// the list is already full, and no gold is charged.
        /// </summary>
        public void completeProject_Construction(string playerName)
        {
            int buildCost = GameManager.current.GetPriceToBuild(m_cardInfo.Id);
            int numberOfInvestors = m_buildingInfo.BuildingInvestors.Count;

            while (numberOfInvestors < buildCost)
            {
                m_buildingInfo.BuildingInvestors.Add(playerName);
                numberOfInvestors++;

            }
        }

        /// <summary>
        /// Pads TeardownInvestors with playerName up to m_cardInfo's price, without charging gold.
        /// </summary>
        public void completeProject_Demolished(string playerName)
        {
            int teardownCost = GameManager.current.GetPriceToBuild(m_cardInfo.Id);
            int numberOfInvestors = m_buildingInfo.TeardownInvestors.Count;
            while (numberOfInvestors < teardownCost)
            {
                m_buildingInfo.TeardownInvestors.Add(playerName);
                numberOfInvestors++;

            }
        }

        /// <summary>
        /// Pads ReplacementBuildingInvestor with playerName up to the combined price of the current
        /// and replacement cards, without charging gold.
        /// </summary>
        public void completeProject_Replace(string playerName)
        {
            int teardownCost = GameManager.current.GetPriceToBuild(m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(m_buildingInfo.TearDownReplacementCard.Id);
            int numberOfInvestors = m_buildingInfo.ReplacementBuildingInvestor.Count;
            while (numberOfInvestors < teardownCost)
            {
                m_buildingInfo.ReplacementBuildingInvestor.Add(playerName);
                numberOfInvestors++;

            }
        }

        /// <summary>
        /// Sets the cursor from the building's state. An incomplete building shows the invest
        /// cursor, a completed non-DI building the teardown cursor, and a completed DI building the
        /// invest cursor. Without building data the cursor is left unchanged.
        /// </summary>
        public void OnMouseEnter()
        {


            if (m_buildingInfo != null && m_buildingInfo.Completed != 1)
            {
                Cursor.SetCursor(m_investCursorTexture, m_hotspot, m_cursorMode);
            }
            if (m_buildingInfo != null && m_buildingInfo.Completed == 1)
            {
                if (m_buildingInfo.DI_lvl < 0)
                {
                    Cursor.SetCursor(m_tearDownCursorTexture, m_hotspot, m_cursorMode);
                }
                else {
                    Cursor.SetCursor(m_investCursorTexture, m_hotspot, m_cursorMode);
                }
            }

        }

        /// <summary>
        /// Passing null restores the default system cursor.
        /// </summary>
        public void OnMouseExit()
        {
            Cursor.SetCursor(null, Vector2.zero, m_cursorMode);
        }

        /// <summary>
        /// All click handling runs on mouse release through holdAction; OnMouseDown does nothing.
        /// </summary>
        public void OnMouseUp()
        {
            Debug.Log("On Mouse up");
            holdAction();
        }

        public void OnMouseDown()
        {
           
        }

        /// <summary>
        /// Opens the panel that matches the building's state and hides the other two: the DI panel
        /// when isDI is set, the info panel for an unfinished building, and the completion panel
        /// otherwise. Unlike holdAction, this method never invests.
        /// </summary>
        public void buildingPanel_On(bool isDI)
        {

            Debug.Log("Building Panel On: " + gameObject.name);
            if (isDI) {
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(true);
                GameManager.current.BuildingInfo_DI.GetInfo(gameObject.GetComponent<CardScript>());
                GameManager.current.UIPanel_BuildingInfo.SetActive(false);
                GameManager.current.UIPanel_BuildingCom.SetActive(false);
                return;
            }

            if (m_buildingInfo.Completed != 1)
            {
                GameManager.current.UIPanel_BuildingInfo.SetActive(true);
                GameManager.current.BuildingInfo.GetInfo(gameObject.GetComponent<CardScript>());
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                GameManager.current.UIPanel_BuildingCom.SetActive(false);
            }
            else
            {
                GameManager.current.UIPanel_BuildingCom.SetActive(true);
                GameManager.current.BuildingCom.GetInfo(gameObject.GetComponent<CardScript>());
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                GameManager.current.UIPanel_BuildingInfo.SetActive(false);

                // Replace/Demolish will come into block
                if (m_buildingInfo.TearDownInProgress == 0 && Player.current.m_veryOwnPlayer.Turn == 1)
                {
                    if (Player.current.m_veryOwnPlayer.GoldCount < 1)
                    {
                        return;
                    }

                    // Under the same turn, gold and slot conditions that holdAction uses before
                    // investing, this only shows the completion panel again.
                    if (m_buildingInfo.SlotName.Contains("Social") || m_buildingInfo.SlotName.Contains("Popularity") || m_buildingInfo.SlotName.Contains("Ultimate"))
                    {
                        if (m_buildingJustCompleted == true)
                        {
                            return;
                        }


                        GameManager.current.UIPanel_BuildingCom.SetActive(true);
                        GameManager.current.BuildingCom.GetInfo(gameObject.GetComponent<CardScript>());
                        GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                        GameManager.current.UIPanel_BuildingInfo.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Click handler. In barrier mode, a non-DI building without a barrier is sent as the
        /// barrier target and nothing else happens. Otherwise a DI building opens the DI panel, an
        /// unfinished or replacing building opens the info panel, and a completed building opens
        /// the completion panel and, when the conditions allow, invests through BuildingClicked.
        /// </summary>
        private void holdAction()
        {
            Debug.Log("Hold Action");
            if (ModeController.current.modeType == ModeType.BARRIERS)
            {
                if (buildingBarrier.activeInHierarchy) { return; }
                // DI buildings are not offered as barrier targets, and the click still returns.
                if (m_buildingInfo.DI_lvl < 0)
                {
                    GameManager.current.SelectBuildingBarrierTarget(m_cardInfo.Id);
                }

                return;
            }
            else if (m_buildingInfo.DI_lvl >= 0)
            {
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(true);
                GameManager.current.BuildingInfo_DI.GetInfo(gameObject.GetComponent<CardScript>());
                GameManager.current.UIPanel_BuildingInfo.SetActive(false);
                GameManager.current.UIPanel_BuildingCom.SetActive(false);
                return;
            }
            else if (m_buildingInfo.Completed != 1 || m_buildingInfo.isReplacing())
            {
                GameManager.current.UIPanel_BuildingInfo.SetActive(true);
                GameManager.current.BuildingInfo.GetInfo(gameObject.GetComponent<CardScript>());
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                GameManager.current.UIPanel_BuildingCom.SetActive(false);
            }
            else
            {
                // Whether the completion panel was open before this click is captured before it is
                // opened. The value is passed to BuildingClicked as prevState for the Top Dog
                // second-click rule.
                bool prevState = GameManager.current.UIPanel_BuildingCom.active;

                GameManager.current.UIPanel_BuildingCom.SetActive(true);
                GameManager.current.BuildingCom.GetInfo(gameObject.GetComponent<CardScript>());
                GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                GameManager.current.UIPanel_BuildingInfo.SetActive(false);

                // Replace/Demolish will come into block
                if (m_buildingInfo.TearDownInProgress == 0 && Player.current.m_veryOwnPlayer.Turn == 1)
                {
                    if (Player.current.m_veryOwnPlayer.GoldCount < 1)
                    {
                        return;
                    }

                    // Only Social, Popularity and Ultimate slots invest from here, so this handler
                    // does not start a StartUp teardown.
                    if (m_buildingInfo.SlotName.Contains("Social") || m_buildingInfo.SlotName.Contains("Popularity") || m_buildingInfo.SlotName.Contains("Ultimate"))
                    {
                        if (m_buildingJustCompleted == true)
                        {
                            return;
                        }


                        BuildingClicked(false, prevState);
                        // After investing, the info panel takes the completion panel's place if a
                        // replacement is now running.
                        if (!m_buildingInfo.isReplacing())
                        {
                            GameManager.current.UIPanel_BuildingCom.SetActive(true);
                            GameManager.current.BuildingCom.GetInfo(gameObject.GetComponent<CardScript>());
                            GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                            GameManager.current.UIPanel_BuildingInfo.SetActive(false);
                        }
                        else 
                        {
                            GameManager.current.UIPanel_BuildingInfo_DI.SetActive(false);
                            GameManager.current.UIPanel_BuildingCom.SetActive(false);
                            GameManager.current.UIPanel_BuildingInfo.SetActive(true);
                            GameManager.current.BuildingInfo.GetInfo(gameObject.GetComponent<CardScript>());
                        }
                    }
                }
            }

           
        }


        public void OpenBuildingInfo()
        {
            Debug.Log("Open Building Info");
        }

        /// <summary>
        /// The end-turn subscription follows the object's active state, so a building that has been
        /// deactivated by teardown no longer writes its data back at end of turn.
        /// </summary>
        private void OnEnable()
        {
            GameManager.OnEndTurnDelegate += BuildingEndTurnUpdateDataJson;
        }

        private void OnDisable()
        {
            GameManager.OnEndTurnDelegate -= BuildingEndTurnUpdateDataJson;
        }

        /// <summary>
        /// Sends a teardown log line: 0 for an investment, 1 for a start and 2 for a completion.
        /// Any other value sends only the player name prefix. Only case 0 tolerates missing slot
        /// data.
        /// </summary>
        private void LoggingTeardown(int caseToLog)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["gameName"] = GameManager.current.m_gameName;
            dict["logString"] = Player.current.m_veryOwnPlayer.PlayerName + " - ";

            switch (caseToLog)
            {
                case 0:
                    dict["logString"] += "TeardownInvest: " + m_cardInfo.Name + " - Slot: " + (m_buildingInfo == null || m_buildingInfo.SlotName == null ? "null" : m_buildingInfo.SlotName);
                    break;
                case 1:
                    dict["logString"] += "TeardownInitiate: " + m_cardInfo.Name + " - Slot: " + m_buildingInfo.SlotName;
                    break;
                case 2:
                    dict["logString"] += "TeardownCompleted: " + m_cardInfo.Name;
                    break;
            }

            if (SocketManager.current.m_socketConnected)
            {
                SocketManager.current.m_socket.Emit("LogToFile", new JSONObject(dict));
            }
        }

        /// <summary>
        /// Shows or hides the blueprint card's decorations: the frame image, the allegiance icons,
        /// and the cost and income icons.
        /// </summary>
        public void SetActive(bool isActive)
        {
            GameUtils.SetActive(m_blueprintImage, isActive);

            foreach (Image image in m_allegiancesIcon)
            {
                GameUtils.SetActive(image, isActive);
            }

            GameUtils.SetActive(m_costIcon, isActive);
            GameUtils.SetActive(m_incomeIcon, isActive);
        }

        public void SetBarriersModeActiveBuilding(bool isActive)
        {
            // The arrow appears only when barrier mode is on and the building has no barrier yet.
            if (isActive && !buildingBarrier.activeInHierarchy)
            {
                buildingArrow.SetActive(true);
            }
            else
            {
                buildingArrow.SetActive(false);
            }
        }

        public void SetBarriersModeActiveCard(bool isActive)
        {
            cardArrow.SetActive(isActive);
        }

        /// <summary>
        /// For an unfinished building, applies the construction tint and overlay and hides the
        /// barrier power. In every case it then refreshes the investor panel and rebuilds the
        /// faction icons with a reset.
        /// </summary>
        public void CheckConstruction()
        {
            if (m_buildingInfo.Completed == 0)
            {
                m_buildingImage.color = UI_FactionPower.instance.GetColor("#251E1F");
                m_construction.SetActive(true);
                BarrierPower.SetActive(false);
            }

            UI_UpdateInvestorDistribution();
            RefreshFactionUI(true);
        }

        // Faction Power UI
        public void BtnFaction_SelectBuilding(bool selected)
        {
            Debug.Log("Select Building");

            // Deselects every slotted card first, including this one, by hiding its confirm button
            // and re-enabling its arrow, then applies selected to this card alone. Update then
            // keeps the shared overlay over whichever confirm button is active.
            foreach (SlotScript slot in GameManager.current.m_slots) {
                if (slot.m_cardRef != null) {
                    slot.m_cardRef.btn_BuildingConfirm.SetActive(false);
                    GameManager.current.SelectedBuildingFP.gameObject.SetActive(false);
                    slot.m_cardRef.buildingArrowF.GetComponent<Image>().enabled = true;
                }
            }

            btn_BuildingConfirm.SetActive(selected);
            buildingArrowF.GetComponent<Image>().enabled = false;
        }

        /// <summary>
        /// Hands this card to FactionManager as the chosen target.
        /// </summary>
        public void BtnFaction_ConfirmBuilding()
        {
            FactionManager.instance.confirmCardHandler(this);
        }

        /// <summary>
        /// Forwards the slot confirmation to the parent SlotScript.
        /// </summary>
        public void BtnFaction_Confirmslot()
        {
            transform.parent.gameObject.GetComponent<SlotScript>().BtnFaction_ConfirmLocation();
        }
         
         /// <summary>
         /// Draws faction power indicators for each status on this building, optionally after
         /// ResetAll. Nothing is drawn while m_buildingUI is inactive in the hierarchy. Each
         /// recognised status adds an icon to FactionPowerPanel and may highlight allegiance
         /// labels, income or investor icons; unlisted status types are ignored.
         /// </summary>
         public void RefreshFactionUI(bool needReset) {

            if (needReset) {
                ResetAll();
            }

            foreach (Status item in m_buildingInfo.statuses) {
                if (m_buildingUI.activeInHierarchy) {
                    if (item.m_statusType == StatusType.SNEAKY_UNDERCOVER) {
                        bool showFactionPowerIcon = false;
                        // The undercover icon is shown when m_viewablePlayers is an empty list or
                        // contains the local player, and a null list hides it. With viewers [A],
                        // player A sees the icon and other players do not.
                        if (item.m_viewablePlayers != null) {
                            if (item.m_viewablePlayers.Count > 0) {
                                if (item.m_viewablePlayers.Contains(Player.current.m_veryOwnPlayer.PlayerName)) {
                                    showFactionPowerIcon = true;
                                }
                            }
                            else {
                                showFactionPowerIcon = true;
                            }
                        }


                        if (showFactionPowerIcon) {
                            Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = EvilIcon;
                        }
                    }
                    else if (item.m_statusType == StatusType.SNEAKY_DONE) {
                        Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = EvilIcon;
                        
                        // After a completed sneaky action, the investor icon whose holder matches
                        // the status source gets the open-contributor look, and all other icons
                        // get the plain contributor look.
                        foreach(UI_ActiveInactive UIslot in investorPanel.iconList) {
                            if (UIslot.Holder != item.m_source.identifier) {
                                UIslot.FactionContributor();
                            }
                            else 
                                UIslot.FactionOpenContributor(item.m_source.identifier);
                        }
                        // The BLACK allegiance label is refreshed, recoloured and marked as
                        // raised.
                        m_buildingAllegiancesText[(int)AllegianceType.BLACK].text = m_cardInfo.AllegiancesVictoryPoint[(int)AllegianceType.BLACK].ToString();
                        m_buildingAllegiancesText[(int)AllegianceType.BLACK].color = UI_FactionPower.instance.GetColor("#65d219");
                        m_buildingAllegiancesText[(int)AllegianceType.BLACK].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);
                        m_buildingAllegiancesText[(int)AllegianceType.BLACK].transform.parent.GetComponent<UI_ActiveInactive>().UpDownValue(true);
                    }
                    else if (item.m_statusType == StatusType.OPPORTUNITY_BUILDING) {
                        Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = BuffIcon;
                        SlotPowerOn.SetActive(true);
                        SlotPowerOn.GetComponent<Image>().color = UI_FactionPower.instance.GetColor("#2C5D91");

                        m_buildingAllegiancesText[(int)AllegianceType.BLUE].text = m_cardInfo.AllegiancesVictoryPoint[(int)AllegianceType.BLUE].ToString();
                        m_buildingAllegiancesText[(int)AllegianceType.BLUE].color = UI_FactionPower.instance.GetColor("#65d219");
                        m_buildingAllegiancesText[(int)AllegianceType.BLUE].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);
                        m_buildingAllegiancesText[(int)AllegianceType.BLUE].transform.parent.GetComponent<UI_ActiveInactive>().UpDownValue(true);
                    }
                    else if (item.m_statusType == StatusType.ECO_BUILDING) {
                        // The eco icon is drawn only after the building is complete.
                        if (m_buildingInfo.Completed == 1) {
                            Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = TreeIcon;
                        }
                    }
                    else if (item.m_statusType == StatusType.STARPARTNER) {
                        Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = BuffIcon;
                        // Highlights every non-zero allegiance label as well as the building
                        // income.
                        for (int i = 0; i < m_buildingAllegiancesText.Length; ++i) {
                            if (m_cardInfo.AllegiancesVictoryPoint[i] != 0) {
                                m_buildingAllegiancesText[i].text = m_cardInfo.AllegiancesVictoryPoint[i].ToString();
                                m_buildingAllegiancesText[i].color = UI_FactionPower.instance.GetColor("#65d219");
                                m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);
                                m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().UpDownValue(true);
                            }
                        }

                        m_buildingIncomeText.text = getDisplayIncome();
                        m_buildingIncomeText.color = UI_FactionPower.instance.GetColor("#65d219");
                        IncomeIncrease.SetActive(true);
                    }
                    else if (item.m_statusType == StatusType.DEAL_BUILDING) {
                        Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = MoneyIcon;
                        BarrierPower.SetActive(true);
                    }
                    else if (item.m_statusType == StatusType.MARTIALI) {
                        Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = XIcon;
                        // Blackens each icon that has a card assigned and a holder other than the
                        // status source.
                        foreach (UI_ActiveInactive UIslot in investorPanel.iconList) {
                            if (UIslot.card != null && UIslot.Holder != item.m_source.identifier) {
                                UIslot.Blacken.SetActive(true);
                            }
                        }
                    }
                    else if (item.m_statusType == StatusType.MARTIALII) {
                        // MARTIALII draws no icon of its own, only the income overlay and the
                        // blackening.
                        IncomeBPX.SetActive(true);
                        foreach (UI_ActiveInactive UIslot in investorPanel.iconList) {
                            if (UIslot.card != null && UIslot.Holder != item.m_source.identifier) {
                                UIslot.Blacken.SetActive(true);
                            }
                        }
                    }
                    else if (item.m_statusType == StatusType.SANCTIFIED) {
                        Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = BuffIcon;
                        
                        // SANCTIFIED highlights only the card's main allegiance label and the
                        // income.
                        m_buildingAllegiancesText[m_cardInfo.MainAllegiance].text = m_cardInfo.AllegiancesVictoryPoint[m_cardInfo.MainAllegiance].ToString();
                        m_buildingAllegiancesText[m_cardInfo.MainAllegiance].color = UI_FactionPower.instance.GetColor("#65d219");
                        m_buildingAllegiancesText[m_cardInfo.MainAllegiance].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);
                        m_buildingAllegiancesText[m_cardInfo.MainAllegiance].transform.parent.GetComponent<UI_ActiveInactive>().UpDownValue(true);

                        m_buildingIncomeText.text = getDisplayIncome();
                        m_buildingIncomeText.color = UI_FactionPower.instance.GetColor("#65d219");
                        IncomeIncrease.SetActive(true);
                    }
                }
            }
        }

         /// <summary>
         /// Returns the base income as text, so an income of 3 gives "3". In a DI slot, and when
         /// the viewer is not an admin, GameManager supplies the local player's income for that
         /// SlotId instead.
         /// </summary>
         private string getDisplayIncome()
         {
             float income = m_buildingInfo.CardDetails.Income;
            // The parent must exist. If the parent has no SlotScript, the method falls back to the
            // base income.
            if (transform.parent.gameObject.GetComponent<SlotScript>()!=null && transform.parent.gameObject.GetComponent<SlotScript>().isDI && !GameManager.current.IsAdmin) {
                income = GameManager.current.getBuildingIncome(transform.parent.gameObject.GetComponent<SlotScript>().SlotId,
                    Player.current.m_veryOwnPlayer.PlayerName);
            }

             return income.ToString();
        
         }


        /// <summary>
        /// Draws faction indicators that come from the slot rather than the building. After a
        /// reset, an OPPORTUNITY_BUILDING status in the given list lights the slot and the BLUE
        /// label. RefreshFactionUI(false) then adds the building's own statuses without clearing
        /// these.
        /// </summary>
        public void FPFromSlot(List<Status> statuses) {
            ResetAll();

            foreach (Status item in statuses) {
                if (item.m_statusType == StatusType.OPPORTUNITY_BUILDING) {
                    Instantiate(FactionPowerIcn, FactionPowerPanel).GetComponent<Image>().sprite = BuffIcon;
                    SlotPowerOn.SetActive(true);
                    SlotPowerOn.GetComponent<Image>().color = UI_FactionPower.instance.GetColor("#2C5D91");
                    m_buildingAllegiancesText[(int)AllegianceType.BLUE].text = m_cardInfo.AllegiancesVictoryPoint[(int)AllegianceType.BLUE].ToString();
                    m_buildingAllegiancesText[(int)AllegianceType.BLUE].color = UI_FactionPower.instance.GetColor("#65d219");
                    m_buildingAllegiancesText[(int)AllegianceType.BLUE].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);
                    m_buildingAllegiancesText[(int)AllegianceType.BLUE].transform.parent.GetComponent<UI_ActiveInactive>().UpDownValue(true);
                }
            }
            RefreshFactionUI(false);
        }

        /// <summary>
        /// Clears everything RefreshFactionUI draws. Icons, allegiance labels and investor icon
        /// overlays are reset only while m_buildingUI is active in the hierarchy. The income,
        /// barrier and cost overlays and the card income text are reset in every case.
        /// </summary>
        private void ResetAll() {
            if (m_buildingUI.activeInHierarchy) {
                if (FactionPowerPanel.childCount > 0) {
                    foreach (Transform power in FactionPowerPanel) {
                        Destroy(power.gameObject);
                    }
                }
                // Labels are restored only when the card has exactly one value per label;
                // otherwise they are left as they are.
                if (m_cardInfo.AllegiancesVictoryPoint.Count == m_buildingAllegiancesText.Length) {
                    for (int i = 0; i < m_buildingAllegiancesText.Length; ++i) {
                        m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().CloseAllFactionPower();
                        m_buildingAllegiancesText[i].color = m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().DefaultTextColor;
                        if (m_cardInfo.AllegiancesVictoryPoint[i] == 0) {
                            m_buildingAllegiancesText[i].gameObject.SetActive(false);
                            m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(false);
                        }
                        else {
                            m_buildingAllegiancesText[i].gameObject.SetActive(true);
                            m_buildingAllegiancesText[i].transform.parent.GetComponent<UI_ActiveInactive>().ChangeActive(true);
                            m_buildingAllegiancesText[i].text = m_cardInfo.AllegiancesVictoryPoint[i].ToString();
                        }
                    }
                }

                if (investorPanel.iconList.Count > 0) {
                    foreach (UI_ActiveInactive UIslot in investorPanel.iconList) {
                        if (UIslot.card != null) {
                            UIslot.CloseContributor.SetActive(false);
                            UIslot.Blacken.SetActive(false);
                        }
                    }
                }
            }

            // The card face income goes back to the base value in white.
            IncomeIncrease.SetActive(false);
            IncomeBPX.SetActive(false);
            m_incomeText.text = m_cardInfo.Income.ToString();
            m_incomeText.color = Color.white;
            SlotPowerOn.SetActive(false);
            BarrierPower.SetActive(false);
            CostMartialIII.SetActive(false);
        }


        /// <summary>
        /// Thin wrappers over the listener lists of endDaysEvent and everyTurnEvent; pair each
        /// Subscribe call with its Unsubscribe.
        /// </summary>
        public void SubscribeToEndDaysEvent(UnityAction listener)
        {
            endDaysEvent.AddListener(listener);
        }
        public void UnsubscribeFromEndDaysEvent(UnityAction listener)
        {
            endDaysEvent.RemoveListener(listener);
        }

        public void SubscribeToEveryTurnEvent(UnityAction listener)
        {
            everyTurnEvent.AddListener(listener);
        }
        public void UnsubscribeFromEveryTurnEvent(UnityAction listener)
        {
            everyTurnEvent.RemoveListener(listener);
        }
    }
