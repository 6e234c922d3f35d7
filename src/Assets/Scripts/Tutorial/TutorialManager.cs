/*
 * Runs a scripted tutorial match as a numbered state machine. Update runs the case for
 * m_currentState every frame, setting up that step's dialogue, highlights, clickable buttons and
 * scripted rival moves. Player input arrives through the public handlers (SelectCard, PlaceCard,
 * BuildingClicked, EndAction, MouseEnter and MouseExit). These move cards between blueprint
 * toggles, board slots and a pool, change gold, income and allegiance counts, and advance the
 * state through IncrementState. After an end of turn, m_startStateCounter holds Update's switch
 * back for m_stateRate seconds while the rival turn banner plays. Start must finish before the
 * first Update, because it creates the dialogue data and allegiance panel that Update reads.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last; EndAction reads m_skyBackgrounds
    /// through it.
    /// </summary>
    public static TutorialManager current;

    // Player Info Panel Items
    public Text m_playerName;
    /// <summary>
    /// Update rewrites this and m_incomeText every frame from m_goldCount and m_incomeCount,
    /// formatted with one decimal place (2.5 shows as "2.5", 3 as "3.0").
    /// </summary>
    public Text m_goldText;
    public Text m_incomeText;

    // Banderoll Allegiance Panel Items
    public Text m_mainAllyText;
    /// <summary>
    /// Update fills m_mainAllyText from allegiance index 0 and this text from index 6; the other
    /// indices reach the screen only through the allegiance panel.
    /// </summary>
    public Text m_secAllyText;
    public Text[] m_allyText;
    /// <summary>
    /// Whatever the Inspector assigns here is replaced in Start by a new TutorialAllegiancePanel.
    /// </summary>
    public TutorialAllegiancePanel m_allegiancePanel;

    public Text m_roundText;

    public Animator m_roundIndicatorAnimator;
    public RuntimeAnimatorController[] m_roundIndicatorRunTimeAnim;

    /// <summary>
    /// Start rebuilds this list with three entries, one for each of the first three texts in
    /// m_otherPlayerIncomeText, each with income 1.
    /// </summary>
    public List<TutorialOtherPlayerInfo> m_otherPlayerInfo;
    /// <summary>
    /// Needs at least three entries, because Start reads indices 0 to 2.
    /// </summary>
    public Text[] m_otherPlayerIncomeText;

    /// <summary>
    /// Start deserialises this JSON into m_tutorialDialogues; SetDialogue reads Dialogues up to
    /// index 21, so it needs at least 22 entries.
    /// </summary>
    public TextAsset m_jsonDialoguesText;
    private TutorialDialogues m_tutorialDialogues;

    /// <summary>
    /// Starts at 3 and drops by one for each placed card, investor marker or teardown payment the
    /// player makes. For example, 3 minus 1 for the state-3 placement leaves 2, and two investments
    /// in state 4 leave 0.
    /// </summary>
    private float m_goldCount;
    /// <summary>
    /// Starts at 1, is set to 2.5 in state 9, then gains 4, 2 and 4 on the completions in states
    /// 18, 22 and 27, giving 6.5, 8.5 and 12.5 in that order.
    /// </summary>
    private float m_incomeCount;

    /// <summary>
    /// Tutorial step from 0 to 29; each value picks one case in Update's switch, and the handlers
    /// compare it to decide what a click does.
    /// </summary>
    public int m_currentState;

    /// <summary>
    /// Card that PlaceCard, case 8 and the teardown states act on; SelectCard, case 11 and the
    /// Inspector set it, and it must be set before those paths run.
    /// </summary>
    public GameObject m_selectedCard;

    public Toggle[] m_blueprintToggle;
    public Button[] m_slots;
    public Button[] m_cards;

    /// <summary>
    /// Index 0 marks the player's investments, index 1 is written for the rival in case 8, and
    /// index 3 is compared to find an empty investor slot; index 2 is not read here.
    /// </summary>
    public Sprite[] m_playerAvatar;

    /// <summary>
    /// Each refill takes child 0 of this transform, so it must still hold a card at every refill:
    /// states 3, 11, 16, 17, 24 and 26.
    /// </summary>
    public Transform m_cardPoolCollector;

    public GameObject m_teardownPanel;
    /// <summary>
    /// Filled in list order during state 27, one entry per click; filling the last entry completes
    /// the teardown.
    /// </summary>
    public List<Image> m_teardownInvestorsPlacement;
    public GameObject m_teardownIcon;

    public GameObject m_endTurnButton;
    public GameObject m_skyObject;

    [Header("Highlight References")]
    public GameObject m_buildingIncomeHighlight;
    public GameObject m_ownIncomeHighlight;

    public GameObject m_ownGoldHighlight;
    public GameObject m_firstSlotHighlight;

    public GameObject m_buildingAPHighlight;
    public GameObject m_blueprintAPHighlight;
    public GameObject m_allegiancePanelHighlight;
    public GameObject m_ownAPHighlight;
    public GameObject m_blueprintHighlight;
    public GameObject m_secondSlotHighlight;

    /// <summary>
    /// Pulsed in case 1, shown in case 2 and hidden in case 3.
    /// </summary>
    public List<GameObject> m_blueprintCostHighlights;
    public GameObject m_investorPanelHighlight;

    public GameObject m_opBuildingHighlight;
    
    public GameObject m_bordelloArrow;
    public GameObject m_bordelloText;

    [Header("Text Box Info")]
    public Text m_tutorialText;
    public GameObject m_tutorialPopUp;
    /// <summary>
    /// This list and the other dialogue and next-button layout lists below are read in parallel by
    /// SetDialogue with the same index, so each needs at least 22 entries.
    /// </summary>
    public List<Vector2> m_dialogueImageSizes;
    public List<Vector2> m_dialogueImagePositions;
    public List<Vector2> m_dialogueImageAnchorsMax;
    public List<Vector2> m_dialogueImageAnchorsMin;
    public List<Vector2> m_textBoxSizes;

    public GameObject m_nextButton;
    public List<Vector2> m_nextButtonPositions;
    public List<Vector2> m_nextButtonAnchorsMax;
    public List<Vector2> m_nextButtonAnchorsMin;
    public GameObject m_nextButtonText;

    [Header("Sky Settings")]
    public Sky m_sky;

    public Sprite[] m_skyBackgrounds;
    public Sprite[] m_clouds;
    public Sprite[] m_islands;

    [Header("Invalid Action BP Buttons")]
    public List<GameObject> m_invalidActionButtons;
    public Image m_endActionGlow;

    /// <summary>
    /// Index 0 is shown on the player's turn and index 1 on the rival's turn; case 10 and EndAction
    /// read which one is active to tell the two passes through state 10 apart.
    /// </summary>
    public List<GameObject> m_turnArrow;

    /// <summary>
    /// Seconds since the last pause began; EndAction and cases 8 and 11 reset it to 0.
    /// </summary>
    private float m_stateCounter;
    /// <summary>
    /// Length in seconds of the pause after an end of turn, before Update's switch runs again.
    /// </summary>
    private float m_stateRate = 5;
    /// <summary>
    /// Only while this is true does Update compare the counter against m_stateRate; cases 8 and 11
    /// clear it.
    /// </summary>
    private bool m_startStateCounter;

    private Color green = new Color(0, 255, 0);
    private Color yellow = new Color(255, 255, 0);

    // Turnpass
    public GameObject m_turnpassPanel;

    // Round Indicator
    public GameObject m_roundIndicator;
    /// <summary>
    /// Indexed by the actions argument of SetIndicator, which passes 0, 1 or 2, so at least three
    /// controllers are needed.
    /// </summary>
    public RuntimeAnimatorController[] m_roundIndicators;

    private void Awake()
    {
        // Assigned in Awake rather than Start so the static reference exists before any Start or
        // Update runs.
        current = this;
    }

    private void Start()
    {
        // Parsing happens before the first Update, which calls SetDialogue(0) and needs the
        // dialogue entries.
        m_tutorialDialogues = JsonConvert.DeserializeObject<TutorialDialogues>(m_jsonDialoguesText.text);

        // Created before the first Update because Update reads m_allegianceCount indices 0 and 6
        // every frame.
        m_allegiancePanel = new TutorialAllegiancePanel();

        m_otherPlayerInfo = new List<TutorialOtherPlayerInfo>();
        // The count of three is fixed here and does not follow the length of
        // m_otherPlayerIncomeText.
        for (int i = 0; i < 3; i++)
        {
            TutorialOtherPlayerInfo newPlayer = new TutorialOtherPlayerInfo(m_otherPlayerIncomeText[i]);
            newPlayer.m_income = 1;
            m_otherPlayerInfo.Add(newPlayer);
        }

        m_currentState = 0;
        m_goldCount = 3;
        m_incomeCount = 1;

        // Stays disabled until case 0, on the first Update, makes it interactable.
        m_nextButton.GetComponent<Button>().interactable = false;

        m_skyObject.GetComponent<Sky>().UpdateTutorialSky("morning");
        // Starts the end-action pulse once; the sequence loops for the rest of the scene.
        EndActionGlow();

        // turn indicator
        TurnPanelActivate("BeatsMe");

        // round indicator
        SetIndicator(0, 1);
    }

    private void Update()
    {
        // These text updates run before the pause check, so the numbers stay current during the
        // rival pause.
        m_goldText.text = m_goldCount.ToString("f1");
        m_incomeText.text = m_incomeCount.ToString("f1");
        m_mainAllyText.text = m_allegiancePanel.m_allegianceCount[0].ToString();
        m_secAllyText.text = m_allegiancePanel.m_allegianceCount[6].ToString();

        // Accumulates every frame, but it only matters while m_startStateCounter is true; every
        // pause start resets it to 0 first.
        m_stateCounter += Time.deltaTime;

        // After EndAction sets the flag and zeroes the counter, the switch is skipped until about
        // 5 seconds of frame time have passed. After that, the current case runs every frame,
        // because the counter keeps growing past 5 until a reset.
        if (m_stateCounter < m_stateRate && m_startStateCounter)
        {
            return;
        }

        // The chosen case repeats every frame until the state changes. One-time effects therefore
        // rely on an immediate IncrementState (cases 8, 21, 24) or a value check (cases 4, 12,
        // 16).
        switch (m_currentState)
        {
            case 0:
                SetDialogue(0);
                m_nextButton.GetComponent<Button>().interactable = true;
                m_turnArrow[0].SetActive(true);
                break;
            case 1:
                m_tutorialText.text = m_tutorialDialogues.Dialogues[1];
                SetDialogue(1);

                for (int i = 0; i < m_blueprintCostHighlights.Count; i++)
                {
                    HighlightGlow(m_blueprintCostHighlights[i], green);
                }
                break;
            case 2:
                // Enables blueprint toggle 1 and hides its invalid-action cover; turning that
                // toggle on goes through SelectCard and advances to 3.
                for (int i = 0; i < m_blueprintCostHighlights.Count; i++)
                {
                    m_blueprintCostHighlights[i].SetActive(true);
                }

                SetDialogue(2);
                m_nextButton.SetActive(false);
                m_blueprintToggle[1].interactable = true;
                m_invalidActionButtons[1].SetActive(false);

                HighlightGlow(m_firstSlotHighlight, green);

                break;
            case 3:

                // State 3 waits for PlaceCard on slot 2, which charges a gold, refills toggle 1
                // from the pool and advances to 4.
                for (int i = 0; i < m_blueprintCostHighlights.Count; i++)
                {
                    m_blueprintCostHighlights[i].SetActive(false);
                }

                m_blueprintToggle[1].interactable = false;
                m_slots[2].interactable = true;

                break;
            case 4:
                m_invalidActionButtons[1].SetActive(true);

                SetDialogue(3);
                m_slots[2].interactable = false;
                m_blueprintToggle[1].isOn = false;
                m_cards[0].interactable = true;

                // Moves on once the player has spent all gold by investing in card 0: for example,
                // 3 gold minus 1 for the placement minus 2 investments is 0, which is below 1.
                if (m_goldCount < 1)
                {
                    IncrementState();
                }

                HighlightGlow(m_ownGoldHighlight, yellow);

                break;
            case 5:
                m_ownGoldHighlight.SetActive(true);
                print("Next");
                SetDialogue(4);
                m_nextButton.SetActive(true);

                HighlightGlow(m_investorPanelHighlight, green);
                break;
            case 6:

                m_ownGoldHighlight.SetActive(false);
                m_investorPanelHighlight.SetActive(true);

                print("Next");
                    SetDialogue(5);
                    m_nextButton.SetActive(true);

                break;
            case 7:
                m_investorPanelHighlight.SetActive(false);
                SetDialogue(6);
                m_nextButton.SetActive(false);
                m_endTurnButton.SetActive(true);
                break;

            case 8:
                // Scripted rival turn: investor markers 3 to 5 on the previously placed card get
                // the rival avatar, and the card's completion is updated.
                for (int i = 3; i < 6; i++)
                {
                    m_selectedCard.transform.GetChild(0).GetChild(3).GetChild(i).GetComponent<Image>().sprite = m_playerAvatar[1];
                }

                // Advancing inside the case makes this rival move run on a single frame only;
                // clearing the pause flag below lets case 9 run on the next frame without waiting.
                IncrementState();
                m_selectedCard.GetComponent<CardScript>().UpdateBuildingCompletion(false);

                HighlightGlow(m_buildingIncomeHighlight, yellow);
                m_startStateCounter = false;
                m_stateCounter = 0;
                
                // turn indicator
                TurnPanelActivate("BeatsMe");
                break;

            case 9:
                m_tutorialPopUp.SetActive(true);
                m_turnArrow[0].SetActive(true);
                m_turnArrow[1].SetActive(false);
                SetIndicator(1, 1);
                m_skyObject.GetComponent<Sky>().UpdateTutorialSky("afternoon");
                m_buildingIncomeHighlight.SetActive(true);
                print("Next");
                    SetDialogue(7);
                    m_nextButton.SetActive(true);
                    // Income and all seven allegiance counts are set to fixed values here rather
                    // than computed, so later additions start from 2.5 and from 0,2,0,0,2,1,3.
                    m_incomeCount = 2.5f;

                    m_allegiancePanel.m_allegianceCount[0] = 0;
                    m_allegiancePanel.m_allegianceCount[1] = 2;
                    m_allegiancePanel.m_allegianceCount[2] = 0;
                    m_allegiancePanel.m_allegianceCount[3] = 0;
                    m_allegiancePanel.m_allegianceCount[4] = 2;
                    m_allegiancePanel.m_allegianceCount[5] = 1;
                    m_allegiancePanel.m_allegianceCount[6] = 3;

                    m_allegiancePanel.UpdateAllegiancePanel();

                    HighlightGlow(m_ownIncomeHighlight, yellow);

                break;
            case 10:
                m_ownIncomeHighlight.SetActive(true);
                m_buildingIncomeHighlight.SetActive(false);
                m_endTurnButton.SetActive(true);
                SetDialogue(8);
                m_nextButton.SetActive(false);

                // Second pass through state 10. The first EndAction in this state returns early
                // with the rival arrow showing, and after the pause this block moves the sky to
                // night and gives the turn back. The next EndAction falls through to state 11,
                // provided the sky no longer shows m_skyBackgrounds[1].
                if (m_turnArrow[1].activeSelf)
                {
                    // turn indicator
                    TurnPanelActivate("BeatsMe");
                    // round indicator
                    SetIndicator(2, 1);

                    m_skyObject.GetComponent<Sky>().UpdateTutorialSky("night");
                    m_endTurnButton.SetActive(true);
                    m_turnArrow[0].SetActive(true);
                    m_turnArrow[1].SetActive(false);
                }
                break;
            case 11:
                m_endTurnButton.SetActive(false);
                m_ownIncomeHighlight.SetActive(false);
                // Rival placement: the card is the grandparent of card button 1. PlaceCard in
                // state 11 skips the player's marker and gold cost, refills toggle 3 and advances
                // to 12.
                m_selectedCard = m_cards[1].transform.parent.parent.gameObject;
                PlaceCard(m_slots[0].transform);

                HighlightGlow(m_ownGoldHighlight, yellow);
                m_startStateCounter = false;
                m_stateCounter = 0;

                // turn indicator
                TurnPanelActivate("BeatsMe");
                break;
            case 12:
                // round indicator
                SetIndicator(0, 2);

                m_skyObject.GetComponent<Sky>().UpdateTutorialSky("morning");
                SetDialogue(9);
                m_nextButton.SetActive(true);

                // The case repeats every frame, so the comparison stops the income being added
                // again once gold reaches 2.5. For example, 0 + 2.5 = 2.5, and the next frame
                // skips the addition.
                if (m_goldCount != 2.5f) 
                    m_goldCount += m_incomeCount;

                m_turnArrow[0].SetActive(true);
                m_turnArrow[1].SetActive(false);

                m_ownGoldHighlight.SetActive(true);
                HighlightGlow(m_buildingAPHighlight, yellow);
                HighlightGlow(m_blueprintAPHighlight, yellow);

                break;
            case 13:
                m_ownGoldHighlight.SetActive(false);
                SetDialogue(10);
                m_nextButton.SetActive(true);
                m_buildingAPHighlight.SetActive(true);
                m_blueprintAPHighlight.SetActive(true);
                HighlightGlow(m_allegiancePanelHighlight, green);
                break;
            case 14:               
                m_buildingAPHighlight.SetActive(false);
                m_blueprintAPHighlight.SetActive(false);

                SetDialogue(11);
                m_nextButton.SetActive(true);
                m_allegiancePanelHighlight.SetActive(true);
                HighlightGlow(m_ownAPHighlight, green);
                break;
            case 15:
                m_allegiancePanelHighlight.SetActive(false);
                SetDialogue(12);
                m_nextButton.SetActive(true);
                m_ownAPHighlight.SetActive(true);
                break;
            case 16:

                m_ownAPHighlight.SetActive(false);

                SetDialogue(13);
                m_nextButton.SetActive(false);
                // Same guard as in case 12: 2.5 + 30 = 32.5, after which the addition stops on
                // later frames.
                if(m_goldCount != 32.5f) 
                    m_goldCount += 30;

                // Selecting toggle 4 advances to 17, and case 17 then opens slot 3; PlaceCard
                // there refills toggle 4, switches it off and advances to 18.
                m_blueprintToggle[4].interactable = true;
                m_invalidActionButtons[4].SetActive(false);

                HighlightGlow(m_secondSlotHighlight, green);

                break;

            case 17:
                m_blueprintToggle[4].interactable = false;
                m_slots[3].interactable = true;

                m_secondSlotHighlight.SetActive(true);

                break;
            case 18:
                m_invalidActionButtons[4].SetActive(true);
                m_slots[3].interactable = false;
                // In state 18, BuildingClicked finishes the building once the last investor marker
                // on it shows the player's avatar.
                m_cards[2].interactable = true;
                break;
            case 19:
                // In state 19, the first building click only plays the invalid-action sound and
                // advances to 20.
                SetDialogue(14);
                m_cards[2].interactable = false;
                m_cards[1].interactable = true;
                break;
            case 20:
                SetDialogue(15);
                // Building clicks are refused in state 20; EndAction disables card 1, hides the
                // pop-up and advances to 21.
                m_endTurnButton.SetActive(true);
                break;
            case 21:
                m_endTurnButton.SetActive(false);
                // round indicator
                SetIndicator(1, 2);
                m_skyObject.GetComponent<Sky>().UpdateTutorialSky("afternoon");

                // Advancing at once makes this block run on one frame; case 22 then waits for
                // BuildingClicked to fill the last investor slot on card 1.
                IncrementState();
                
                // turn indicator
                TurnPanelActivate("BeatsMe");

                // enable Allegiance building fullfilment
                m_cards[1].interactable = true;
                break;
            case 22:
                m_tutorialPopUp.SetActive(true);
                m_turnArrow[0].SetActive(true);
                m_turnArrow[1].SetActive(false);
                SetDialogue(16);
                m_nextButton.SetActive(false);
                break;
            case 23:
                // EndAction in state 23 hides the pop-up and advances to 24.
                m_endTurnButton.SetActive(true);
                SetDialogue(17);
                break;
            case 24:
                m_endTurnButton.SetActive(false);
                // round indicator
                SetIndicator(1, 2);
                m_skyObject.GetComponent<Sky>().UpdateTutorialSky("afternoon");

                // Scripted rival build: the card under toggle 4 moves into slot 4 with its
                // building face shown, and a pool card takes its place under the toggle.
                GameObject card = m_blueprintToggle[4].transform.GetChild(0).gameObject;
                card.transform.SetParent(m_slots[4].transform);
                card.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                card.GetComponent<RectTransform>().localScale = Vector3.one;
                card.transform.GetChild(0).gameObject.SetActive(true);
                card.transform.GetChild(1).gameObject.SetActive(false);
                card.GetComponent<CardScript>().UpdateBuildingCompletion(false);

                GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
                newCard.transform.SetParent(m_blueprintToggle[4].transform);
                newCard.transform.SetAsFirstSibling();
                newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                newCard.GetComponent<RectTransform>().localScale = Vector3.one;

                //improve allegiances here
                m_allegiancePanel.m_allegianceCount[0] = m_allegiancePanel.m_allegianceCount[0];
                m_allegiancePanel.m_allegianceCount[1] += 5;
                m_allegiancePanel.m_allegianceCount[2] += 5;
                m_allegiancePanel.m_allegianceCount[3] += 5;
                m_allegiancePanel.m_allegianceCount[4] += 5;
                m_allegiancePanel.m_allegianceCount[5] += 5;
                m_allegiancePanel.m_allegianceCount[6] = m_allegiancePanel.m_allegianceCount[6];
                m_allegiancePanel.UpdateAllegiancePanel();

                // The state moves on within this same frame, so the rival build and allegiance
                // gains happen once, and the indicator and sky end on night.
                IncrementState();
                HighlightGlow(m_blueprintHighlight, green);

                // round indicator
                SetIndicator(2, 2);
                m_skyObject.GetComponent<Sky>().UpdateTutorialSky("night");

                // turn indicator
                TurnPanelActivate("BeatsMe");
                break;
            case 25:
                m_bordelloArrow.SetActive(true);
                m_bordelloText.SetActive(true);
                m_tutorialPopUp.SetActive(true);
                SetDialogue(18);
                m_turnArrow[0].SetActive(true);
                m_turnArrow[1].SetActive(false);

                // SelectCard on toggle 4 advances to 26 and makes the new blueprint the selected
                // card for the teardown.
                m_blueprintToggle[4].interactable = true;
                m_invalidActionButtons[4].SetActive(false);
                m_blueprintHighlight.SetActive(true);
                HighlightGlow(m_opBuildingHighlight, green);

                break;
            case 26:
                m_bordelloArrow.SetActive(false);
                m_bordelloText.SetActive(false);
                m_blueprintHighlight.SetActive(false);
                SetDialogue(19);
                m_opBuildingHighlight.SetActive(true);
                m_blueprintToggle[4].interactable = false;
                // Clicking building 3 in state 26 starts the teardown in BuildingClicked.
                m_cards[3].interactable = true;
                break;
            case 27:
                // In state 27, MouseEnter and MouseExit open and close the teardown panel, and
                // clicks fill its investor placements.
                m_teardownIcon.SetActive(true);
                m_invalidActionButtons[4].SetActive(true);
                m_opBuildingHighlight.SetActive(false);
                SetDialogue(20);
                break;
            case 28:
                SetDialogue(21);
                m_nextButton.SetActive(true);
                // Only the label changes here; the move to state 29 comes from a caller of
                // IncrementState.
                m_nextButtonText.GetComponent<Text>().text = "End";
                break;
            case 29:
                // Loads the scene named LobbyRemake, which ends the tutorial.
                Application.LoadLevel("LobbyRemake");
                break;
        }
    }

    /// <summary>
    /// Handles the end of a turn. Some states get extra card or panel changes first, and every case
    /// but the state-10 early return then advances the state, starts the rival pause and shows the
    /// rival banner. The extra blocks test m_currentState before it is incremented, so they must
    /// stay above the IncrementState call.
    /// </summary>
    public void EndAction()
    {
        if (m_currentState == 11)
        {
            // Moves the card under toggle 3 into slot 0 with its building face shown, then refills
            // toggle 3 from the pool.
            GameObject card = m_blueprintToggle[3].transform.GetChild(0).gameObject;
            card.transform.SetParent(m_slots[0].transform);
            card.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            card.GetComponent<RectTransform>().localScale = Vector3.one;
            card.transform.GetChild(0).gameObject.SetActive(true);
            card.transform.GetChild(1).gameObject.SetActive(false);

            GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
            newCard.transform.SetParent(m_blueprintToggle[3].transform);
            newCard.transform.SetAsFirstSibling();
            newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        if (m_currentState == 16)
        {
            GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
            newCard.transform.SetParent(m_blueprintToggle[4].transform);
            newCard.transform.SetAsFirstSibling();
            newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        // State 7 also disables card 0 and hides the pop-up, then falls through to the common tail
        // and advances to 8, which case 8 handles after the pause.
        if (m_currentState == 7)
        {
            m_startStateCounter = true;
            m_stateCounter = 0;

            m_turnArrow[0].SetActive(false);
            m_turnArrow[1].SetActive(true);
            m_endTurnButton.SetActive(false);
            m_cards[0].interactable = false;
            m_tutorialPopUp.SetActive(false);
        }

        // First end of turn in state 10, while the player's arrow is shown and the sky shows
        // background 1. It starts the pause without advancing, so case 10 runs its second pass.
        if (m_currentState == 10 && m_turnArrow[0].activeSelf && m_skyObject.GetComponent<Sky>().m_skyBackground.sprite == current.m_skyBackgrounds[1])
        {
            m_startStateCounter = true;
            m_stateCounter = 0;

            m_turnArrow[0].SetActive(false);
            m_turnArrow[1].SetActive(true);
            m_endTurnButton.SetActive(false);
            // Turn Indicator
            TurnPanelActivate("Rival");
            return;
        }

        if (m_currentState == 20)
        {
            m_cards[1].interactable = false;
            m_tutorialPopUp.SetActive(false);
        }

        if (m_currentState == 23)
        {
            m_tutorialPopUp.SetActive(false);
        }

        // Common tail: advance the state, restart the pause from 0, give the arrow to the rival,
        // hide the end-turn button and show the rival banner.
        IncrementState();
        m_startStateCounter = true;
        m_stateCounter = 0;

        m_turnArrow[0].SetActive(false);
        m_turnArrow[1].SetActive(true);
        m_endTurnButton.SetActive(false);

        // turn indicator
        TurnPanelActivate("Rival");
    }

    public void IncrementState()
    {
        m_currentState++;
    }

    /// <summary>
    /// Pulses the image to white and then to the given colour, 0.5 s each with a 0.5 s hold after
    /// each, a 2 s cycle repeated 500 times. Each call builds its own sequence.
    /// </summary>
    public void HighlightGlow(GameObject highlightObject, Color highlightColor)
    {
        Sequence sq = DOTween.Sequence();

        sq.Append(highlightObject.GetComponent<Image>().DOColor(new Color(255, 255, 255), 0.5f));
        sq.AppendInterval(0.5f); 
        sq.Append(highlightObject.GetComponent<Image>().DOColor(highlightColor, 0.5f));
        sq.AppendInterval(0.5f);
        sq.SetLoops(500);
    }

    /// <summary>
    /// Sets the image colour directly.
    /// </summary>
    public void EndHighlightGlow(GameObject highlightObject)
    {
        highlightObject.GetComponent<Image>().color = new Color(255, 255, 255);
    }

    /// <summary>
    /// Returns early when the toggle is off, so only switching it on picks the card and advances
    /// the state.
    /// </summary>
    public void SelectCard(Transform blueprintSlotTransform)
    {
        if (!blueprintSlotTransform.GetComponent<Toggle>().isOn)
        {
            return;
        }
        // The blueprint's first child is the card; pool refills use SetAsFirstSibling so the new
        // card sits at index 0 for the next selection.
        m_selectedCard = blueprintSlotTransform.GetChild(0).gameObject;
        IncrementState();
    }

    /// <summary>
    /// Moves the selected card into the given slot at zero offset and unit scale. It shows child 0
    /// (the building face, whose child 3 holds investor markers) and hides child 1.
    /// </summary>
    public void PlaceCard(Transform slotTransform)
    {
        m_selectedCard.GetComponent<RectTransform>().SetParent(slotTransform);
        m_selectedCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        m_selectedCard.GetComponent<RectTransform>().localScale = Vector3.one;
        m_selectedCard.transform.GetChild(0).gameObject.SetActive(true);
        m_selectedCard.transform.GetChild(1).gameObject.SetActive(false);

        // for non building cards
        if (m_currentState != 11)
        {
            m_selectedCard.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Image>().sprite = m_playerAvatar[0];

            m_goldCount--;
        }

        // state 3
        if (m_currentState == 3)
        {
            GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
            newCard.transform.SetParent(m_blueprintToggle[1].transform);
            newCard.transform.SetAsFirstSibling();
            newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;
        }


        // Each of these state blocks refills the toggle that the placed card came from (1, 3 or
        // 4), so each blueprint keeps a card.
        if (m_currentState == 11)
        {
            GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
            newCard.transform.SetParent(m_blueprintToggle[3].transform);
            newCard.transform.SetAsFirstSibling();
            newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;
        }


        if (m_currentState == 17)
        {
            GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
            newCard.transform.SetParent(m_blueprintToggle[4].transform);
            newCard.transform.SetAsFirstSibling();
            newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;
            m_blueprintToggle[4].isOn = false;
        }

        // Placement moves the state on by one, for example 3 to 4, 11 to 12 or 17 to 18.
        IncrementState();
    }

    /// <summary>
    /// buildingTransform is expected to be a card's building face: its child 3 holds the investor
    /// markers and its parent carries the CardScript. At most one investor marker changes per
    /// click.
    /// </summary>
    public void BuildingClicked(Transform buildingTransform)
    {
        if (m_currentState == 19)
        {
            SFXManagerGamePlay.current.InvalidActionSFX();
            IncrementState();
            return;
        }

        // States 5 to 7 and 20 reject building clicks with the invalid-action sound and change
        // nothing.
        if(m_currentState == 20 || (m_currentState >= 5  && m_currentState <= 7))
        {
            SFXManagerGamePlay.current.InvalidActionSFX();
            return;
        }

        // Teardown the building
        if (m_currentState == 26)
        {
            // State 26 moves the selected blueprint into the teardown panel at 0.6 scale. It marks
            // the first placement with the player avatar, charges one gold, advances to 27 and
            // refills toggle 4.
            m_selectedCard.transform.SetParent(m_teardownPanel.transform.GetChild(2));
            m_selectedCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.one;
            m_selectedCard.GetComponent<RectTransform>().localScale = new Vector3(0.6f, 0.6f, 0.6f);
            m_teardownPanel.SetActive(true);

            m_teardownInvestorsPlacement[0].sprite = m_playerAvatar[0];
            m_goldCount--;
            IncrementState();
            SFXManagerGamePlay.current.TeardownInvestSFX();

            GameObject newCard = m_cardPoolCollector.GetChild(0).gameObject;
            newCard.transform.SetParent(m_blueprintToggle[4].transform);
            newCard.transform.SetAsFirstSibling();
            newCard.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            newCard.GetComponent<RectTransform>().localScale = Vector3.one;

            return;
        }

        if (m_currentState == 27)
        {
            m_teardownPanel.SetActive(true);

            // Finds the first placement still showing avatar 3, pays one gold for it and marks it
            // with the player avatar. If that was not the last placement, the click ends there.
            for (int i = 0; i < m_teardownInvestorsPlacement.Count; i++)
            {
                if (m_teardownInvestorsPlacement[i].sprite == m_playerAvatar[3])
                {
                    m_goldCount--;
                    SFXManagerGamePlay.current.TeardownInvestSFX();
                    m_teardownInvestorsPlacement[i].sprite = m_playerAvatar[0];
                    
                    if (i < m_teardownInvestorsPlacement.Count - 1)
                    {
                        break;
                    }
                    else
                    {
                        // Last placement filled: slot 4's current first child is hidden and the
                        // selected card takes the slot as a completed building.
                        m_slots[4].transform.GetChild(0).gameObject.SetActive(false);
                        m_selectedCard.transform.SetParent(m_slots[4].transform);
                        m_selectedCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.one;
                        m_selectedCard.GetComponent<RectTransform>().localScale = Vector3.one;
                        m_selectedCard.GetComponent<CardScript>().UpdateBuildingCompletion(false);
                        m_selectedCard.transform.GetChild(0).gameObject.SetActive(true);
                        m_selectedCard.transform.GetChild(1).gameObject.SetActive(false);

                        // improve allegiance here
                        m_allegiancePanel.m_allegianceCount[0] = m_allegiancePanel.m_allegianceCount[0];
                        // Together with the additions below, index 1 ends 3 lower (10 becomes 7),
                        // indices 2 and 4 end 5 lower, indices 3 and 5 end 3 lower, index 0 gains
                        // 2 and index 6 gains 3.
                        m_allegiancePanel.m_allegianceCount[1] -= 5;
                        m_allegiancePanel.m_allegianceCount[2] -= 5;
                        m_allegiancePanel.m_allegianceCount[3] -= 5;
                        m_allegiancePanel.m_allegianceCount[4] -= 5;
                        m_allegiancePanel.m_allegianceCount[5] -= 5;
                        m_allegiancePanel.m_allegianceCount[6] = m_allegiancePanel.m_allegianceCount[6];

                        m_allegiancePanel.m_allegianceCount[0] += 2;
                        m_allegiancePanel.m_allegianceCount[1] += 2;
                        m_allegiancePanel.m_allegianceCount[2] = m_allegiancePanel.m_allegianceCount[2];
                        m_allegiancePanel.m_allegianceCount[3] += 2;
                        m_allegiancePanel.m_allegianceCount[4] = m_allegiancePanel.m_allegianceCount[4];
                        m_allegiancePanel.m_allegianceCount[5] += 2;
                        m_allegiancePanel.m_allegianceCount[6] += 3;
                        m_allegiancePanel.UpdateAllegiancePanel();

                        // add income here
                        m_incomeCount += 4;

                        // Advances to 28; the click then reaches the investing loop below, because
                        // this block has no return.
                        IncrementState();
                        m_teardownPanel.SetActive(false);
                        SFXManagerGamePlay.current.TeardownBuildingSFX();
                        break;
                    }
                }
            }
        }
            // General investing: the first marker still showing avatar 3 gets the player avatar
            // for one gold. With less than 1 gold the click does nothing more, and the break
            // limits each click to one marker.
            for (int i = 0; i < buildingTransform.GetChild(3).childCount; i++)
        {
            if (buildingTransform.GetChild(3).GetChild(i).GetComponent<Image>().sprite == m_playerAvatar[3])
            {
                if(m_goldCount < 1)
                {
                    return;
                }

                m_goldCount--;
                SFXManagerGamePlay.current.InvestSFX();
                buildingTransform.GetChild(3).GetChild(i).GetComponent<Image>().sprite = m_playerAvatar[0];
                // In state 22, filling the last marker on this building completes it, adds
                // allegiance and 2 income, and advances to 23.
                if (m_currentState == 22 && i == buildingTransform.GetChild(3).childCount - 1 && buildingTransform.GetChild(3).GetChild(buildingTransform.GetChild(3).childCount - 1).GetComponent<Image>().sprite == m_playerAvatar[0])
                {
                    buildingTransform.parent.GetComponent<CardScript>().UpdateBuildingCompletion(false);

                    // improve allegiances here
                    m_allegiancePanel.m_allegianceCount[0] += 1;
                    m_allegiancePanel.m_allegianceCount[1] += 3;
                    m_allegiancePanel.m_allegianceCount[2] = m_allegiancePanel.m_allegianceCount[2];
                    m_allegiancePanel.m_allegianceCount[3] = m_allegiancePanel.m_allegianceCount[3];
                    m_allegiancePanel.m_allegianceCount[4] += 1;
                    m_allegiancePanel.m_allegianceCount[5] = m_allegiancePanel.m_allegianceCount[5];
                    m_allegiancePanel.m_allegianceCount[6] += 1;
                    m_allegiancePanel.UpdateAllegiancePanel();

                    // add income here
                    m_incomeCount += 2;

                    IncrementState();
                }
                break;
            }
        }

        // In state 18, the building completes once its last marker shows the player. For example,
        // the counts from case 9 (0,2,0,0,2,1,3) become 5,2,2,1,2,2,5 and income goes from 2.5 to
        // 6.5.
        if(m_currentState == 18 && buildingTransform.GetChild(3).GetChild(buildingTransform.GetChild(3).childCount - 1).GetComponent<Image>().sprite == m_playerAvatar[0])
        {
            // improve allegiances here
            m_selectedCard.GetComponent<CardScript>().UpdateBuildingCompletion(false);
            m_allegiancePanel.m_allegianceCount[0] += 5;
            m_allegiancePanel.m_allegianceCount[1] = m_allegiancePanel.m_allegianceCount[1];
            m_allegiancePanel.m_allegianceCount[2] += 2;
            m_allegiancePanel.m_allegianceCount[3] += 1;
            m_allegiancePanel.m_allegianceCount[4] = m_allegiancePanel.m_allegianceCount[4];
            m_allegiancePanel.m_allegianceCount[5] += 1;
            m_allegiancePanel.m_allegianceCount[6] += 2;
            m_allegiancePanel.UpdateAllegiancePanel();

            // add income here
            m_incomeCount += 4;

            IncrementState();
        }
    }

    /// <summary>
    /// Only in state 27 and only for an object named Brodello does hovering open the teardown
    /// panel; MouseExit closes it under the same test.
    /// </summary>
    public void MouseEnter(Transform buildingTransform)
    {
        if (m_currentState == 27 && buildingTransform.name == "Brodello")
        {
            m_teardownPanel.SetActive(true);
        }
    }

    public void MouseExit(Transform buildingTransform)
    {
        if (m_currentState == 27 && buildingTransform.name == "Brodello")
        {
            m_teardownPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Shows dialogue entry dialogueIndex and applies the pop-up, text box and next-button layout
    /// stored at the same index in the parallel lists.
    /// </summary>
    public void SetDialogue(int dialogueIndex)
    {
        m_tutorialText.text = m_tutorialDialogues.Dialogues[dialogueIndex];
        m_tutorialPopUp.GetComponent<RectTransform>().sizeDelta = m_dialogueImageSizes[dialogueIndex];
        m_tutorialPopUp.GetComponent<RectTransform>().anchoredPosition = m_dialogueImagePositions[dialogueIndex]; ;
        m_tutorialPopUp.GetComponent<RectTransform>().anchorMax = m_dialogueImageAnchorsMax[dialogueIndex];
        m_tutorialPopUp.GetComponent<RectTransform>().anchorMin = m_dialogueImageAnchorsMin[dialogueIndex];

        m_tutorialText.GetComponent<RectTransform>().sizeDelta = m_textBoxSizes[dialogueIndex];

        //Next button
        m_nextButton.GetComponent<RectTransform>().anchoredPosition = m_nextButtonPositions[dialogueIndex]; ;
        m_nextButton.GetComponent<RectTransform>().anchorMax = m_nextButtonAnchorsMax[dialogueIndex];
        m_nextButton.GetComponent<RectTransform>().anchorMin = m_nextButtonAnchorsMin[dialogueIndex];

    }

    /// <summary>
    /// Fades the end-action glow in and out over 0.5 s each, a 1 s cycle repeated 2,000,000 times.
    /// </summary>
    public void EndActionGlow()
    {
        Sequence sq = DOTween.Sequence();
        sq.SetLoops(2000000);
        sq.Append(m_endActionGlow.DOFade(1, 0.5f));
        sq.Append(m_endActionGlow.DOFade(0, 0.5f));

    }

    /// <summary>
    /// Shows "&lt;name&gt;'s Turn" and slides the banner to the top eighth of the screen, holds it
    /// there for 2 s, then slides it above the screen.
    /// </summary>
    private void TurnPanelActivate(string name)
    {
        m_turnpassPanel.transform.GetChild(0).GetComponent<Text>().text = name + "'s Turn";

        Sequence sq = DOTween.Sequence();
        // Screen.width and Screen.height are ints, so these use integer division. For example,
        // 1920 by 1080 gives x 960 and y 1080 / 8 * 7 = 945; the exit height is 1620.
        Tween slideIn = m_turnpassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, Screen.height / 8 * 7, 0), 0.5f);
        Tween slideOut = m_turnpassPanel.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width / 2, Screen.height * 1.5f, 0), 0.5f);
        sq.Append(slideIn);
        sq.AppendInterval(2.0f); 
        sq.Append(slideOut);
    }

    /// <summary>
    /// actions selects the animator controller (0 to 2 in the calls here) and day sets the "Day n"
    /// label.
    /// </summary>
    private void SetIndicator(int actions, int day)
    {
        m_roundIndicator.GetComponent<Animator>().runtimeAnimatorController = m_roundIndicators[actions];
        m_roundIndicator.GetComponentInChildren<Text>().text = "Day " + day;
    }
}
