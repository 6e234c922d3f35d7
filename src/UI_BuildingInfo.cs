/*
 * Fills a building detail panel for one card and keeps it in step with the card's construction
 * state. GetInfo stores the card in mCard and then calls DisplayBPInfo and DisplayFP, which both
 * read mCard, so the card must be set before either runs. There are two layouts. When a building
 * is being replaced, the old building fills the "previous" slot and the replacement fills the main
 * slot, with replacement contributors listed. Otherwise the previous slot shows an empty
 * placeholder and the normal investors are listed. Action_Contribute passes a click to the card,
 * then redraws the panel or closes it once the building is complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BuildingInfo : MonoBehaviour
{
    /// <summary>
    /// Card currently on display. It is assigned only in GetInfo and read by every other method
    /// here, so calling those methods before GetInfo dereferences null.
    /// </summary>
    public CardScript mCard;
    public Image MainBuilding;

    public Text BuildingInfo, BuildingTitle, CurrentGold;
    public Image PrevBuilding;
    public Text PrevBuildingInfo, PrevBuildingTitle;

    public Sprite DefaultSlotSprite;

    /// <summary>
    /// Contributor slots. Each slot is looked up by child name and must have a "Coin" child holding
    /// a Text and a "PlayerIcon" child holding an Image.
    /// </summary>
    public GameObject[] Contributor;
    /// <summary>
    /// Indexed by a player's PlayerAvatar value, so it needs an entry for every avatar number in
    /// use.
    /// </summary>
    public Sprite[] PlayerIcon;

    public GameObject Btn_Contribute,ContructionImg;

    public UI_StatusList uiStatusInfo;
    public RectTransform contentRect;
    public RectTransform prevContentRect;

    //Icons
    public GameObject FactionPowerIcon;

    [Header("Current BP References")]
    // Current BP
    public Text BPTitle;
    public Text BPDesc;
    public Text BPLeaderUseTotalText;
    public Text BPViceUseTotalText;
    public Text BPPartUseTotalText;

    public GameObject BPLeaderUseTotal;
    public GameObject BPViceUseTotal;
    public GameObject BPPartUseTotal;

    [Header("Previous BP References")]
    // Previous BP
    public Text PrevBPTitle;
    public Text PrevBPDesc;
    public Text PrevBPLeaderUseTotalText;
    public Text PrevBPViceUseTotalText;
    public Text PrevBPPartUseTotalText;

    public GameObject PrevBPLeaderUseTotal;
    public GameObject PrevBPViceUseTotal;
    public GameObject PrevBPPartUseTotal;

    public Button PrevBPUseButton;
    public Text PrevBPOwnUseLeft;

    /// <summary>
    /// Sends in building card to obtain data to display.
    /// </summary>
    /// <param name="card">Building card to display.</param>
    public void GetInfo(CardScript card)
    {
        // Hides the building-complete panel so it cannot stay open over this one.
        GameManager.current.UIPanel_BuildingCom.SetActive(false);
        mCard = card;
        DisplayBPInfo();
        DisplayFP();

        // Display Status.
        uiStatusInfo.DisplayStatusInfo(mCard);
        mCard.UI_UpdateInvestorDistribution();

        // Replacing layout: the card's own building becomes the "previous" building and the
        // tear-down replacement is shown as the main one.
        if (mCard.m_buildingInfo.isReplacing())
        {
            PrevBuilding.sprite = mCard.m_buildingImage.sprite;
            PrevBuildingTitle.text = mCard.m_cardInfo.Name;

            MainBuilding.sprite = mCard.m_replacementBuilding.GetComponent<CardScript>().m_buildingImage.sprite;
            BuildingTitle.text = mCard.m_buildingInfo.TearDownReplacementCard.Name;

            // The target is the sum of both build prices. For example, 5 for the current building
            // and 7 for the replacement displays "n/12". The numerator is the number of entries in
            // ReplacementBuildingInvestor, not a gold sum.
            int totalCost = GameManager.current.GetPriceToBuild(mCard.m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(mCard.m_buildingInfo.TearDownReplacementCard.Id);
            CurrentGold.text = "<color=#ffbf3d>" + mCard.m_buildingInfo.ReplacementBuildingInvestor.Count.ToString() + "</color>/" + totalCost.ToString();


            // Every slot is hidden first so that contributors from a previously shown card do not
            // remain visible.
            for (int i = 0; i < Contributor.Length; i++)
            {
                Contributor[i].transform.Find("Coin").gameObject.SetActive(false);
                Contributor[i].transform.Find("PlayerIcon").gameObject.SetActive(false);
            }

            // Slot i shows the i-th replacement contributor. The avatar is chosen by matching the
            // entry's Key against PlayerName. If no player matches, the icon keeps whatever sprite
            // it had before.
            for (int i = 0; i < card.orderedReplaceList.Count; i++)
            {
                Contributor[i].transform.Find("Coin").gameObject.SetActive(true);
                Contributor[i].transform.Find("PlayerIcon").gameObject.SetActive(true);

                Contributor[i].transform.Find("Coin").GetComponentInChildren<Text>().text = card.orderedReplaceList[i].Value.ToString() ?? "";
                for (int j = 0; j < GameManager.current.m_dataJson.Players.Count; ++j)
                {
                    if (mCard.orderedReplaceList[i].Key == GameManager.current.m_dataJson.Players[j].PlayerName)
                    {
                        Contributor[i].transform.Find("PlayerIcon").GetComponentInChildren<Image>().sprite = PlayerIcon[GameManager.current.m_dataJson.Players[j].PlayerAvatar];
                    }
                }
            }

            
        }

        else
        {

            // Nothing is being replaced, so the previous slot shows the default sprite and a
            // placeholder title.
            PrevBuilding.sprite = DefaultSlotSprite;
            PrevBuildingTitle.text = "Empty Slot";

            MainBuilding.sprite = mCard.m_buildingImage.sprite;
            BuildingTitle.text = mCard.m_cardInfo.Name;


            // Display Gold Text. (Instead of coins because coins with condition).
            CurrentGold.text = "<color=#ffbf3d>" + card.currentInvest.ToString() + "</color>/" + GameManager.current.GetPriceToBuild(card).ToString();

            for (int i = 0; i < Contributor.Length; i++)
            {
                Contributor[i].transform.Find("Coin").gameObject.SetActive(false);
                Contributor[i].transform.Find("PlayerIcon").gameObject.SetActive(false);
            }

            // Checks whether any status is a coup. A coup changes which investor appears in each
            // slot.
            bool isCoup = false;
            int roundsSinceCompleted = GameManager.current.m_dataJson.Round - mCard.m_buildingInfo.RoundCompleted;
            for (int i = 0; i < mCard.m_buildingInfo.statuses.Count; ++i)
            {
                if (mCard.m_buildingInfo.statuses[i].m_statusType == StatusType.COUPS)
                {
                    Debug.Log("Is Coup");
                    isCoup = true;
                    break;
                }
            }
                
            for (int i = 0; i < card.orderedInvestorList.Count; i++)
            {

                int currentInvestorIndex = i;
                if (isCoup)
                {
                    // During a coup the investor order is rotated by the number of rounds since
                    // completion. With 3 investors and 4 rounds, slot 0 shows entry (0+4)%3=1,
                    // slot 1 shows entry 2, and slot 2 shows entry 0.
                    currentInvestorIndex = (i + roundsSinceCompleted) % card.orderedInvestorList.Count;
                    Debug.Log("Is Coup Display: " + currentInvestorIndex.ToString());
                }
                // Entries with an empty name are skipped. Their slot stays hidden, and later
                // entries still use their own index i, so gaps can appear.
                if (string.IsNullOrEmpty(card.orderedInvestorList[currentInvestorIndex].Key))
                    continue;
                Contributor[i].transform.Find("Coin").gameObject.SetActive(true);
                Contributor[i].transform.Find("PlayerIcon").gameObject.SetActive(true);

                Contributor[i].transform.Find("Coin").GetComponentInChildren<Text>().text = card.orderedInvestorList[currentInvestorIndex].Value.ToString() ?? "";
                for (int j = 0; j < GameManager.current.m_dataJson.Players.Count; ++j)
                {
                    if (card.orderedInvestorList[currentInvestorIndex].Key == GameManager.current.m_dataJson.Players[j].PlayerName)
                    {
                        Contributor[i].transform.Find("PlayerIcon").GetComponentInChildren<Image>().sprite = PlayerIcon[GameManager.current.m_dataJson.Players[j].PlayerAvatar];
                    }
                }
            }

        }

        // States are checked in order. A DI_lvl of 0 or more wins over replacing, and replacing
        // wins over Completed. A white tint shows the building normally, while black shows it as a
        // silhouette while it is unbuilt or being replaced.
        bool isConstructed = false;
        if (mCard.m_buildingInfo.DI_lvl >= 0)
        {
            //Pending Complete Construction
            Btn_Contribute.SetActive(true);
            ContructionImg.SetActive(true);
            MainBuilding.color = Color.white;
        }
        else if (mCard.m_buildingInfo.isReplacing())
        {
            Btn_Contribute.SetActive(true);
            ContructionImg.SetActive(true);
            MainBuilding.color = Color.black;
        }
        else
        {
            // Only a Completed value of exactly 1 counts as built. Any other value is treated as
            // construction in progress.
            isConstructed = mCard.m_buildingInfo.Completed == 1;
            if (isConstructed)
            {
                // Construction Completed
                Btn_Contribute.SetActive(false);
                ContructionImg.SetActive(false);
                MainBuilding.color = Color.white;
            }
            else
            {
                //On Going Construction
                Btn_Contribute.SetActive(true);
                ContructionImg.SetActive(true);
                MainBuilding.color = Color.black;
            }
        }


        // This runs last, so whenever the local player's Turn is not 1 it hides the contribute
        // button whatever state was chosen above.
        if (Player.current.m_veryOwnPlayer.Turn != 1)
        {
            Btn_Contribute.SetActive(false);
        }

        // Layouts are rebuilt immediately, first the gold text and then its parent, followed by
        // both content areas. This lets sizes follow the new text in the same frame.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentGold.transform as RectTransform);
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentGold.transform.parent as RectTransform);

        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentRect);
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(prevContentRect);
    }

    /// <summary>
    /// Contribute coin for earn reward.
    /// </summary>
    public void Action_Contribute()
    {
        // The card handles the contribution first. The panel is then refreshed from the card's
        // updated state, using the same state tests as GetInfo but with replacing checked before
        // DI_lvl. Each of these branches redraws the panel, except a completed building, which
        // closes the parent panel.
        mCard.BuildingClicked(false, false);

        if (mCard.m_buildingInfo == null)
        {
            return;
        }

        if (mCard.m_buildingInfo.isReplacing())
        {
            GetInfo(mCard);
        }
        else if (mCard.m_buildingInfo.DI_lvl >= 0)
        {
            GetInfo(mCard);
        }
        else if (mCard.m_buildingInfo.Completed == 1)
        {
            this.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            GetInfo(mCard);
        }
    }

    /// <summary>
    /// Writes the building-power sections. When replacing, the "previous" section describes the
    /// existing building's live power and the main section previews the replacement's power.
    /// Otherwise only the main section is filled and the previous section is hidden.
    /// </summary>
    private void DisplayBPInfo()
    {
        // Check for isReplacing
        if (mCard.m_buildingInfo.isReplacing())
        {
            
            // Previous Building Power
            BuildingJson prevBjsn = mCard.m_buildingInfo;
            // A PowerType of 99 is treated the same as having no power.
            if (prevBjsn.buildingPower != null && prevBjsn.buildingPower.PowerType != 99)
            {
                PrevBPTitle.gameObject.SetActive(true);
                PrevBPTitle.text = prevBjsn.buildingPower.Title;
                PrevBPDesc.text = prevBjsn.buildingPower.Description;
                // The three use-count rows, the use button and the uses-left label appear only
                // when MaxUses holds exactly three values, read in order as leader, vice and
                // participant.
                PrevBPLeaderUseTotal.SetActive(prevBjsn.buildingPower.MaxUses.Length == 3);
                PrevBPViceUseTotal.SetActive(prevBjsn.buildingPower.MaxUses.Length == 3);
                PrevBPPartUseTotal.SetActive(prevBjsn.buildingPower.MaxUses.Length == 3);
                PrevBPUseButton.gameObject.SetActive(prevBjsn.buildingPower.MaxUses.Length == 3);
                PrevBPOwnUseLeft.gameObject.SetActive(prevBjsn.buildingPower.MaxUses.Length == 3);

                if (prevBjsn.buildingPower.MaxUses.Length == 3)
                {
                    PrevBPLeaderUseTotalText.text = string.Format("Leader: {0} Uses)", prevBjsn.buildingPower.MaxUses[0]);
                    PrevBPViceUseTotalText.text = string.Format("Vice: {0} Uses)", prevBjsn.buildingPower.MaxUses[1]);
                    PrevBPPartUseTotalText.text = string.Format("Participant: {0} Uses)", prevBjsn.buildingPower.MaxUses[2]);
                }

                if (PrevBPUseButton.gameObject.activeSelf)
                {
                    int usesLeft = 0;
                    // The rank is the local player's index into UsesLeft. A value of -1 means the
                    // player holds no rank here, so usesLeft stays 0, the button is disabled and
                    // no listener is attached.
                    int rank = GameManager.current.GetPlayerBuildingRank(mCard.m_buildingInfo.SlotName);
                    if (rank > -1)
                    {
                        usesLeft = prevBjsn.buildingPower.UsesLeft[rank];
                        string usesText = usesLeft > 1 ? "Uses" : "Use";
                        PrevBPOwnUseLeft.text = string.Format("{0} {1} Left", usesLeft, usesText);
                    }
                    else
                    {
                        PrevBPOwnUseLeft.text = "0 Use left";
                    }

                    // The button is usable only when the power is unlocked, uses remain, no action
                    // lock is set, it is the local player's turn and the game has not ended.
                    PrevBPUseButton.interactable = !prevBjsn.isBuildingPowerLock() && (usesLeft > 0) && !GameManager.current.m_actionLocked && GameManager.current.m_currentPlayerName == Player.current.m_playerName && GameManager.current.m_dataJson.GameEnd == 0;

                    // Listeners are cleared because this method runs again after every use.
                    // Without clearing, each redraw would add another handler and a single click
                    // would spend several uses.
                    PrevBPUseButton.onClick.RemoveAllListeners();
                    if (usesLeft > 0)
                    {
                        // Runs when the power is used, unless TurnBlock is showing. It spends one
                        // use at the rank captured when the listener was added, then redraws so
                        // the count and interactable state update. Next it locks further actions
                        // and records this card for undo, and only then applies the power and
                        // notifies the game manager.
                        PrevBPUseButton.onClick.AddListener(() =>
                        {
                            if (GameManager.current.TurnBlock.activeSelf)
                                return;
                            prevBjsn.buildingPower.UsesLeft[rank]--;

                            Debug.Log(string.Format("USING BP {0} of {1}; {2} uses left.", prevBjsn.buildingPower.Title, prevBjsn.CardDetails.Name, prevBjsn.buildingPower.UsesLeft[rank]));

                            DisplayBPInfo();

                            GameManager.current.m_actionLocked = true;
                            GameManager.current.m_historyForUndo = mCard.gameObject;

                            Debug.Log(GameManager.current.m_historyForUndo);

                            prevBjsn.buildingPower.UsePower(null);
                            GameManager.current.OnBuildingPowerUse(prevBjsn);
                            
                            if (!GameManager.current.m_glowStarted)
                            {
                                // Starts EndActionGlow immediately and repeats it every second.
                                // The m_glowStarted flag stops a second repeating call from being
                                // scheduled.
                                GameManager.current.InvokeRepeating("EndActionGlow", 0f, 1f);
                                GameManager.current.m_glowStarted = true;
                            }

                        });
                    }
                }
            }
            else
            {
                PrevBPTitle.gameObject.SetActive(false);
                PrevBPDesc.text = "No building power present.";
                PrevBPLeaderUseTotal.SetActive(false);
                PrevBPViceUseTotal.SetActive(false);
                PrevBPPartUseTotal.SetActive(false);
                PrevBPUseButton.gameObject.SetActive(false);
                PrevBPOwnUseLeft.gameObject.SetActive(false);
            }


            // The replacement has no building data yet, so its power is described from an empty
            // BuildingJson with the type taken from the replacement card's Id. Types UNKNOWN and
            // ENCHANTED are shown as having no power.
            BuildingJson replacementBjsn = new BuildingJson();
            BuildingPowerType replacementBPType = GameManager.current.GetBuildingPower(mCard.m_buildingInfo.TearDownReplacementCard.Id);
            if (replacementBPType != BuildingPowerType.UNKNOWN && replacementBPType != BuildingPowerType.ENCHANTED)
            {
                BPTitle.gameObject.SetActive(true);
                BPTitle.text = BuildingPower.GetBPTitle(replacementBPType, mCard.m_buildingInfo.TearDownReplacementCard.Id);
                BPDesc.text = BuildingPower.GetBPDescription(replacementBPType, replacementBjsn, mCard.m_buildingInfo.TearDownReplacementCard.Id);
                BPLeaderUseTotal.SetActive(BuildingPower.GetMaxUseBasedOnType(replacementBPType).Length == 3);
                BPViceUseTotal.SetActive(BuildingPower.GetMaxUseBasedOnType(replacementBPType).Length == 3);
                BPPartUseTotal.SetActive(BuildingPower.GetMaxUseBasedOnType(replacementBPType).Length == 3);

                if (BuildingPower.GetMaxUseBasedOnType(replacementBPType).Length == 3)
                {
                    BPLeaderUseTotalText.text = string.Format("Leader: {0} Uses)", BuildingPower.GetMaxUseBasedOnType(replacementBPType)[0]);
                    BPViceUseTotalText.text = string.Format("Vice: {0} Uses)", BuildingPower.GetMaxUseBasedOnType(replacementBPType)[1]);
                    BPPartUseTotalText.text = string.Format("Participant: {0} Uses)", BuildingPower.GetMaxUseBasedOnType(replacementBPType)[2]);
                }
            }
            else
            {
                BPTitle.gameObject.SetActive(false);
                BPDesc.text = "No building power present.";
                BPLeaderUseTotal.SetActive(false);
                BPViceUseTotal.SetActive(false);
                BPPartUseTotal.SetActive(false);
            }
        }
        else
        {

            // Current BP
            BuildingJson currentBjsn = GameManager.current.m_dataJson.Buildings.Find((x) => { return x.SlotName == mCard.m_buildingInfo.SlotName; });
            // The current building's data is read from the game's building list by matching
            // SlotName, rather than from the card's own copy.
            BuildingPowerType currentBPType = GameManager.current.GetBuildingPower(currentBjsn.CardDetails.Id);
            if (currentBPType != BuildingPowerType.UNKNOWN && currentBPType != BuildingPowerType.ENCHANTED)
            {
                BPTitle.gameObject.SetActive(true);
                BPTitle.text = BuildingPower.GetBPTitle(currentBPType, currentBjsn.CardDetails.Id);
                BPDesc.text = BuildingPower.GetBPDescription(currentBPType, currentBjsn, currentBjsn.CardDetails.Id);
                BPLeaderUseTotal.SetActive(BuildingPower.GetMaxUseBasedOnType(currentBPType).Length == 3);
                BPViceUseTotal.SetActive(BuildingPower.GetMaxUseBasedOnType(currentBPType).Length == 3);
                BPPartUseTotal.SetActive(BuildingPower.GetMaxUseBasedOnType(currentBPType).Length == 3);

                if (BuildingPower.GetMaxUseBasedOnType(currentBPType).Length == 3)
                {
                    BPLeaderUseTotalText.text = string.Format("Leader: {0} Uses)", BuildingPower.GetMaxUseBasedOnType(currentBPType)[0]);
                    BPViceUseTotalText.text = string.Format("Vice: {0} Uses)", BuildingPower.GetMaxUseBasedOnType(currentBPType)[1]);
                    BPPartUseTotalText.text = string.Format("Participant: {0} Uses)", BuildingPower.GetMaxUseBasedOnType(currentBPType)[2]);
                }
            }
            else
            {
                BPTitle.gameObject.SetActive(false);
                BPDesc.text = "No building power present.";
                BPLeaderUseTotal.SetActive(false);
                BPViceUseTotal.SetActive(false);
                BPPartUseTotal.SetActive(false);
            }
            // Hide Previous building.
            PrevBPUseButton.gameObject.SetActive(false);
            PrevBPTitle.gameObject.SetActive(false);
            PrevBPDesc.text = "No building power present.";
            PrevBPLeaderUseTotal.SetActive(false);
            PrevBPViceUseTotal.SetActive(false);
            PrevBPPartUseTotal.SetActive(false);
            PrevBPUseButton.gameObject.SetActive(false);
            PrevBPOwnUseLeft.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the faction power icon only when the building has at least one ECO_BUILDING status.
    /// </summary>
    public void DisplayFP()
    {
        bool hasECO = false;
        foreach (Status s in mCard.m_buildingInfo.statuses)
        {
            if (s.m_statusType == StatusType.ECO_BUILDING) {
                hasECO = true;
                break;
            }
        }

        FactionPowerIcon.SetActive(hasECO);

    }
}
