/*
 * Drives the faction-power panel and the selection modes that a power use enters. Init records the
 * player's two allegiances as indexes into FactionPower, shows the entries that
 * GameManager.CheckUnlistedFP allows, and tags them 1 for main or 2 for secondary. OpenContent
 * later reads those same indexes to toggle the Use buttons and refresh the remaining uses. Each
 * Choose method first calls BasicBlock, which runs Reset and then locks the shared Blocker and
 * ActionBtn lists, before handing the selection state to GameManager and OtherPlayerStatsUIPanel.
 * Reset undoes all of this and hides the island arrow and both hints.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_FactionPower : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static UI_FactionPower instance;

    /// <summary>
    /// Indexed directly by allegiance value, so the order of this list must match the allegiance
    /// numbering; an allegiance at or past Count throws in Init.
    /// </summary>
    public List<UI_FactionInfo> FactionPower;
    int MainAllegience;
    int SecondAllegience;
    public GameObject Content;
    public List<GameObject> Blocker;
    public List<Button> ActionBtn;
    public GameObject IslandArrow;
    public GameObject FactionPowerBlocker;
    public GameObject ConfirmationBox;
    public GameObject Notification;
    public GameObject BottomNotification;
    public Button ConfirmUsePowerBtn;
    public Text NotificationTxt;
    public Text BottomNotificationTxt;
    /// <summary>
    /// 0 means no power has been chosen yet; otherwise it holds the isAlgMain tag of the chosen
    /// entry, 1 for main and 2 for secondary.
    /// </summary>
    public int ChoosenPower;
    /// <summary>
    /// Each position holds the hover panel for one power type; the mapping is fixed in
    /// OpenHoverInfo.
    /// </summary>
    public List<GameObject> HoverInfo;
    public Transform HoverPanel;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Every entry is hidden first, so only this player's allegiances can show. The tags and
    /// FactionAlg are written even when CheckUnlistedFP keeps an entry hidden, and if both
    /// allegiances are equal, tag 2 overwrites tag 1.
    /// </summary>
    public void Init(PlayerJson currentPlayer)
    {
        for(int i = 0; i< FactionPower.Count; i++)
        {
            FactionPower[i].gameObject.SetActive(false);
        }

        MainAllegience = currentPlayer.MainAllegiance;
        SecondAllegience = currentPlayer.SecondaryAllegiance;

        if (GameManager.current.CheckUnlistedFP(MainAllegience))
        {
            FactionPower[MainAllegience].gameObject.SetActive(true);
        }
        FactionPower[MainAllegience].isAlgMain = 1;
        FactionPower[MainAllegience].FactionAlg = MainAllegience;
        if (GameManager.current.CheckUnlistedFP(SecondAllegience))
        {
            FactionPower[SecondAllegience].gameObject.SetActive(true);
        }
        FactionPower[SecondAllegience].isAlgMain = 2;
        FactionPower[SecondAllegience].FactionAlg = SecondAllegience;
        // Restores a saved choice so that OpenContent can lock the other power's button.
        ChoosenPower = currentPlayer.choosenFP;
    }

    /// <summary>
    /// When neither allegiance passes CheckUnlistedFP, this only plays the invalid-action sound.
    /// Once a power is chosen, the other entry's Use button is disabled; with ChoosenPower 0 both
    /// buttons are re-enabled. For example, ChoosenPower 1 with SecondAllegience 3 disables
    /// FactionPower[3].Usebtn.
    /// </summary>
    public void OpenContent(bool open)
    {
        if(GameManager.current.CheckUnlistedFP(MainAllegience) || GameManager.current.CheckUnlistedFP(SecondAllegience))
        {
            Content.SetActive(open);
            if(ChoosenPower > 0)
            {
                if (ChoosenPower == 1 && SecondAllegience > 0)
                {
                    FactionPower[SecondAllegience].Usebtn.interactable = false;
                }
                else if (ChoosenPower == 2 && MainAllegience > 0)
                {
                    FactionPower[MainAllegience].Usebtn.interactable = false;
                }
            }
            else
            {
                if (SecondAllegience >= 0)
                {
                    FactionPower[SecondAllegience].Usebtn.interactable = true;
                }
                if (MainAllegience >= 0)
                {
                    FactionPower[MainAllegience].Usebtn.interactable = true;
                }
                
            }
            
            // At most one purple refresh runs, and the main allegiance is checked before the
            // secondary.
            if (MainAllegience == (int)AllegianceType.PURPLE) 
            {
                FactionPower[MainAllegience].refreshUI_Purple(GameManager.current.GetOtherStatusByType(StatusType.DEAL_SLOT), GameManager.current.GetOtherStatusByType(StatusType.DEAL_FAILED));
            }
            else if (SecondAllegience == (int)AllegianceType.PURPLE)
            {
                FactionPower[SecondAllegience].refreshUI_Purple(GameManager.current.GetOtherStatusByType(StatusType.DEAL_SLOT), GameManager.current.GetOtherStatusByType(StatusType.DEAL_FAILED));
            }
            // The remaining uses come from the local player's data, which keeps separate counters
            // for the main and secondary faction.
            if (MainAllegience >= 0)
            {
                FactionPower[MainAllegience].UpdateUsageFromPlayerData(Player.current.m_veryOwnPlayer.mainFaction_useLeft);
            }
            if (SecondAllegience >= 0)
            {
                FactionPower[SecondAllegience].UpdateUsageFromPlayerData(Player.current.m_veryOwnPlayer.secondFaction_useLeft);
            }
            
        }
        else
        {
            SFXManagerGamePlay.current.InvalidActionSFX();
        }
        
    }

    /// <summary>
    /// Stores the entry's tag rather than its index, so Init must have tagged the entries first.
    /// </summary>
    public void ChoosePower (UI_FactionInfo factionInfo)
    {
        ChoosenPower = factionInfo.isAlgMain;
        Content.SetActive(false);
    }

    /// <summary>
    /// Reset runs before the lock so that state left by a previous mode is cleared before the new
    /// one starts.
    /// </summary>
    void BasicBlock()
    {
        Reset();
        for (int i = 0; i < Blocker.Count; i++)
        {
            Blocker[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < ActionBtn.Count; i++)
        {
            ActionBtn[i].interactable = false;
        }
    }

    /// <summary>
    /// Card and player selection are opposite modes: ChooseCard turns player picking off and card
    /// picking on, and ChoosePlayer does the reverse. Only these two show FactionPowerBlocker.
    /// </summary>
    public void ChooseCard()
    {
        BasicBlock();
        FactionPowerBlocker.SetActive(true);

        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUIChooseCard();


    }

    public void ChoosePlayer()
    {
        BasicBlock();
        FactionPowerBlocker.SetActive(true);
        OtherPlayerStatsUIPanel.current.PrepareUIChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
    }

    public void ChooseBuilding()
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
        GameManager.current.PrepareUIChooseBuilding();
    }

    public void ChooseBuildingRules()
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
        GameManager.current.PrepareUIChooseBuildingRules();
    }

    /// <summary>
    /// Only completed buildings without a SANCTIFIED, BARRIERS or MARTIALII status become
    /// selectable. DI slots and empty slots show a disabled location button instead.
    /// </summary>
    public void ChooseBuildingWhithoutWhite()
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
       
        bool cardOk = false;
        foreach (SlotScript slot in GameManager.current.m_slots)
        {
            if (slot.isDI)
            {
                slot.selectLoactionBtn.SetActive(true);
                slot.selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else if (slot.m_cardRef != null)
            {
                CardScript cardScript = slot.m_cardRef;
                cardScript.btn_BuildingSelect.SetActive(true);
                bool immuneSanctified = false;
                bool immunePro = false;
                // The loop stops at the first of the three statuses it finds; any one of them
                // blocks the building.
                foreach(Status status in cardScript.m_buildingInfo.statuses)
                {
                    if(status.m_statusType == StatusType.SANCTIFIED)
                    {
                        immuneSanctified = true;
                        break;
                    }
                    else if(status.m_statusType == StatusType.BARRIERS)
                    {
                        immunePro = true;
                        break;
                    }
                    else if(status.m_statusType == StatusType.MARTIALII)
                    {
                        immunePro = true;
                        break;
                    }
                }
                // Completed must equal 1, so a building with Completed 0 and no statuses is still
                // disabled.
                if (cardScript.m_buildingInfo.Completed == 1 && !immuneSanctified && !immunePro)
                {
                    cardOk = true;
                    cardScript.buildingArrow.GetComponent<Image>().enabled = false;
                    cardScript.buildingArrowF.SetActive(true);
                    cardScript.btn_BuildingSelect.GetComponent<Button>().interactable = true;
                    cardScript.btn_BuildingSelect.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        cardScript.BtnFaction_SelectBuilding(true);
                    });
                   
                }
                else
                {
                    cardScript.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                }
                // On slots that hold a card, the location button is hidden so that only the
                // building button takes clicks.
                slot.selectLoactionBtn.SetActive(false);
                slot.selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
            else {
                slot.selectLoactionBtn.SetActive(true);
                slot.selectLoactionBtn.GetComponent<Button>().interactable = false;
            }
        }
        // cardOk is true if at least one building was enabled; it chooses the hint text.
        if (!cardOk) 
        {
            OpenHintBottom("There is no building to select", true);
        }
        else
        {
            OpenHintBottom("Please select a building", true);
        }
    }

    /// <summary>
    /// Any slot, built or empty, is selectable unless it already carries BLUE. For built slots the
    /// card's factionPowerList is checked; for empty slots, the slot's own factionPower.
    /// </summary>
    public void ChooseLocationWithoutBlue()
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
        bool cardOk = false;
        foreach (SlotScript slot in GameManager.current.m_slots)
        {
            if (slot.m_cardRef != null)
            {
                CardScript cardScript = slot.m_cardRef;
                cardScript.btn_BuildingSelect.SetActive(true);
                if (!cardScript.factionPowerList.ContainsKey(FactionPowerTypes.BLUE))
                {
                    cardOk = true;
                    cardScript.buildingArrow.GetComponent<Image>().enabled = false;
                    cardScript.buildingArrowF.SetActive(true);
                    cardScript.btn_BuildingSelect.GetComponent<Button>().interactable = true;
                    cardScript.btn_BuildingSelect.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        cardScript.BtnFaction_SelectBuilding(true);
                    });
                }
                else
                {
                    cardScript.btn_BuildingSelect.GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                slot.selectLoactionBtn.SetActive(true);
                if (!slot.factionPower.ContainsKey(FactionPowerTypes.BLUE))
                {
                    cardOk = true;
                    slot.ArrowF.SetActive(true);
                    slot.selectLoactionBtn.GetComponent<Button>().interactable = true;
                    slot.selectLoactionBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        slot.BtnFaction_FPSelection(true);
                    });
                }
                else
                {
                    slot.selectLoactionBtn.GetComponent<Button>().interactable = false;
                }
            }
        }
        if (!cardOk)
        {
            OpenHintBottom("There is no location to select", true);
        }
        else
        {
            OpenHintBottom("Please select a location", true);
        }
    }

    /// <summary>
    /// Location picking is switched off, leaving the island arrow as the only target.
    /// </summary>
    public void ChooseIsland()
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
        GameManager.current.PrepareNotUIChooseLocation();
        IslandArrow.SetActive(true);
    }

    /// <summary>
    /// filteredStatus defaults to NONE and is passed on so that GameManager can limit which
    /// locations are eligible.
    /// </summary>
    public void ChooseLocation(StatusType filteredStatus = StatusType.NONE)
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
        GameManager.current.PrepareUIChooseLocation(filteredStatus);
    }

    public void ChooseProject()
    {
        BasicBlock();
        OtherPlayerStatsUIPanel.current.PrepareUINotChoosePlayer();
        GameManager.current.PrepareUINotChooseCard();
        GameManager.current.PrepareUIChooseProject();
    }

    /// <summary>
    /// Reverses BasicBlock and every Choose mode: blockers off, action buttons on, other panels and
    /// cards back to normal, and the arrow and both hints hidden.
    /// </summary>
    public void Reset()
    {
        FactionPowerBlocker.SetActive(false);
        for (int i = 0; i < Blocker.Count; i++)
        {
            Blocker[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < ActionBtn.Count; i++)
        {
            ActionBtn[i].interactable = true;
        }
        OtherPlayerStatsUIPanel.current.BackToNormal();
        GameManager.current.CardBackToNormal();
        GameManager.current.ResetAll();
        IslandArrow.SetActive(false);
        Notification.SetActive(false);
        BottomNotification.SetActive(false);
    }

    /// <summary>
    /// A null or empty text keeps the previous message, so the call can be used just to toggle
    /// visibility.
    /// </summary>
    public void OpenHint(string text, bool open)
    {
        if (!string.IsNullOrEmpty(text))
        {
            NotificationTxt.text = text;
        }
        Notification.SetActive(open);
    }

    /// <summary>
    /// Follows the same text rule as OpenHint, but for the bottom bar.
    /// </summary>
    public void OpenHintBottom(string text, bool open)
    {
        Debug.Log(open);
        if (!string.IsNullOrEmpty(text))
        {
            BottomNotificationTxt.text = text;
        }
        BottomNotification.SetActive(open);
    }

    /// <summary>
    /// Only switches panels on, so panels shown by an earlier call keep their state. Index map:
    /// REDI 0, REDII 1, REDIII 2, BLUE 3, WHITE 4, PURPLE 5, GREEN 6, BROWN 7, BLACK 8; HoverInfo
    /// therefore needs at least nine items.
    /// </summary>
    public void OpenHoverInfo(List<FactionPowerTypes> factionPower)
    {
        for(int i = 0; i < factionPower.Count; i++)
        {
            if(factionPower[i] == FactionPowerTypes.BLACK)
            {
                HoverInfo[8].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.BLUE)
            {
                HoverInfo[3].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.BROWN)
            {
                HoverInfo[7].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.GREEN)
            {
                HoverInfo[6].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.PURPLE)
            {
                HoverInfo[5].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.REDI)
            {
                HoverInfo[0].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.REDII)
            {
                HoverInfo[1].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.REDIII)
            {
                HoverInfo[2].SetActive(true);
            }
            else if (factionPower[i] == FactionPowerTypes.WHITE)
            {
                HoverInfo[4].SetActive(true);
            }

        }
    }

    public void CloseConfirmationBox()
    {
        ConfirmationBox.SetActive(false);
    }

    /// <summary>
    /// Parses an HTML-style colour and falls back to white if parsing fails: "#FF0000" gives red,
    /// while "xyz" gives white.
    /// </summary>
    public Color GetColor(string colorCode)
    {
        Color col = Color.white;
        if (ColorUtility.TryParseHtmlString(colorCode, out col))
        {
            return col;
        }
        else
        {
            return Color.white;
        }
    }
}
